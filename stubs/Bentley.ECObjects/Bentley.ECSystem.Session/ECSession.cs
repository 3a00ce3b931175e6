// Stand-in for Bentley.ECSystem.Session.ECSession (EC framework): the session that repository connections are opened in.
namespace Bentley.ECSystem.Session
{
    public class ECSession
    {
    }
}
