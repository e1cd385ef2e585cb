/*
 * Covers the parsing helpers that touch no registry. These are the WWW-Authenticate challenge
 * parser, fed a header string or a WebException, the quoted pair parser, the string extensions
 * that take a comparison, and RegistryPair's equality and hashing.
 */
using System;
using System.Net;
using Microsoft.Win32;
using Obrotro.DeliveryServices.ClientAuth;
using Shared;
using SSOnChecker;
using Xunit;

namespace Security.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// Passed in as the request URI and expected back unchanged on the parsed challenge.
        /// </summary>
        private static readonly Uri Store = new Uri("http://store.test/Store/resources");

        /// <summary>
        /// A response that carries only headers, for a WebException.
        /// </summary>
        private sealed class HeaderResponse : WebResponse
        {
            /// <summary>
            /// Only Headers is overridden, and the parser reads WWW-Authenticate from it.
            /// </summary>
            private readonly WebHeaderCollection headers = new WebHeaderCollection();

            public HeaderResponse(string authenticate)
            {
                headers["WWW-Authenticate"] = authenticate;
            }

            public override WebHeaderCollection Headers => headers;
        }

        [Fact]
        public void Challenge_ParsesEveryPairOfTheHeader()
        {
            // The locations value splits on '|' into two URLs. The reason pair shows that single
            // quotes are accepted as well as double ones.
            var challenge = ObrotroAuthChallenge.Parse(
                "ObrotroAuth realm=\"Store\", reqtokentemplate=\"http://t.test/\", serviceroot-hint=\"http://store.test/\", locations=\"http://a.test/token|http://b.test/token\", reason='expired'",
                Store);

            Assert.Equal("Store", challenge.Realm);
            Assert.Equal("http://t.test/", challenge.RequiredTokenTemplate);
            Assert.Equal("http://store.test/", challenge.ServiceRootHint);
            Assert.Equal(new[] { "http://a.test/token", "http://b.test/token" }, challenge.Locations);
            Assert.Equal("expired", challenge.Reason);
            Assert.Equal(Store, challenge.RequestUri);
        }

        [Fact]
        public void Challenge_RecognisesOnlyObrotroAuth()
        {
            Assert.Null(ObrotroAuthChallenge.Parse("Negotiate realm=\"x\"", Store));
            Assert.False(ObrotroAuthChallenge.IsObrotroAuthChallenge("Basic realm=\"x\""));
            // An empty header throws ArgumentNullException, where a header with another scheme
            // gives null.
            Assert.Throws<ArgumentNullException>(() => ObrotroAuthChallenge.Parse("", Store));
            // GetRealm skips the Basic challenge and returns the realm of the ObrotroAuth
            // challenge in the same header.
            Assert.Equal("Store", ObrotroAuthChallenge.GetRealm("Basic realm=\"other\", ObrotroAuth realm=\"Store\""));
        }

        [Fact]
        public void Challenge_ParsesFromAProtocolErrorOnly()
        {
            var response = new HeaderResponse("ObrotroAuth realm=\"Store\"");
            var protocolError = new WebException("401", null, WebExceptionStatus.ProtocolError, response);
            // The response is the same in both exceptions. Only the ProtocolError status is
            // parsed, so the timeout yields null.
            var timeout = new WebException("timeout", null, WebExceptionStatus.Timeout, response);

            Assert.Equal("Store", ObrotroAuthChallenge.Parse(protocolError, Store).Realm);
            Assert.Null(ObrotroAuthChallenge.Parse(timeout, Store));
        }

        [Fact]
        public void PairParser_ReadsQuotedPairsOnly()
        {
            // The unquoted c=3 is dropped. The quotes around d's value keep its comma and equals
            // sign inside the value.
            var pairs = PairParser.ParsePairs("a=\"1\", b='2', c=3, d=\"x, y=z\"");

            Assert.Equal(new[] { "a", "b", "d" }, pairs.Keys);
            Assert.Equal("x, y=z", pairs["d"]);
            Assert.Empty(PairParser.ParsePairs(null));
            // A repeated key throws ArgumentException.
            Assert.Throws<ArgumentException>(() => PairParser.ParsePairs("a=\"1\", a=\"2\""));
        }

        [Fact]
        public void Extensions_CompareAsAsked()
        {
            // Index 2 is found only with a case-insensitive comparison. The default overload is
            // case-sensitive and gives -1.
            Assert.Equal(2, "abC".CustomIndexOf('c', StringComparison.OrdinalIgnoreCase));
            Assert.Equal(-1, "abC".CustomIndexOf('c'));
            Assert.True("abC".CustomContains("BC", StringComparison.OrdinalIgnoreCase));
            Assert.False("abC".CustomContains('c'));
            // Equal strings built in different ways must give the same persistent hash code.
            Assert.Equal("Sites\\A".GetPersistentHashCode(), ("Sites\\" + "A").GetPersistentHashCode());
        }

        [Fact]
        public void RegistryPair_EqualsOnHiveAndKey()
        {
            var pair = new RegistryPair(Registry.CurrentUser, "Sites\\A");

            Assert.Equal(pair, new RegistryPair(Registry.CurrentUser, "Sites\\A"));
            // Hash codes match across hives, so the hash depends only on the key, while equality
            // also compares the hive.
            Assert.Equal(pair.GetHashCode(), new RegistryPair(Registry.LocalMachine, "Sites\\A").GetHashCode());
            Assert.NotEqual(pair, new RegistryPair(Registry.LocalMachine, "Sites\\A"));
        }
    }
}
