using System;
using System.Collections.Generic;
using Config;


namespace SSOnChecker
{
    // Pass by reference to allow adding tests via initialiser lists. "Params" allows passing any number of arguments
    internal class SSOnTestSuite
    {
        public string Name;
        public IEnumerable<SSOnTestCase> Tests ;

        /// <summary>
        /// The tests are stored in the order given, and that order is the order they are listed to
        /// the host.
        /// </summary>
        public SSOnTestSuite(string name, params SSOnTestCase[] tests) {
            this.Name = name;
            this.Tests = tests;
        }
    }

    // Passing in a delegate, to support closures. If this turns out to be too expensive then this should be changed to 
    // take an abstract class base instead.
    internal class SSOnTestCase {
        /// <summary>
        /// The name is also the lookup key for running, caching and prerequisites, so it must be
        /// unique across all suites.
        /// </summary>
        public string Name;
        /// <summary>
        /// Name of a test that must not have failed or been blocked before this one runs; null
        /// means no prerequisite.
        /// </summary>
        public string? PrerequisiteTestCase;

        public Func<SSOnTestResult> Execute;
        /// <summary>
        /// Only used to split the progress bar into percentages; it has no effect on execution.
        /// </summary>
        public TimeSpan EstimatedDuration;

        public SSOnTestCase(string name, Func<SSOnTestResult> execute, TimeSpan estimatedDuration) : this(name, null, execute, estimatedDuration) {
        }

        public SSOnTestCase(string name, string? prerequisiteTestCase, Func<SSOnTestResult> execute, TimeSpan estimatedDuration)
        {
            this.Name = name;
            this.PrerequisiteTestCase = prerequisiteTestCase;
            this.Execute = execute;
            this.EstimatedDuration = estimatedDuration;
        }
    }

    // Similar to SSOnError, but prescribes an outcome and explains the cause - macro wants it this way to have test-type results.
    internal class SSOnTestResult
    {
        public SSOnTestStatus Status;
        public string Message;

        private SSOnTestResult(SSOnTestStatus status, string message)
        {
            this.Status = status;
            this.Message = message;
        }

        /// <summary>
        /// Used when a prerequisite failed or was itself blocked, so this test was never executed.
        /// </summary>
        public static SSOnTestResult Blocked(string message)
        {
            return new SSOnTestResult(SSOnTestStatus.Blocked, message);
        }

        public static SSOnTestResult Passed(string message)
        {
            return new SSOnTestResult(SSOnTestStatus.Passed, message);
        }

        public static SSOnTestResult PassedWithIssues(string message)
        {
            return new SSOnTestResult(SSOnTestStatus.PassedWithIssues, message);
        }

        public static SSOnTestResult Failed(string message)
        {
            return new SSOnTestResult(SSOnTestStatus.Failed, message);
        }

        // Help translate between the prescribed status enum and the code enum used for Macro tests.
        public static ResultCode StatusToCode(SSOnTestStatus status)
        {
            // Could raise an exception on "can't/doesn't happen"
            switch (status)
            {
                case SSOnTestStatus.NotRun:
                case SSOnTestStatus.Blocked:
                    return ResultCode.NotRun;
                case SSOnTestStatus.Passed:
                    return ResultCode.Passed;
                case SSOnTestStatus.PassedWithIssues:
                    return ResultCode.NotRun;       // Maps into "not run" instead of passed/failed, per MACRO doc
                case SSOnTestStatus.Failed:
                    return ResultCode.Failed;
                default:
                    return ResultCode.NotRun; // Implies approximate handling iff the enum is expanded and missing here. Can't use suitable return value to report error here.
                                              // A status that isn't implemented in this function should cause a test failure to be obvious at runtime, or at the latest code review
            }
        }
    }
}
