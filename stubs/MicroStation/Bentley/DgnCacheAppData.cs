// Stand-in for the native class Bentley::DgnCacheAppData (MicroStation native API): application data attached to a
// model's element cache, whose callbacks MicroStation calls; used only through pointers.
namespace Bentley
{
    public struct DgnCacheAppData
    {
    }
}
