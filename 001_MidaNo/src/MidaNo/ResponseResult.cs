using log4net;
using Newtonsoft.Json;
using MidaNo.Security.Validation;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace MidaNo
{
    /// <summary>
    /// Deserialized response.
    /// </summary>
    /// <typeparam name="T">A Model that represents a deserialized HTTP response</typeparam>
    public class ResponseResult<T> where T : class
    {
        /// <summary>
        /// The JSON deserialized as the model 'T'
        /// </summary>
        public T Content { get; private set; }
        /// <summary>
        /// The HTTP status code, if there is one..
        /// </summary>
        public HttpStatusCode? HttpStatusCode { get; internal set; }
        /// <summary>
        /// The web exception status, if there is one..
        /// </summary>
        public WebExceptionStatus? ExceptionStatus { get; internal set; }
        /// <summary>
        /// The HTTP exception, if there is one..
        /// </summary>
        public HttpRequestException HttpRequestException { get; internal set; }
        /// <summary>
        /// Whether the HTTP status code was successful.
        /// </summary>
        public bool? IsSuccessStatusCode { get; internal set; }
        /// <summary>
        /// Returns the ResponseResult as a humanly readable string.
        /// </summary>
        /// <returns>ResponseResult in string format.</returns>
        public override string ToString()
        {
            return "ResponseResult<T>: "
                                + $"{nameof(HttpStatusCode)}: {HttpStatusCode}; "
                                + $"{nameof(ExceptionStatus)}: {ExceptionStatus}; "
                                + $"{nameof(IsSuccessStatusCode)}: {IsSuccessStatusCode}";
        }
        /// <summary>
        /// Deserialize the content from the HttpResponseMessage into the ResponseResult.
        /// </summary>
        /// <param name="response">The HTTP response.</param>
        internal virtual void ReadContent(HttpResponseMessage response)
        {
            // Return early if there our response is null, OR our content is null..
            if (response == null || response.Content == null)
            {
                return;
            }

            // Byte responses skip JSON parsing entirely. The "as T" cast yields null unless T is
            // byte[].
            if (response.Content.Headers.ContentType?.MediaType?.Contains("octet-stream") == true)
            {
                // This response may have a problem if our byte array gets persisted in
                // a cache/cookie/viewstate/object after it has been disposed of.
                Content = (response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult()) as T;
                return;
            }

            try
            {

                // Blocks synchronously on the body read, like the rest of this type.
                var contentStringResult = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (!String.IsNullOrWhiteSpace(contentStringResult))
                {
                    // Content stays null when the body is empty or whitespace, or when the JSON is
                    // malformed.
                    Content = JsonConvert.DeserializeObject<T>(contentStringResult);
                    // Ensure the result object actually has data inside. (not null)
                    // Call Validate()
                    if (Content is IValidatedResponse responseContent)
                    {
                        // May throw validation exceptions
                        responseContent.Validate();
                    }
                }

            }
            catch (JsonReaderException)
            {

            }
        }
    }



    /// <summary>
    /// Extend the Task (that will return an HttpResponseMessage) so that we can easily deserialize it.
    /// </summary>
    public static class ResponseResultEx
    {
        /// <summary>
        /// Blocks on the task, so callers get a result rather than a task. A failed request never
        /// throws out of here: it fills in the result's error fields instead.
        /// </summary>
        public static ResponseResult<T> ToResponseResult<T>(this Task<HttpResponseMessage> httpResponseMessage) where T : class
        {
            var responseResult = new ResponseResult<T>();
            try
            {
                var response = httpResponseMessage.GetAwaiter().GetResult();
                responseResult.HttpStatusCode = response.StatusCode;
                responseResult.IsSuccessStatusCode = response.IsSuccessStatusCode;
                responseResult.ReadContent(response);
            }
            catch (HttpRequestException ex)
            {

                // A WebException cause returns a fresh result that holds only ExceptionStatus. The
                // status code and the exception itself stay null in that case.
                switch (ex.InnerException)
                {
                    case WebException webex:
                        return new ResponseResult<T>()
                        {
                            ExceptionStatus = webex.Status,
                        };
                }
                // Any other HttpRequestException is kept on the result, and the status fields stay
                // null.
                responseResult.HttpRequestException = ex;
            }
            return responseResult;
        }
    }

}

namespace MidaNo
{
    public class ResponseResult
    {
        public ResponseStatus Status { get; set; }
    }

    public class ResponseStatus
    {
        public string Type { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public bool Error { get; set; }
    }
}
