namespace Bentley.MicroStation.Application
{
    /// <summary>
    /// Kinds of messages shown in the MessageCenter.
    /// </summary>
    public enum MessageType
    {
        Error,
        Information,
        DebugPrint,
    }

    public partial class MessageCenter
    {
        /// <summary>
        /// Show a message in MicroStation's MessageCenter, at the priority of its kind; openAlertBox also shows it in an alert box.
        /// </summary>
        public static void ShowMessage(MessageType messageType, string briefMessage, string detailedMessage, bool openAlertBox)
        {
            Bentley.Windowing.MessageCenterMessageType priority = MessageType.Error == messageType ? Bentley.Windowing.MessageCenterMessageType.Error
                : MessageType.Information == messageType ? Bentley.Windowing.MessageCenterMessageType.Info : Bentley.Windowing.MessageCenterMessageType.Debug;
            Mdl.mdlOutput_messageCenter((int)priority, briefMessage, detailedMessage, openAlertBox ? 1 : 0);
        }
    }
}
