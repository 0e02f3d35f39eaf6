/*
 * Defines the shapes of login answers and status messages, and parses the enrolment answer into
 * AuthTokens, marking it valid only when both tokens are present.
 */
using System;
using Newtonsoft.Json.Linq;

namespace MidaNo
{
    public class PasswordExpiry
    {
        public bool neverExpires { get; set; }
        public int days { get; set; }
        public bool statusValid { get; set; }
    }

    public class AuthTokens
    {
        public bool Valid { get; set; }
        public string Bearer { get; set; }
        public string Jwt { get; set; }
    }

    public static class LoginTokenParser
    {
        /// <summary>
        /// Reads bearer.access_token and jwt from the enrolment answer.
        /// </summary>
        public static AuthTokens parseResponse(string json)
        {
            try
            {
                var response = JObject.Parse(json);
                var tokens = new AuthTokens
                {
                    Bearer = (string)response.SelectToken("bearer.access_token"),
                    Jwt = (string)response["jwt"]
                };
                // For example, {"bearer":{"access_token":"a"},"jwt":"b"} is valid; without jwt,
                // Bearer is still a but Valid stays false.
                tokens.Valid = !string.IsNullOrEmpty(tokens.Bearer) && !string.IsNullOrEmpty(tokens.Jwt);
                return tokens;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // Malformed JSON, or a token that cannot be cast to string, is logged and yields
                // null tokens with Valid set to false.
                return new AuthTokens();
            }
        }
    }

    public class LoginStatusMessage
    {
        public bool loggedIn { get; set; }
        public int certExpirationDays { get; set; }
        public PasswordExpiry passwordExpiry { get; set; }
        public bool networkConnected { get; set; }
    }
}
