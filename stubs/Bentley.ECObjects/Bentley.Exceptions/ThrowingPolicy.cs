// Stand-in for Bentley.Exceptions.ThrowingPolicy (EC framework): the policy applied to an exception before it is
// thrown; it hands the exception back to be thrown.
using System;

namespace Bentley.Exceptions
{
    public static class ThrowingPolicy
    {
        public static Exception Apply(Exception exception) => exception;
    }
}
