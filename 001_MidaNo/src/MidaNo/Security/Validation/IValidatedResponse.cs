/*
 * Declares a response type that validates itself through one Validate call.
 */
namespace MidaNo.Security.Validation
{
    public interface IValidatedResponse
    {
        void Validate();
    }
}
