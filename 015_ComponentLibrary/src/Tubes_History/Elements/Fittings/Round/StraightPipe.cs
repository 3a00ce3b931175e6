/*
 * Models a straight round pipe with two fluid ports. Setup must run first: it finds ports 1 and 2
 * and reads the diameter and length, then stores a dry weight. Create3DElements builds the pipe
 * body, shortened by the end-prep allowances and shifted past the main end prep, and adds
 * insulation, end preps and symbology. It then applies a length adjustment and a stub-in shift.
 * CreateDrawingSymbol draws a centerline and optional end ticks in wireframe; otherwise it hands
 * each view type to a helper that draws an outline, or a circle for end views.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	/// <summary>
	/// Class to model a Straight Pipe
	/// </summary>
	public class StraightPipe : TwoPortLinearComponent
	{
        /// <summary>
        /// Pipe length from LENGTH, read in Setup. Create3DElements reduces it in place by the
        /// end-prep allowances.
        /// </summary>
        protected double mainLength;
		protected double mainDiameter;

        /// <summary>
        /// Port with id 1, set in Setup.
        /// </summary>
        protected FluidPort mPort;
        /// <summary>
        /// Port with id 2, set in Setup.
        /// </summary>
        protected FluidPort rPort;

		/// <summary>
		/// Default constructor for StraightPipe Class
		/// </summary>
		public StraightPipe(){}

		/// <summary>
		/// Create3DElements function for StraightPipe
		/// </summary>
		/// <returns> List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The element list is rebuilt from scratch on every call.
            elements = new List<ElementHolder>();
            try
            {
                double mainEndPrepLength = BMEndPrepHelper.GetEndPrepLength(_ports[0]);
                double runEndPrepLength = BMEndPrepHelper.GetEndPrepLength(_ports[1]);

                // A port with a positive engagement length gets no end-prep allowance.
                if (BMEndPrepHelper.GetEngagementLength(mPort) > 0.0)
                    mainEndPrepLength = 0.0;

                if (BMEndPrepHelper.GetEngagementLength(rPort) > 0.0)
                    runEndPrepLength = 0.0;

                // Example: length 1000 with allowances 10 and 15 gives a body 975 long.
                mainLength -= (mainEndPrepLength + runEndPrepLength);

                PipeDraw pipeDraw = new PipeDraw(mainLength, mainDiameter);
                List<ElementHolder> tempElems = pipeDraw.Create3DElements();

                BMApplication app = new BMApplication();

                DVector3d translationDirection = DVector3d.FromXYZ(1.0, 0, 0);
                // The X offset equals the main end-prep allowance, 10 in the example above.
                DPoint3d translationPoint = DPoint3d.FromXYZ(mainEndPrepLength, 0, 0);
                tempElems = app.TranslateElement(tempElems, translationDirection, translationPoint);

                if (tempElems != null)
                    elements.AddRange(tempElems);

                // Insulation is added only when its thickness exceeds 0.001.
                if (insulationThickness > 0.001)
                {
                    tempElems = pipeDraw.CreateInsulation(insulationThickness);

                    if (tempElems != null)
                        elements.AddRange(tempElems);
                }              

                CreateEndPreps();
                // Symbology is applied after the end preps are created.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySymbology, _bmECObject);

                LengthAdjustment();
               
                // A positive stub-in length on the main port moves every element back along X.
                // Example: 50 moves the whole set by -50.
                double stubInLength = BMECApi.GetDoubleProperty(mPort.Instance, "STUBIN_LENGTH");
                if (stubInLength > 0)
                {
                    elements = app.TranslateElement(elements, DVector3d.FromXYZ(1.0, 0, 0), DPoint3d.FromXYZ(-stubInLength, 0, 0));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught here, so the elements collected before the failure are
                // still returned.
                string errorMessage = ex.Message;
            }
            return elements;
        }

        protected override void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            DPoint3d[] coordinates = new DPoint3d[4];
            // Half the outside diameter, r.
            double diameterOffset = (double)_bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;
            double length = _bmECObject.GetDoubleValue("LENGTH");

            BMCursor cursor = new BMCursor();
            // Front draws in the plane at -r along Y; every other view draws at +r.
            double posnNomZvalue = (BMdDrawingSymbol.Front == settings.SymbolType) ? -diameterOffset : diameterOffset;
            // The rectangle goes up by r, along the length, down by 2r, and back. Example: r=50
            // and L=1000 give a 1000 by 100 outline.
            coordinates[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.Z_Positive, diameterOffset);
            coordinates[1] = cursor.TranslatePointByDirection(coordinates[0], BMdCursorDirection.X_Positive, length);
            coordinates[2] = cursor.TranslatePointByDirection(coordinates[1], BMdCursorDirection.Z_Positive, -2.0 * diameterOffset);
            coordinates[3] = cursor.TranslatePointByDirection(coordinates[2], BMdCursorDirection.X_Positive, -length);

            for (int ii = 0; ii < 4; ++ii)
            {
                coordinates[ii].Y = posnNomZvalue;
            }

            DrawingElement drawingElement = new DrawingElement();
            drawingElement.GraphicsType = BMdGraphicsType.SolidFill;
            drawingElement.Elements.Add(_app.CreateShapeElement(coordinates, 0));
            drawingSymbol.DrawingElements.Add(drawingElement);

            DrawingElement drawingElement1 = new DrawingElement();
            DPoint3d[] coordinates1 = new DPoint3d[2];
            // The centerline lies at the same Y offset as the outline.
            coordinates1[0] = DPoint3d.FromXYZ(0.0, posnNomZvalue, 0.0);
            coordinates1[1] = DPoint3d.FromXYZ(length, posnNomZvalue, 0.0);

            drawingElement1.GraphicsType = BMdGraphicsType.Line;
            drawingElement1.Elements.Add(_app.CreateLineElement(coordinates1[0], coordinates1[1]));
            drawingSymbol.DrawingElements.Add(drawingElement1);
        }

        protected override void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            DPoint3d[] coordinates = new DPoint3d[4];
            double diameterOffset = (double)_bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;
            double length = _bmECObject.GetDoubleValue("LENGTH");

            BMCursor cursor = new BMCursor();

            // Top draws at +r along Z; every other view draws at -r.
            double posnNomZvalue = (BMdDrawingSymbol.Top == settings.SymbolType) ? diameterOffset : -diameterOffset;
            coordinates[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.Y_Positive, diameterOffset);
            coordinates[1] = cursor.TranslatePointByDirection(coordinates[0], BMdCursorDirection.X_Positive, length);
            coordinates[2] = cursor.TranslatePointByDirection(coordinates[1], BMdCursorDirection.Y_Positive, -2.0 * diameterOffset);
            coordinates[3] = cursor.TranslatePointByDirection(coordinates[2], BMdCursorDirection.X_Positive, -length);

            for (int ii = 0; ii < 4; ++ii)
            {
                coordinates[ii].Z = posnNomZvalue;
            }

            DrawingElement drawingElement = new DrawingElement();
            drawingElement.GraphicsType = BMdGraphicsType.SolidFill;
            drawingElement.Elements.Add(_app.CreateShapeElement(coordinates, 0));
            drawingSymbol.DrawingElements.Add(drawingElement);

            DrawingElement drawingElement1 = new DrawingElement();
            DPoint3d[] coordinates1 = new DPoint3d[2];
            coordinates1[0] = DPoint3d.FromXYZ(0.0, 0.0, posnNomZvalue);
            coordinates1[1] = DPoint3d.FromXYZ(length, 0.0, posnNomZvalue);

            drawingElement1.GraphicsType = BMdGraphicsType.Line;
            drawingElement1.Elements.Add(_app.CreateLineElement(coordinates1[0], coordinates1[1]));
            drawingSymbol.DrawingElements.Add(drawingElement1);
        }

        protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            // The left end centers the circle on the first port, any other end view on the second
            // port.
            DPoint3d center = (BMdDrawingSymbol.LeftEnd == settings.SymbolType) ? _ports[0].Location : _ports[1].Location;
            double radius = (double)_bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;
            DMatrix3d orientation = DMatrix3d.Identity;
            BMCursor cursor = new BMCursor();

            // Flipping X for the left end reverses the circle's facing.
            if (BMdDrawingSymbol.LeftEnd == settings.SymbolType)
                cursor.FlipDirection(BMdCursorDirection.X_Positive);

            DVector3d XVec = cursor.Orientation.RowX;
            DVector3d YVec = cursor.Orientation.RowY;
            DVector3d ZVec = cursor.Orientation.RowZ;

            // The cursor's rows are passed in Z, Y, X order, so its X and Z rows trade places.
            orientation.InitRows(ref ZVec, ref YVec, ref XVec);
            double rotation = 0.0;
            // A full 360-degree circle.
            double sweep = Angle.DegreesToRadians(360.0);

            DrawingElement drawingElement = new DrawingElement();
            drawingElement.GraphicsType = BMdGraphicsType.SolidFill;
            drawingElement.Elements.Add(_app.CreateArcElement(center, radius, radius, orientation, rotation, sweep));

            drawingSymbol.DrawingElements.Add(drawingElement);
        }

        /// <summary>
        /// Creates the drawing symbol for StraightPipe
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public override DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
		{
            DrawingSymbol drawingSymbol = new DrawingSymbol();
            DPoint3d[] coordinates = new DPoint3d[2];
            double diameterOffset = (double)_bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;

            coordinates[0] = DPoint3d.Zero;
            coordinates[1] = DPoint3d.FromXYZ(_bmECObject.GetDoubleValue("LENGTH"), coordinates[0].Y, coordinates[0].Z);

            // In wireframe, end views are drawn by the left/right helper, but drawingElement is
            // still added below, empty. Other views get a centerline and optional end ticks.
            if (settings.DrawingMode == BMdDrawingMode.Wireframe)
            {
                DrawingElement drawingElement = new DrawingElement();
                drawingElement.GraphicsType = BMdGraphicsType.SolidFill;

                if ((BMdDrawingSymbol.LeftEnd == settings.SymbolType) ||
                    (BMdDrawingSymbol.RightEnd == settings.SymbolType))
                {
                    createLeftRightDrawingSymbol(drawingSymbol, settings);
                }
                else
                {
                    drawingElement.GraphicsType = BMdGraphicsType.SolidFill;
                    ElementHolder elemHolder = _app.CreateLineElement(coordinates[0], coordinates[1]);
                    if (elemHolder != null)
                        drawingElement.Elements.Add(elemHolder);

                    if (settings.IncludeEnds)
                    {
				        BMCursor cursor = new BMCursor();
				        double length = _bmECObject.GetDoubleValue("LENGTH");

                        BMdCursorDirection direction;
                        // Top and Bottom draw their ticks along Y; every other view along Z.
                        switch (settings.SymbolType)
                        {
                            case BMdDrawingSymbol.Top:
                            case BMdDrawingSymbol.Bottom:
                                direction = BMdCursorDirection.Y_Positive;
                                break;
                            case BMdDrawingSymbol.Front:
                            case BMdDrawingSymbol.Rear:
                                direction = BMdCursorDirection.Z_Positive;
                                break;
                            default:
                                direction = BMdCursorDirection.Z_Positive;
                                break;
                        }

                        // The second tick end is built from the moved first end, so the tick runs
                        // from +r to -r. Example: r=50 gives a tick from 50 to -50 at x=0, then
                        // the same tick at x=L.
                        coordinates[0] = cursor.TranslatePointByDirection(coordinates[0], direction, diameterOffset);
                        coordinates[1] = cursor.TranslatePointByDirection(coordinates[0], direction, -2.0 * diameterOffset);

                        drawingElement.Elements.Add(_app.CreateLineElement(coordinates[0], coordinates[1]));

                        coordinates[0] = cursor.TranslatePointByDirection(coordinates[0], BMdCursorDirection.X_Positive, length);
                        coordinates[1] = cursor.TranslatePointByDirection(coordinates[1], BMdCursorDirection.X_Positive, length);

                        drawingElement.Elements.Add(_app.CreateLineElement(coordinates[0], coordinates[1]));
				    }
                }
                // IncludeParent is cleared only in wireframe mode.
                drawingSymbol.IncludeParent = false;
                drawingSymbol.DrawingElements.Add(drawingElement);
            }
            else
            {
                // Symbol types not listed leave the symbol with no drawing elements.
                switch (settings.SymbolType)
                {
                    case BMdDrawingSymbol.Top:
                    case BMdDrawingSymbol.Bottom:
                        createTopBottomDrawingSymbol(drawingSymbol, settings);
                        break;

                    case BMdDrawingSymbol.Front:
                    case BMdDrawingSymbol.Rear:
                        createFrontBackDrawingSymbol(drawingSymbol, settings);
                        break;

                    case BMdDrawingSymbol.LeftEnd:
                    case BMdDrawingSymbol.RightEnd:
                        createLeftRightDrawingSymbol(drawingSymbol, settings);
                        break;
                    default:
                        break;
                }
            }

			return drawingSymbol;
        }

        /// <summary>
        /// Setup function for StraightPipe
        /// </summary>
        public override void Setup()
        {
            try
            {
                base.Setup();

                mPort = BMEndPrepHelper.GetPortByID(this._ports, 1) as FluidPort;
                rPort = BMEndPrepHelper.GetPortByID(this._ports, 2) as FluidPort;

                // A missing port 1 or port 2 ends Setup early, leaving length, placement points
                // and dry weight untouched.
                if (mPort != null)
                    mainDiameter = mPort.Diameter;
                else
                    return;

                if (rPort == null)
                    return;

                mainLength = _bmECObject.GetDoubleValue("LENGTH");

                // Ports are laid out for the full length before Create3DElements shortens it.
                portInitializationSetup(mainLength);

                _placementPoints.Clear();

                string unitSystem = _app.GetUnitSystem();

                double conversionFactor = 0.0;

                // Any other unit system leaves the factor at 0, so DRY_WEIGHT becomes 0.
                switch (unitSystem)
                {
                    case "Metric":
                    case "MixedMetric":
                        conversionFactor = 0.001;
                        break;
                    case "Imperial":
                        conversionFactor = 0.0833333333;
                        break;
                    default:
                        break;
                }

                double wt = _bmECObject.GetDoubleValue("WEIGHT");
                // Example: WEIGHT 2, length 3000 and the Metric factor 0.001 give a DRY_WEIGHT of
                // 6.
                _bmECObject.SetDoubleValue("DRY_WEIGHT", wt * mainLength * conversionFactor);
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed, so fields set before the failure keep their new
                // values.
                string errorMessage = ex.Message;
            }
        }
	}
}
