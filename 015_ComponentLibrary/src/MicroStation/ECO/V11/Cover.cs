/*
 * Builds the 3D geometry for a set of HVAC cover variants: rectangular or round frames whose
 * openings hold round slots, rectangular slots, bars, a mesh, a four-way cross or star-shaped
 * holes. Each class stores its dimensions from a constructor, and optionally a placement point and
 * direction. Its Create3DElements first clamps the thickness, count or spacing values so the
 * openings fit. It then gets the frame and openings from base-class helpers or _bmApp, and finally
 * moves the whole list to _location along _direction. Clamped values overwrite the fields, so a
 * later call starts from the adjusted numbers.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    using System;
    using System.Collections.Generic;
    using Bentley.Geometry;
    using Bentley.Building.Mechanical;
    using Bentley.Building.Mechanical.Components;
    using Bentley.ECObjects.Instance;

    /// <summary>
    /// Rectangular cover whose round frame opening is filled with round slots. stripThickness and
    /// numStrips may be lowered by Create3DElements.
    /// </summary>
    public class DrawRectCoverRoundSlots : HvacBaseGeometry
    {
        private double outerWidth;
        private double outerHeight;
        private double frameDiameter;
        private double stripThickness;
        private int    numStrips;

        /// <summary>
        /// Stores the sizes only. _location and _direction are not set here, so the final move uses
        /// whatever values those inherited fields already hold.
        /// </summary>
        public DrawRectCoverRoundSlots(double outerWidth, double outerHeight, double frameDiameter, int numStrips, double stripThickness)
        {
            this.outerWidth = outerWidth;
            this.outerHeight = outerHeight;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;
        }

        /// <summary>
        /// Same as the other constructor, plus the point and direction used by the final
        /// TranslateElement call in Create3DElements.
        /// </summary>
        public DrawRectCoverRoundSlots(double outerWidth, double outerHeight, double frameDiameter, int numStrips, double stripThickness, DPoint3d location, DVector3d direction)
        {
            this.outerWidth = outerWidth;
            this.outerHeight = outerHeight;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;

            _location = location;
            _direction = direction;
        }

        /// <summary>
        /// Clamps the strip values, adds the rectangular frame with its round opening, then adds
        /// the slots and places the list. If any step throws, the exception is caught, and the
        /// elements gathered so far are still placed and returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
  
            try
            {
                // Create the round cover
                if ((stripThickness) > ((0.5 * frameDiameter) - 0.0001))
                {
                    // A strip may be at most half the frame diameter less a 0.0001 gap. For
                    // frameDiameter 0.2, a strip of 0.15 drops to 0.0999.
                    stripThickness = (0.5 * frameDiameter) - 0.0001;
                }
                // The strips plus one 0.0001 gap each must fit in half the diameter. For example,
                // frameDiameter 0.2 with 8 strips of 0.02 needs 0.1608, which is more than 0.1, so
                // the count is cut to (int)(0.1 / 0.0201) = 4.
                double tempHeight = (numStrips * stripThickness) + (numStrips * 0.0001);
                if (((0.5 * frameDiameter) < tempHeight))
                {
                    numStrips = (int)((0.5 * frameDiameter) / (stripThickness + 0.0001));
                }

                // The frame is added before the slots, so it leads the returned list. It is built
                // from the unclamped outer sizes.
                AddRectHollowRoundShape(outerWidth, outerHeight, frameDiameter, ref components, BMdComponentType.BMdComponent_Hvac, BMdGraphicsType.BMd_ConstructionGraphics);

                // The slots use the clamped thickness and count. A null result adds nothing and
                // leaves only the frame.
                List<ElementHolder> roundSlots = GetRoundSlots(frameDiameter, numStrips, stripThickness);
                if (roundSlots != null)
                    components.AddRange(roundSlots);
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. Callers get null, not an empty list.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Rectangular cover whose opening is a single shape with star-like radial holes, built as one
    /// element with holes.
    /// </summary>
    public class DrawRectCoverStar : HvacBaseGeometry
    {
        private double insideWidth;
        private double insideHeight;
        private double outerDiameter;
        private double innerDiameter;
        private double slotThickness;
        private int    numSlots;

        public DrawRectCoverStar(double insideWidth, double insideHeight, double outerDiameter, double innerDiameter, int numSlots, double slotThickness)
        {
            this.insideWidth = insideWidth;
            this.insideHeight = insideHeight;
            this.outerDiameter = outerDiameter;
            this.innerDiameter = innerDiameter;
            this.numSlots = numSlots;
            this.slotThickness = slotThickness;
        }

        public DrawRectCoverStar(double insideWidth, double insideHeight, double outerDiameter, double innerDiameter, int numSlots, double slotThickness, DPoint3d location, DVector3d direction)
        {
            this.insideWidth = insideWidth;
            this.insideHeight = insideHeight;
            this.outerDiameter = outerDiameter;
            this.innerDiameter = innerDiameter;
            this.numSlots = numSlots;
            this.slotThickness = slotThickness;

            _location = location;
            _direction = direction;
        }

        /// <summary>
        /// Clamps the slot count and thickness, builds the rectangle boundary and one slot, copies
        /// the slot round the centre, and joins the rectangle and slots into one shape with holes
        /// before placing it.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            
            try
            {
                // At least three slots. Zero or negative counts also become three, which keeps the
                // hole array and the angle division defined.
                if (numSlots < 3)
                    numSlots = 3;

                // First cap is innerDiameter * sin(60°), about 0.866 * innerDiameter, the width a
                // slot may have when there are three slots.
                double maxThickness = innerDiameter * Math.Sin((1.0 / 2.0) * Bentley.Geometry.Angle.DegreesToRadians(120.0));
                if (slotThickness > maxThickness)
                    slotThickness = maxThickness;
                // The second cap depends on the count: innerDiameter * sin(π / numSlots). When the
                // slot is too wide for it, the count is lowered instead of the thickness, via the
                // angle atan(t / sqrt(d² − t²)) and numSlots = round(π / angle). For example, d
                // 0.1, t 0.05 and 8 slots exceed the cap 0.0383; sqrt(0.0075) = 0.0866 and
                // atan(0.577) = π/6, so numSlots becomes 6.
                maxThickness = innerDiameter * Math.Sin(Math.PI / numSlots);
                if (slotThickness > maxThickness)
                {
                    // Because t was already capped at 0.866 d, the root stays real and the angle
                    // is at most π/3. This keeps the rounded count at three or more.
                    maxThickness = Math.Sqrt(Math.Pow(innerDiameter, 2.0) - Math.Pow(slotThickness, 2.0));
                    maxThickness = Math.Atan(slotThickness / maxThickness);
                    numSlots = (int)(Math.Round(Math.PI / maxThickness));
                }

                ElementHolder elemHolder = null;
                DMatrix3d matrix = DMatrix3d.Identity;
                DPoint3d vector = DPoint3d.Zero;

                // Define the holes
                ElementHolder[] holeElements = new ElementHolder[numSlots];

                // Define the outer boundary
                ElementHolder outerBoundary = null;
                // The outer boundary is the inside rectangle. The identity matrix with a zero
                // vector leaves it where GetRectShape put it.
                outerBoundary = GetRectShape(insideWidth, insideHeight);
                vector = DPoint3d.Zero;
                _bmApp.TranslateElement(outerBoundary, matrix, vector);

                // Angular step between slots. For example, 6 slots give π/3.
                double eachStripAngle = (2.0 * Math.PI) / numSlots;
                
                matrix.InitIdentity();
                // One slot is slotThickness wide and (outer − inner)/2 long, moved out by (outer +
                // inner)/4, the mean of the two radii. Outer 0.3 and inner 0.1 give a length of
                // 0.1 at 0.1, halfway between radii 0.05 and 0.15.
                elemHolder = GetRectShape(slotThickness, ((outerDiameter - innerDiameter) / 2.0));
                vector = DPoint3d.FromXYZ(0.0, 0.0, (outerDiameter + innerDiameter) * 0.25);
                _bmApp.TranslateElement(elemHolder, matrix, vector);

                // add to the hole list
                int counter = 0;
                holeElements[counter] = elemHolder;

                vector = DPoint3d.Zero;
                // Rotation by one step about axis index 0 with no translation. The same matrix is
                // reused on every pass of the loop.
                matrix = DMatrix3d.Zero;
                var angle = Bentley.Geometry.Angle.FromRadians(eachStripAngle);
                matrix.InitRotation(0, angle);

                // holeElements[0] holds elemHolder itself, and each pass stores a clone before
                // rotating elemHolder once more. With the rotation acting on elemHolder, slot 1
                // keeps the start position, slot k sits k − 1 steps round, and slot 0 ends
                // numSlots − 1 steps round, so every position is used once.
                for (counter = 1; counter < numSlots; counter++)
                {
                    holeElements[counter] = (ElementHolder)elemHolder.Clone();
                    _bmApp.TranslateElement(elemHolder, matrix, vector);
                }

                // Create the Shape with holes
                ElementHolder shapeWithHoles = _bmApp.CreateShapeWithHoles(outerBoundary, holeElements);
                // The whole cover is this one element: the rectangle with the slots cut out.
                components.Add(shapeWithHoles);
            }
            catch (Exception ex)
            {
            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. The method returns null.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round cover with a square opening that a plus-shaped frame splits into four quadrants. Two
    /// diagonal quadrants get horizontal bars and the other two get vertical bars. A reduced bar
    /// count is written back to bmECObject.
    /// </summary>
    public class DrawRoundCoverFourWay : HvacBaseGeometry
    {
        private double innerOffset;
        private double outerDiameter;
        private double frameDiameter;
        private double barThickness;
        private double frameThickness;
        private int numHorizontalBars;
        private int numVerticalBars;

        /// <summary>
        /// Written to only when a bar count must be lowered. The constructors store it without a
        /// null check.
        /// </summary>
        private IBMECObject bmECObject = null;

        /// <summary>
        /// Stores the sizes and the object that receives corrected bar counts. This constructor
        /// does not set _location or _direction.
        /// </summary>
        public DrawRoundCoverFourWay(IBMECObject bmECObject, double outerDiameter, double frameDiameter, double innerOffset, int numHorizontalBars, int numVerticalBars, double barThickness, double frameThickness)
        {
            this.bmECObject = bmECObject;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.innerOffset = innerOffset;
            this.numHorizontalBars = numHorizontalBars;
            this.numVerticalBars = numVerticalBars;
            this.barThickness = barThickness;
            this.frameThickness = frameThickness;
        }

        /// <summary>
        /// Same as the other constructor, plus the placement used for the final move.
        /// </summary>
        public DrawRoundCoverFourWay(IBMECObject bmECObject, double outerDiameter, double frameDiameter, double innerOffset, int numHorizontalBars, int numVerticalBars, double barThickness, double frameThickness, DPoint3d location, DVector3d direction)
        {
            this.bmECObject = bmECObject;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.innerOffset = innerOffset;
            this.numHorizontalBars = numHorizontalBars;
            this.numVerticalBars = numVerticalBars;
            this.barThickness = barThickness;
            this.frameThickness = frameThickness;

            _location = location;
            _direction = direction;
        }

        #region Square
        /// <summary>
        /// Builds a plus-shaped outline in the y-z plane with x at 0: a central square of side
        /// frameThickness, with arms of that thickness reaching ±width/2 and ±height/2. The array
        /// is filled out of order because each point is derived from earlier ones. By index the
        /// points run (t/2, h/2), (−t/2, h/2), (−t/2, t/2), (−w/2, t/2) and on round the cross. For
        /// example, t 0.02 and w = h = 0.2 give arm tips at ±0.1 and inner corners at ±0.01.
        /// </summary>
        private ElementHolder get4WayFrame(double width, double height, DPoint3d shift)
        {
            DPoint3d[] verticesCCW = new DPoint3d[12];
            verticesCCW[11] = DPoint3d.FromXYZ(0.0, frameThickness / 2.0, frameThickness / 2.0);
            verticesCCW[8] = DPoint3d.FromXYZ(0.0, verticesCCW[11].y, verticesCCW[11].z - frameThickness);
            verticesCCW[5] = DPoint3d.FromXYZ(0.0, verticesCCW[8].y - frameThickness, verticesCCW[8].z);
            verticesCCW[2] = DPoint3d.FromXYZ(0.0, verticesCCW[5].y, verticesCCW[5].z + frameThickness);
            verticesCCW[0] = DPoint3d.FromXYZ(0.0, verticesCCW[11].y, height / 2.0);
            verticesCCW[1] = DPoint3d.FromXYZ(0.0, verticesCCW[0].y - frameThickness, verticesCCW[0].z);
            verticesCCW[3] = DPoint3d.FromXYZ(0.0, -width / 2.0, verticesCCW[2].z);
            verticesCCW[4] = DPoint3d.FromXYZ(0.0, verticesCCW[3].y, verticesCCW[3].z - frameThickness);
            verticesCCW[6] = DPoint3d.FromXYZ(0.0, verticesCCW[1].y, verticesCCW[1].z - height);
            verticesCCW[7] = DPoint3d.FromXYZ(0.0, verticesCCW[0].y, verticesCCW[0].z - height);
            verticesCCW[9] = DPoint3d.FromXYZ(0.0, verticesCCW[4].y + width, verticesCCW[4].z);
            verticesCCW[10] = DPoint3d.FromXYZ(0.0, verticesCCW[3].y + width, verticesCCW[3].z);

            ElementHolder frameElem = _bmApp.CreateShapeElement(verticesCCW, 0);
            
            // Translate the element
            DMatrix3d matrix;
            matrix = DMatrix3d.Identity;
            matrix.InitIdentity();
            // The matrix is the identity, so only shift moves the cross. Create3DElements passes
            // zero, leaving it centred.
            _bmApp.TranslateElement(frameElem, matrix, shift);

            return frameElem;
        }

        #endregion

        /// <summary>
        /// Sizes the square opening and its quadrants, adds the round frame and the cross, then
        /// adds one set of bars per quadrant. Counts that cannot fit are reduced and stored back
        /// into the EC instance. Any exception is caught, and the elements gathered so far are
        /// still placed.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            try
            {
                ElementHolder elemHolder = null;
                DMatrix3d matrix = DMatrix3d.Identity;
                DPoint3d vector;
                // Side of the square inscribed in a circle of diameter frameDiameter −
                // 2·innerOffset. For example, 0.3 and 0.01 give 0.28/√2 ≈ 0.198.
                double squareSize = ((frameDiameter - (2 * innerOffset)) / Math.Sqrt(2.0));
                // Side of one quadrant once the cross arm takes frameThickness out of the middle.
                // Continuing the example with t 0.02: (0.198 − 0.02)/2 ≈ 0.089.
                double availableSize = (squareSize - frameThickness) / 2.0;

                // A bar wider than a quadrant is replaced by 5% of the quadrant, and the
                // horizontal count is set to ten. The vertical count is left as given and checked
                // later.
                if (barThickness > availableSize)
                {
                    barThickness = 0.05 * availableSize;
                    numHorizontalBars = 10;
                }

                // Create the round cover
                AddRoundHollowRectShape(outerDiameter, frameDiameter, squareSize, ref components, BMdComponentType.BMdComponent_Hvac, BMdGraphicsType.BMd_ConstructionGraphics);

                // The cross is built at the origin, centred in the square opening, and spans the
                // full square side.
                elemHolder = get4WayFrame(squareSize, squareSize, DPoint3d.Zero);
                components.Add(elemHolder);

                // Create the strips
                List<ElementHolder> horizontalBars = null;
                // From here squareSize means the quadrant side, not the whole square.
                squareSize = (squareSize - frameThickness) / 2.0;

                // Calculate the number of bars
                double spaceAvailable = squareSize - (numHorizontalBars * barThickness);
                if (spaceAvailable < 0.0)
                {
                    // Bars that do not fit give a new count of (int)((q − 0.0001)/(t + 0.0001)).
                    // For example, q 0.089 with bars of 0.01 gives 8. The value is stored as
                    // NUMBER_OF_HORIZONTAL_BARS, which dereferences bmECObject.
                    numHorizontalBars = (int)((squareSize - 0.0001) / (barThickness + 0.0001));
                    spaceAvailable = squareSize - (numHorizontalBars * barThickness);

                    // Set the value back to the ECObject
                    ((IECValueContainer)bmECObject.Instance)["NUMBER_OF_HORIZONTAL_BARS"].IntValue = numHorizontalBars;
                }
                // n bars leave n + 1 equal gaps. A quadrant of 0.089 with 4 bars of 0.01 leaves
                // 0.049, so each gap is 0.0098.
                spaceAvailable /= (numHorizontalBars + 1);

                // First half
                horizontalBars = GetRectBars(squareSize, squareSize, numHorizontalBars, barThickness, true);
                if (horizontalBars != null)
                {
                    // (q + t)/2 is the centre of a quadrant, since each spans from t/2 to t/2 + q
                    // out from the middle. This set goes to the quadrant with negative y and
                    // positive z, then moves up by one gap plus one bar.
                    vector = DPoint3d.FromXYZ(0.0, -(squareSize + frameThickness) / 2.0, (squareSize + frameThickness) / 2.0);
                    vector.Z += spaceAvailable + barThickness;
                    _bmApp.TranslateElement(horizontalBars, matrix, vector);
                    components.AddRange(horizontalBars);
                }

                // Second half
                horizontalBars = GetRectBars(squareSize, squareSize, numHorizontalBars, barThickness, true);
                if (horizontalBars != null)
                {
                    // The second horizontal set is mirrored into the quadrant with positive y and
                    // negative z.
                    vector = DPoint3d.FromXYZ(0.0, (squareSize + frameThickness) / 2.0, -(squareSize + frameThickness) / 2.0);
                    vector.Z += spaceAvailable + barThickness;
                    _bmApp.TranslateElement(horizontalBars, matrix, vector);
                    components.AddRange(horizontalBars);
                }

                // Vertical bars
                List<ElementHolder> verticalBars = null;

                // Calculate the number of bars
                spaceAvailable = squareSize - (numVerticalBars * barThickness);
                // Same fit check and write-back as for the horizontal bars, this time to
                // NUMBER_OF_VERTICAL_BARS.
                if (spaceAvailable < 0.0)
                {
                    numVerticalBars = (int)((squareSize - 0.0001) / (barThickness + 0.0001));
                    spaceAvailable = squareSize - (numVerticalBars * barThickness);

                    // Set the value back to the ECObject
                    ((IECValueContainer)bmECObject.Instance)["NUMBER_OF_VERTICAL_BARS"].IntValue = numVerticalBars;
                }
                spaceAvailable /= (numVerticalBars + 1);

                // First half
                verticalBars = GetRectBars(squareSize, squareSize, numVerticalBars, barThickness);
                if (verticalBars != null)
                {
                    // Vertical bars fill the two remaining quadrants: both coordinates positive
                    // here and both negative below. They are shifted along y instead of z.
                    vector = DPoint3d.FromXYZ(0.0, (squareSize + frameThickness) / 2.0, (squareSize + frameThickness) / 2.0);
                    vector.Y += spaceAvailable + barThickness;
                    _bmApp.TranslateElement(verticalBars, matrix, vector);
                    components.AddRange(verticalBars);
                }

                // Second half
                verticalBars = GetRectBars(squareSize, squareSize, numVerticalBars, barThickness);
                if (verticalBars != null)
                {
                    vector = DPoint3d.FromXYZ(0.0, -(squareSize + frameThickness) / 2.0, -(squareSize + frameThickness) / 2.0);
                    vector.Y += spaceAvailable + barThickness;
                    _bmApp.TranslateElement(verticalBars, matrix, vector);
                    components.AddRange(verticalBars);
                }
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. The method returns null.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round cover with a square opening filled by parallel bars running one way.
    /// </summary>
    public class DrawRoundCoverBars : HvacBaseGeometry
    {
        private double innerOffset;
        private double outerDiameter;
        private double frameDiameter;
        private double barThickness;
        private int numBars;
        string barDirection;
        /// <summary>
        /// True only when barDirection equals HORIZONTAL exactly, case included. Any other text
        /// gives vertical bars.
        /// </summary>
        bool horizontal = false;

        /// <summary>
        /// barDirection must not be null, because Equals is called on it. This constructor does not
        /// set _location or _direction.
        /// </summary>
        public DrawRoundCoverBars(double innerOffset, double outerDiameter, double frameDiameter, int numBars, double barThickness, string barDirection)
        {
            this.innerOffset = innerOffset;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numBars = numBars;
            this.barThickness = barThickness;
            this.barDirection = barDirection;

            if (barDirection.Equals("HORIZONTAL"))
            {
                horizontal = true;
            }
        }

        /// <summary>
        /// Same as the other constructor, plus placement. barDirection must not be null here
        /// either.
        /// </summary>
        public DrawRoundCoverBars(double innerOffset, double outerDiameter, double frameDiameter, int numBars, double barThickness, string barDirection, DPoint3d location, DVector3d direction)
        {
            this.innerOffset = innerOffset;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numBars = numBars;
            this.barThickness = barThickness;
            this.barDirection = barDirection;

            _location = location;
            _direction = direction;

            if (barDirection.Equals("HORIZONTAL"))
            {
                horizontal = true;
            }
        }

        /// <summary>
        /// Sizes the square opening, clamps the bar thickness and count, adds the round frame, then
        /// adds the bars shifted into place. Exceptions are caught, and the partial list is still
        /// placed.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            try
            {
                List<ElementHolder> barsElements = null;
                DMatrix3d matrix = DMatrix3d.Identity;
                DPoint3d vector;
                // Side of the square inscribed in the frame circle reduced by innerOffset on each
                // side.
                double squareSize = ((frameDiameter - (2 * innerOffset)) / Math.Sqrt(2.0));

                // A bar wider than the whole square falls back to 5% of it, with ten bars.
                if (barThickness > squareSize)
                {
                    barThickness = 0.05 * squareSize;
                    numBars = 10;
                }

                // The bars plus n + 1 gaps of 0.0001 must fit. For example, a square of 0.2 with 8
                // bars of 0.03 needs 0.2409, so the count becomes (int)(0.1999/0.0301) = 6.
                double totalBarSizes = (numBars * barThickness) + ((numBars + 1) * 0.0001);
                if ((totalBarSizes) > squareSize)
                {
                    numBars = (int)((squareSize - 0.0001) / (barThickness + 0.0001));
                }

                // Create the round cover
                AddRoundHollowRectShape(outerDiameter, frameDiameter, squareSize, ref components, BMdComponentType.BMdComponent_Hvac, BMdGraphicsType.BMd_ConstructionGraphics);

                // Create the Bars
                barsElements = GetRectBars(squareSize, squareSize, numBars, barThickness, horizontal);
                if (barsElements != null)
                {
                    // The remaining space is split into numBars + 1 equal gaps. With 6 bars of
                    // 0.03 in 0.2, each gap is 0.02/7 ≈ 0.0029.
                    double spaceAvailable = squareSize - (numBars * barThickness);
                    spaceAvailable /= (numBars + 1);
                    // The bar set moves by one gap plus one bar: along z for horizontal bars,
                    // along y for vertical ones.
                    if (horizontal)
                        vector = DPoint3d.FromXYZ(0.0, 0.0, spaceAvailable + barThickness);
                    else
                        vector = DPoint3d.FromXYZ(0.0, spaceAvailable + barThickness, 0.0);

                    _bmApp.TranslateElement(barsElements, matrix, vector);
                    components.AddRange(barsElements);
                }
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round mesh cover built entirely by GetCrossMeshCircular. It has a single constructor, and
    /// that one always takes a placement.
    /// </summary>
    public class DrawRoundCoverMesh : HvacBaseGeometry
    {
        private double grilleThickness;
        private double frameDiameter;
        private double horizontalAngle;
        private double horizontalSpacing;
        private double verticalAngle;
        private double verticalSpacing;

        public DrawRoundCoverMesh(double grilleThickness, double frameDiameter, double horizontalSpacing, double verticalSpacing, double horizontalAngle, double verticalAngle, DPoint3d location, DVector3d direction)
        {
            this.grilleThickness = grilleThickness;
            this.frameDiameter = frameDiameter;
            this.horizontalSpacing = horizontalSpacing;
            this.verticalSpacing = verticalSpacing;
            this.horizontalAngle = horizontalAngle;
            this.verticalAngle = verticalAngle;

            _location = location;
            _direction = direction;
        }

        /// <summary>
        /// Defaults the spacings, asks for the circular cross mesh, and places whatever came back.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            try
            {
                // Zero or negative spacing falls back to a thirtieth. The horizontal spacing uses
                // frameDiameter (0.3 gives 0.01); the vertical spacing uses grilleThickness.
                if (horizontalSpacing <= 0)
                    horizontalSpacing = frameDiameter / 30;
                if (verticalSpacing <= 0)
                    verticalSpacing = grilleThickness / 30;

                // A null mesh list leaves the result empty. The empty list still goes through the
                // final move.
                List<ElementHolder> meshElements = GetCrossMeshCircular(grilleThickness, frameDiameter, horizontalSpacing, verticalSpacing, horizontalAngle, verticalAngle);
                if (meshElements != null)
                {
                    components.AddRange(meshElements);
                }
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round cover with a square opening filled with rectangular slots.
    /// </summary>
    public class DrawRoundCoverRectSlots : HvacBaseGeometry
    {
        private double innerOffset;
        private double outerDiameter;
        private double frameDiameter;
        private double stripThickness;
        private int    numStrips;

        public DrawRoundCoverRectSlots(double innerOffset, double outerDiameter, double frameDiameter, int numStrips, double stripThickness)
        {
            this.innerOffset = innerOffset;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;
        }

        public DrawRoundCoverRectSlots(double innerOffset, double outerDiameter, double frameDiameter, int numStrips, double stripThickness, DPoint3d location, DVector3d direction)
        {
            this.innerOffset = innerOffset;
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;

            _location = location;
            _direction = direction;
        }

        /// <summary>
        /// Sizes the inscribed square, clamps the strips against it, adds the round frame with its
        /// square opening, then adds the slots and places the list.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            try
            {
                // Create the round cover
                double squareSize = ((frameDiameter - (2 * innerOffset)) / Math.Sqrt(2.0));

                // Same clamping as the round-slot covers, but measured against half the inscribed
                // square side instead of half the frame diameter. For example, frameDiameter 0.3
                // with innerOffset 0.01 gives a square of about 0.198 and a strip limit of about
                // 0.0989.
                if ((stripThickness) > ((0.5 * squareSize) - 0.0001))
                {
                    stripThickness = (0.5 * squareSize) - 0.0001;
                }
                double tempHeight = (numStrips * stripThickness) + (numStrips * 0.0001);
                if (((0.5 * squareSize) < tempHeight))
                {
                    numStrips = (int)((0.5 * squareSize) / (stripThickness + 0.0001));
                }

                AddRoundHollowRectShape(outerDiameter, frameDiameter, squareSize, ref components, BMdComponentType.BMdComponent_Hvac, BMdGraphicsType.BMd_ConstructionGraphics);

                // The slots fill the square opening, using the clamped strip thickness and count.
                // A null result adds nothing.
                List<ElementHolder> rectSlots = GetRectSlots(squareSize, squareSize, numStrips, stripThickness);
                if (rectSlots != null)
                    components.AddRange(rectSlots);
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. The method returns null.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round cover whose round frame opening is filled with round slots.
    /// </summary>
    public class DrawRoundCoverRoundSlots : HvacBaseGeometry
    {
        private double outerDiameter;
        private double frameDiameter;
        private double stripThickness;
        private int    numStrips;

        public DrawRoundCoverRoundSlots(double outerDiameter, double frameDiameter, int numStrips, double stripThickness)
        {
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;
        }

        public DrawRoundCoverRoundSlots(double outerDiameter, double frameDiameter, int numStrips, double stripThickness, DPoint3d location, DVector3d direction)
        {
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.numStrips = numStrips;
            this.stripThickness = stripThickness;

            _location = location;
            _direction = direction;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            try
            {
                // Create the round cover
                if ((stripThickness) > ((0.5 * frameDiameter) - 0.0001))
                {
                    // Same limits as the rectangular round-slot cover: a strip is at most half the
                    // frame diameter minus 0.0001, and the count is cut so the strips plus their
                    // gaps fit in half the diameter.
                    stripThickness = (0.5 * frameDiameter) - 0.0001;
                }
                double tempHeight = (numStrips * stripThickness) + (numStrips * 0.0001);
                if (((0.5 * frameDiameter) < tempHeight))
                {
                    numStrips = (int)((0.5 * frameDiameter) / (stripThickness + 0.0001));
                }
                
                // Round frame here, in place of the rectangular one.
                AddRoundHollowRoundShape(outerDiameter, frameDiameter, ref components, BMdComponentType.BMdComponent_Hvac, BMdGraphicsType.BMd_ConstructionGraphics);

                List<ElementHolder> roundSlots = GetRoundSlots(frameDiameter, numStrips, stripThickness);
                if (roundSlots != null)
                    components.AddRange(roundSlots);
            }
            catch (Exception ex)
            {

            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. The method returns null.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }

    /// <summary>
    /// Round cover made of one circular shape with radial slot holes arranged as a star.
    /// </summary>
    public class DrawRoundCoverStar : HvacBaseGeometry
    {
        private double outerDiameter;
        private double frameDiameter;
        private double innerDiameter;
        private double slotThickness;
        private int    numSlots;

        public DrawRoundCoverStar(double outerDiameter, double frameDiameter, double innerDiameter, int numSlots, double slotThickness)
        {
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.innerDiameter = innerDiameter;
            this.numSlots = numSlots;
            this.slotThickness = slotThickness;
        }

        public DrawRoundCoverStar(double outerDiameter, double frameDiameter, double innerDiameter, int numSlots, double slotThickness, DPoint3d location, DVector3d direction)
        {
            this.outerDiameter = outerDiameter;
            this.frameDiameter = frameDiameter;
            this.innerDiameter = innerDiameter;
            this.numSlots = numSlots;
            this.slotThickness = slotThickness;

            _location = location;
            _direction = direction;
        }

        /// <summary>
        /// Clamps the slot count, thickness and inner diameter, builds a circle and one slot,
        /// copies the slot round the centre, and returns one shape with holes after placing it.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            
            try
            {
                // At least three slots. Smaller or negative counts become three.
                if (numSlots < 3)
                    numSlots = 3;

                // Caps the slot at innerDiameter * sin(60°). This uses the inner diameter as
                // passed, before it is clamped below.
                double maxThickness = innerDiameter * Math.Sin((1.0 / 2.0) * Bentley.Geometry.Angle.DegreesToRadians(120.0));
                if (slotThickness > maxThickness)
                    slotThickness = maxThickness;

                // The angle π/(numSlots + 2) and gapWidth = slotThickness / tan of it set the
                // smallest inner diameter. For example, 6 slots give π/8 (tan 0.414), so a 0.02
                // slot needs an inner diameter of about 0.048 or more.
                double gapBetweenHoles = Math.PI / (numSlots + 2);
                double gapWidth = slotThickness / Math.Tan(gapBetweenHoles);
                // The inner diameter is kept between gapWidth and half the frame diameter. The
                // lower limit is applied last, so it wins if the two limits cross.
                if (innerDiameter > (0.5 * frameDiameter))
                    innerDiameter = (0.5 * frameDiameter);
                if (innerDiameter < gapWidth)
                    innerDiameter = gapWidth; // Make the center diamond as line

                ElementHolder elemHolder = null;
                DMatrix3d matrix = DMatrix3d.Identity;
                DPoint3d vector;
                // 180°/2 = 90°, a rotation about axis index 1 that orients the outer circle.
                double rotationAngle = Bentley.Geometry.Angle.DegreesToRadians(180.0);
                rotationAngle /= 2.0;
                var angle = Bentley.Geometry.Angle.FromRadians(rotationAngle);
                matrix.InitRotation(1, angle);

                // Define the holes
                ElementHolder[] holeElements = new ElementHolder[numSlots];

                // Define the outer boundary
                ElementHolder outerBoundary = null;
                // The boundary is a full circle of outerDiameter. Here frameDiameter limits only
                // the slots.
                outerBoundary = _bmApp.CreateEllipseElement(DPoint3d.Zero, outerDiameter / 2.0, outerDiameter / 2.0, matrix, -1);

                double eachStripAngle = (2.0 * Math.PI) / numSlots;
                
                matrix.InitIdentity();
                // Slot length and offset use frameDiameter as the outer limit. For example, frame
                // 0.3 and inner 0.1 give a slot 0.1 long, centred 0.1 out.
                elemHolder = GetRectShape(slotThickness, ((frameDiameter - innerDiameter) / 2.0));
                vector = DPoint3d.FromXYZ(0.0, 0.0, (frameDiameter + innerDiameter) * 0.25);
                _bmApp.TranslateElement(elemHolder, matrix, vector);

                // add to the hole list
                int counter = 0;
                holeElements[counter] = elemHolder;

                vector = DPoint3d.Zero;
                matrix = DMatrix3d.Zero;
                var angle2 = Bentley.Geometry.Angle.FromRadians(eachStripAngle);
                // One angular step about axis index 0 with no translation, reused on every pass.
                matrix.InitRotation(0, angle2);

                // As in the rectangular star, each clone is taken before the next rotation. Slot 1
                // keeps the start position and holeElements[0], the original, takes the last one.
                for (counter = 1; counter < numSlots; counter++)
                {
                    holeElements[counter] = (ElementHolder)elemHolder.Clone();
                    _bmApp.TranslateElement(elemHolder, matrix, vector);
                }

                // Create the Shape with holes
                ElementHolder shapeWithHoles = _bmApp.CreateShapeWithHoles(outerBoundary, holeElements);
                // The cover is this single element: the circle with every slot cut out.
                components.Add(shapeWithHoles);
            }
            catch (Exception ex)
            {
            }

            // Move & Rotate
            return _bmApp.TranslateElement(components, _direction, _location);
        }

        /// <summary>
        /// No insulation geometry is produced. The method returns null.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = null;

            return components;
        }
    }
}
