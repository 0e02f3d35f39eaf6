/*
 * Sends one synchronous JSON HTTP request and returns the response body as text. It adds TLS 1.1
 * and 1.2 to the process-wide protocol set and builds the URI from the base URL and API point. A
 * bearer header is attached only when a token is given, and a body is written only when data is
 * non-empty. WebExceptions, including those GetResponse raises for error status codes, are logged
 * and rethrown.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.IO;
using System.Net;

namespace MidaNo

{
    public class ServiceRequest : ServiceRequestBase
    {
       public override string MakeRequest(string url, string apiPoint, string header, string data, RequestMethod method)
        {
            try
            {
                // TLS 1.2+
                // Explicitly enable TLS 1.1 and 1.2 (Supported from .NET 4.5 onwards)
                // https://blogs.msdn.microsoft.com/kaevans/2014/09/29/enabling-tls-1-1-and-tls-1-2-for-your-net-applications/
                ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CreateEndpointUriString(url, apiPoint));
                // Set the HTTP method
                request.Method = method.ToString();
                // Change Content Type to JSON
                request.ContentType = "application/json";

                if (!string.IsNullOrEmpty(header))
                {
                    var authorizationHeader = "Bearer " + header;
                    request.Headers.Add("Authorization", authorizationHeader);
                }

                // The body must be written before GetResponse. With empty data the request goes
                // out with no body.
                if (!string.IsNullOrEmpty(data))
                {
                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(data);
                    }
                }

                // GetResponse throws WebException for 4xx and 5xx statuses, so only success
                // replies reach the reading code below.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string result = "";
                using (var streamReader = new StreamReader(response.GetResponseStream()))
                {
                    result = streamReader.ReadToEnd();
                }

                // An empty body falls back to the status description, so a bodiless success
                // returns text such as OK rather than an empty string.
                if (string.IsNullOrEmpty(result))
                {
                    result = response.StatusDescription;
                }

                return result;
            }
            catch (WebException webException)
            {
                Logger.Error(webException.ToString());
                throw;
            }
        }

    }
}
