// Stand-in for Bentley.Exceptions.HandlingPolicy (EC framework): the policy applied to an exception that was caught
// and is not thrown on; it reports it on the error stream.
using System;

namespace Bentley.Exceptions
{
    public static class HandlingPolicy
    {
        /// <summary>Reports the exception with what was being done when it occurred.</summary>
        public static void Apply(string message, Exception exception) => Console.Error.WriteLine("handled: " + message + " " + exception.GetType().Name + ": " + exception.Message);

        public static void Apply(Exception exception) => Console.Error.WriteLine("handled: " + exception.GetType().Name + ": " + exception.Message);
    }
}
