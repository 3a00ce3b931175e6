/*
 * Models a straight round run with two gas ports, implementing IBMechComponent directly. Setup
 * links the ports to the EC instance's PIPING_COMPONENT_HAS_PORT relationships. It then places
 * them at both ends of an X-axis segment of length LENGTH, with diameter NOMINAL_DIAMETER.
 * Create3DElements calls Setup and builds a constant-diameter solid plus a centerline.
 * CreateDrawingSymbol turns the same two properties into single-line or outline 2D symbols for
 * each view. Its left and right views read port locations, so Setup must have run first.
 * BMECObject has to be assigned before any of these methods is called.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    public class Linear : IBMechComponent
        {
        /// <summary>
        /// Supplies NOMINAL_DIAMETER and LENGTH to the geometry methods and the relationships to
        /// PopulatePorts; it stays null until the BMECObject setter runs.
        /// </summary>
        private IBMECObject _bmECObject;
        /// <summary>
        /// Index 0 is MAIN_PORT and index 1 is RUN_PORT; left views use index 0 and right views
        /// index 1.
        /// </summary>
        private List<Port> _gasPorts;
        /// <summary>
        /// Only copied into the end data returned by EndDataCollection.
        /// </summary>
        private ushort _discipline;

        private BMApplication _app;

        /// <summary>
        /// Ports get fixed IDs and names here. Their EC instances are attached later by
        /// PopulatePorts, and their location, direction and diameter by Setup.
        /// </summary>
        public Linear()
            {
            _app = new BMApplication();
            _gasPorts = new List<Port>();
            _gasPorts.Add(new RoundGasPort());      // MainPort
            _gasPorts.Add(new RoundGasPort());      // RunPort
            _gasPorts[0].ID = 1;
            _gasPorts[0].Name = "MAIN_PORT";
            _gasPorts[1].ID = 2;
            _gasPorts[1].Name = "RUN_PORT";
            }

        public void PopulatePorts()
            {
            int index = 0;

            // Matching relationships fill the ports in the order the instance enumerates them: the
            // first becomes MAIN_PORT's instance, the second RUN_PORT's. Relationships of other
            // classes are skipped.
            foreach (IECRelationshipInstance relInstanceItem in _bmECObject.Instance.GetRelationshipInstances())
                {
                if ("PIPING_COMPONENT_HAS_PORT" == relInstanceItem.ClassDefinition.Name)
                    {
                    _gasPorts[index++].Instance = relInstanceItem.Target;
                    }
                }
            }

        public List<BMechEndData> EndDataCollection
            {
            get
                {
                // A single entry describes both ends, since width and depth both equal the nominal
                // diameter and the shape is round.
                List<BMechEndData> endDataColl = new List<BMechEndData>();

                BMechEndData endData = new BMechEndData();
                endData.Width = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.BMD_END_SHAPE_ROUND;
                endData.Discipline = _discipline;
                endDataColl.Add(endData);

                return endDataColl;
                }
            }

        public ushort Discipline
            {
            get { return _discipline; }

            set { _discipline = value; }
            }

        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Refreshes the port links and positions from the EC instance before drawing.
            Setup();

            BMechEndData endData = new BMechEndData();
            endData.Width = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
            endData.Depth = endData.Width;
            endData.Shape = BMdEndShape.BMD_END_SHAPE_ROUND;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            // The same end data serves as start and end, so the surface is a cylinder of constant
            // nominal diameter running LENGTH from the origin.
            gatheredElement.AddSurface(endData, endData, DPoint3d.Zero,
                BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID, BMdComponentType.RUN, _bmECObject.GetDoubleValue("LENGTH"));

            // Centerline
            DPoint3d[] linePoints = new DPoint3d[2];
            linePoints[0] = DPoint3d.Zero;
            linePoints[1] = DPoint3d.FromXYZ(_bmECObject.GetDoubleValue("LENGTH"), linePoints[0].Y, linePoints[0].Z);

            // The centerline goes into the list before the solid, and only when the line element
            // could be created; weight 1 and style 4 set its appearance.
            ElementHolder centerLine = _app.CreateLineElement(linePoints[0], linePoints[1]);
            if (null != centerLine)
                {
                centerLine.LineWeight = 1;
                centerLine.LineStyle = 4;
                elements.Add(centerLine);
                }

            elements.Add(gatheredElement.Create());

            return elements;
            }

        private void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
            {
            DPoint3d[] shapePoints = new DPoint3d[4];
            double radius = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER") / 2.0;
            double length = _bmECObject.GetDoubleValue("LENGTH");
            BMCursor cursor = new BMCursor();
            // Front views put the outline in the plane at minus radius on Y, back views at plus
            // radius.
            double offset = BMdDrawingSymbol.BMD_DRAWING_SYMBOL_FRONT == settings.SymbolType ? -radius : radius;

            // The four corners step plus radius along the cursor's Z, then length along X, then
            // down the full diameter, then back. For example, diameter 4 and length 10 give a 10
            // by 4 rectangle.
            shapePoints[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Z, radius);
            shapePoints[1] = cursor.TranslatePointByDirection(shapePoints[0], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, length);
            shapePoints[2] = cursor.TranslatePointByDirection(shapePoints[1], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Z, -2.0 * radius);
            shapePoints[3] = cursor.TranslatePointByDirection(shapePoints[2], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, -length);

            // Overwriting Y flattens every corner into the view plane chosen by offset.
            for (int index = 0; index < 4; index++)
                {
                shapePoints[index].Y = offset;
                }

            DrawingElement outline = new DrawingElement();
            outline.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID;
            outline.Elements.Add(_app.CreateShapeElement(shapePoints, 0));
            drawingSymbol.DrawingElements.Add(outline);

            DrawingElement centerLine = new DrawingElement();
            DPoint3d[] linePoints = new DPoint3d[2];
            // The centerline runs from 0 to length on X, in the same plane as the outline.
            linePoints[0] = DPoint3d.FromXYZ(0.0, offset, 0.0);
            linePoints[1] = DPoint3d.FromXYZ(length, offset, 0.0);
            centerLine.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_CENTERLINE;
            centerLine.Elements.Add(_app.CreateLineElement(linePoints[0], linePoints[1]));
            drawingSymbol.DrawingElements.Add(centerLine);
            }

        private void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
            {
            DPoint3d[] shapePoints = new DPoint3d[4];
            double radius = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER") / 2.0;
            double length = _bmECObject.GetDoubleValue("LENGTH");
            BMCursor cursor = new BMCursor();
            // Top views use the plane at plus radius on Z, bottom views minus radius. The
            // rectangle is built along the cursor's Y instead of Z.
            double offset = settings.SymbolType == BMdDrawingSymbol.BMD_DRAWING_SYMBOL_TOP ? radius : -radius;

            shapePoints[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Y, radius);
            shapePoints[1] = cursor.TranslatePointByDirection(shapePoints[0], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, length);
            shapePoints[2] = cursor.TranslatePointByDirection(shapePoints[1], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Y, -2.0 * radius);
            shapePoints[3] = cursor.TranslatePointByDirection(shapePoints[2], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, -length);

            for (int index = 0; index < 4; index++)
                {
                shapePoints[index].Z = offset;
                }

            DrawingElement outline = new DrawingElement();
            outline.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID;
            outline.Elements.Add(_app.CreateShapeElement(shapePoints, 0));
            drawingSymbol.DrawingElements.Add(outline);

            DrawingElement centerLine = new DrawingElement();
            DPoint3d[] linePoints = new DPoint3d[2];
            linePoints[0] = DPoint3d.FromXYZ(0.0, 0.0, offset);
            linePoints[1] = DPoint3d.FromXYZ(length, 0.0, offset);
            centerLine.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_CENTERLINE;
            centerLine.Elements.Add(_app.CreateLineElement(linePoints[0], linePoints[1]));
            drawingSymbol.DrawingElements.Add(centerLine);
            }

        private void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
            {
            DMatrix3d rotation = DMatrix3d.Identity;
            DVector3d rowX, rowY, rowZ;
            // Port locations are set by Setup, so Setup must have run for the circle to sit at the
            // chosen end.
            DPoint3d center = BMdDrawingSymbol.BMD_DRAWING_SYMBOL_LEFT == settings.SymbolType ? _gasPorts[0].Location : _gasPorts[1].Location;
            double radius = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER") / 2.0;
            BMCursor cursor = new BMCursor();

            if (BMdDrawingSymbol.BMD_DRAWING_SYMBOL_LEFT == settings.SymbolType)
                {
                // Only the left view flips the cursor's X direction before the rotation is built.
                cursor.FlipDirection(BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X);
                }

            DrawingElement circle;
            rowX = cursor.Orientation.RowX;
            rowY = cursor.Orientation.RowY;
            rowZ = cursor.Orientation.RowZ;
            // Rows are passed in Z, Y, X order, so the cursor's X direction, flipped for the left
            // view, becomes the matrix's third row.
            rotation.InitRows(ref rowZ, ref rowY, ref rowX);

            circle = new DrawingElement();
            circle.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID;
            // Equal radii and a sweep from 0 to 360 degrees give a full circle of the nominal
            // diameter.
            circle.Elements.Add(_app.CreateArcElement(center, radius, radius, rotation, 0.0, Angle.DegreesToRadians(360.0)));
            drawingSymbol.DrawingElements.Add(circle);
            }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
            {
            DrawingSymbol drawingSymbol = new DrawingSymbol();
            DPoint3d[] linePoints = new DPoint3d[2];
            double radius = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER") / 2.0;

            linePoints[0] = DPoint3d.Zero;
            // This straight line from the origin to LENGTH on X is drawn only in single-line views
            // other than left and right.
            linePoints[1] = DPoint3d.FromXYZ(_bmECObject.GetDoubleValue("LENGTH"), linePoints[0].Y, linePoints[0].Z);

            // Single-line mode sets IncludeParent to false and adds drawingElement. All other
            // modes build outlines through the three helpers.
            if (settings.DrawingMode == BMdDrawingMode.BMD_DRAWING_MODE_SINGLE_LINE)
                {
                DrawingElement drawingElement = new DrawingElement();
                drawingElement.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID;

                if (BMdDrawingSymbol.BMD_DRAWING_SYMBOL_LEFT == settings.SymbolType ||
                    BMdDrawingSymbol.BMD_DRAWING_SYMBOL_RIGHT == settings.SymbolType)
                    {
                    createLeftRightDrawingSymbol(drawingSymbol, settings);
                    }
                else
                    {
                    drawingElement.GraphicsType = BMdGraphicsType.BMD_GRAPHICS_TYPE_SOLID;
                    ElementHolder line = _app.CreateLineElement(linePoints[0], linePoints[1]);
                    if (null != line)
                        {
                        drawingElement.Elements.Add(line);
                        }

                    // End ticks cross the line at both ends. With diameter 4 and length 10, the
                    // first runs from plus 2 to minus 2 at X 0, and the second is the same tick
                    // moved 10 along X.
                    if (settings.IncludeEnds)
                        {
                        BMCursor cursor = new BMCursor();
                        double length = _bmECObject.GetDoubleValue("LENGTH");
                        BMdCursorDirection endDirection;

                        // Front and back views draw the ticks along the cursor's Z; every other
                        // view type draws them along its Y.
                        switch (settings.SymbolType)
                            {
                            case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_FRONT:
                            case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_BACK:
                                endDirection = BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Z;
                                break;
                            default:
                                endDirection = BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_Y;
                                break;
                            }

                        linePoints[0] = cursor.TranslatePointByDirection(linePoints[0], endDirection, radius);
                        // Starts from the already moved point, so the tick spans from plus radius
                        // to minus radius.
                        linePoints[1] = cursor.TranslatePointByDirection(linePoints[0], endDirection, -2.0 * radius);
                        drawingElement.Elements.Add(_app.CreateLineElement(linePoints[0], linePoints[1]));

                        linePoints[0] = cursor.TranslatePointByDirection(linePoints[0], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, length);
                        linePoints[1] = cursor.TranslatePointByDirection(linePoints[1], BMdCursorDirection.BMD_CURSOR_DIR_ROTATED_X, length);
                        drawingElement.Elements.Add(_app.CreateLineElement(linePoints[0], linePoints[1]));
                        }
                    }

                drawingSymbol.IncludeParent = false;
                drawingSymbol.DrawingElements.Add(drawingElement);
                }
            else
                {
                // A symbol type not listed here returns a symbol with no elements.
                switch (settings.SymbolType)
                    {
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_TOP:
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_BOTTOM:
                        createTopBottomDrawingSymbol(drawingSymbol, settings);
                        break;
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_FRONT:
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_BACK:
                        createFrontBackDrawingSymbol(drawingSymbol, settings);
                        break;
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_LEFT:
                    case BMdDrawingSymbol.BMD_DRAWING_SYMBOL_RIGHT:
                        createLeftRightDrawingSymbol(drawingSymbol, settings);
                        break;
                    }
                }

            return drawingSymbol;
            }

        public List<PlacementPoint> PlacementPoints
            {
            get { throw new Exception("The method or operation is not implemented."); }
            }

        /// <summary>
        /// Labels, key points and dimensions are not produced; callers receive null.
        /// </summary>
        public List<ElementHolder> CreateLabel(string propertyName)
            {
            return null;
            }

        public List<ElementHolder> CreateKeyPoints()
            {
            return null;
            }

        public List<ElementHolder> CreateDimensions()
            {
            return null;
            }

        public IBMECObject BMECObject
            {
            get { return _bmECObject; }

            set { _bmECObject = value; }
            }

        /// <summary>
        /// Returns the field itself, so callers see the values Setup writes later.
        /// </summary>
        public List<Port> Ports
            {
            get { return _gasPorts; }
            }

        public void Setup()
            {
            PopulatePorts();

            // Direction starts at minus X for MAIN_PORT and is negated after each port, so
            // RUN_PORT faces plus X.
            DPoint3d direction = DPoint3d.FromXYZ(-1.0, 0.0, 0.0);
            DPoint3d location = DPoint3d.Zero;

            // Trace with LENGTH 10: MAIN_PORT at (0,0,0) facing (-1,0,0), RUN_PORT at (10,0,0)
            // facing (1,0,0), both oriented plus Z. The cast holds because the constructor adds
            // only RoundGasPort entries.
            foreach (RoundGasPort port in _gasPorts)
                {
                port.Location = DPoint3d.FromXYZ(location.X, location.Y, location.Z);
                port.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                port.Direction = DVector3d.FromXYZ(direction.X, direction.Y, direction.Z);
                port.Diameter = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");

                direction.ScaleInPlace(-1.0);
                // Advancing after assignment places the first port at the origin and the second at
                // LENGTH.
                location.X += _bmECObject.GetDoubleValue("LENGTH");
                }
            }

        /// <summary>
        /// Reports that this run is not a flow break and, below, that it has no ports outside its
        /// discipline.
        /// </summary>
        public bool IsFlowBreak()
            {
            return false;
            }

        public bool HasNonDisciplinePorts()
            {
            return false;
            }

        /// <summary>
        /// Conversion reports success; being virtual, subclasses may override it.
        /// </summary>
        public virtual bool Convert()
            {
            return true;
            }

        /// <summary>
        /// No centerline traversal is provided; callers receive null.
        /// </summary>
        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
            {
            return null;
            }
        }
    }
