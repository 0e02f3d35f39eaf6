using System;
using System.ServiceProcess;
using MidaNo;
using pGina.Plugin.EvraZo;
using pGina.Shared.Types;

namespace PluginLogon
{
    /// <summary>
    /// Does pGina's part at a logon, and no more: loads the EvraZo plug-in and calls it, in the
    /// host's order, for the user name and password given, printing each result.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: PluginLogon.exe <username> <password>");
                return 2;
            }

            Logger.SetLogger("PluginLogon.log");
            var plugin = new myplug();
            plugin.Starting();

            var properties = new SessionProperties();
            properties.AddTrackedSingle(new UserInformation { Username = args[0], Password = args[1], Domain = "" });

            var authenticated = plugin.AuthenticateUser(properties);
            Print("AuthenticateUser", authenticated);
            if (authenticated.Success)
            {
                Print("AuthorizeUser", plugin.AuthorizeUser(properties));
                Print("AuthenticatedUserGateway", plugin.AuthenticatedUserGateway(properties));
                plugin.SessionChange(1, SessionChangeReason.SessionLogon, properties);
                Console.WriteLine("SessionChange(SessionLogon): done");
            }

            Console.WriteLine("Log: " + Logger.LogFileName);
            return authenticated.Success ? 0 : 1;
        }

        private static void Print(string stage, BooleanResult result)
        {
            Console.WriteLine("{0}: Success={1} Message={2}", stage, result.Success, result.Message);
        }
    }
}
