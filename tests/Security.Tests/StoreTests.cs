/*
 * Tests store discovery from the registry and the two per-store checks that follow the fixed ones
 * in the listing. Stores are written under the Sites key of either hive. The authentication check
 * runs against the StoreServer program, started with mono on a free loopback port, so it makes a
 * real HTTP exchange. The base class clears the Sites keys between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Config;
using Microsoft.Win32;
using SSOnChecker;
using Xunit;

namespace Security.Tests
{
    public class StoreTests : PluginTest
    {
        /// <summary>
        /// The places of a single store's two checks, right after the 13 fixed ones.
        /// </summary>
        private const int InternetSettings = 13, AuthMethods = 14;
        private const string Sites = @"Software\Obrotro\Dazzle\Sites\";

        private static void AddStore(RegistryKey hive, string key, string type, string name, string url)
        {
            using (RegistryKey store = hive.CreateSubKey(Sites + key))
            {
                store.SetValue("type", type);
                store.SetValue("name", name);
                // PNA stores keep their address as configUrl and all others as resourcesUrl.
                store.SetValue(type == "pna" ? "configUrl" : "resourcesUrl", url);
            }
        }

        /// <summary>
        /// Registers one user store and runs one of its two checks through the plug-in.
        /// </summary>
        private static TestResult RunStoreCheck(int check, string type, string url)
        {
            AddStore(Registry.CurrentUser, "store", type, "Store", url);
            return Run(check);
        }

        private static int FreePort()
        {
            // Port 0 asks the system for a free port, which is read back and released so the
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs the store authentication check against the store server stand-in, started on a
        /// free loopback port with the given logon methods.
        /// </summary>
        private static TestResult RunAuthMethodsCheck(string type, string path, string methods)
        {
            int port = FreePort();
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StoreServer.exe");
            // Standard output is redirected so that the server's first line can be awaited.
            var start = new ProcessStartInfo("mono", $"\"{server}\" {port} {methods}") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                try
                {
                    // Blocks until the server prints its listening line, so the check cannot run
                    // before the listener is up.
                    process.StandardOutput.ReadLine();
                    return RunStoreCheck(AuthMethods, type, $"http://localhost:{port}/{path}");
                }
                finally
                {
                    // The server loops forever, so it is killed whatever the outcome.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void Discovery_NumbersDuplicateNamesAndSkipsBadStores()
        {
            AddStore(Registry.CurrentUser, "user", "ds", "A", "http://user.test/");
            // The three stores named A across both hives become A, A (1) and A (2). The store of
            // unknown type web and the one with an unparsable URL are left out.
            AddStore(Registry.LocalMachine, "machine1", "pna", "A", "http://machine1.test/");
            AddStore(Registry.LocalMachine, "machine2", "ds", "A", "http://machine2.test/");
            AddStore(Registry.LocalMachine, "unknownType", "web", "B", "http://web.test/");
            AddStore(Registry.LocalMachine, "badUrl", "ds", "C", "not a url");

            var stores = StoreDiscovery.GetStoresWithUniqueNames();

            Assert.Equal(new[] { "A", "A (1)", "A (2)" }, stores.Select(s => s.Name).OrderBy(n => n));
            // The user store keeps the plain name.
            Assert.Equal("A", stores.Single(s => s.Url.Host == "user.test").Name);
        }

        [Fact]
        public void InternetSettings_AllowAutomaticLogonOnlyForIntranetHosts()
        {
            Assert.Equal(ResultCode.Passed, RunStoreCheck(InternetSettings, "ds", "http://localhost/Store/resources").Code);
            Assert.Equal(ResultCode.Failed, RunStoreCheck(InternetSettings, "ds", "http://127.0.0.1/Store/resources").Code);
        }

        [Fact]
        public void AuthMethods_PnaStoreNeedsSson()
        {
            // The LogonMethod list in config.xml must include sson.
            Assert.Equal(ResultCode.Passed, RunAuthMethodsCheck("pna", "PNAgent/config.xml", "explicit,sson").Code);
            Assert.Equal(ResultCode.Failed, RunAuthMethodsCheck("pna", "PNAgent/config.xml", "explicit").Code);
        }

        [Fact]
        public void AuthMethods_StorefrontAnswersTheChallengeAndNeedsIntegratedWindows()
        {
            // The 401 challenge is answered with a request token POST, and the 300 choices must
            // include IntegratedWindows. With anonymous, the server answers 200 without a
            // challenge, which also fails.
            Assert.Equal(ResultCode.Passed, RunAuthMethodsCheck("ds", "Store/resources", "ExplicitForms,IntegratedWindows").Code);
            Assert.Equal(ResultCode.Failed, RunAuthMethodsCheck("ds", "Store/resources", "ExplicitForms").Code);
            Assert.Equal(ResultCode.Failed, RunAuthMethodsCheck("ds", "Store/resources", "anonymous").Code);
        }

        [Fact]
        public void AuthMethods_UnreachableStoreFails()
        {
            // A free port with nothing listening makes a store that cannot be reached.
            TestResult down = RunStoreCheck(AuthMethods, "ds", $"http://127.0.0.1:{FreePort()}/Store/resources");
            Assert.Equal(ResultCode.Failed, down.Code);
            Assert.Contains("could not be reached", down.Message);
            // HttpRequest.GetResponse lets the WebException through to its caller.
            var request = new SSOnChecker.Http.HttpRequest { Url = new Uri($"http://127.0.0.1:{FreePort()}/") };
            Assert.Throws<WebException>(() => request.GetResponse());
        }

        [Fact]
        public void ConfigXml_IsReadWithoutItsDtd()
        {
            const string Methods = "<PNAgent_Configuration><Logon><LogonMethod>{0}</LogonMethod></Logon></PNAgent_Configuration>";
            // An external DTD reference is ignored and the node is still read, while an inline
            // entity declaration makes parsing throw XmlException.
            Assert.Equal(new[] { "sson" }, Utils.GetNodesFromXml("<!DOCTYPE PNAgent_Configuration SYSTEM \"PNAgent.dtd\">" + string.Format(Methods, "sson"), "//LogonMethod"));
            Assert.Throws<System.Xml.XmlException>(() => Utils.GetNodesFromXml("<!DOCTYPE PNAgent_Configuration [<!ENTITY m \"sson\">]>" + string.Format(Methods, "&m;"), "//LogonMethod"));
        }
    }
}
