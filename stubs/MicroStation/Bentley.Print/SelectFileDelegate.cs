// Stand-in for Bentley.Print.SelectFileDelegate (MicroStation print library): asks the user to pick a file. Nothing in
// the repository invokes it, so the signature is the plainest one: the caller's application data in, the file out.
namespace Bentley.Print
{
    public delegate FileSpec SelectFileDelegate(object appData);
}
