/*
 * Supplies the shared behaviour of HVAC duct components. The constructor sets unit-dependent
 * defaults. Setup binds ports to their stored port instances and reads the wall, insulation,
 * end-type and centre-offset settings. Geometry helpers then build on those values:
 * CreateHvacEndPreps sizes each end preparation from the port dimensions plus twice the wall
 * thickness Setup stored, and each piece it builds adds to a running outside surface area written
 * back to the component. Drawing symbols are outline and end-line sketches from the nominal width,
 * height and length properties, and the rest are property accessors and fixed lookup tables for
 * round duct connection, tap and X lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BM = Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;

using Bentley.Geometry;
using BMCL = Bentley.Building.Mechanical.ComponentLibrary;
using BMCLD = Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.ECObjects.Schema;
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.Exceptions;
using Bentley.ECObjects;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{    /// <summary>
    /// Defines properties and methods common to all HVAC components.
    /// </summary>
    public abstract class HvacComponent : BaseComponent
    {
        /// <summary>
        /// The unit system and centre-line setting are read once here. imperialFlag keeps the value
        /// from this moment, even if the application's unit string changes later.
        /// </summary>
        public HvacComponent()
        {
            _placementPoints = new System.Collections.Generic.List<PlacementPoint>();
            _addcenterline = false;
            _addcenterline = _app.GetHvacAddCenterLineValue();

            //if Metric units, 1.5inches = 38mm end prep length
            if (_app.GetUnitSystem() == "Metric")
            {
                // Metric replaces the 1.5 field default with 38. A unit string other than exactly
                // Metric keeps 1.5.
                _endprepsizeDefaultValue = 38.0;
            }

            // Cached copy of IsImperial. A unit string that is neither Imperial nor Metric gives
            // false here and also keeps the 1.5 default.
            imperialFlag = this.IsImperial();

            // Off by default. When set, CreateHvacEndPreps shifts female end preps on the ports
            // named MAIN_PORT and RUN_PORT along X by their end preparation length.
            LindabFemaleFlag = false;
        }
        /// <summary>
        /// Exact, case-sensitive comparison with the application's unit string; any other value,
        /// Metric included, returns false.
        /// </summary>
        public bool IsImperial()
        {
            bool imperialFlag = false;
            if (_app.GetUnitSystem() == "Imperial")
            {
                imperialFlag = true;
            }
            return imperialFlag;
        }

        #region DrawingSymbolGeneration
        /// <summary>
        /// Draws a front or back view. In 3D it builds a rectangle whose sides are the nominal
        /// height and the length, then sets every corner's Y to half the nominal width. Two lines
        /// across the height, reaching 2 units past each edge, mark the start and the far end. For
        /// height 10 and length 30 the corners sit at 5 and -5 across and at 0 and 30 along, and
        /// the end lines run from 7 to -7.
        /// </summary>
        private void createFrontBackDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
        {
            double height = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
            double width = _bmECObject.GetDoubleValue("NOMINAL_WIDTH") / 2d;
            double length = _bmECObject.GetDoubleValue("LENGTH");
            BMCursor tempCursor = new BMCursor();
            DPoint3d[] points = new DPoint3d[4];
            if (BMdDrawingMode.ThreeDimensional == settings.DrawingMode)
            {
                DrawingElement drElem = new DrawingElement();
                //Front/Back
                points[0] = tempCursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.Left, height / 2d);
                points[1] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Forward, length);
                points[2] = tempCursor.TranslatePointByDirection(points[1], BMdCursorDirection.Left, -height);
                points[3] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Left, -height);
                // Negating the half width puts the Back face on the opposite side from Front; a
                // nominal width of 16 gives Y = 8 for Front and Y = -8 for Back.
                if (BMdDrawingSymbol.Back == settings.SymbolType)
                {
                    width *= -1d;
                }
                for (int i = 0; i < 4; i++)
                {
                    points[i].Y = width;
                }
                drElem.GraphicsType = BMdGraphicsType.Steel;
                drElem.Elements.Add(_app.CreateShapeElement(points, 0));
                //Center lines
                DPoint3d[] tempPts = new DPoint3d[2];
                tempPts[0] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Left, 2d);
                tempPts[1] = tempCursor.TranslatePointByDirection(points[3], BMdCursorDirection.Left, -2d);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Forward, length);
                tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[1], BMdCursorDirection.Forward, length);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                symbol.DrawingElements.Add(drElem);
                symbol.IncludeParent = false;
            }
            else
            {
                // In 2D only lines are drawn: an axis along the length, then end lines across the
                // full height at the start and at the length. points[0] still holds its default
                // zero point here, so the axis runs from the origin forward by the length.
                DrawingElement drElem = new DrawingElement();
                DPoint3d[] tempPts = new DPoint3d[2];
                tempPts[0] = DPoint3d.Zero;
                tempPts[1] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Forward, length);
                drElem.GraphicsType = BMdGraphicsType.Steel;
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                // Moves to the top edge first; the second point is then taken from that moved
                // point, so the line spans the whole height.
                tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Left, height / 2d);
                tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Left, -height);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                // Both ends shift by the same length, drawing the matching end line at the far
                // end.
                tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Forward, length);
                tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[1], BMdCursorDirection.Forward, length);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                symbol.DrawingElements.Add(drElem);
                symbol.IncludeParent = false;
            }

        }

        /// <summary>
        /// Mirrors the front/back case for a top or bottom view. The rectangle spans the nominal
        /// width and the length, every corner gets Z at half the nominal height, and BottomEnd
        /// negates it. The end lines extend 2 units past the width on each side.
        /// </summary>
        private void createTopBottomDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
        {
            double width = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
            double height = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT") / 2d;
            double length = _bmECObject.GetDoubleValue("LENGTH");
            BMCursor tempCursor = new BMCursor();
            if (BMdDrawingMode.ThreeDimensional == settings.DrawingMode)
            {
                DrawingElement drElem = new DrawingElement();
                DPoint3d[] points = new DPoint3d[4];
                points[0] = tempCursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.Up, width / 2d);
                points[1] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Forward, length);
                points[2] = tempCursor.TranslatePointByDirection(points[1], BMdCursorDirection.Up, -width);
                points[3] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Up, -width);
                if (BMdDrawingSymbol.BottomEnd == settings.SymbolType)
                {
                    height *= -1d;
                }
                for (int i = 0; i < 4; i++)
                {
                    points[i].Z = height;
                }
                drElem.GraphicsType = BMdGraphicsType.Steel;
                drElem.Elements.Add(_app.CreateShapeElement(points, 0));
                //Added Center Lines
                DPoint3d[] tempPts = new DPoint3d[2];
                tempPts[0] = tempCursor.TranslatePointByDirection(points[0], BMdCursorDirection.Up, 2.0d);
                tempPts[1] = tempCursor.TranslatePointByDirection(points[3], BMdCursorDirection.Up, -2.0d);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Forward, length);
                tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[1], BMdCursorDirection.Forward, length);
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                symbol.DrawingElements.Add(drElem);
                symbol.IncludeParent = false;

            }
            else
            {
                DrawingElement drElem = new DrawingElement();
                DPoint3d[] tempPts = new DPoint3d[2];
                tempPts[0] = DPoint3d.Zero;
                // Reads LENGTH again instead of using length; both come from the same property.
                tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Forward, _bmECObject.GetDoubleValue("LENGTH"));
                drElem.GraphicsType = BMdGraphicsType.Steel;
                drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                // Unlike the front/back 2D view, the end lines here are added only when the
                // settings ask for ends.
                if (settings.IncludeEnds)
                {
                    tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Up, width / 2d);
                    tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Up, -width);
                    drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                    tempPts[0] = tempCursor.TranslatePointByDirection(tempPts[0], BMdCursorDirection.Forward, length);
                    tempPts[1] = tempCursor.TranslatePointByDirection(tempPts[1], BMdCursorDirection.Forward, length);
                    drElem.Elements.Add(_app.CreateLineElement(tempPts[0], tempPts[1]));
                }
                symbol.DrawingElements.Add(drElem);
                symbol.IncludeParent = false;
            }
        }

        /// <summary>
        /// Dispatches on the symbol type to the private builders above, each of which clears
        /// IncludeParent. Any other type, left or right included, returns an empty symbol.
        /// </summary>
        public override DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            DrawingSymbol symbol = new DrawingSymbol();
            switch (settings.SymbolType)
            {
                case BMdDrawingSymbol.TopEnd:
                case BMdDrawingSymbol.BottomEnd:
                    this.createTopBottomDrawingSymbol(settings, symbol);
                    break;
                case BMdDrawingSymbol.Front:
                case BMdDrawingSymbol.Back:
                    this.createFrontBackDrawingSymbol(settings, symbol);
                    break;
                default:
                    break;
            }
            return symbol;
        }
        #endregion

        #region Placement/Ports/Construction
        /// <summary>
        /// Binds each entry in _ports to a port instance related through HVAC_COMPONENT_HAS_PORT,
        /// ignoring TAP_PORT targets. A port matches when its ID is 0 or equals the target's
        /// PORT_SEQUENCE_NUMBER. The first match not yet marked PORT_ASSIGNED takes the instance
        /// and is marked, so the next relationship moves on to another port. If any binding filled
        /// a port with ID 0, all ports are renumbered 1, 2, 3 in list order, and the marker is then
        /// removed from each port.
        /// </summary>
        public override void PopulatePorts()
        {
            try
            {
                Boolean isNew = false;
                foreach (IECRelationshipInstance item in _bmECObject.Instance.GetRelationshipInstances())
                {
                    if (item.ClassDefinition.Name == "HVAC_COMPONENT_HAS_PORT")
                    {
                        if (item.Target.ClassDefinition.Name.Equals("TAP_PORT"))
                            continue;
                        foreach (Port port in this._ports)
                        {
                            // With all IDs at 0, the relationships fill the ports in the order
                            // they come back, because a port is skipped once it is marked.
                            if (port.ID == 0 || port.ID == item.Target.GetPropertyValue("PORT_SEQUENCE_NUMBER").IntValue)
                            {
                                if (!port.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
                                {
                                    port.Instance = item.Target;
                                    port.Instance.ExtendedDataValueSetter["PORT_ASSIGNED"] = true;
                                    // A numbered match stops the search without asking for
                                    // renumbering.
                                    if (port.ID != 0)
                                        break;
                                    isNew = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                int Id = 1;
                foreach (Port port in this._ports)
                {
                    if (isNew)
                        port.ID = Id++;
                    // Removing the marker lets a later PopulatePorts call bind the same ports
                    // again.
                    if (port.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
                        port.Instance.ExtendedData.Remove("PORT_ASSIGNED");
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }
        /// <summary>
        /// Raises length to the run a transition between two duct sizes needs at the given
        /// divergence angle, and never lowers it. The larger of the half width change and the half
        /// height change is divided by tan(angle). Example: 20x10 to 12x10 at 30 degrees gives
        /// differences 4 and 0, so 4 / 0.577 = 6.93; a passed length of 5 becomes 6.93, and a
        /// length of 8 stays.
        /// </summary>
        public void getTransitionLengthFromAngle(double duct1Width, double duct1Height, double duct2Width, double duct2Height, double divAngle, ref double length)
        {
            double highestDifference = 0.0;
            double angle = 0.0;
            divAngle = Angle.DegreesToRadians(divAngle);
            divAngle = Math.Abs(divAngle);
            //these pipes are meant to be straight but have an offset.
            if ((0.00001 > divAngle) || ((Math.PI - 0.00001 < divAngle) && (Math.PI + 0.00001 > divAngle)))
            {
                angle = Math.PI / 6.0;
            }
            else
            {
                angle = divAngle;
            }
            double difference1 = Math.Abs((duct1Width - duct2Width) / 2.0);
            double difference2 = Math.Abs((duct1Height - duct2Height) / 2.0);

            highestDifference = difference1 > difference2 ? difference1 : difference2;
            double transLength = highestDifference / Math.Tan(angle);
            // A zero or negative result falls back to duct1Width. Matching sizes such as 12x10 to
            // 12x10 give 12, and an angle past 90 degrees gives a negative tangent, so it also
            // takes duct1Width.
            transLength = (transLength > 0.0) ? transLength : duct1Width;
            if (length < transLength)
                length = transLength;

        }

        /// <summary>
        /// A non-zero wall thickness replaces the requested type with Steel. Null holders are
        /// skipped, and symbology for the whole list is then set by level from this component.
        /// </summary>
        public void SetTypeAndSymbology(ref List<ElementHolder> graphics, BMdGraphicsType graphicsType)
        {
            if (GetWallThickness() != 0)
                graphicsType = BMdGraphicsType.Steel;

            foreach (ElementHolder holder in graphics)
            {
                if (null != holder)
                {
                    holder.SetGraphicsType(graphicsType, false);
                }
            }
            BMCLD.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(graphics, 0, -1, BM.BMSymbolBasisType.ByLevel, this._bmECObject);
        }

        /// <summary>
        /// Adds the converted area to the running surfaceArea total instead of replacing it, so
        /// every end prep built adds to the stored OUTSIDE_SURFACE_AREA. The comparison uses the
        /// unrounded total, while the value written is rounded to three decimals.
        /// </summary>
        public void CalculateOutsideSurfaceArea(double dSurfaceArea)
        {
            dSurfaceArea = _app.ConvertSurfaceArea(dSurfaceArea);
            this.surfaceArea += (dSurfaceArea);
            if (_bmECObject.GetDoubleValue("OUTSIDE_SURFACE_AREA") != this.surfaceArea)
            {
                _bmECObject.SetDoubleValue("OUTSIDE_SURFACE_AREA", Math.Round(this.surfaceArea, 3));
            }
        }

        /// <summary>
        /// Builds a matrix whose columns are the port direction, direction crossed with the port
        /// orientation, and the port orientation itself; the cursor takes this as its frame for the
        /// end prep.
        /// </summary>
        private DMatrix3d GetEndPrepOrientation(Port port)
        {
            DMatrix3d orient = DMatrix3d.Zero;
            DVector3d direction = port.Direction;
            DVector3d orientation, up = port.Orientation;
            orientation = direction.CrossProduct(ref up);
            orient.InitColumns(ref direction, ref orientation, ref up);
            return orient;
        }
        //
        //The following function should be called after the creation of 3d graphics
        //This holds for vav boxes and actuators, as they are made using graphics
        //You should not have to override this function
        //Please check for re-usability.
        public List<ElementHolder> CreateHvacEndPreps()
        {
            // Builds one connection piece for each gas port whose end preparation is not plain.
            // The outer end size is the port size plus twice the wall thickness from Setup. The
            // bore depends on the end type: flange adds twice the prep size, male subtracts it
            // once, female adds it once. Example: round diameter 10, wall 1 and a flange of size
            // 1.5 give end 12 and bore 15; a male end of size 1 gives bore 11.
            List<ElementHolder> endPreps = null;
            try
            {
                BMGatheredElement holderBuilder = _app.CreateGatheredElement();
                // These three are created once and reused for every port; each recognised port
                // type and end preparation overwrites them.
                BMdHvacConnectionType endPrepType = BMdHvacConnectionType.Plain;
                BMechEndData endData = new BMechEndData();
                BMechEndData boreData = new BMechEndData();

                // Created before the loop, so a failure while handling a port returns the end
                // preps built so far. A failure before this line returns null.
                endPreps = new List<ElementHolder>();
                foreach (Port port in _ports)
                {
                    if (port is GasPort)
                    {
                        GasPort p = (GasPort)port;

                        // Plain ends produce no geometry and add no surface area.
                        if (p.EndPreparation == "HVAC_PLAIN_END")
                            continue;
                        // These are exact type checks, so a subclass of these port types matches
                        // none of the branches.
                        if (port.GetType() == typeof(RectangularGasPort))
                        {
                            RectangularGasPort rectPort = (RectangularGasPort)port;
                            endData.Width = rectPort.Width + (2 * _doublewallThicknes);
                            endData.Depth = rectPort.Height + (2 * _doublewallThicknes);
                            endData.Shape = BMdEndShape.Rectangular;

                            boreData.Width = rectPort.Width;
                            boreData.Depth = rectPort.Height;
                            boreData.Shape = BMdEndShape.Rectangular;
                        }
                        else if (port.GetType() == typeof(OvalGasPort))
                        {
                            OvalGasPort rectPort = (OvalGasPort)port;
                            endData.Width = rectPort.Width + (2 * _doublewallThicknes);
                            endData.Depth = rectPort.Height + (2 * _doublewallThicknes);
                            endData.Shape = BMdEndShape.Oval;

                            boreData.Width = rectPort.Width;
                            boreData.Depth = rectPort.Height;
                            boreData.Shape = BMdEndShape.Oval;
                        }
                        else if (port.GetType() == typeof(RoundGasPort))
                        {
                            RoundGasPort roundPort = (RoundGasPort)port;
                            endData.Width = roundPort.Diameter + (2 * _doublewallThicknes);
                            endData.Depth = roundPort.Diameter + (2 * _doublewallThicknes);
                            endData.Shape = BMdEndShape.Round;

                            boreData.Width = roundPort.Diameter;
                            boreData.Depth = roundPort.Diameter;
                            boreData.Shape = BMdEndShape.Round;
                        }
                        switch (p.EndPreparation)
                        {
                            case "HVAC_FLANGE_END":
                                boreData.Width = endData.Width + (2 * p.EndPreparationSize);
                                boreData.Depth = endData.Depth + (2 * p.EndPreparationSize);
                                endPrepType = BMdHvacConnectionType.Flange;
                                break;
                            case "HVAC_MALE_END":
                                boreData.Width = endData.Width - p.EndPreparationSize;
                                boreData.Depth = endData.Depth - p.EndPreparationSize;
                                endPrepType = BMdHvacConnectionType.Saddle;
                                break;
                            case "HVAC_FEMALE_END":
                                boreData.Width = endData.Width + p.EndPreparationSize;
                                boreData.Depth = endData.Depth + p.EndPreparationSize;
                                endPrepType = BMdHvacConnectionType.Stub;
                                break;
                        }
                        // With LindabFemaleFlag set, a female end on MAIN_PORT moves
                        // +EndPreparationLength along X and one on RUN_PORT moves the other way.
                        // The new point keeps only X, with Y and Z set to 0.
                        if (LindabFemaleFlag == true)
                        {
                            if (p.Name == "MAIN_PORT")
                            {
                                if (p.EndPreparation == "HVAC_FEMALE_END")
                                    holderBuilder.Cursor.Location = DPoint3d.FromXYZ(p.Location.X + p.EndPreparationLength, 0, 0);
                                else
                                    holderBuilder.Cursor.Location = port.Location;
                            }
                            else if (p.Name == "RUN_PORT")
                            {
                                if (p.EndPreparation == "HVAC_FEMALE_END")
                                    holderBuilder.Cursor.Location = DPoint3d.FromXYZ(p.Location.X - p.EndPreparationLength, 0, 0);
                                else
                                    holderBuilder.Cursor.Location = port.Location;
                            }
                            else
                                holderBuilder.Cursor.Location = port.Location;
                        }
                        else
                            holderBuilder.Cursor.Location = port.Location;

                        // Set End Preparation Orientation
                        DMatrix3d orient = GetEndPrepOrientation(port);
                        holderBuilder.Cursor.Orientation = orient;
                        holderBuilder.AddConnection(endData,
                                                    boreData,
                                                    p.EndPreparationLength,
                                                    endPrepType,
                                                    BMdComponentType.SpecialtyPart,
                                                    BMdGraphicsType.Steel);
                        ElementHolder holder = holderBuilder.Create();
                        // Each created piece's surface area is added to the component total.
                        CalculateOutsideSurfaceArea(holderBuilder.SurfaceArea);
                        endPreps.Add(holder);
                        // Called on the whole list every iteration, so earlier holders are set to
                        // Steel again each time.
                        SetTypeAndSymbology(ref endPreps, BMdGraphicsType.Steel);
                    }
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }

            return endPreps;
        }

        //
        //Graphics element creation
        //If an object overrides it, it employs any steps for creating graphic elements
        //This must be called within the third-party applications.
        //It will be called through the baseclass objects.
        public override List<ElementHolder> Create3DElements()
        {
            return null;
        }
        //
        //Return the key point graphics for th object.
        public override List<ElementHolder> CreateKeyPoints()
        {
            // Key points, like 3D elements, dimensions and labels, return null at this level.
            return null;
        }
        //
        //Create dimension graphics
        public override List<ElementHolder> CreateDimensions()
        {
            return null;
        }
        //Overriding Drawing Symbols Base Class
        protected override void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            // These protected overrides take the symbol first and do nothing. CreateDrawingSymbol
            // calls the private methods of the same name, which take the settings first.
            return;
        }

        protected override void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            return;
        }

        protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            return;
        }


        #endregion

        #region Labels
        public override List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }
        #endregion

        #region "Shapes"
        /// <summary>
        /// Each read builds a new single-entry list: one rectangular shape from NOMINAL_WIDTH and
        /// NOMINAL_HEIGHT, tagged with the component discipline, whatever the actual port shapes
        /// are.
        /// </summary>
        public override List<BMechEndData> EndDataCollection
        {
            get
            {
                List<BMechEndData> endDataCollection = new List<BMechEndData>();
                BMechEndData endData = new BMechEndData();
                double NominalWidth;
                double NominalHeight;
                NominalWidth = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
                NominalHeight = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
                endData.Width = NominalWidth;
                endData.Depth = NominalHeight;
                endData.Shape = BMdEndShape.Rectangular;
                endData.Discipline = this._discipline;
                endDataCollection.Add(endData);
                return endDataCollection;
            }
        }

        /// <summary>
        /// Maps COMPONENT_TYPE to a wall thickness. Single wall gives 0, the double wall names give
        /// 1 to 4 passed through HvacUtil.ConvertValue, and any other text is parsed as a number
        /// and converted the same way. A missing, null or empty property, or no component object,
        /// gives 0.
        /// </summary>
        public double GetWallThickness()
        {
            double thickness = 0.0;
            if (null != _bmECObject)
            {
                IECPropertyValue pv = _bmECObject.Instance.GetPropertyValue("COMPONENT_TYPE");

                if (pv != null && pv.IsNull == false && pv.StringValue != "")
                {
                    switch (pv.StringValue)
                    {
                        case "SINGLEWALL":
                        case "SingleWall":
                            thickness = 0.0;
                            break;
                        case "DOUBLEWALL-1":
                        case "DoubleWall-1":
                        case "DOUBLEWALL_ONE":
                            thickness = HvacUtil.ConvertValue(1.0);
                            break;
                        case "DOUBLEWALL-2":
                        case "DoubleWall-2":
                        case "DOUBLEWALL_TWO":
                            thickness = HvacUtil.ConvertValue(2.0);
                            break;
                        case "DOUBLEWALL-3":
                        case "DoubleWall-3":
                        case "DOUBLEWALL_THREE":
                            thickness = HvacUtil.ConvertValue(3.0);
                            break;
                        case "DOUBLEWALL-4":
                        case "DoubleWall-4":
                        case "DOUBLEWALL_FOUR":
                            thickness = HvacUtil.ConvertValue(4.0);
                            break;
                        default:
                            // double.Parse throws FormatException for text that is not a number,
                            // such as an unlisted wall name. Nothing here catches it, so it
                            // reaches the caller, Setup included.
                            thickness = HvacUtil.ConvertValue(double.Parse(pv.StringValue));
                            break;
                    }
                }
            }
            return thickness;
        }
        #endregion

        #region Setup
        /// <summary>
        /// Binds ports first, then stores the wall thickness that CreateHvacEndPreps adds to each
        /// port size, so it must run before end preps are built. WALL_THICKNESS is written only
        /// when the component already has that property.
        /// </summary>
        public override void Setup()
        {
            this.PopulatePorts();
            _doublewallThicknes = this.GetWallThickness();
            IECPropertyValue pv = _bmECObject.Instance.GetPropertyValue("WALL_THICKNESS");
            if (pv != null)
            {
                _bmECObject.SetDoubleValue("WALL_THICKNESS", _doublewallThicknes);
            }

            // A non-zero wall thickness is reused as the insulation thickness. Otherwise
            // INSULATION_THICKNESS is read, and a missing, non-numeric or negative value becomes
            // 0.
            if (_doublewallThicknes != 0)
                _insulationThickness = _doublewallThicknes;
            else
            {
                pv = _bmECObject.Instance.GetPropertyValue("INSULATION_THICKNESS");

                if (pv == null || !pv.TryGetDoubleValue(out _insulationThickness) || _insulationThickness < 0)
                    _insulationThickness = 0;
            }

            //endtype accepts only ; delimited inputs. for example :HVAC_MALE_END;HVAC_FLANGE_END;LINDAB_MALE_END
            if (null != _bmECObject.Instance.GetPropertyValue("END_TYPE"))
                _endtype = _bmECObject.GetStringValue("END_TYPE");
            else
                _endtype = "-;-;";

            // Placement points and centre offset are reset on each Setup. The offset comes from
            // the CENTER_OFFSET extended data when present, and the unboxing cast throws
            // InvalidCastException if that entry is not a DVector3d.
            _placementPoints = new List<PlacementPoint>();
            _centerOffset = DVector3d.FromXYZ(0, 0, 0);
            if (_bmECObject.Instance.ExtendedData.ContainsKey("CENTER_OFFSET"))
            {
                _centerOffset = (DVector3d)_bmECObject.Instance.ExtendedData["CENTER_OFFSET"];
            }
        }


        /// <summary>
        /// Moves the given elements by the negated centre offset, with an identity rotation. A zero
        /// offset leaves them untouched. Example: an offset of (2, 0, -1) translates every element
        /// by (-2, 0, 1).
        /// </summary>
        public void NegateOffset(List<ElementHolder> elementList)
        {
            //Apply offset manipulation....For all 0,0,0 non-default offset manipulation will be not done for the connectivity problem.
            if (_centerOffset.X != 0 || _centerOffset.Y != 0 || _centerOffset.Z != 0)
            {
                DVector3d unitXV = DVector3d.FromXYZ(_centerOffset.X * -1, _centerOffset.Y * -1, _centerOffset.z * -1);
                DMatrix3d rotationMatrix = new DMatrix3d();
                rotationMatrix.InitIdentity();
                _app.TranslateElement(elementList, rotationMatrix, (DPoint3d)unitXV);
            }
        }

        /// <summary>
        /// Virtual; returns null unless a derived class overrides it.
        /// </summary>
        public virtual List<ElementHolder> CreateInsulation()
        {
            return null;
        }
        #endregion

        #region From MechHvac Script
        ///<summary>
        ///Gets the property value from given component. 
        ///</summary>
        ///<param name="propertyName">Name of the Property on the component</param>
        ///<param name="reportMissing">Not used.</param>
        ///<returns>The property value as a string. If the property value is null it returns a blank</returns>
        public string GetPropertyAsString(string propertyName, bool reportMissing = false)
        {
            string value;
            value = _bmECObject.GetStringValue(propertyName);
            if (value == null)
                return "";
            else
                return value;
        }
        ///<summary>
        ///Gets the property value from given component. 
        ///</summary>
        ///<param name="propertyName">Name of the Property on the component</param>
        ///<param name="reportMissing">Not used.</param>
        ///<returns>The property value as a double.</returns>
        public double GetPropertyAsDouble(string propertyName, bool reportMissing = false)
        {
            double valueInDouble;
            valueInDouble = _bmECObject.GetDoubleValue(propertyName);
            return valueInDouble;
        }
        ///<summary>
        ///Gets the property value from given component. 
        ///</summary>
        ///<param name="propertyName">Name of the Property on the component</param>
        ///<param name="reportMissing">Not used.</param>
        ///<returns>The property value as an integer.</returns>
        public int GetPropertyAsInt(string propertyName, bool reportMissing = false)
        {
            int value;
            value = _bmECObject.GetIntValue(propertyName);
            return value;
        }

        ///<summary>
        ///Sets the property value for the given string value. 
        ///</summary>
        public bool SetPropertyAsString(String propertyName, String value, bool reportMissing = false)
        {
            // Returns whatever the underlying setter reports. reportMissing is ignored here and in
            // the other two setters.
            return _bmECObject.SetStringValue(propertyName, value);
        }
        ///<summary>
        ///Sets the property value for the given double value. 
        ///</summary>
        public bool SetPropertyAsDouble(String propertyName, double value, bool reportMissing = false)
        {
            return _bmECObject.SetDoubleValue(propertyName, value);
        }
        ///<summary>
        ///Sets the property value for the given integer value. 
        ///</summary>
        public bool SetPropertyAsInt(String propertyName, int value, bool reportMissing = false)
        {
            return _bmECObject.SetIntValue(propertyName, value);
        }
        ///<summary>
        ///Split the cell symbol from a string datatype into a list of strings.
        ///Strips the last ';', and the scale option out of the string. Defaults to a scale of 0.99.        
        ///</summary>
        public List<string> GetCellNamesFromSymbol(String cellSymbol, out double scaleFactor)
        {
            // Trims whitespace and trailing semicolons, splits on ';' and takes out any entry
            // containing "scale". Example: "elbow;flange;scale=0.5;" gives the names elbow and
            // flange with scaleFactor 0.5. A parsed 0 becomes 0.99, and non-numeric text after '='
            // throws FormatException.
            cellSymbol = cellSymbol.Trim().TrimEnd(new char[] { ';' });

            scaleFactor = 0.99;
            List<string> cellNamesList = new List<string>();
            // An empty input leaves a list holding one empty string.
            cellNamesList.AddRange(cellSymbol.Split(new char[] { ';' }));
            string scaleString = null;

            foreach (String s in cellNamesList)
            {
                // The test is case-sensitive and matches "scale" anywhere in the entry, so a cell
                // name containing it is treated as the scale entry. A scale entry without '=' is
                // still removed and leaves the 0.99 default. With several such entries only the
                // last is removed.
                if (s.IndexOf("scale") != -1)
                {
                    int indexOfEqual = s.IndexOf('=');
                    if (indexOfEqual != -1)
                    {
                        string temp = s.Substring(indexOfEqual + 1).Trim();
                        scaleFactor = Double.Parse(temp, System.Globalization.CultureInfo.InvariantCulture);
                        if (scaleFactor == 0.0)
                        {
                            scaleFactor = 0.99;
                        }
                    }
                    scaleString = s;
                }
            }

            if (scaleString != null)
            {
                cellNamesList.Remove(scaleString);
            }
            return cellNamesList;
        }

        public void AddSpecToComponentName(string specName)
        {
            // Appends "-" and the spec name once. A name that already contains the spec, or is
            // already 100 or more characters long, is left alone. Example: Tee with spec S1
            // becomes Tee-S1, and a second call changes nothing.
            string tempName = _bmECObject.GetStringValue("COMPONENT_NAME");
            if (!tempName.Contains(specName) && tempName.Length < 100)
            {
                _bmECObject.SetStringValue("COMPONENT_NAME", tempName + "-" + specName);
            }
        }

        /// <summary>
        /// Inclusive diameter bands map to fixed lengths. Values between bands, such as 27, 39 or
        /// 9.5, and anything below 3 or above 60, fall to the final 2.0.
        /// </summary>
        public double Get_ConnectionLength(double m_Dia)
        {
            //Note: This is for Round ducts, where m_Dia is in inches and is always Integer

            double m_ConnectionLength = 0.0;

            if (m_Dia >= 3.0 && m_Dia <= 9.0)
                m_ConnectionLength = 1.625;
            else if (m_Dia >= 10.0 && m_Dia <= 14.0)
                m_ConnectionLength = 2.375;
            else if (m_Dia >= 15.0 && m_Dia <= 26.0)
                m_ConnectionLength = 3.125;
            else if (m_Dia >= 28.0 && m_Dia <= 38.0)
                m_ConnectionLength = 4.0;
            else if (m_Dia >= 40.0 && m_Dia <= 60.0)
                m_ConnectionLength = 4.75;
            else
                m_ConnectionLength = 2.0;   //For S-tap, 5 Inch S tap is available and does not look up from table

            return m_ConnectionLength;
        }

        /// <summary>
        /// Diameters up to 8 give 4. A value between bands, such as 8.5 or 14.5, and anything above
        /// 60 also give 4.
        /// </summary>
        public double Get_TapLength(double m_Dia)
        {
            //Note: This is for Round ducts, where m_Dia is in inches and is always Integer

            double m_TapLength = 0.0;

            if (m_Dia <= 8.0)
                m_TapLength = 4.0;
            else if (m_Dia >= 9.0 && m_Dia <= 14.0)
                m_TapLength = 7.0;
            else if (m_Dia >= 15.0 && m_Dia <= 26.0)
                m_TapLength = 10.0;
            else if (m_Dia >= 27.0 && m_Dia <= 46.0)
                m_TapLength = 13.0;
            else if (m_Dia >= 47.0 && m_Dia <= 60.0)
                m_TapLength = 16.0;
            else
                m_TapLength = 4.0;

            return m_TapLength;
        }

        /// <summary>
        /// Only 4 to 5, 6 to 10, exactly 12 and exactly 16 have lengths; any other diameter, such
        /// as 11 or 14, returns 0.
        /// </summary>
        public double Get_XLength(double m_Dia)
        {
            //Note: This is for Round ducts, where m_Dia is in inches and is always Integer

            double m_XLength = 0.0;

            if (m_Dia >= 4.0 && m_Dia <= 5.0)
                m_XLength = 0.75;
            else if (m_Dia >= 6.0 && m_Dia <= 10.0)
                m_XLength = 1.0;
            else if (m_Dia == 12.0)
                m_XLength = 1.125;
            else if (m_Dia == 16.0)
                m_XLength = 2.125;
            else
                m_XLength = 0.0;

            return m_XLength;
        }
        #endregion

        #region protected Member Variables
        protected List<ElementHolder> _elements;
        /// <summary>
        /// Set by Setup: the wall thickness when it is non-zero, otherwise INSULATION_THICKNESS
        /// with missing or negative values taken as 0.
        /// </summary>
        protected double _insulationThickness;
        /// <summary>
        /// Wall thickness that Setup stores from COMPONENT_TYPE. CreateHvacEndPreps adds twice this
        /// to each port size to get the outer end size.
        /// </summary>
        protected double _doublewallThicknes;
        /// <summary>
        /// End preparation size default; the constructor replaces it with 38 under Metric units.
        /// </summary>
        protected double _endprepsizeDefaultValue = 1.5;
        protected bool _addcenterline;
        /// <summary>
        /// Set once in the constructor from IsImperial.
        /// </summary>
        public bool imperialFlag;

        /// <summary>
        /// END_TYPE as a ';'-separated list, or the default Setup assigns when that property is
        /// absent.
        /// </summary>
        protected string _endtype;
        #endregion

        protected double currentDirX;
        protected double currentDirY;
        protected double currentDirZ;
        protected DVector3d currentDir;
        protected DPoint3d currentLocation;
        /// <summary>
        /// Offset that Setup reads and NegateOffset applies in reverse.
        /// </summary>
        protected DVector3d _centerOffset;
        /// <summary>
        /// Running total after ConvertSurfaceArea; CalculateOutsideSurfaceArea adds to it and
        /// writes it back to the component.
        /// </summary>
        protected double surfaceArea;
        protected BM.BMECApi api;

        /// <summary>
        /// Read only in CreateHvacEndPreps.
        /// </summary>
        public bool LindabFemaleFlag;
    }
}
