using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	///	TapPort - a port used to place a tap object into a stream of fluid or gas at a specific location.
	///  The port specifies its Origin and Direction values.
	/// </summary>
	public class TapPort : Port
	{
		private double _offsetFromOrigin;
		private DPoint3d _origin;
		public TapPort() : base("TAP_PORT")
		{
		}

		/// <summary>
		/// CreateTapGraphics builds a gathered element surface at the port location, oriented by the port's
		/// Direction and Orientation, and returns the created element in a list.
		/// </summary>
		public List<ElementHolder> CreateTapGraphics()
		{
			// The surface radius is an eighth of the outside diameter, for example 80 gives 10.
			double surfRadius = _instance["OUTSIDE_DIAMETER"].DoubleValue * 0.125;
			BMGatheredElement element = new BMApplication().CreateGatheredElement();
			BMechEndData endData = new BMechEndData();
			endData.Width = surfRadius;
			// Equal width and depth with a round shape give a circular section.
			endData.Depth = endData.Width;
			endData.Shape = BMdEndShape.bmdRound;
			element.Cursor.Initialize();
			DMatrix3d matrix = DMatrix3d.Zero;
			DVector3d direction = DVector3d.FromXYZ(0, 0, 0);
			DVector3d cross = DVector3d.FromXYZ(0, 0, 0);
			DVector3d orientation = DVector3d.FromXYZ(0, 0, 0);

			direction = Direction;
			orientation = Orientation;
			// If Direction and Orientation are parallel, the cross product is zero and the matrix
			// gets a zero column.
			cross = direction.CrossProduct(ref orientation);
			// The columns are set as direction, cross, orientation, in that order.
			matrix.InitColumns(ref direction, ref cross, ref orientation);

			element.Cursor.Orientation = matrix;
			DPoint3d where = Location;
			element.Cursor.Location = where;
			element.Cursor.FlipDirection( BMdCursorDirection.bmdCursorDirectionPrimary);
			DPoint3d center = DPoint3d.FromXYZ(0, 0, 0);

			element.AddSurface(endData, endData, center, BMdGraphicsType.bmdGraphicsTypeEdge, BMdComponentType.bmdComponentTypeBody, .125);
			ElementHolder hElm = element.Create();
			
			List<ElementHolder> hElmList = new List<ElementHolder>();
			hElmList.Add(hElm);
			return hElmList;
		}
		
		public double Diameter
		{
			get { return _instance["OUTSIDE_DIAMETER"].DoubleValue; }
			set { _instance["OUTSIDE_DIAMETER"].DoubleValue = value; }
		}

		public double NominalDiameter
		{
			get { return _instance["NOMINAL_DIAMETER"].DoubleValue; }
			set { _instance["NOMINAL_DIAMETER"].DoubleValue = value; }
		}
		public DPoint3d Origin
		{
			get { return DPoint3d.FromXYZ(getDoubleValue("ORIGIN_X"), getDoubleValue("ORIGIN_Y"), getDoubleValue("ORIGIN_Z")); }
			set { if (!_instance.IsReadOnly) { _instance["ORIGIN_X"].DoubleValue = value.X; _instance["ORIGIN_Y"].DoubleValue = value.Y; _instance["ORIGIN_Z"].DoubleValue = value.Z; } }
		}

		/// <summary>
		/// This value is kept in a field, not in the instance, so it is not stored with the port's
		/// properties.
		/// </summary>
		public double OffsetFromOrigin
		{
			get { return _offsetFromOrigin; }
			set { _offsetFromOrigin = value; }
		}
	}// end class TapPort
} // end namespace MEC
