// Stand-in for Bentley.Logging.SEVERITY (logging library): the severities a logger can be asked about.
namespace Bentley.Logging
{
    public enum SEVERITY
    {
        TRACE,
        DEBUG,
        INFO,
        WARNING,
        ERROR,
    }
}
