namespace MidaNo
{
    /// <summary>
    /// A user as the sign-in service answered for them, with what the logon needs of them locally.
    /// Password is the one typed, and Valid tells whether the service accepted it; when it didn't,
    /// invalidCode and invalidReason hold the service's code and message.
    /// </summary>
    public class AldaNexUser
    {
        public bool Valid { get; set; }
        public int invalidCode { get; set; }
        public string invalidReason { get; set; }
        public string Id { get; set; }
        public string Domain { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string samAccountName { get; set; }
        public string WinSamName { get; set; }
        public string LocalAccountName { get; set; }
        public string localSid { get; set; }
        public string sessiontoken { get; set; }
        public bool OTPRequired { get; set; }
        public int OTPDigits { get; set; }
        public string Password { get; set; }

        public override string ToString()
        {
            // The password and the session token are left out of this text.
            return $"Valid: { Valid } invalidCode: { invalidCode } invalidReason: { invalidReason } Id: { Id } Domain: { Domain } Email: { Email } FirstName: { FirstName } LastName: { LastName } samAccountName: { samAccountName } WinSamName: { WinSamName } LocalAccountName: { LocalAccountName } localSid: { localSid } OTPRequired: { OTPRequired } OTPDigits: { OTPDigits }";
        }
    }
}
