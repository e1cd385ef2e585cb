using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Net;
using Shared;

namespace Obrotro.DeliveryServices.ClientAuth
{
    /// <summary>
    /// Represents a HTTP Authentication (see RFC 2617) "challenge", for Obrotro specific HTTP Authentication within a
    /// URLs HTTP 401 (access denied) HTTP response.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In HTTP, the authentication framework allows a user agent to respond to HTTP challenges
    /// (HTTP 401 access denied responses). The user agent indicates its choice of authentication
    /// method to the server by use of an HTTP 'Authorization' header. It implements the simple RFC 2045 "key"="value" pair
    /// encoded comma-separated-list challenge format defined by Obrotro.
    /// </para>
    /// <para>
    /// A per RFC 2617 (and retained from RFC 2068) type authentication challenge, with obrotro specific extensions, is:
    /// <c>WWW-Authenticate: ObrotroAuth reqtokentemplate="...",realm="ExampleApp"</c>
    /// </para>
    /// <para>See <http://www.ietf.org/rfc/rfc2617.txt> for RFC 2617 definitions</para>
    /// <para>See <http://www.ietf.org/rfc/rfc2068.txt> for RFC 2068 definitions</para>
    /// <para>See <http://www.ietf.org/rfc/rfc2045.txt> for RFC 2045 definitions</para>
    /// </remarks>
    public class ObrotroAuthChallenge
    {
        /// <summary>
        /// Hint from Store URL of the service root.
        /// </summary>
        public string ServiceRootHint;

        private const string RealmName = "realm";
        private const string RequestTokenTemplateName = "reqtokentemplate";
        private const string ReasonName = "reason";
        private const string LocationsName = "locations";
        private const string ServiceRootHintName = "serviceroot-hint";
        private const string WWW_AUTHENTICATE_HEADER = "WWW-Authenticate";
        /// <summary>
        /// Constant representing the default HTTP Authentication Type
        /// </summary>
        public static readonly string OBROTRO_AUTH_TYPE = "ObrotroAuth";

        /// <summary>
        /// List of Locations from which the required security token can be loaded.
        /// </summary>
        public List<string> Locations;

        /// <summary>
        /// Realm name (such as the IIS app and vroot name that is in turn the ADFS default realm) in which the authentication challenge is valid.
        /// </summary>
        public string Realm;

        /// <summary>
        /// URI identifying tokens acceptable for authentication.
        /// </summary>
        public string RequiredTokenTemplate;

        /// <summary>
        /// Message from the service regarding why authentication failed.
        /// </summary>
        public string Reason;

        /// <summary>
        ///     URI of the service that hosts the challenge.
        /// </summary>
        public Uri RequestUri;

        /// <summary>
        /// Create a <see cref="ObrotroAuthChallenge"/> from a "WWW-Authenticate" header value.
        /// </summary>
        /// <returns>Returns ObrotroAuthChallenge or null if challenge is not a ObrotroAuthChallenge.</returns>
        public static ObrotroAuthChallenge Parse(string challenge, Uri requestUrl)
        {
            // Null or empty input throws. Non-ObrotroAuth input returns null. Any pair missing
            // from the challenge leaves its field null.
            if (string.IsNullOrEmpty(challenge))
            {
                throw new ArgumentNullException("challenge");
            }

            if (!IsObrotroAuthChallenge(challenge))
            {
                return null;
            }

            // The check above guarantees the ObrotroAuth token is present, and
            // GetObrotroAuthChallenge depends on that to find where parsing starts.
            Dictionary<string, string> challengeData = PairParser.ParsePairs(GetObrotroAuthChallenge(challenge));
            string realm = GetRealm(challengeData);
            string requiredTokenTemplate = GetRequiredTokenTemplateFromChallenge(challengeData);
            string reason = GetReasonFromChallenge(challengeData);
            string serviceRootHint = GetServiceRootHintFromChallenge(challengeData);
            List<string> locations = GetLocationsFromChallenge(challengeData);

            return new ObrotroAuthChallenge
            {
                Locations = locations,
                Realm = realm,
                Reason = reason,
                RequiredTokenTemplate = requiredTokenTemplate,
                RequestUri = requestUrl,
                ServiceRootHint = serviceRootHint
            };
        }

        /// <summary>
        /// Create ObrotroAuthChallenge from a given WebException.
        /// </summary>
        /// <param name="webException"></param>
        /// <param name="requestUri"></param>
        public static ObrotroAuthChallenge Parse(WebException webException, Uri requestUri)
        {
            // Returns null unless the exception is a protocol error carrying a ObrotroAuth
            // WWW-Authenticate header. A null webException throws.
            if (!IsObrotroAuthChallenge(webException))
            {
                return null;
            }

            return Parse(webException.Response.Headers[WWW_AUTHENTICATE_HEADER], requestUri);
        }

        /// <summary>
        /// Indicates whether the WWW-Authenticate Header value corresponds to a ObrotroAuthChallenge.
        /// </summary>
        /// <returns>boolean representing whether this WWW-Authenticate string is a ObrotroAuthChallenge</returns>
        public static bool IsObrotroAuthChallenge(string challenge)
        {
            if (string.IsNullOrEmpty(challenge))
            {
                throw new ArgumentNullException("challenge");
            }

            // This is an ordinal, case-sensitive substring test. The token matches anywhere in the
            // header value, not only as the scheme name.
            return challenge.Contains(OBROTRO_AUTH_TYPE);
        }

        /// <summary>
        /// Indicates whether the WebException corresponds to ObrotroAuthChallenge or not.
        /// </summary>
        /// <param name="webException"></param>
        /// <returns></returns>
        public static bool IsObrotroAuthChallenge(WebException webException)
        {
            if (webException == null)
            {
                throw new ArgumentNullException("webException");
            }

            // Each condition guards the next one, so the order prevents dereferencing a null
            // Response or Headers.
            return (webException.Status == WebExceptionStatus.ProtocolError)
              && (webException.Response != null)
              && (webException.Response.Headers != null)
              && !string.IsNullOrEmpty(webException.Response.Headers[WWW_AUTHENTICATE_HEADER])
              && IsObrotroAuthChallenge(webException.Response.Headers[WWW_AUTHENTICATE_HEADER]);
        }

        /// <summary>
        /// Return realm from challenge
        /// </summary>
        /// <param name="challenge">Obrotro Auth challenge</param>
        public static string GetRealm(string challenge)
        {
            var challengeData = PairParser.ParsePairs(GetObrotroAuthChallenge(challenge));
            return GetValue(challengeData, RealmName);
        }

        private static string GetObrotroAuthChallenge(string challenge)
        {
            return challenge.Substring(challenge.CustomIndexOf(OBROTRO_AUTH_TYPE, StringComparison.Ordinal));
        }

        private static string GetRealm(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, RealmName);
        }

        private static string GetRequiredTokenTemplateFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, RequestTokenTemplateName);
        }

        private static string GetServiceRootHintFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, ServiceRootHintName);
        }

        private static string GetReasonFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, ReasonName);
        }

        private static List<string> GetLocationsFromChallenge(IDictionary<string, string> challengeData)
        {
            // A missing "locations" key gives null, not an empty list. An empty value gives a list
            // holding one empty string. For example, "a|b" gives ["a", "b"].
            challengeData.TryGetValue(LocationsName, out string locationValue);
            if (locationValue == null)
            {
                return null;
            }

            char[] separator = { '|' };
            return new List<string>(locationValue.Split(separator));
        }

        private static string GetValue(IDictionary<string, string> challengeData, string key)
        {
            challengeData.TryGetValue(key, out string result);
            return result;
        }
    }

    /// <summary>
    /// Provides parsing services for key="value" style pair strings
    /// e.g. in Obrotro Delivery Services "WWW-Authenticate" http 401 (Access Denied) authentication challenges.
    /// </summary>
    public static class PairParser
    {
        /// <summary>
        /// The pattern can be declared after this field because it is a const, which is fixed at
        /// compile time.
        /// </summary>
        private static Regex parsePairsRegex = new Regex(PAIR_EXTRACT_REGEX, RegexOptions.Multiline | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// Matches an optional comma, a key with no spaces, and a value in double or single quotes
        /// that ends at the first matching quote. Unquoted values are skipped. For example,
        /// ObrotroAuth reqtokentemplate="t",realm="Store" gives {reqtokentemplate: t, realm:
        /// Store}.
        /// </summary>
        private const string PAIR_EXTRACT_REGEX = @"\s*,?\s*(?<KeyName>\S+?)\s*=\s*(""(?<KeyValue>.*?)""|'(?<KeyValue>.*?)')";

        /// <summary>
        /// Parses a simple comma-separated-list of RFC 2045 "key"="value" pairs into a dictionary.
        /// See http://www.ietf.org/rfc/rfc2045.txt for RFC 2045 definition.
        /// </summary>
        /// <returns>The pair data as a <see cref="Dictionary{String, String}"/></returns>
        public static Dictionary<string, string> ParsePairs(string pairContainingString)
        {
            // Ordinal comparer, so key lookups are case-sensitive. Null or empty input gives an
            // empty dictionary.
            var dictionary = new Dictionary<string, string>(StringComparer.Ordinal);
            if (!string.IsNullOrEmpty(pairContainingString))
            {
                foreach (Match m in parsePairsRegex.Matches(pairContainingString))
                {
                    // Add throws on a duplicate key, so a challenge that repeats a key fails to
                    // parse.
                    dictionary.Add(m.Groups["KeyName"].Value, m.Groups["KeyValue"].Value);
                }
            }

            return dictionary;
        }
    }
}
