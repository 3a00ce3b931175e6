/*
 * Groups a fitting object with resize records for its connect points, plus flags for a takeoff
 * fitting and a stopped resize path.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Components
{
	public class ResizeFitting
	{
		private IBMECObject _fitting;
		private List<ResizeConnectPoint> _resizeConnectPointList;
		private bool _isTakeoffFitting;
		private bool _resizePathStopped;

		/// <summary>
		/// The list is created here and has no setter, so it is never null and callers add to this
		/// same list.
		/// </summary>
		public ResizeFitting() { _resizeConnectPointList = new List<ResizeConnectPoint>(); }

		public IBMECObject Fitting { get { return _fitting; } set { _fitting = value; } }
		public List<ResizeConnectPoint> ResizeConnectPointList { get { return _resizeConnectPointList; } }
    public bool IsTakeoffFitting { [return: MarshalAs(UnmanagedType.U1)] get { return _isTakeoffFitting; } [param: MarshalAs(UnmanagedType.U1)] set { _isTakeoffFitting = value; } }
    public bool ResizePathStopped { [return: MarshalAs(UnmanagedType.U1)] get { return _resizePathStopped; } [param: MarshalAs(UnmanagedType.U1)] set { _resizePathStopped = value; } }
	}
}
