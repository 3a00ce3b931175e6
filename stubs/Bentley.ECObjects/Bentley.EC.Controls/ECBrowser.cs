// Stand-in for Bentley.EC.Controls.ECBrowser (EC framework): the EC browser; the key under which it names itself in
// the extended parameters of its requests.
namespace Bentley.EC.Controls
{
    public static class ECBrowser
    {
        public const string ECBrowserId = "ECBrowser";
    }
}
