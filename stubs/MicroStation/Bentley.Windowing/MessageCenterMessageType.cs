// Stand-in for Bentley.Windowing.MessageCenterMessageType (MicroStation host: the kinds of message the message center shows).
namespace Bentley.Windowing
{
    public enum MessageCenterMessageType
    {
        Error = 10,
        Warning = 11,
        Info = 12,
        Debug = 13,
    }
}
