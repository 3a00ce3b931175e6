// Stand-in for Bentley.MicroStation.Interfaces.MessageStatus (MicroStation host API): status codes.
namespace Bentley.MicroStation.Interfaces
{
    public enum MessageStatus
    {
        SUCCESS = 0,
        ERROR = 32768,
    }
}
