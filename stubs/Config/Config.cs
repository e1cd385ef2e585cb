// Stand-in for the diagnostics host's contract (namespace Config): only the types and members
// that the plug-in uses. The host itself is not part of this project.
using System.Collections.Generic;

namespace Config
{
    /// <summary>
    /// A plug-in that the host lists checks from and runs them by name.
    /// </summary>
    public interface IChecker
    {
        List<TestInfo> GetTestsInfo();
        TestResult RunTest(string testName);
    }

    public class TestInfo
    {
        public string Name;
        public string Suite;
        public int PercentOfTotalTime;
    }

    public class TestResult
    {
        public ResultCode Code;
        public string Message;
    }

    public enum ResultCode
    {
        NotRun,
        Passed,
        Failed
    }
}
