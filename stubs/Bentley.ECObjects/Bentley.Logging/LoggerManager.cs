// Stand-in for Bentley.Logging.LoggerManager (logging library): named loggers writing "name level: message" to the
// console's error stream.
using System;

namespace Bentley.Logging
{
    public static class LoggerManager
    {
        public static ILogger CreateLogger(string name) => new ConsoleLogger(name);

        class ConsoleLogger : ILogger
        {
            readonly string name;
            public ConsoleLogger(string name) { this.name = name; }
            void Write(string level, string message) => Console.Error.WriteLine($"{name} {level}: {message}");
            public void trace(string message) => Write("trace", message);
            public void debug(string message) => Write("debug", message);
            public void info(string message) => Write("info", message);
            public void warning(string message) => Write("warning", message);
            public void error(string message) => Write("error", message);
            public bool isSeverityEnabled(SEVERITY severity) => true;
        }
    }
}
