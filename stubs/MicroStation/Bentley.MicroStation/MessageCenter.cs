// Stand-in for Bentley.MicroStation.MessageCenter (MicroStation host): an add-in's message center; what it is told
// goes to the host stand-in's messages (HostStandIn.Session.Message).
namespace Bentley.MicroStation
{
    public class MessageCenter
    {
        string statusMessage;

        /// <summary>The status-bar message; setting it shows it.</summary>
        public string StatusMessage
        {
            get { return statusMessage; }
            set { statusMessage = value; HostStandIn.Session.Message(value); }
        }
    }
}
