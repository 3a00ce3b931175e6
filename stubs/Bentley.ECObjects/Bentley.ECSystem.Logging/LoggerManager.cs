// Stand-in for Bentley.ECSystem.Logging.LoggerManager (EC framework: creates the named loggers of EC plugins; they write as Bentley.Logging loggers do).
using Bentley.Logging;

namespace Bentley.ECSystem.Logging
{
    public static class LoggerManager
    {
        public static ILogger CreateLogger(string name) => Bentley.Logging.LoggerManager.CreateLogger(name);
    }
}
