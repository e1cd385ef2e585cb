using System;
using Config;
using Microsoft.Win32;
using SSOnChecker;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Base of the tests that read the registry: each starts and ends with the project's keys
    /// removed (the test command points Mono's registry at a fresh folder), and runs the plug-in's
    /// checks by their place in its listing.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        protected const int Installed = 0, CredentialCapture = 1, ProviderOrder = 2, SSOnRunning = 3,
            GroupPolicy = 4, RcgPolicy = 5, NsgPolicy = 6, RcgPreCheck = 7, DomainUser = 8,
            VdaCert = 9, VdaVersion = 10, VdaPolicy = 11, VdaCredDelegation = 12;

        protected const string Machine = @"HKEY_LOCAL_MACHINE\";
        protected const string SsonInstallKey = Machine + @"SOFTWARE\Obrotro\Install\SSON\";
        protected const string LockdownKey = Machine + @"SOFTWARE\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\Local Credentials\";

        private static readonly string[] MachineKeys = { @"Software\Obrotro", @"Software\Policies", @"SYSTEM\CurrentControlSet\Control\NetworkProvider" };

        static PluginTest()
        {
            // Mono's registry writes a changed key back from a timer 3 seconds later. A timer that
            // comes due while the runner unloads the domain can hang Mono, so the unload waits.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => System.Threading.Thread.Sleep(3500);
        }

        protected PluginTest()
        {
            ClearRegistry();
        }

        public void Dispose()
        {
            ClearRegistry();
            Environment.SetEnvironmentVariable("GACS_SETTINGS_FILE", null);
        }

        private static void ClearRegistry()
        {
            foreach (string key in MachineKeys)
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro", false);
        }

        protected static void Set(string key, string name, object value)
        {
            Registry.SetValue(key, name, value);
        }

        protected static void InstallSSOn()
        {
            Set(SsonInstallKey, "InstallFolder", "/opt/sso");
            Set(Machine + @"Software\Obrotro\ICA Client\SSON\", "Enable", "true");
        }

        /// <summary>
        /// Lists the checks as the host does, then runs the one at the given place.
        /// </summary>
        protected static TestResult Run(int check)
        {
            IChecker plugin = new SSOnCheckerPlugin();
            return plugin.RunTest(plugin.GetTestsInfo()[check].Name);
        }
    }
}
