/*
 * Sends an HTTP request through HttpWebRequest and turns the reply into an HttpResponse holding
 * the headers, body text and status code. IHttpRequest exposes the request settings and
 * GetResponse; HttpRequest stores them in public fields that its explicit interface properties
 * forward to. Each GetResponse call first widens the process-wide TLS protocol set, then builds
 * the request, writes any body, and reads the reply, returning error statuses as responses rather
 * than exceptions.
 */
using Obrotro.DeliveryServices.ClientAuth;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;


namespace SSOnChecker.Http
{
    public interface IHttpRequest
    {
        Uri Url { get; set; }
        string Method { get; set; }
        string Body { get; set; }
        string Accept { get; set; }
        string ContentType { get; set; }
        HttpResponse GetResponse();
    }

    /// <summary>
    /// The public fields and the interface properties share the same storage, so a value set
    /// through either is seen by GetResponse.
    /// </summary>
    public class HttpRequest : IHttpRequest
    {
        public Uri Url;
        public string Method;
        public string Body;
        public string Accept;
        public string ContentType;

        /// <summary>
        /// A new request is a GET with no body; setting Body without also changing Method makes
        /// GetResponse throw.
        /// </summary>
        public HttpRequest()
        {
            Method = "GET";
            Body = null;
        }

        Uri IHttpRequest.Url
        {
            get { return Url; }
            set { Url = value; }
        }

        string IHttpRequest.Method
        {
            get { return Method; }
            set { Method = value; }
        }

        string IHttpRequest.Body
        {
            get { return Body; }
            set { Body = value; }
        }

        string IHttpRequest.Accept
        {
            get { return Accept; }
            set { Accept = value; }
        }

        string IHttpRequest.ContentType
        {
            get { return ContentType; }
            set { ContentType = value; }
        }

        public HttpResponse GetResponse()
        {
            // ServicePointManager.SecurityProtocol is process-wide, so this runs before the
            // request is created and affects every other connection made afterwards.
            ConfigureSecurityPolicies();

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(Url);
            webRequest.Method = Method;
            webRequest.Accept = Accept;
            webRequest.UserAgent = string.Format("ObrotroReceiver Windows/{0} SSOnChecker",
                System.Environment.OSVersion.Version.ToString());
            webRequest.ContentType = ContentType;
            // The request token POST is answered with 300 and the choices, which Mono, unlike .NET,
            // fails as an ambiguous redirect unless redirects are left to the caller.
            webRequest.AllowAutoRedirect = Method != "POST";

            if (!string.IsNullOrEmpty(Body))
            {
                if (webRequest.Method == "GET")
                {
                    throw new CheckerException("Body specified on GET request");
                }

                // Disposing the writer flushes and closes the request stream, which must be done
                // before GetResponse is called.
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    using (StreamWriter requestBodyWriter = new StreamWriter(requestStream))
                    {
                        requestBodyWriter.Write(Body);
                    }
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException webException) when (webException.Response != null)
            {
                // Error statuses such as a 401 carrying a challenge come back as an HttpResponse
                // instead of an exception, so callers must inspect HttpCode. A failure with no
                // reply (name resolution, refused connection, timeout) is thrown as it is.
                response = (HttpWebResponse)webException.Response;
            }

            // An empty MemoryStream stands in for a missing response stream, so such a reply
            // yields an empty body instead of failing.
            using (var responseStream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(responseStream ?? new MemoryStream()))
            {
                var responseHeaders = new Dictionary<string, string>();
                // A header that appears more than once is returned by the collection as one
                // comma-joined value, so each key is added once and Add does not collide.
                foreach (string key in response.Headers.AllKeys)
                {
                    responseHeaders.Add(key, response.Headers[key]);
                }

                HttpResponse ret = new HttpResponse(responseHeaders, reader.ReadToEnd(),
                    response.StatusCode);
                response.Close();
                return ret;
            }
        }

        /// <summary>
        /// Starts from Tls alone and ORs in every member the runtime's enum defines except Ssl3, so
        /// any newer TLS version the enum lists is enabled as well.
        /// </summary>
        private static void ConfigureSecurityPolicies()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            // TLS1.0 = 0xC0, TLS1.1=0x300, TLS1.2=0xC00
            foreach (SecurityProtocolType protocol in Enum.GetValues(typeof(SecurityProtocolType)))
            {
                if (protocol != SecurityProtocolType.Ssl3)
                {
                    ServicePointManager.SecurityProtocol |= protocol;
                }
            }
        }
    }

    /// <summary>
    /// A plain result holder; the parameterless constructor leaves Headers and Body null and
    /// HttpCode at zero.
    /// </summary>
    public class HttpResponse
    {
        public Dictionary<string, string> Headers;
        public string Body;
        public HttpStatusCode HttpCode;

        public HttpResponse()
        {
        }

        public HttpResponse(Dictionary<string, string> headers, string body, HttpStatusCode statusCode)
        {
            Headers = headers;
            Body = body;
            HttpCode = statusCode;
        }
    }
}
