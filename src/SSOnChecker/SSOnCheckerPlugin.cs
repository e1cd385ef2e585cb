/*
 * Runs single sign-on diagnostics as named tests, grouped into fixed suites plus one suite per
 * discovered store. The constructor builds the suites once and indexes every test by name.
 * GetTestsInfo reports each test's share of the estimated run time and clears the result cache,
 * which starts a new run. RunTest(string) looks a test up, runs its prerequisite first through the
 * private overload, and caches every outcome by name so each check runs at most once per run. Most
 * checks read the registry through Dependencies.Registry; several turn a failure into
 * PassedWithIssues when RcgHelper.IsRCGEnabled reports true.
 */
using Config;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace SSOnChecker
{
    public class SSOnCheckerPlugin : IChecker
    {
        /// <summary>
        /// Built once in the constructor and never rebuilt, so stores added later are not seen by
        /// this instance. Its order fixes the report order and which test absorbs the percentage
        /// remainder.
        /// </summary>
        private readonly List<SSOnTestSuite> testSuites;

        // --------------------------------------------------------------------------
        [StructLayout(LayoutKind.Sequential)]
        private struct FILETIME
        {
            /// <summary>
            /// Together with dwHighDateTime this forms one 64-bit file time split into low and high
            /// 32-bit halves.
            /// </summary>
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }
        /// <summary>
        /// Sequential layout with Unicode strings so the fields line up with the native
        /// wide-character find-data structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WIN32_FIND_DATA
        {
            public UInt32 dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public UInt32 nFileSizeHigh;
            public UInt32 nFileSizeLow;
            public UInt32 dwReserved0;
            public UInt32 dwReserved1;
            /// <summary>
            /// ByValTStr with SizeConst 260 marshals an inline buffer of 260 UTF-16 characters
            /// rather than a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }
        // do a FindFirstFile on the filename
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindFirstFile(string lpFileName,
                       out WIN32_FIND_DATA lpFindFileData);
        // Gets the next file matching the pattern
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int FindNextFile(IntPtr hFindFile,
          out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll")]
        static extern bool FindClose(IntPtr hFindFile);
        // ------------------------------------------------------------------------------

        public SSOnCheckerPlugin() {
            // The suites must exist before the index loop below reads them; store discovery also
            // happens here, during construction.
            this.testSuites = ListTestSuites();

            // Build index
            foreach (var suite in this.testSuites)
            {
                foreach(var test in suite.Tests)
                {
                    // Indexer assignment means a later test with the same name replaces an earlier
                    // one in the index, while both stay in testSuites.
                    this.nameToTestDict[test.Name] = test;
                }
            }
        }

        /// <summary>
        /// Turns the params array into a List so the static suites can be appended to the store
        /// suites' list.
        /// </summary>
        private static List<SSOnTestSuite> TestSuitesList(params SSOnTestSuite[] suites)
        {
            return new List<SSOnTestSuite>(suites);
        }

        private static List<SSOnTestSuite> ListTestSuites()
        {

            // Used as the prerequisite for the provider registration and running-process tests, so
            // those become Blocked if the install check fails or is blocked.
            string installTestCaseName = Strings.Test_InstalledWithSSOn;

            // Thirteen static tests, each estimated at 100 ms. The RCG pre-check depends on the
            // RCG policy test, which returns only Passed or PassedWithIssues, so it orders the two
            // but does not block the pre-check.
            var staticTestSuites = TestSuitesList(
                new SSOnTestSuite(Strings.Suite_SSOnInstall,
                    new (Strings.Test_InstalledWithSSOn, CheckSSOnInstalled, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_LogonCredentialCapture,  CheckCredentialCapture, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_NetworkProviderRegistration, installTestCaseName, CheckPnSSOnRegistered, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_SSOnRunning, installTestCaseName, CheckIsSSOnRunning, TimeSpan.FromMilliseconds(100))
                ),
                new SSOnTestSuite(Strings.Suite_Policy,
                    new (Strings.Test_GroupPolicy, CheckSSOnGPO, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_RcgGroupPolicy, CheckRCGPolicyEnabled, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_NsgGroupPolicy, CheckNsgSsonPolicyEnabled, TimeSpan.FromMilliseconds(100))
                ),
                new SSOnTestSuite(Strings.Suit_SystemSupport,
                   new (Strings.Test_RcgPreCheck, Strings.Test_RcgGroupPolicy, CheckRCGAcquireCredHandle, TimeSpan.FromMilliseconds(100)),
                   new (Strings.Test_DomainUserName, PrintCurrentDomainUser, TimeSpan.FromMilliseconds(100))
                ),
                new SSOnTestSuite(Strings.Suit_VdaRcgSupport,
                    new (Strings.Test_RcgCertOnVda, CheckRCGCertAvaialbleOnVda, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_RcgVdaVersion, CheckVdaVersionIsValid, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_RcgVdaPolicy, CheckRCGPolicyEnabledOnVda, TimeSpan.FromMilliseconds(100)),
                    new (Strings.Test_RcgCredDelegationOnVda, CheckIfCredDelegrationAllowedOnVda, TimeSpan.FromMilliseconds(100))
                )
            );

            // Names come back de-duplicated, so each store suite gets a distinct title.
            var stores = StoreDiscovery.GetStoresWithUniqueNames();
            List<SSOnTestSuite> storeTestSuites = new List<SSOnTestSuite>();

            foreach (IStore store in stores) {
                // Name plus URL goes into each test name, so tests for different stores get
                // different index keys.
                string storeDetails = $"{store.Name} ({store.Url})"; 
                // Each lambda captures the foreach variable, which is fresh per iteration in C#,
                // so each test checks its own store. The server auth test is estimated at 1000 ms
                // because it makes HTTP requests.
                storeTestSuites.Add(new SSOnTestSuite(String.Format(Strings.Suite_StoreConfig_0, store.Name),
                    new (
                        String.Format(Strings.Test_StoreInternetSettings_0, storeDetails),
                        () => CheckLocalInternetAutomaticLogonSettingsForStore(store),
                        TimeSpan.FromMilliseconds(100)),
                    new (
                        String.Format(Strings.Test_StoreAuthMethod_0, storeDetails),
                        () => CheckServerDomainPassthroughSettingsForStore(store),
                        TimeSpan.FromMilliseconds(1000))
            ));

            }
            // Static suites come first, so result[0] in GetTestsInfo is always the install test.
            List<SSOnTestSuite> allTestSuites = new List<SSOnTestSuite>();
            allTestSuites.AddRange(staticTestSuites);
            allTestSuites.AddRange(storeTestSuites);
            return allTestSuites;
        }

        public List<TestInfo> GetTestsInfo()
        {
            // Dropping cached results makes later RunTest calls execute checks again instead of
            // replaying the previous run.
            resultCache.Clear();
            // The static suites always contribute 1300 ms, so this total is never zero and the
            // division below is defined.
            TimeSpan totalDuration = TimeSpan.Zero;
            foreach (SSOnTestSuite suite in this.testSuites)
            {
                foreach (SSOnTestCase test in suite.Tests)
                {
                    totalDuration += test.EstimatedDuration;
                }
            }

            List<TestInfo> result = new List<TestInfo>();
            foreach (SSOnTestSuite suite in this.testSuites)
            {
                foreach(SSOnTestCase test in suite.Tests)
                {
                    TestInfo info = new TestInfo();
                    info.Name = test.Name;
                    info.Suite = suite.Name;
                    // The int cast truncates. With one store the total is 2400 ms: a 100 ms test
                    // gets 100*100/2400 = 4.17, so 4, and the 1000 ms test gets 41.
                    info.PercentOfTotalTime = (int)(test.EstimatedDuration.TotalMilliseconds * 100 / totalDuration.TotalMilliseconds);
                    result.Add(info);
                }
            }

            // Estimated percentage might not add up to 100 percent, adjust values if needed
            if (result.Count > 0)
            {
                int sum = 0;
                foreach (TestInfo info in result)
                {
                    sum += info.PercentOfTotalTime;
                }
                int first = result[0].PercentOfTotalTime;
                // The truncation loss goes to the first test. In the one-store example, 14 tests
                // at 4 plus 41 sum to 97, so the first test becomes 100 - 97 + 4 = 7.
                result[0].PercentOfTotalTime = 100 - sum + first;
            }
            return result;
        }

        /// <summary>
        /// Filled by the constructor; maps a test name to its test case for RunTest and for
        /// prerequisite lookup.
        /// </summary>
        private readonly Dictionary<string, SSOnTestCase> nameToTestDict = new Dictionary<string, SSOnTestCase>();
        /// <summary>
        /// Holds each test's result, including Blocked ones, until the next GetTestsInfo call.
        /// </summary>
        private readonly Dictionary<string, SSOnTestResult> resultCache = new Dictionary<string, SSOnTestResult>();

        public TestResult RunTest(string testName)
        {
            // A name missing from the index produces a Failed result that quotes the requested
            // name.
            SSOnTestCase? test = Utils.GetValueOrDefault(this.nameToTestDict, testName);
            if (test == null)
            {
                // Not currently hit
                return new TestResult()
                {
                    Message = String.Format(Strings.Error_UnknownTest_0, testName),
                    Code = ResultCode.Failed
                };
            }

            SSOnTestResult innerResult = RunTest(test);
            // StatusToCode maps Blocked and PassedWithIssues to NotRun, so only Passed and Failed
            // reach the caller as such.
            return new TestResult() { Code = SSOnTestResult.StatusToCode(innerResult.Status), Message = innerResult.Message };
        }

        private SSOnTestResult RunTest(SSOnTestCase test)
        {
            // A cache hit returns the earlier result, so a prerequisite shared by several tests
            // executes only once per run.
            SSOnTestResult? cachedResult = Utils.GetValueOrDefault(this.resultCache, test.Name);
            if (cachedResult != null)
            {
                return cachedResult;
            }

            // Setting the final result for a test is run is delayed until all prerequisite tests (if any) have been checks
            // to enable detecting a blocked scenario.
            if (test.PrerequisiteTestCase != null)
            {
                SSOnTestCase? prereqTestCase = Utils.GetValueOrDefault(this.nameToTestDict, test.PrerequisiteTestCase);
                // Recursion lets prerequisites have their own prerequisites; the cache is filled
                // before each return.
                SSOnTestResult prereqResult = RunTest(prereqTestCase);

                // Do not run dependencies of a blocker and immediately give up.
                // Note this will cause a stack overflow if we don't guard against infinite loops. Could use a function-local
                // "already checked" value to guard against that instead, but using saved values is better anyway.
                if (prereqResult.Status == SSOnTestStatus.Failed || prereqResult.Status == SSOnTestStatus.Blocked)
                {
                    // Blocked is cached under the dependent's own name, so a test whose
                    // prerequisite is blocked is blocked too, and the message names the
                    // prerequisite to fix first.
                    SSOnTestResult blocked = SSOnTestResult.Blocked(String.Format(Strings.Detail_ResolveBlocker_0, prereqTestCase.Name));
                    this.resultCache[test.Name] = blocked;
                    return blocked;
                }
            }
            // An exception from Execute leaves the caller without a cache entry, so the next call
            // runs the check again.
            SSOnTestResult testResult = test.Execute();
            this.resultCache[test.Name] = testResult;
            return testResult;
        }

        /// <summary>
        /// Any exception, such as a network or TLS failure, becomes Failed with the unreachable
        /// message rather than reaching RunTest.
        /// </summary>
        private static SSOnTestResult CheckServerDomainPassthroughSettingsForStore(IStore store)
        {
            try
            {
                // For a StorefrontStore this runs HTTP discovery once and passes only if
                // "integratedwindows" is among the offered protocols.
                if (!store.IsPassthroughEnabledOnServer())
                {
                    return SSOnTestResult.Failed(Strings.Detail_StoreAuthPassthroughRequired);
                }
                return SSOnTestResult.Passed(Strings.Detail_StoreAuthAllowsPassthrough);
            }
            catch
            {
                // Could not check. Server unreachable, invalid SSL configuration etc. 
                return SSOnTestResult.Failed(Strings.Detail_StoreUnreachable);
            }
        }

        /// <summary>
        /// Checks the machine's own automatic-logon settings for the store URL rather than the
        /// server.
        /// </summary>
        private static SSOnTestResult CheckLocalInternetAutomaticLogonSettingsForStore(IStore store)
        {
            try
            {
                // An exception here yields PassedWithIssues, so the remaining tests still run.
                if (!store.IsPassthroughAllowed())
                {
                    return SSOnTestResult.Failed(Strings.Detail_InternetSettingsAutoLogonDisabled);
                }
                return SSOnTestResult.Passed(Strings.Detail_InternetSettingsAutoLogonEnabled);
            }
            catch
            {
                // Failure to set registry key (causing an exception) should not happen. Not blocking for the user through, with rest of tests running.
                return SSOnTestResult.PassedWithIssues(Strings.Detail_InternetSettingsAutoLogonWarning);
            }
        }

        /// <summary>
        /// Passing needs both a non-empty InstallFolder and an Enable value of "true". Enable
        /// defaults to false, so a missing value counts as not installed. Both failures report the
        /// same message.
        /// </summary>
        private static SSOnTestResult CheckSSOnInstalled()
        {
            if (String.IsNullOrEmpty(Dependencies.Registry.GetValueOrEmptyString(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\Install\SSON\", "InstallFolder")))
            {
                // With RCG enabled this is only a warning, and because PassedWithIssues is neither
                // Failed nor Blocked, the dependent tests still run.
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(Strings.Detail_SSOnNotInstalled);
                }
                return SSOnTestResult.Failed(Strings.Detail_SSOnNotInstalled);
            }
            else if (!Dependencies.Registry.ReadPolicy(@"HKEY_LOCAL_MACHINE\Software\Obrotro\ICA Client\SSON\", "Enable", false))
            {
                // Same downgrade as above: an Enable value other than "true" is only a warning
                // when RCG is enabled.
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(Strings.Detail_SSOnNotInstalled);
                }
                return SSOnTestResult.Failed(Strings.Detail_SSOnNotInstalled);
            }
            return SSOnTestResult.Passed(Strings.Detail_SSOnInstalled);
        }

        /// <summary>
        /// Defaults to true, so a missing value or any text other than "false" (in any case)
        /// passes; only an explicit false fails.
        /// </summary>
        private static SSOnTestResult CheckCredentialCapture()
        {
            if (!Dependencies.Registry.ReadPolicy(@"HKEY_LOCAL_MACHINE\SOFTWARE\Obrotro\Install\SSON\", "CredentialInjectionEnabled", true))
            {
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_CredCaptureDisabled, BrandingHelper.BrandingHelper.BrandName));
                }
                return SSOnTestResult.Failed(String.Format(Strings.Detail_CredCaptureDisabled, BrandingHelper.BrandingHelper.BrandName));
            }
            return SSOnTestResult.Passed(String.Format(Strings.Detail_CredCaptureEnabled, BrandingHelper.BrandingHelper.BrandName));
        }

        /// <summary>
        /// Both policies default to true; the first one explicitly set to false decides the result
        /// and its message.
        /// </summary>
        private static SSOnTestResult CheckSSOnGPO()
        {
            if (!Dependencies.Registry.ReadPolicy(@"HKEY_LOCAL_MACHINE\Software\Policies\Obrotro\ICA Client\SSON\", "Enable", true))
            {
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_GroupPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
                }
                return SSOnTestResult.Failed(String.Format(Strings.Detail_GroupPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
            }
            if (!Dependencies.Registry.ReadPolicy(@"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\Local Credentials\", "UseLocalUserAndPassword", true))
            {
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_LockdownPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
                }
                return SSOnTestResult.Failed(String.Format(Strings.Detail_LockdownPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
            }
            return SSOnTestResult.Passed(Strings.Detail_GroupPolicyEnabled);
        }

        /// <summary>
        /// Parses the comma-separated provider list, trimming and lowercasing each entry. "RDPNP,
        /// PnSSON ,LanmanWorkstation" becomes rdpnp, pnsson, lanmanworkstation: found but not
        /// first, so PassedWithIssues.
        /// </summary>
        private static SSOnTestResult CheckPnSSOnRegistered()
        {
            string orderString = Dependencies.Registry.GetValueOrEmptyString(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\NetworkProvider\Order\", "ProviderOrder");
            string[] split = orderString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> order = new List<string>();
            foreach (string item in split)
            {
                order.Add(item.Trim().ToLowerInvariant());
            }
            // A missing or empty ProviderOrder yields an empty list and lands here.
            if (!order.Contains("pnsson"))
            {
                if (RcgHelper.IsRCGEnabled())
                {
                    return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_NetworkProviderNotRegistered, BrandingHelper.BrandingHelper.BrandName));
                }
                return SSOnTestResult.Failed(String.Format(Strings.Detail_NetworkProviderNotRegistered, BrandingHelper.BrandingHelper.BrandName));
            }
            // Reaching this line means the list holds "pnsson", so it is not empty; passing needs
            // pnsson in the first position.
            if (order.Count > 0 && order[0] != "pnsson")
            {
                return SSOnTestResult.PassedWithIssues(Strings.Detail_NetworkProviderLateRegistered);
            }
            return SSOnTestResult.Passed(Strings.Detail_NetworkProviderFirstRegistered);
        }

        /// <summary>
        /// RCG being disabled is only a warning here, never a failure, which is why it does not
        /// block the RCG pre-check.
        /// </summary>
        private static SSOnTestResult CheckRCGPolicyEnabled()
        {
            if (!RcgHelper.IsRCGEnabled())
            {
                return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_RcgGroupPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
            }
            return SSOnTestResult.Passed(Strings.Detail_RcgGroupPolicyEnabled);
        }
        private static SSOnTestResult CheckRCGAcquireCredHandle()
        {
            // The status is compared with RcgHelper.SEC_E_OK; any other value is written into the
            // failure message so the code can be looked up.
            int status = RcgHelper.CheckRcgCredHandleFlow();
            if (status != RcgHelper.SEC_E_OK)
            {
                return SSOnTestResult.Failed(String.Format(Strings.Detail_RcgPreCheckFailed, status));
            }
            return SSOnTestResult.Passed(Strings.Detail_RcgPreCheckPassed);
        }

        private static SSOnTestResult PrintCurrentDomainUser()
        {
            if (String.IsNullOrWhiteSpace(Environment.UserDomainName))
            {
                return SSOnTestResult.PassedWithIssues(Strings.Detail_CurrentDomainUserNotFound);
            }
            return SSOnTestResult.PassedWithIssues(Strings.Detail_CurrentDomainUserFound + Environment.UserDomainName + '\\' + Environment.UserName);
        }

        private static SSOnTestResult CheckNsgSsonPolicyEnabled()
        {
            if (!RcgHelper.IsNsgPolicyEnabled())
            {
                return SSOnTestResult.PassedWithIssues(String.Format(Strings.Detail_NsgGroupPolicyDisabled, BrandingHelper.BrandingHelper.BrandName));
            }
            return SSOnTestResult.Passed(Strings.Detail_NsgGroupPolicyEnabled);
        }

        /// <summary>
        /// This and the three VDA tests below check only on a VDA machine; elsewhere they return a
        /// skip message as PassedWithIssues, reported as NotRun.
        /// </summary>
        private static SSOnTestResult CheckRCGCertAvaialbleOnVda()
        {
            if (RcgHelper.IsVdaMachine())
            {
                if (RcgHelper.IsVdaRCGCertAvailable())
                {
                    return SSOnTestResult.Passed(Strings.Detail_RcgCertFoundOnVda);
                }
                return SSOnTestResult.Failed(Strings.Detail_RcgCertNotFoundOnVda);
            }
            return SSOnTestResult.PassedWithIssues(Strings.Detail_SkipVdaTestsOnClient);
        }

        /// <summary>
        /// Fails only on a VDA machine whose version RcgHelper reports as unsupported for RCG.
        /// </summary>
        private static SSOnTestResult CheckVdaVersionIsValid()
        {
            if (RcgHelper.IsVdaMachine())
            {
                if (RcgHelper.IsVdaVersionValid())
                {
                    return SSOnTestResult.Passed(Strings.Detail_VdaVersionSupportedForRCG);
                }
                return SSOnTestResult.Failed(Strings.Detail_VdaVersionNotSupportedForRCG);
            }
            return SSOnTestResult.PassedWithIssues(Strings.Detail_SkipVdaTestsOnClient);
        }

        /// <summary>
        /// On a VDA machine, the RCG policy must be enabled there to pass.
        /// </summary>
        private static SSOnTestResult CheckRCGPolicyEnabledOnVda()
        {
            if (RcgHelper.IsVdaMachine())
            {
                if (RcgHelper.IsVdaRCGPOlicyEnabled())
                {
                    return SSOnTestResult.Passed(Strings.Detail_VdaRcgPolicyEnabled);
                }
                return SSOnTestResult.Failed(Strings.Detail_VdaRcgPolicyDisabled);
            }
            return SSOnTestResult.PassedWithIssues(Strings.Detail_SkipVdaTestsOnClient);
        }

        /// <summary>
        /// On a VDA machine, credential delegation must be allowed there to pass.
        /// </summary>
        private static SSOnTestResult CheckIfCredDelegrationAllowedOnVda()
        {
            if (RcgHelper.IsVdaMachine())
            {
                if (RcgHelper.IsVdaRcgCredDelegationAllowed())
                {
                    return SSOnTestResult.Passed(Strings.Detail_VdaCredDelegationAllowed);
                }
                return SSOnTestResult.Failed(Strings.Detail_VdaCredDelegationNotAllowed);
            }
            return SSOnTestResult.PassedWithIssues(Strings.Detail_SkipVdaTestsOnClient);
        }

        private static SSOnTestResult CheckIsSSOnRunning()
        {
            // Process names are matched without the ".exe" extension.
            Process[] ssonProcesses = Process.GetProcessesByName("ssonsvr");
            int currSessionId = Process.GetCurrentProcess().SessionId;
            foreach (Process process in ssonProcesses)
            {
                // Only a process in the checker's own session counts; an instance in another
                // user's session does not satisfy the test.
                if (process.SessionId == currSessionId)
                {
                    return SSOnTestResult.Passed(Strings.Detail_SSonSvrRunning);
                }
            }
            return SSOnTestResult.Failed(String.Format(Strings.Detail_SSonSvrNotRunning, "Obrotro"));
        }
    }

}
