using log4net;
using System.Security.Principal;
using MidaNo;

namespace IxroRel
{
    /// <summary>
    /// Keeps one bearer token in memory for the whole process; Store writes nothing, so the token
    /// never outlives the process.
    /// </summary>
    public class TokenStoreMock: ITokenStore
    {
        private static TokenStoreMock _instance = null;
        private string _bearerToken = "";

        public static TokenStoreMock Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TokenStoreMock();
                }
                return _instance;
            }
        }

        private TokenStoreMock() { }

        public void AssignToken(string bearerToken)
        {
            _bearerToken = bearerToken;
        }

        public void Store(SecurityIdentifier userSID = null)
        {
            // Do nothing
        }

        //Remove stored bearer token for the user
        public void Remove()
        {
            _bearerToken = "";
        }

        //Retrieve stored bearer token for the user
        public string Retrieve()
        {
            return _bearerToken;
        }

        //Check if the token is valid
        public bool IsValid()
        {
            // Any non-empty token counts as valid; its content is never checked.
            return !string.IsNullOrEmpty(_bearerToken);
        }
    }
}
