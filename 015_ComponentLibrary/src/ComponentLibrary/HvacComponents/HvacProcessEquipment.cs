using System;
using System.Collections.Generic;
using BE = Bentley.Building.Mechanical.Api;
using BCOM = Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// This class draws a wedge.
    /// </summary>
    public class Wedge : HvacBaseGeometry
    {
        private double baseWidth;
        private double topWidth;
        private double height;
        private double baseLength;
        private double topLength;
        private DVector3d offsetVec;
        private DMatrix3d rotMatrix;
        private BCOM.BMGatheredElement gatheredElement;
        private List<BCOM.ElementHolder> elementList;

        //Class constructor
        public Wedge(double baseLength, double baseWidth, double height, double topLength, double topWidth, DVector3d offsetVec, DMatrix3d rotMatrix,
                    DPoint3d location, DVector3d direction)
        {
            this.baseLength = baseLength;
            this.baseWidth = baseWidth;
            this.height = height;
            this.topLength = topLength;
            this.topWidth = topWidth;
            this.offsetVec = offsetVec;
            this.rotMatrix = rotMatrix;
            this._location = location;
            this._direction = direction;
            
            // The geometry is built once here from the constructor values. Later calls only rotate
            // or place these elements.
            gatheredElement = _bmApp.CreateGatheredElement();
            elementList = new List<BCOM.ElementHolder>();
            create3DProfile();
        }

		/// <summary>
		/// Creates the 3d elements of the wedge.
		/// </summary>
        private void create3DProfile()
        {
			// && binds tighter than ||, so this returns when all three of baseWidth, topWidth and
			// height are at most 0.0001, or when both lengths are near zero. Lengths are tested
			// with Math.Abs, widths and height are not. On return elementList stays empty.
			if (baseWidth <= 0.0001 && topWidth <= 0.0001 && height <= 0.0001 ||
				(Math.Abs(baseLength) <= 0.0001 && Math.Abs(topLength) <= 0.0001))
				return;

			// Any exception is swallowed. The elements added before it stay in elementList and are
			// still placed by Create3DElements.
			try
			{
				DPoint3d[] baseArray = new DPoint3d[4];
				DPoint3d[] topArray = new DPoint3d[4];


				baseArray[0] = DPoint3d.Zero; baseArray[1] = DPoint3d.FromXYZ(0.0, baseWidth, 0.0);
				// The top edge is centred over the base in X and Y. For baseLength 10, topLength
				// 4, baseWidth 6, topWidth 2 and height 3, this point is (3, 4, 3) and the next
				// one is (3, 2, 3).
				baseArray[2] = DPoint3d.FromXYZ((baseLength - topLength) * 0.5, (baseWidth / 2.0 + topWidth / 2.0), height);
				baseArray[3] = DPoint3d.FromXYZ((baseLength - topLength) * 0.5, (baseWidth / 2.0 - topWidth / 2.0), height);

				topArray[0] = DPoint3d.FromXYZ(baseLength, 0.0, 0.0); topArray[1] = DPoint3d.FromXYZ(baseLength, baseWidth, 0.0);
				// The matching far-end points are (7, 4, 3) and (7, 2, 3) in the same example.
				// baseLength - (baseLength - topLength) * 0.5 equals (baseLength + topLength) / 2.
				topArray[2] = DPoint3d.FromXYZ((baseLength - (baseLength - topLength) * 0.5), (baseWidth / 2.0 + topWidth / 2.0), height);
				topArray[3] = DPoint3d.FromXYZ((baseLength - (baseLength - topLength) * 0.5), (baseWidth / 2.0 - topWidth / 2.0), height);

				BCOM.ElementHolder topShape = _bmApp.CreateShapeElement(topArray, -1);
				BCOM.ElementHolder bottomShape = _bmApp.CreateShapeElement(baseArray, -1);

				gatheredElement.Cursor.Initialize();
				// The surface joins the end face at x = 0 to the end face at x = baseLength. The
				// two shape elements above are the end faces.
				gatheredElement.AddSurface(baseArray, topArray, BCOM.BMdGraphicsType.Surface, BCOM.BMdComponentType.Solid);
				elementList.Add(topShape);
				elementList.Add(bottomShape);
				elementList.Add(gatheredElement.Create());
				// rotMatrix is applied about the origin before Create3DElements moves the elements
				// to _location and _direction.
				_bmApp.TranslateElement(elementList, rotMatrix, DPoint3d.Zero);
			}
			catch (Exception)
			{ } 
        }

		/// <summary>
		/// Rotates the 3d elements of the wedge.
		/// </summary>
		/// <param name="matrix">Rotation matrix.</param>
        public void Rotate3DElements(DMatrix3d matrix)
        {
            // The rotation is about the origin, like rotMatrix in create3DProfile.
            _bmApp.TranslateElement(elementList, matrix, DPoint3d.Zero);
        }

		/// <summary>
		/// Returns the 3d elements of the wedge moved to the location and direction.
		/// </summary>
		/// <returns>The 3d elements.</returns>
        public override List<BCOM.ElementHolder> Create3DElements()
        {
			return (_bmApp.TranslateElement(elementList, _direction, _location));

		}
    }

    /// <summary>
    /// This class draws a cuboid.
    /// </summary>
	public class Cuboid : HvacBaseGeometry
	{
		private double widthTop;
		private double heightTop;
		private double length;
		private double widthBot;
		private double heightBot;
		private DVector3d offsetVec;
		private double shellThickness;

		/// <summary>
		/// Class constructor
		/// </summary>
		public Cuboid(double widthTop, double heightTop, double widthBottom, double heightBottom, double length,
					DVector3d offsetVec, DPoint3d location, DVector3d direction, double shellThickness)
		{

			this.widthTop = widthTop;
			this.heightTop = heightTop;
			this.widthBot = widthBottom;
			this.heightBot = heightBottom;
			this.length = length;
			this.offsetVec = offsetVec;

			_location = location;
			_direction = direction;
			this.shellThickness = shellThickness;

		}

		/// <summary>
		/// Class constructor
		/// </summary>
		public Cuboid(double width, double height, double length,
			DVector3d offsetVec, DPoint3d location, DVector3d direction, double shellThickness)
		{

			// The single-size constructor makes both ends identical, giving a straight box.
			this.widthTop = this.widthBot = width;
			this.heightTop = this.heightBot = height;
			this.length = length;
			this.offsetVec = offsetVec;

			_location = location;
			_direction = direction;
			this.shellThickness = shellThickness;

		}

		/// <summary>
		/// This void creates the cuboid 3d elements
		/// </summary>
		public override List<BCOM.ElementHolder> Create3DElements()
		{
			List<BCOM.ElementHolder> added3DElements = new List<BCOM.ElementHolder>();

			// Any dimension at or below 0.0001, including a negative length, returns an empty list
			// without translating it.
			if (this.widthTop <= 0.0001 || this.heightTop <= 0.0001 || this.widthBot <= 0.0001 || this.heightBot <= 0.0001 || length <= 0.0001)
				return added3DElements;
			try
			{
				BCOM.BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();

				BCOM.BMechEndData endDataTop = new BCOM.BMechEndData();
				BCOM.BMechEndData endDataBottom = new BCOM.BMechEndData();

				endDataTop.Width = this.widthTop;
				endDataTop.Depth = this.heightTop;
				endDataTop.Shape = BCOM.BMdEndShape.Rectangular;
				endDataTop.Discipline = this._discipline;

				endDataBottom.Width = this.widthBot;
				endDataBottom.Depth = this.heightBot;
				endDataBottom.Shape = BCOM.BMdEndShape.Rectangular;
				endDataBottom.Discipline = this._discipline;

				gatheredElement.Cursor.Initialize();

				// A positive shell thickness builds the body from surfaces. Zero or negative
				// thickness builds one solid.
				if ( this.shellThickness > 0 )
				{
					// The first surface has zero length and carries the shell thickness and
					// offsetVec. The second spans the full length from the top end to the bottom
					// end.
					gatheredElement.AddSurface(endDataTop,
											   endDataTop,
											   offsetVec,
											   BCOM.BMdGraphicsType.Surface,
											   BCOM.BMdComponentType.Surface, 
											   0.0, 
											   shellThickness );

					gatheredElement.AddSurface( endDataTop,
											   endDataBottom,
											   DPoint3d.Zero,
											   BCOM.BMdGraphicsType.Surface,
											   BCOM.BMdComponentType.Surface,
											   length);
				}
				else
				{
					gatheredElement.AddSolid(endDataTop,
											 endDataBottom,
											 offsetVec,
											 BCOM.BMdGraphicsType.Surface,
											 BCOM.BMdComponentType.Solid,
											 length);
				}


				added3DElements.Add(gatheredElement.Create());
			}
			catch (System.Exception)
			{
			}

			return _bmApp.TranslateElement(added3DElements, _direction, _location);
		}
	}

    /// <summary>
    /// This class draws "Wall, Floor & Slab fitting" elements
    /// </summary>
	public class CuboidFittingsIntersection : HvacBaseGeometry
	{
		private double width;
		private double height;
		private double length;
		private DVector3d offsetVec;
		private double shellThickness;
		private BCOM.BMGatheredElement gatheredElement;

		/// <summary>
		/// Class Constructor
		/// </summary>
		public CuboidFittingsIntersection(double width, double height, double length,
					DVector3d offsetVec, DPoint3d location, DVector3d direction, double shellThickness)
		{
			this.width = width;
			this.height = height;
			this.length = length;

			this.offsetVec = offsetVec;

			_location = location;
			_direction = direction;
			this.shellThickness = shellThickness;

			// This gathered element is shared: createCuboid, AddRoundFitting and
			// AddRectangularFitting all add body sets to it. Create3DElements gathers only what
			// was added before it is called.
			gatheredElement = _bmApp.CreateGatheredElement();
			createCuboid();
		}

		/// <summary>
		/// This void draws the base cuboid of the "Wall, Floor & Slab fitting"
		/// </summary>
		private void createCuboid()
		{
			// Negative lengths pass this check through Math.Abs. Only non-positive width or height
			// skip the cuboid.
			if (this.width <= 0.0001 || this.height <= 0.0001 ||
				Math.Abs(this.length) <= 0.0001)
				return;
			try
			{
				BCOM.BMechEndData endDataLeft = new BCOM.BMechEndData();

				endDataLeft.Width = this.width;
				endDataLeft.Depth = this.height;
				endDataLeft.Shape = BCOM.BMdEndShape.Rectangular;
				endDataLeft.Discipline = this._discipline;

				gatheredElement.Cursor.Initialize();
				gatheredElement.AddSurface(endDataLeft,
				   endDataLeft,
				  offsetVec,
				   BCOM.BMdGraphicsType.Surface,
				   BCOM.BMdComponentType.Surface,
				   length,
				   shellThickness);
				// The cuboid is saved as its own body set before any fitting is added. Each Add
				// method saves its set the same way.
				gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// This void adds the round elements of the "Wall, Floor, Slab fitting" into the "gatheredElement" (gatheredElement) object.
		/// </summary>
		/// <param name="bottomDiameter">Diameter of the shorter side of the fitting element.</param>
		/// <param name="topDiameter">Diameter of the longer side of the fitting element.</param>
		/// <param name="fittingLength">This value defines the elements length after transition.</param>
		/// <param name="offsetVec">Offset of the fitting element.</param>
		/// <param name="rotation">Defines the rotation of the element </param>
		/// <param name="location">User specified position.</param>
		/// <param name="direction">User specified direction.</param>
		/// <param name="shellThickness">Defines the shell thickness of  the element.</param>
		public void AddRoundFitting(double topDiameter, double bottomDiameter, double fittingLength, DVector3d offsetVec, double rotation,
			DPoint3d location, DVector3d direction, double shellThickness)
		{
			// The fitting is skipped only when both diameters are at most 0.0001 or the length is
			// near zero. A single zero diameter still draws.
			if ((topDiameter <= 0.0001 && bottomDiameter <= 0.0001) ||
				Math.Abs(fittingLength) <= 0.0001)
				return;

			BCOM.BMechEndData endDataLeft = new BCOM.BMechEndData();
			BCOM.BMechEndData endDataRight = new BCOM.BMechEndData();

			endDataLeft.Width = topDiameter;
			endDataLeft.Depth = topDiameter;
			endDataLeft.Shape = BCOM.BMdEndShape.Circular;
			endDataLeft.Discipline = this._discipline;

			endDataRight.Width = bottomDiameter;
			endDataRight.Depth = bottomDiameter;
			endDataRight.Shape = BCOM.BMdEndShape.Circular;
			endDataRight.Discipline = this._discipline;

			gatheredElement.Cursor.Initialize();

			// The rotation axis follows the direction: negative X uses Heading, otherwise a
			// non-zero Z uses Roll, otherwise a non-zero Y uses Elevation. A direction with only
			// positive X applies no rotation even when rotation is non-zero.
			if (rotation != 0)
			{
				if (direction.X < 0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Heading, rotation);
				else if (direction.Z != 0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Roll, rotation);
				else if (direction.Y != 0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Elevation, rotation);
			}

			gatheredElement.Cursor.Location = location;

			gatheredElement.AddSurface(endDataLeft,
									  endDataRight, 
									  offsetVec, 
									  BCOM.BMdGraphicsType.Surface, 
									  BCOM.BMdComponentType.Surface,
									  fittingLength,
									  shellThickness);
			// A difference is added only when the right end is smaller. Equal diameters add none.
			if (bottomDiameter < topDiameter)
			{
			    gatheredElement.AddDifference(endDataLeft,
			                endDataRight,
			                DPoint3d.Zero,
			                BCOM.BMdComponentType.Surface,
			                BCOM.BMdGraphicsType.Surface);
			}

			// With no rotation the body set is saved half the left-end width further along Roll,
			// e.g. topDiameter 200 gives 100. With rotation it is saved at the cursor location,
			// even if no Rotate call was made.
			if (rotation != 0)
				gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);
			else
				gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BCOM.BMdCursorDirection.Roll, endDataLeft.Width / 2.0), 0);
		}

		/// <summary>
		/// This void adds the rectangular elements of the "Wall, Floor, Slab fitting" into the "gatheredElement" (gatheredElement) object.
		/// </summary>
        /// <param name="topWidth">Defines the width of the opening bigger than the insert element.</param>
        /// <param name="topHeight">Defines the height of the opening bigger than the insert element.</param>
        /// <param name="botWidth">Defines the width of the opening which values depend on the insert element.</param>
        /// <param name="botHeight">Defines the height of the opening which values depend on the insert element.</param>
        /// <param name="fittingLength">This value defines the element's length after transition.</param>
		/// <param name="offsetVec">Offset of the fitting element.</param>
		/// <param name="rotation">Defines the rotation of the element </param>
		/// <param name="location">User specified position.</param>
		/// <param name="direction">User specified direction.</param>
		/// <param name="shellThickness">Defines the shell thickness of  the element.</param>
        public void AddRectangularFitting(double topWidth, double topHeight, double botWidth, double botHeight, double fittingLength, DVector3d offsetVec, double rotation,
			DPoint3d location, DVector3d direction, double shellThickness)
		{
			// The fitting is skipped when both top dimensions are tiny, both bottom dimensions are
			// tiny, or the length is near zero.
			if ((topWidth <= 0.0001 && topHeight <= 0.0001) ||
				(botWidth <= 0.0001 && botHeight <= 0.0001) ||
				Math.Abs(fittingLength) <= 0.0001)
				return;

			BCOM.BMechEndData endDataLeft = new BCOM.BMechEndData();
			BCOM.BMechEndData endDataRight = new BCOM.BMechEndData();

			endDataLeft.Width = topWidth;
			endDataLeft.Depth = topHeight;
			endDataLeft.Shape = BCOM.BMdEndShape.Rectangular;
			endDataLeft.Discipline = this._discipline;

			endDataRight.Width = botWidth;
			endDataRight.Depth = botHeight;
			endDataRight.Shape = BCOM.BMdEndShape.Rectangular;
			endDataRight.Discipline = this._discipline;

			gatheredElement.Cursor.Initialize();

			if (rotation != 0)
			{
				if (direction.X < 0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Heading, rotation);
				else if (direction.Z != 0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Roll, rotation);
				else if (direction.Y!=0)
					gatheredElement.Cursor.Rotate(BCOM.BMdCursorDirection.Elevation, rotation);
			}

			gatheredElement.Cursor.Location = location;

			gatheredElement.AddSurface(endDataLeft,
									  endDataRight, 
									  offsetVec, 
									  BCOM.BMdGraphicsType.Surface, 
									  BCOM.BMdComponentType.Surface,
									  fittingLength,
									  shellThickness);
			// A difference is added when either bottom dimension is smaller than the matching top
			// one.
			if (botWidth < topWidth || botHeight < topHeight)
			{
			    gatheredElement.AddDifference(endDataLeft,
			                endDataRight,
			                DPoint3d.Zero,
			                BCOM.BMdComponentType.Surface,
			                BCOM.BMdGraphicsType.Surface);
			}
			// The same save rule as in AddRoundFitting applies. Here the shift is half of
			// topWidth.
			if (rotation != 0)
				gatheredElement.SaveBodySet(gatheredElement.Cursor.Location, 0);
			else
				gatheredElement.SaveBodySet(gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BCOM.BMdCursorDirection.Roll, endDataLeft.Width/2.0), 0);
		}

		/// <summary>
		/// This void returns the all complited 'Wall, Floor & Slab fitting' elements as a ElemntHolder list.
		/// </summary>
		public override List<BCOM.ElementHolder> Create3DElements()
		{
			List<BCOM.ElementHolder> added3DElements = new List<BCOM.ElementHolder>();
			try
			{
				added3DElements.Add(gatheredElement.Create());

				DPoint3d[] trapezoidPattern = new DPoint3d[4];

				// These points form a rectangle in the YZ plane centred on the origin. For width
				// 400 and height 200 the corners are at y ±200 and z ±100. Point 1 starts as point
				// 0 and only its Y is then flipped.
				trapezoidPattern[0] = trapezoidPattern[1] = DPoint3d.FromXYZ(0.0, -width / 2.0, -height / 2.0);
				trapezoidPattern[1].Y = width / 2.0;
				trapezoidPattern[2] = DPoint3d.FromXYZ(0.0, width / 2.0, height / 2.0);
				trapezoidPattern[3] = DPoint3d.FromXYZ(0.0, -width / 2.0, height / 2.0);

				BCOM.ElementHolder triangle = _bmApp.CreateShapeElement(trapezoidPattern, 0);
				added3DElements.Add(triangle);

				// The same rectangle is moved to x = length to cap the far end.
				for (int i = 0; i < 4; i++)
				{
					trapezoidPattern[i].X = this.length;
				}

				triangle = _bmApp.CreateShapeElement(trapezoidPattern, 0);
				added3DElements.Add(triangle);
			}
			catch (Exception)
			{
			}

			return _bmApp.TranslateElement(added3DElements, _direction, _location);
		}

		/// <summary>
		/// Creates the cuboid 3d elements of the fitting.
		/// </summary>
		/// <returns></returns>
		public List<BCOM.ElementHolder> Create3DElementsOLD()
		{
			// This builds a new gathered element, so fittings added through the Add methods are
			// not included. A negative length returns an empty list here.
			List<BCOM.ElementHolder> added3DElements = new List<BCOM.ElementHolder>();

			if (this.width <= 0.0001 || this.height <= 0.0001 || this.length <= 0.0001)
				return added3DElements;
			try
			{
				BCOM.BMGatheredElement gatheredElements = _bmApp.CreateGatheredElement();

				BCOM.BMechEndData endDataLeft = new BCOM.BMechEndData();

				endDataLeft.Width = this.width;
				endDataLeft.Depth = this.height;
				endDataLeft.Shape = BCOM.BMdEndShape.Rectangular;
				endDataLeft.Discipline = this._discipline;

				gatheredElements.Cursor.Initialize();

				if (this.shellThickness > 0)
				{
					gatheredElements.AddSurface(endDataLeft,
					   endDataLeft,
					  offsetVec,
					  BCOM.BMdGraphicsType.Surface,
					  BCOM.BMdComponentType.Surface,
					  length,
					  shellThickness);
				}
				else
				{
					gatheredElements.AddSolid(endDataLeft,
					   endDataLeft,
					  offsetVec,
					  BCOM.BMdGraphicsType.Surface,
					  BCOM.BMdComponentType.Solid,
					  length);
				}

				added3DElements.Add(gatheredElements.Create());
			}
			catch (System.Exception)
			{
			}
			return _bmApp.TranslateElement(added3DElements, _direction, _location);
		}
	}
}
