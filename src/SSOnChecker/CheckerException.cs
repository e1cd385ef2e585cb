using System;

namespace SSOnChecker
{
    /// <summary>
    /// Exception raised when a check cannot be completed.
    /// </summary>
    public class CheckerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the CheckerException class.
        /// </summary>
        /// <param name="msg">Message format</param>
        /// <param name="obj">Format arguments</param>
        public CheckerException(string msg, params object[] obj)
            : base(string.Format(msg, obj))
        {
        }

        /// <summary>
        /// Returns the message of the exception.
        /// </summary>
        /// <returns>The message.</returns>
        public override string ToString()
        {
            return this.Message;
        }
    }
}
