namespace Bentley.DGNECPlugin.MdlHelpers
{
    /// <summary>
    /// The state of a running element scan, held by an ElementRefEnumerator through a pointer.
    /// </summary>
    internal struct ScanParameters
    {
    }
}
