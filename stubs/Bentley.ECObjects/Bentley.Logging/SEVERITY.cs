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
        LOG_TRACE = TRACE,
        LOG_DEBUG = DEBUG,
        LOG_WARNING = WARNING,
        LOG_ERROR = ERROR,
        SEVERITY_trace = TRACE,
        SEVERITY_DEBUG = DEBUG,
        SEVERITY_debug = DEBUG,
        SEVERITY_info = INFO,
        error = ERROR,
    }
}
