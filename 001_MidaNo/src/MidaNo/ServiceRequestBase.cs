namespace MidaNo
{
    public abstract class ServiceRequestBase
    {
        public enum RequestMethod
        {
            Get,
            Post
        }

        public abstract string MakeRequest(string url, string apiPoint, string header, string data, RequestMethod method);

        public static string CreateEndpointUriString(string url, string apiPoint)
        {
            return string.Format("{0}://{1}/{2}", Properties.API.Scheme, url, apiPoint);
        }
    }
}
