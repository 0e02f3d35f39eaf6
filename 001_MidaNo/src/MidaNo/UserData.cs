/*
 * User profile returned by the service, mapped from its lowercase or snake-case JSON keys through
 * JsonProperty attributes. The constructor sets every string to empty and the OTP fields to false
 * and 0, so properties absent from the JSON stay empty rather than null. ToString lists the
 * identity and session fields and omits the OTP settings.
 */
using Newtonsoft.Json;
using System;

namespace MidaNo
{
    public class UserData
    {
        [JsonProperty(PropertyName = "distinguished_name")]
        public string DistinguishedName { get; set; }
        [JsonProperty(PropertyName = "userprincipalname")]
        public string UserPrincipalName { get; set; }
        [JsonProperty(PropertyName = "session")]
        public string Session { get; set; }
        [JsonProperty(PropertyName = "subdomain")]
        public string Subdomain { get; set; }
        [JsonProperty(PropertyName = "firstname")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "lastname")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "samaccountname")]
        public string SamAccountName { get; set; }
        [JsonProperty(PropertyName = "otp_required")]
        public bool OTPRequired { get; set; }
        /// <summary>
        /// Number of digits expected in a one-time password, or 0 when the service sends none.
        /// </summary>
        [JsonProperty(PropertyName = "otp_digits")]
        public int OTPDigits { get; set; }

        public UserData()
        {
            DistinguishedName = String.Empty;
            UserPrincipalName = String.Empty;
            Session = String.Empty;
            Subdomain = String.Empty;
            FirstName = String.Empty;
            LastName = String.Empty;
            UserName = String.Empty;
            SamAccountName = String.Empty;
            OTPRequired = false;
            OTPDigits = 0;
        }
        public override string ToString()
        {
            return $"DistinguishedName: { DistinguishedName }, UserPrincipalName: { UserPrincipalName }, Session: { Session } Subdomain: { Subdomain } FirstName: { FirstName } LastName: { LastName } UserName: { UserName } SamAccountName: { SamAccountName}";
        }
    }
}
