/*
 * Declares the Start, Stop and Update operations an implementation must provide.
 */
namespace MidaNo
{
    public interface IFace
    {
        void Start();

        void Stop();

        void Update();
    }
}
