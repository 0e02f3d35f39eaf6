/*
 * Callback signature that receives a LoginStatusMessage.
 */
namespace MidaNo
{
    public delegate void LoginStatusUpdater(LoginStatusMessage loginStatusMessage);
}
