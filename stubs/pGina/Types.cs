// Stand-in for pGina.Shared.Types: the user, session and result types that pGina hands its plug-ins.
using System.Collections.Generic;
using System.Security.Principal;

namespace pGina.Shared.Types
{
    public class BooleanResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class ChangePasswordPluginActivityInfo
    {
    }

    public class UserInformation
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string Fullname { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string OriginalUsername { get; set; }
        public string pgSMB_Filename { get; set; }
        public string pgSMB_SMBshare { get; set; }
        public string usri4_full_name { get; set; }
        public string usri4_profile { get; set; }
        public SecurityIdentifier SID { get; set; }
        public bool HasSID { get { return SID != null; } }
    }

    /// <summary>
    /// The objects that the plug-ins of one logon share, by name; a single object of a type is
    /// kept under its type's name.
    /// </summary>
    public class SessionProperties
    {
        private readonly Dictionary<string, object> _tracked = new Dictionary<string, object>();

        public bool CREDUI { get; set; }

        public void AddTracked<T>(string name, T value)
        {
            _tracked[name] = value;
        }

        public void AddTrackedSingle<T>(T value)
        {
            AddTracked(typeof(T).ToString(), value);
        }

        public T GetTrackedSingle<T>()
        {
            return (T)GetTrackedObject(typeof(T).ToString());
        }

        public object GetTrackedObject(string name)
        {
            return _tracked.TryGetValue(name, out var value) ? value : null;
        }
    }
}
