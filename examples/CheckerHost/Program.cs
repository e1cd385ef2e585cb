// Does the diagnostics host's part: loads the plug-in as a Config.IChecker, lists its checks and
// runs each by name. Check names given on the command line are run instead of the whole list.
using System;
using System.Linq;
using Config;

namespace CheckerHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            IChecker checker = new SSOnChecker.SSOnCheckerPlugin();
            var tests = checker.GetTestsInfo();
            foreach (TestInfo info in tests)
            {
                Console.WriteLine($"{info.Suite} | {info.Name} | {info.PercentOfTotalTime}%");
            }
            Console.WriteLine();
            foreach (string name in args.Length > 0 ? args : tests.Select(t => t.Name).ToArray())
            {
                TestResult result = checker.RunTest(name);
                Console.WriteLine($"{name}: {result.Code}: {result.Message}");
            }
        }
    }
}
