// Stand-in for Bentley.ECSystem.Session.SessionManager (EC framework): creates EC sessions.
namespace Bentley.ECSystem.Session
{
    public static class SessionManager
    {
        public static ECSession CreateSession() => new ECSession();

        /// <summary>Ends the session: its named values are dropped.</summary>
        public static void CloseSession(ECSession session) => session?.Clear();
    }
}
