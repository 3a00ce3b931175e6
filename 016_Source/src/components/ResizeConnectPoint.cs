/*
 * Stores the resize state of one connect point: a connect point number, a preferred connected end
 * and two flags. It has no logic of its own.
 */
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Components
{
	public class ResizeConnectPoint
	{
		private int _cpNumber;
		private bool _dimSwapped;
		private int _preferredConnectedEnd;
		private bool _resizeFailed;

		public ResizeConnectPoint() { }

		public int CPNumber { get { return _cpNumber; } set { _cpNumber = value; } }
    /// <summary>
    /// The bool accessors are marshalled as one-byte values for native interop callers.
    /// </summary>
    public bool DimSwapped { [return: MarshalAs(UnmanagedType.U1)] get { return _dimSwapped; } [param: MarshalAs(UnmanagedType.U1)] set { _dimSwapped = value; } }
		public int PreferredConnectedEnd { get { return _preferredConnectedEnd; } set { _preferredConnectedEnd = value; } }
    public bool ResizeFailed { [return: MarshalAs(UnmanagedType.U1)] get { return _resizeFailed; } [param: MarshalAs(UnmanagedType.U1)] set { _resizeFailed = value; } }
	}
}
