/*
 * Turns a WebException into the JSON form of ResponseResult, with Error set, the exception status
 * name as Type and the exception message.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace MidaNo
{
    public static class WebRequestError
    {
        public static string ToResult(WebException ex)
        {
            var headerCode = -2;
            var typeCode = ex.Status.ToString();

            // ConnectFailure, ConnectionClosed and NameResolutionFailure fall through to code -1.
            // Any other status, for example Timeout or ProtocolError, keeps -2.
            switch (typeCode)
            {
                case "ConnectFailure":
                    
                case "ConnectionClosed":

                case "NameResolutionFailure":
                    headerCode = -1;
                    break;
                default:
                    break;
            }
            
            return JsonConvert.SerializeObject(new ResponseResult()
            {
                Status = new ResponseStatus()
                {
                    Type = typeCode,
                    Code = headerCode,
                    Message = ex.Message,
                    Error = true
                }
            });
        }
    }
}
