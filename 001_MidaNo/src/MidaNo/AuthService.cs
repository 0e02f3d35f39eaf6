using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace MidaNo
{
    public class AuthService
    {
        /// <summary>
        /// Posts the credentials to the service and returns its answer. A refusal comes back as a
        /// ResponseResult with the HTTP status code and the service's message; a request that got
        /// no answer comes back as WebRequestError's result.
        /// </summary>
        public string Authenticate(string username, string password, IHostDomain hostDomain)
        {
            var credentials = JsonConvert.SerializeObject(new { username, password, subdomain = hostDomain.Subdomain });
            try
            {
                return new ServiceRequest().MakeRequest(hostDomain.Dsl, Properties.API.AuthenticateDesktop_v3, null, credentials, ServiceRequestBase.RequestMethod.Post);
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    return WebRequestError.ToResult(ex);
                }

                return JsonConvert.SerializeObject(new ResponseResult()
                {
                    Status = new ResponseStatus()
                    {
                        Type = response.StatusCode.ToString(),
                        Code = (int)response.StatusCode,
                        Message = ServiceMessage(response),
                        Error = true
                    }
                });
            }
        }

        // The message of the service's own error body, or the status description when the body
        // isn't one.
        private static string ServiceMessage(HttpWebResponse response)
        {
            try
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return JsonConvert.DeserializeObject<ResponseResult>(reader.ReadToEnd())?.Status?.Message ?? response.StatusDescription;
                }
            }
            catch (JsonException)
            {
                return response.StatusDescription;
            }
        }
    }
}
