using SSOnChecker.Http;

namespace SSOnChecker
{
    /// <summary>
    /// Provides methods to do Http requests.
    /// </summary>
    public class HttpRequestFactory : IHttpRequestFactory
    {
        /// <summary>
        /// Builds new http request object.
        /// </summary>
        /// <returns>New http request object.</returns>
        public IHttpRequest BuildRequest()
        {
            return new HttpRequest();
        }
    }
}
