// Stand-in for Bentley.ECSystem.Session.SessionManager (EC framework): creates EC sessions.
namespace Bentley.ECSystem.Session
{
    public static class SessionManager
    {
        public static ECSession CreateSession() => new ECSession();
    }
}
