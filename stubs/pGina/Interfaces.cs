// Stand-in for pGina.Shared.Interfaces: the plug-in interfaces that pGina calls at a logon.
using System;
using System.ServiceProcess;
using pGina.Shared.Types;

namespace pGina.Shared.Interfaces
{
    public interface IPluginBase
    {
        string Name { get; }
        string Description { get; }
        string Version { get; }
        Guid Uuid { get; }
        void Starting();
        void Stopping();
    }

    public interface IPluginAuthentication : IPluginBase
    {
        BooleanResult AuthenticateUser(SessionProperties properties);
    }

    public interface IPluginAuthorization : IPluginBase
    {
        BooleanResult AuthorizeUser(SessionProperties properties);
    }

    public interface IPluginAuthenticationGateway : IPluginBase
    {
        BooleanResult AuthenticatedUserGateway(SessionProperties properties);
    }

    public interface IPluginChangePassword : IPluginBase
    {
        BooleanResult ChangePassword(SessionProperties properties, ChangePasswordPluginActivityInfo pluginInfo);
    }

    public interface IPluginEventNotifications : IPluginBase
    {
        void SessionChange(int SessionId, SessionChangeReason Reason, SessionProperties properties);
    }

    public interface IPluginLogoffRequestAddTime : IPluginBase
    {
        bool LogoffRequestAddTime();
        bool LoginUserRequest(string username);
    }
}
