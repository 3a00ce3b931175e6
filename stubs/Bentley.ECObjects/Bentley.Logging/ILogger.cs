// Stand-in for Bentley.Logging.ILogger (logging library): a named logger with one method per severity.
namespace Bentley.Logging
{
    public interface ILogger
    {
        void trace(string message);
        void debug(string message);
        void info(string message);
        void warning(string message);
        void error(string message);
        bool isSeverityEnabled(SEVERITY severity);
    }
}
