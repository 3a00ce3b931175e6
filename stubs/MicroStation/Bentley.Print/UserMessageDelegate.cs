// Stand-in for Bentley.Print.UserMessageDelegate (MicroStation print library): a message for the user. Nothing in the
// repository invokes it, so the signature is the plainest one.
namespace Bentley.Print
{
    public delegate void UserMessageDelegate(string message);
}
