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
        /// Show a message in MicroStation's MessageCenter; openAlertBox also shows the brief message in an alert box.
        /// </summary>
        public static void ShowMessage(MessageType messageType, string briefMessage, string detailedMessage, bool openAlertBox)
        {
            string text = messageType + ": " + briefMessage;
            if (!string.IsNullOrEmpty(detailedMessage) && detailedMessage != briefMessage)
                text += " (" + detailedMessage + ")";
            HostStandIn.Session.Message(text);
            if (openAlertBox)
                HostStandIn.Session.Out.WriteLine("alert: " + briefMessage);
        }
    }
}
