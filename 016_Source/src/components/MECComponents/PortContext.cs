/*
 * Holds a BMechEndData for one port end, together with location, direction and orientation
 * vectors, and releases the end data on Dispose.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// PortContext is a helper class with a BMechEndData object along with a port location, direction
	/// and orientation vector.
	/// </summary>
	public class PortContext : IDisposable
	{
		private BMechEndData _endData;
		private DVector3d _location;
		private DVector3d _direction;
		private DVector3d _orientation;
		
		public PortContext()
		{
			// This context creates and owns the end data, and the three vectors start at zero.
			_endData = new BMechEndData();
			_location.Init(0, 0, 0);
			_direction.Init(0, 0, 0);
			_orientation.Init(0, 0, 0);
		}

		/// <summary>
		/// Disposes the end data only if it implements IDisposable, then clears the field. A second
		/// call therefore does nothing, and EndData returns null afterwards.
		/// </summary>
		private void ReleaseEndData()
		{
			BMechEndData endData = _endData;
			if (null != endData)
			{
				IDisposable disposable = endData as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				_endData = null;
			}
		}

		public BMechEndData EndData { get { return _endData; } }
		public DVector3d Location { get { return _location; } set { _location = value; } }
		public DVector3d Direction { get { return _direction; } set { _direction =value; } }
		public DVector3d Orientation { get { return _orientation; } set { _orientation =value; } }

		/// <summary>
		/// Only the explicit Dispose path releases the end data; when disposing is false, nothing
		/// is done.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseEndData();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
} // end MEC namespace
