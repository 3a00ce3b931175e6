// Stand-in for Bentley.Exceptions.ExceptionPolicyConfiguration (EC framework): helpers of the exception policies.
using System;

namespace Bentley.Exceptions
{
    public static class ExceptionPolicyConfiguration
    {
        /// <summary>Appends the messages of the exception's inner exceptions (one a line) to the message.</summary>
        public static void AppendInnerExceptionMessage(ref string message, Exception exception)
        {
            for (var inner = exception?.InnerException; inner != null; inner = inner.InnerException)
                message += Environment.NewLine + inner.Message;
        }
    }
}
