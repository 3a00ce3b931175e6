// Stand-in for the native Bentley status codes (BentleyStatus): 0 success, 32768 error, -126 bad argument.
public enum BentleyStatus
{
    SUCCESS = 0,
    ERROR = 32768,
    OK = SUCCESS,
    Error = ERROR,
    BSISUCCESS = SUCCESS,
    BSIERROR = ERROR,
    BAD_ARGUMENT = -126,
}
