using Newtonsoft.Json;

namespace MidaNo
{
    /// <summary>
    /// The answer to a desktop authentication: its status and, when it succeeded, the user's data.
    /// </summary>
    public class UserAuthResponse : ResponseResult
    {
        public UserData Data { get; set; }

        /// <summary>
        /// The user that the raw answer describes. Password is kept as typed, OTP digits included.
        /// An answer without user data is not valid, whatever its status says.
        /// </summary>
        public static AldaNexUser Parse(string raw, string username, string password)
        {
            var answer = JsonConvert.DeserializeObject<UserAuthResponse>(raw);
            var data = answer.Data ?? new UserData() { UserName = username };

            return new AldaNexUser
            {
                Valid = !answer.Status.Error && answer.Data != null,
                invalidCode = answer.Status.Code,
                invalidReason = answer.Status.Message,
                Id = data.UserName,
                Domain = data.Subdomain,
                Email = data.UserPrincipalName,
                FirstName = data.FirstName,
                LastName = data.LastName,
                samAccountName = data.SamAccountName,
                WinSamName = data.SamAccountName,
                sessiontoken = data.Session,
                OTPRequired = data.OTPRequired,
                OTPDigits = data.OTPDigits,
                Password = password
            };
        }
    }
}
