/*
 * Runs the plug-in's checks one at a time against registry values, environment variables and
 * processes set up in each test, and asserts the result code. Checks are picked by their place in
 * the listing through the base class's constants. Run lists the checks before running one, as the
 * host does. Since every test starts from a cleared registry, the first result seen comes from
 * absent keys, and a value is then added to show the change it makes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Config;
using SSOnChecker;
using Xunit;

namespace Security.Tests
{
    public class CheckTests : PluginTest
    {
        [Fact]
        public void ListsTheFixedChecksAndASuitePerStore()
        {
            // One PNA store under the user's Sites key adds its store checks to the fixed list.
            Set(@"HKEY_CURRENT_USER\Software\Obrotro\Dazzle\Sites\main", "type", "pna");
            Set(@"HKEY_CURRENT_USER\Software\Obrotro\Dazzle\Sites\main", "name", "Main");
            Set(@"HKEY_CURRENT_USER\Software\Obrotro\Dazzle\Sites\main", "configUrl", "http://store.test/config.xml");

            var tests = new SSOnCheckerPlugin().GetTestsInfo();

            // The 13 fixed checks plus 2 for the one store give 15.
            Assert.Equal(15, tests.Count);
            // The 15 entries fall into five distinct suites, and those from place 13 on carry the
            // store name in theirs.
            Assert.Equal(5, tests.Select(t => t.Suite).Distinct().Count());
            Assert.All(tests.Skip(13), t => Assert.Contains("Main", t.Suite));
            // The time shares over all entries sum to exactly 100.
            Assert.Equal(100, tests.Sum(t => t.PercentOfTotalTime));
        }

        [Fact]
        public void RunTest_CachesResultsUntilTheNextListingAndFailsUnknownNames()
        {
            IChecker plugin = new SSOnCheckerPlugin();
            // Only the name is taken from this listing. Later RunTest calls go to the same plug-in
            // instance.
            string name = plugin.GetTestsInfo()[Installed].Name;
            Assert.Equal(ResultCode.Failed, plugin.RunTest(name).Code);

            InstallSSOn();
            // The result is still Failed after installing, because the first run's result is
            // cached and the registry is not read again.
            Assert.Equal(ResultCode.Failed, plugin.RunTest(name).Code);
            // Listing again drops the cached results, so the next run sees the new install.
            plugin.GetTestsInfo();
            Assert.Equal(ResultCode.Passed, plugin.RunTest(name).Code);

            // An unknown name gives a Failed result with the name in its message, not an
            // exception.
            TestResult unknown = plugin.RunTest("No such check");
            Assert.Equal(ResultCode.Failed, unknown.Code);
            Assert.Contains("No such check", unknown.Message);
        }

        [Fact]
        public void Installed_NeedsTheInstallFolderAndTheEnablePolicy()
        {
            // An install folder alone fails. InstallSSOn also sets Enable under the SSON key, and
            // then the check passes.
            Set(SsonInstallKey, "InstallFolder", "/opt/sso");
            Assert.Equal(ResultCode.Failed, Run(Installed).Code);
            InstallSSOn();
            Assert.Equal(ResultCode.Passed, Run(Installed).Code);
        }

        [Fact]
        public void FailedInstallBlocksTheChecksThatNeedIt()
        {
            IChecker plugin = new SSOnCheckerPlugin();
            var tests = plugin.GetTestsInfo();
            // On an empty registry the Installed check fails. Both checks that depend on it report
            // NotRun with its name in the message.
            foreach (int check in new[] { ProviderOrder, SSOnRunning })
            {
                TestResult result = plugin.RunTest(tests[check].Name);
                Assert.Equal(ResultCode.NotRun, result.Code);
                Assert.Contains(tests[Installed].Name, result.Message);
            }
        }

        [Fact]
        public void CredentialCapture_FailsOnlyWhenTurnedOff()
        {
            // With no CredentialInjectionEnabled value the check passes. Only an explicit "False"
            // fails it.
            Assert.Equal(ResultCode.Passed, Run(CredentialCapture).Code);
            Set(SsonInstallKey, "CredentialInjectionEnabled", "False");
            Assert.Equal(ResultCode.Failed, Run(CredentialCapture).Code);
        }

        [Theory]
        [InlineData("PnSson,RDPNP,LanmanWorkstation", ResultCode.Passed)]
        [InlineData("RDPNP, pnsson ,LanmanWorkstation", ResultCode.NotRun)]
        [InlineData("RDPNP,LanmanWorkstation", ResultCode.Failed)]
        public void ProviderOrder_FirstLateOrMissing(string order, ResultCode expected)
        {
            // Installed passes here, so each result below comes from the order itself. PnSson
            // first passes. A later, differently cased and padded entry gives NotRun. No entry at
            // all fails.
            InstallSSOn();
            Set(Machine + @"SYSTEM\CurrentControlSet\Control\NetworkProvider\Order", "ProviderOrder", order);
            Assert.Equal(expected, Run(ProviderOrder).Code);
        }

        [Fact]
        public void SSOnRunning_FindsTheSsonsvrProcess()
        {
            InstallSSOn();
            // No process named ssonsvr runs yet, so the check fails.
            Assert.Equal(ResultCode.Failed, Run(SSOnRunning).Code);

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // Copies sleep under the name ssonsvr so that a process with that name runs for 30
            // seconds.
            Process.Start("cp", $"/bin/sleep {folder}/ssonsvr").WaitForExit();
            using (Process ssonsvr = Process.Start(Path.Combine(folder, "ssonsvr"), "30"))
            {
                try
                {
                    Assert.Equal(ResultCode.Passed, Run(SSOnRunning).Code);
                }
                finally
                {
                    // Killed in finally so the process does not outlive a failed assertion.
                    ssonsvr.Kill();
                }
            }
        }

        [Fact]
        public void GroupPolicy_FailsWhenTheSsonOrTheLockdownPolicyIsOff()
        {
            // With neither policy value set, the check passes.
            Assert.Equal(ResultCode.Passed, Run(GroupPolicy).Code);
            Set(LockdownKey, "UseLocalUserAndPassword", "false");
            TestResult lockdown = Run(GroupPolicy);
            Assert.Equal(ResultCode.Failed, lockdown.Code);

            Set(LockdownKey, "UseLocalUserAndPassword", "true");
            Set(Machine + @"Software\Policies\Obrotro\ICA Client\SSON\", "Enable", "false");
            TestResult sson = Run(GroupPolicy);
            Assert.Equal(ResultCode.Failed, sson.Code);
            // Both cases fail with different messages, so each failure tells which policy is off.
            Assert.NotEqual(lockdown.Message, sson.Message);
        }

        [Fact]
        public void RcgPolicy_PassesWhenEnabled()
        {
            // Without the enhanced passthrough value, the check only reports NotRun.
            Assert.Equal(ResultCode.NotRun, Run(RcgPolicy).Code);
            Set(LockdownKey, "EnableEnhancedDomainPassthrough", "true");
            Assert.Equal(ResultCode.Passed, Run(RcgPolicy).Code);
        }

        [Fact]
        public void RcgPolicy_TurnsSingleSignOnFailuresIntoWarnings()
        {
            // Each single sign-on check is set up to fail here. With enhanced passthrough turned
            // on, each reports NotRun instead.
            Set(SsonInstallKey, "CredentialInjectionEnabled", "false");
            Set(LockdownKey, "UseLocalUserAndPassword", "false");
            Set(LockdownKey, "EnableEnhancedDomainPassthrough", "true");
            foreach (int check in new[] { Installed, CredentialCapture, GroupPolicy })
            {
                Assert.Equal(ResultCode.NotRun, Run(check).Code);
            }
        }

        [Fact]
        public void NsgPolicy_TakesTheGacsSettingBeforeTheGroupPolicy()
        {
            // With no Group Policy value and no settings file, the check reports NotRun.
            Assert.Equal(ResultCode.NotRun, Run(NsgPolicy).Code);
            Set(Machine + @"Software\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\NSGSSON", "Enabled", "true");
            Assert.Equal(ResultCode.Passed, Run(NsgPolicy).Code);

            string settings = Path.GetTempFileName();
            // The file-based setting of false overrides the Group Policy true set above, giving
            // NotRun again. The base class's Dispose clears the variable afterwards.
            File.WriteAllText(settings, "Authentication/singleSignOnForNetscalarGateway=false\n");
            Environment.SetEnvironmentVariable("GACS_SETTINGS_FILE", settings);
            Assert.Equal(ResultCode.NotRun, Run(NsgPolicy).Code);
        }

        [Fact]
        public void RcgPreCheck_NeedsTheCredSspPackage()
        {
            // SSPI_PACKAGES gives the package list the check sees, and the check passes when
            // CREDSSP is in it.
            Environment.SetEnvironmentVariable("SSPI_PACKAGES", "Kerberos,CREDSSP");
            Assert.Equal(ResultCode.Passed, Run(RcgPreCheck).Code);

            Environment.SetEnvironmentVariable("SSPI_PACKAGES", "Kerberos");
            TestResult result = Run(RcgPreCheck);
            Assert.Equal(ResultCode.Failed, result.Code);
            // The failure message carries the error code written as a signed decimal, which is
            // what unchecked((int)...) produces.
            Assert.Contains(unchecked((int)0x80090305).ToString(), result.Message);
        }

        [Fact]
        public void DomainUser_IsShownForInformation()
        {
            TestResult result = Run(DomainUser);
            Assert.Equal(ResultCode.NotRun, result.Code);
            Assert.EndsWith(Environment.UserDomainName + "\\" + Environment.UserName, result.Message);
        }

        [Theory]
        [InlineData(VdaCert, @"Software\Obrotro\HDX-Direct", "NSEeCertThumbprint", "8A0F3C")]
        [InlineData(VdaPolicy, @"Software\Policies\Obrotro\IcaPolicies", "RemoteCredentialGuard", 1)]
        [InlineData(VdaCredDelegation, @"Software\Policies\Microsoft\Windows\CredentialsDelegation", "AllowProtectedCreds", 1)]
        public void VdaChecks_AreSkippedOffAVdaAndFollowTheirSetting(int check, string key, string name, object value)
        {
            // Without a ProductInstalled value the machine is not taken for a VDA, and the check
            // is skipped.
            TestResult skipped = Run(check);
            Assert.Equal(ResultCode.NotRun, skipped.Code);

            // Once a VDA version is recorded, the check fails while its setting is missing and
            // passes once the setting is written.
            Set(Machine + @"SOFTWARE\Obrotro\Obrotro Virtual Desktop Agent", "ProductInstalled", "2311");
            Assert.Equal(ResultCode.Failed, Run(check).Code);
            Set(Machine + key, name, value);
            Assert.Equal(ResultCode.Passed, Run(check).Code);
        }

        [Theory]
        [InlineData("2212", ResultCode.Failed)]
        [InlineData("2308", ResultCode.Passed)]
        [InlineData("7.15.2000", ResultCode.Failed)]
        public void VdaVersion_Needs2308OrLater(string version, ResultCode expected)
        {
            // Off a VDA the check is NotRun. After that, 2212 fails, 2308 passes and the dotted
            // 7.15.2000 fails.
            Assert.Equal(ResultCode.NotRun, Run(VdaVersion).Code);
            Set(Machine + @"SOFTWARE\Obrotro\Obrotro Virtual Desktop Agent", "ProductInstalled", version);
            Assert.Equal(expected, Run(VdaVersion).Code);
        }
    }
}
