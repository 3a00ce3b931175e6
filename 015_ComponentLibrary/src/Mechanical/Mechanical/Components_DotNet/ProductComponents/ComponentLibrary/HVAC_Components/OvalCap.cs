/*
 * Builds the geometry of an oval duct end cap: a straight oval section from the origin to X =
 * length, a flat oval face at X = length, and, for the WITH_HANDLE type, a rectangular handle
 * beyond that face. Setup reads the sizes from the EC object into the shared fields and places the
 * single port at the origin facing -X. Create3DElements calls Setup and then appends the body,
 * insulation, end preps and centerline in that order. CreateInsulation reuses Create3DProfile by
 * enlarging the shared fields for one call and restoring them afterwards.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class OvalCap : HvacComponent
        {
        #region Members
        /// <summary>
        /// Create3DProfile compares CAP_TYPE to this with an exact, case-sensitive Equals, and any
        /// other value gives a cap without a handle.
        /// </summary>
        private const string withHandle = "WITH_HANDLE";
        private const string withoutHandle = "WITHOUT_HANDLE";

        private double length;
        private double mainHeight;
        private double mainWidth;
        private double handleHeight;
        private double handleWidth;
        private double handleDepth;
        private double mainConnectionLength;
        private OvalGasPort mainPort;
        private string capType;
        #endregion

        /// <summary>
        /// The port's position and size are only set in Setup, which reads it back as _ports[0].
        /// </summary>
        public OvalCap()
            {
            _discipline = 0; //set discipline to mechanical
            mainPort = new OvalGasPort {ID = 1, Name = "MAIN_PORT"};

            _ports.Add(mainPort);
            }

        /// <summary>
        /// Returns the swept oval body and, as a separate element, the flat oval end face, all with
        /// surface symbology. It reads only the size fields, which lets CreateInsulation reuse it.
        /// Every exception is caught, so a failure returns only what was added before it, possibly
        /// nothing.
        /// </summary>
        private List<ElementHolder> Create3DProfile()
            {
            var thisElement = new List<ElementHolder>();
            try
                {
                var mainPortEndData = new BMechEndData();
                mainPortEndData.Width = mainWidth;
                mainPortEndData.Depth = mainHeight;
                mainPortEndData.Shape = BMdEndShape.Oval;
                mainPortEndData.Discipline = (ushort) BMdDiscipline.Mechanical;
                var _bMGatheredElement = _app.CreateGatheredElement();
                _bMGatheredElement.isHVAC = true;

                _bMGatheredElement.Cursor.Initialize();
                _bMGatheredElement.Cursor.Location = DPoint3d.Zero;

                _bMGatheredElement.AddSurface(mainPortEndData, mainPortEndData, DPoint3d.Zero,BMdGraphicsType.Surface, BMdComponentType.Shape, length);

                // Create the main start port
                _bMGatheredElement.Cursor.Location = DPoint3d.Zero;
                _bMGatheredElement.SaveBodySet(_bMGatheredElement.Cursor.TranslatePointByDirection(_bMGatheredElement.Cursor.Location, BMdCursorDirection.Right, mainPortEndData.Width / 2), 0);

                // creating 3D Surface
                // Arc Profile
                var vertexArray = new DPoint3d[6];
                // mSize is the length of each straight side of the oval, the long dimension minus
                // the short one. Setup keeps it from being zero.
                double mSize = Math.Abs(mainWidth - mainHeight);
                var ePath = new ElementHolder[6];

                var arc1_pt = DPoint3d.Zero;
                var arc2_pt = DPoint3d.Zero;


                // Determine if our Component Width is Less than the Height
                if (mainWidth < mainHeight)
                    {
                    // Calc the 6 Points to Create an Oval Profile
                    vertexArray[0] = DPoint3d.FromXYZ(length, mainWidth / 2.0, mSize / 2.0);
                    // Tall oval: the straight sides run along Z at Y = ±width/2. For width 10 and
                    // height 20 (mSize 10), the Y,Z points are (5,5), (5,-5), (0,-5), (-5,-5),
                    // (-5,5), (0,5), and the arc points are at Z = -10 and Z = 10.
                    vertexArray[1] = DPoint3d.FromXYZ(length, vertexArray[0].Y, -(mSize / 2.0));
                    vertexArray[2] = DPoint3d.FromXYZ(length, 0.0, vertexArray[1].Z);
                    vertexArray[3] = DPoint3d.FromXYZ(length, -(mainWidth / 2.0), vertexArray[2].Z);
                    vertexArray[4] = DPoint3d.FromXYZ(length, vertexArray[3].Y, vertexArray[0].Z);
                    vertexArray[5] = DPoint3d.FromXYZ(length, 0.0, vertexArray[0].Z);

                    // Calc the End Point of One of the Arcs
                    arc1_pt = DPoint3d.FromXYZ(length, 0, -mainHeight / 2.0);

                    // Calc the Midpoint of the Arc
                    arc2_pt = DPoint3d.FromXYZ(length, 0, mainHeight / 2.0);

                    // Create the Element Array that Defines the Profile
                    ePath[0] = _app.CreateLineElement(vertexArray[0], vertexArray[1]);
                    // Each round end is two quarter arcs that meet at the oval's extreme point.
                    // The middle point passed is width/2 from both ends, for example (0,-5) is 5
                    // from (5,-5) and from (0,-10).
                    ePath[1] = _app.CreateArcElement(vertexArray[1], vertexArray[2], arc1_pt);
                    ePath[2] = _app.CreateArcElement(arc1_pt, vertexArray[2], vertexArray[3]);
                    ePath[3] = _app.CreateLineElement(vertexArray[3], vertexArray[4]);
                    ePath[4] = _app.CreateArcElement(vertexArray[4], vertexArray[5], arc2_pt);
                    ePath[5] = _app.CreateArcElement(arc2_pt, vertexArray[5], vertexArray[0]);
                    }
                else
                    {
                    // Calc the 6 Points to Create an Oval Profile
                    vertexArray[0] = DPoint3d.FromXYZ(length, mSize / 2.0, mainHeight / 2.0);
                    // Wide oval, also taken when Setup has nudged an equal height just below the
                    // width. For width 20 and height 10, the Y,Z points are (5,5), (5,0), (5,-5),
                    // (-5,-5), (-5,0), (-5,5), and the arc points are at Y = ±10.
                    vertexArray[1] = DPoint3d.FromXYZ(length, vertexArray[0].Y, 0.0);
                    vertexArray[2] = DPoint3d.FromXYZ(length, vertexArray[1].Y, -(mainHeight / 2.0));
                    vertexArray[3] = DPoint3d.FromXYZ(length, -(mSize / 2.0), vertexArray[2].Z);
                    vertexArray[4] = DPoint3d.FromXYZ(length, vertexArray[3].Y, vertexArray[1].Z);
                    vertexArray[5] = DPoint3d.FromXYZ(length, vertexArray[4].Y, vertexArray[0].Z);

                    // Calc the End Point of One of the Arcs
                    arc1_pt = DPoint3d.FromXYZ(length, mainWidth / 2.0, 0);

                    // Calc the Midpoint of the Arc
                    arc2_pt = DPoint3d.FromXYZ(length, -(mainWidth / 2.0), 0);

                    // Create the Element Array that Defines the Profile
                    ePath[0] = _app.CreateArcElement(vertexArray[0], vertexArray[1], arc1_pt);
                    ePath[1] = _app.CreateArcElement(arc1_pt, vertexArray[1], vertexArray[2]);
                    ePath[2] = _app.CreateLineElement(vertexArray[2], vertexArray[3]);
                    ePath[3] = _app.CreateArcElement(vertexArray[3], vertexArray[4], arc2_pt);
                    ePath[4] = _app.CreateArcElement(arc2_pt, vertexArray[4], vertexArray[5]);
                    ePath[5] = _app.CreateLineElement(vertexArray[5], vertexArray[0]);
                    }

                // Create a Complex Shape Using Our Elements
                var v1_CShape = _app.CreateComplexShapeElement(ePath, 0);
                thisElement.Add(v1_CShape);

                //Determine if the Cap has a Handle in it
                if (capType.Equals(withHandle))
                    {
                    // Build Profile
                    var temp_y = -handleDepth / 2;

                    // Handle outline: a rectangle in the plane Y = -handleDepth/2, spanning X from
                    // length to length + handleWidth and Z from +handleHeight/2 to
                    // -handleHeight/2.
                    vertexArray = new DPoint3d[4];
                    vertexArray[0] = DPoint3d.FromXYZ(length, temp_y, handleHeight / 2);
                    vertexArray[1] = DPoint3d.FromXYZ(length, temp_y, vertexArray[0].Z - handleHeight);
                    vertexArray[2] = DPoint3d.FromXYZ(vertexArray[1].X + handleWidth, temp_y, vertexArray[1].Z);
                    vertexArray[3] = DPoint3d.FromXYZ(vertexArray[2].X, temp_y, vertexArray[0].Z);

                    // Create the Element Array that Defines the Profile
                    ePath = new ElementHolder[4];
                    ePath[0] = _app.CreateLineElement(vertexArray[0], vertexArray[1]);
                    ePath[1] = _app.CreateLineElement(vertexArray[1], vertexArray[2]);
                    ePath[2] = _app.CreateLineElement(vertexArray[2], vertexArray[3]);
                    ePath[3] = _app.CreateLineElement(vertexArray[3], vertexArray[0]);

                    // Create a Complex Shape Using Our Elements
                    v1_CShape = _app.CreateComplexShapeElement(ePath, 0);

                    // Build Vector
                    var DistanceTravels = handleDepth;
                    var VectorArray = new DPoint3d[3];
                    VectorArray[0] = DPoint3d.FromXYZ(length + (handleWidth / 2), temp_y, 0);
                    VectorArray[1] = DPoint3d.FromXYZ(length + (handleWidth / 2), temp_y + handleDepth, 0);
                    VectorArray[2] = DPoint3d.FromXYZ(length, temp_y, 0);

                    // Projects the rectangle along +Y by handleDepth, so the handle runs from
                    // -handleDepth/2 to +handleDepth/2 and is centred on the axis. For example, a
                    // depth of 4 gives Y from -2 to 2.
                    _bMGatheredElement.AddProjectedSurfaceWithFaceRemoval(v1_CShape, VectorArray, BMdGraphicsType.Surface, BMdComponentType.Component, DistanceTravels, DPoint3d.FromXYZ(0, 1, 0));
                    }
                thisElement.Add(_bMGatheredElement.Create());
                CalculateOutsideSurfaceArea(_bMGatheredElement.SurfaceArea);
                SetTypeAndSymbology(ref thisElement, BMdGraphicsType.Surface);
                }
            catch (System.Exception)
                {
                }

            return thisElement;
            }
        /// <summary>
        /// A single line from the port along +X for the cap's length. It reads _ports[0], so Setup
        /// must have placed that port first.
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
            {
            var thisCenterLine = new List<ElementHolder>();

            DPoint3d temppent = _ports[0].Location;
            temppent.X = temppent.X + length;
            thisCenterLine.Add(_app.CreateLineElement(_ports[0].Location, temppent));
            if (thisCenterLine != null)
                {
                SetTypeAndSymbology(ref thisCenterLine, BMdGraphicsType.Centerline);
                }
            return thisCenterLine;
            }

        #region Overrides
        public override void Setup()
            {
            base.Setup();

            mainPort = _ports[0] as OvalGasPort;

            // get ECData
            length = _bmECObject.GetDoubleValue("LENGTH");
            mainHeight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainWidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            // Equal sizes would make mSize zero and collapse the straight sides. The height is set
            // 0.001 below the width and written back, so 12 x 12 becomes width 12 and height
            // 11.999.
            if (Math.Abs(mainHeight - mainWidth) < 0.001)
                {
                mainHeight = mainWidth - 0.001;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainHeight);
                }
            handleHeight = _bmECObject.GetDoubleValue("HANDLE_HEIGHT");
            handleWidth = _bmECObject.GetDoubleValue("HANDLE_WIDTH");
            handleDepth = _bmECObject.GetDoubleValue("HANDLE_DEPTH");
            capType = GetPropertyAsString("CAP_TYPE", false);
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");

            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1); //Vertical Port
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0); //Pointed West
            mainPort.Height = mainHeight;
            mainPort.Width = mainWidth;
            var pp = new PlacementPoint(mainPort) {IsPort = true};
            _placementPoints.Add(pp);            
            }
        /// <summary>
        /// Rebuilds the list from scratch: surface area and _elements are reset, Setup reloads the
        /// sizes, then parts are appended. Insulation is added only for a nonzero thickness. An
        /// exception stops the sequence and returns the partial list.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            surfaceArea = 0;
            _elements = new List<ElementHolder>();
            try
                {
                // check and reset ECData to valid values if needed
                Setup();
                // create the cap element
                var thisProfile = Create3DProfile();
                if (thisProfile != null)
                    {
                    _elements.AddRange(thisProfile);
                    }
                //Check Insulation Thickness if it is greater than zero, create insulation
                if (_insulationThickness != 0)
                    {
                    _elements.AddRange(CreateInsulation());
                    }

                _elements.AddRange(CreateHvacEndPreps());

                //Add Center Line
                if (_addcenterline)
                    {
                    _elements.AddRange(CreateCenterLine());
                    }
                }
            catch (Exception)
                {
                }
            return _elements;
            }
        /// <summary>
        /// Cross-section sizes and handle height and depth grow by twice the thickness, one layer
        /// on each side. Length and handle width grow by one thickness, since they only extend
        /// outward from X = 0. For example, thickness 1 turns a 10 x 20 cap of length 5 into 12 x
        /// 22 of length 6.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            var thisInsulationElement = new List<ElementHolder>();

            //Write insulation geometry
            mainHeight += (2 * _insulationThickness);
            mainWidth += (2 * _insulationThickness);
            length += _insulationThickness;
            handleDepth += (2 * _insulationThickness);
            handleHeight += (2 * _insulationThickness);
            handleWidth += _insulationThickness;

            thisInsulationElement.AddRange(Create3DProfile());

            //Restore the sizes
            mainHeight -= (2 * _insulationThickness);
            mainWidth -= (2 * _insulationThickness);
            length -= _insulationThickness;
            handleDepth -= (2 * _insulationThickness);
            handleHeight -= (2 * _insulationThickness);
            handleWidth -= _insulationThickness;


            //Set Symbology for the insulation
            if (thisInsulationElement != null)
                {
                // Replaces the surface symbology that Create3DProfile applied.
                SetTypeAndSymbology(ref thisInsulationElement, BMdGraphicsType.Insulation);
                }
            return thisInsulationElement;
            }

        #endregion
        }
    }
