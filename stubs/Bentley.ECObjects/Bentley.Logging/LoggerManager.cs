// Stand-in for Bentley.Logging.LoggerManager (logging library): named loggers writing "name level: message" to the
// console's error stream, at the host's log level: warnings and errors.
using System;

namespace Bentley.Logging
{
    public static class LoggerManager
    {
        public static ILogger CreateLogger(string name) => new ConsoleLogger(name);

        class ConsoleLogger : ILogger
        {
            static readonly string[] Levels = { "trace", "debug", "info", "warning", "error" };
            readonly string name;
            public ConsoleLogger(string name) { this.name = name; }
            void Write(SEVERITY severity, string message)
            {
                if (isSeverityEnabled(severity)) Console.Error.WriteLine($"{name} {Levels[(int)severity]}: {message}");
            }
            public void trace(string message) => Write(SEVERITY.TRACE, message);
            public void debug(string message) => Write(SEVERITY.DEBUG, message);
            public void info(string message) => Write(SEVERITY.INFO, message);
            public void warning(string message) => Write(SEVERITY.WARNING, message);
            public void error(string message) => Write(SEVERITY.ERROR, message);
            public bool isSeverityEnabled(SEVERITY severity) => severity >= SEVERITY.WARNING;
        }
    }
}
