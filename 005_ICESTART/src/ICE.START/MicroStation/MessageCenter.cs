namespace Bentley.MicroStation.Application
{
    public partial class MessageCenter
    {
        /// <summary>
        /// Show an error messages from out of the MessageCenter
        /// </summary>
        public static void ShowErrorMessage(string briefMessage, string detailedMessage, bool openAlertBox)
        {
            //Show out from messg cneter a message
            ShowMessage(MessageType.Error, briefMessage, detailedMessage, openAlertBox);
        }

        /// <summary>
        /// Show an info messages from out of the MessageCenter
        /// </summary>
        public static void ShowInfoMessage(string briefMessage, string detailedMessage, bool openAlertBox)
        {
            //Show out from messg cneter a message
            ShowMessage(MessageType.Information, briefMessage, detailedMessage, openAlertBox);
        }

        /// <summary>
        /// Show an debug messages from out of the MessageCenter
        /// </summary>
        public static void ShowDebugMessage(string briefMessage, string detailedMessage, bool openAlertBox)
        {
            //Show out from messg cneter a message
            ShowMessage(MessageType.DebugPrint, briefMessage, detailedMessage, openAlertBox);
        }
    }
}
