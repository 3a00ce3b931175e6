/*
 * Builds the geometry for a round HVAC duct cap: a cylinder of the given length along +X from the
 * origin, a circular plate closing its far end and, for cap type WITH_HANDLE, a rectangular handle
 * projected from that plate. Setup must run first because it loads every dimension from the EC
 * object into fields and places the single main port. Create3DElements calls Setup, then puts the
 * profile, optional insulation, end preps and a centerline into the shared _elements list.
 * Insulation reuses the same profile code by enlarging the dimension fields for one pass and
 * restoring them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.ComponentView;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    ///  Round Cap class.
    /// </summary>
    public class RoundCap : HvacComponent
    {
        #region private variables
        /// <summary>
        /// The handle is drawn only when CAP_TYPE equals withHandle exactly, as an ordinal,
        /// case-sensitive match; any other value, including withoutHandle, gives a plain cap.
        /// </summary>
        private const string withHandle = "WITH_HANDLE";
        private const string withoutHandle = "WITHOUT_HANDLE";
        private double mainDiameter;
        private double length;
        private double handleHeight;
        private double handleWidth;
        private double handleDepth;
        private double mainConnectionLength;
        private RoundGasPort mainPort;
        private string capType;
        #endregion

        /// <summary>
        /// One port, ID 1, is created here and kept in _ports; Setup later fetches it back by index
        /// 0, so it has to stay first.
        /// </summary>
        public RoundCap()
        {
            _discipline = (ushort)BMdDiscipline.Hvac;
            // need one own port
            mainPort = new RoundGasPort(); mainPort.ID = 1; mainPort.Name = "MAIN_PORT";
            _ports.Add(mainPort);
        }

        /// <summary>
        ///  creates the geometry of the hvac cap
        ///  <para>
        ///  gets the geometry data from the ec object
        ///  </para>
        /// </summary>
        private List<ElementHolder> Create3DProfile()
        {
            List<ElementHolder> holder = new List<ElementHolder>();
            // Diameters of 0.0001 or less build nothing and hand back the shared _elements list
            // instead of the local holder.
            if (mainDiameter <= 0.0001) return _elements;   // return nothing if no element shall be created
            try
            {
                // Main cylinder
                BMechEndData pMainEnd = new BMechEndData();
                pMainEnd.Width = mainDiameter;
                pMainEnd.Depth = pMainEnd.Width;
                pMainEnd.Shape = BMdEndShape.Round;
                pMainEnd.Discipline = 0;
                BMGatheredElement pGatheredElement = _app.CreateGatheredElement();
                pGatheredElement.isHVAC = true;
                pGatheredElement.Cursor.Initialize();
                pGatheredElement.Cursor.Location = DPoint3d.Zero;
                pGatheredElement.AddSurface(pMainEnd, pMainEnd, DPoint3d.Zero, BMdGraphicsType.Primary, BMdComponentType.Pipe, length);
                pGatheredElement.Cursor.Location = DPoint3d.Zero;
                // The body-set point is taken half a diameter from the origin in the cursor's Down
                // direction.
                pGatheredElement.SaveBodySet(pGatheredElement.Cursor.TranslatePointByDirection(pGatheredElement.Cursor.Location, BMdCursorDirection.Down, pMainEnd.Width / 2.0));

                DMatrix3d rotation = DMatrix3d.Identity;
                // These rows permute the axes, and the resulting matrix orients the circular plate
                // of radius mainDiameter / 2 centered at x = length, the cylinder's far end.
                DVector3d row0 = new DVector3d() { x = 0, y = 0, z = 1 };
                DVector3d row1 = new DVector3d() { x = 1, y = 0, z = 0 };
                DVector3d row2 = new DVector3d() { x = 0, y = 1, z = 0 };
                rotation.InitRows(ref row0, ref row1, ref row2);
                DPoint3d center = DPoint3d.Zero;
                center.X = center.X + length;
                ElementHolder capPlate = _app.CreateEllipseElement(center, mainDiameter / 2, mainDiameter / 2, rotation, 0);
                // The plate goes into holder as its own element, ahead of the gathered cylinder
                // that is added after the handle.
                holder.Add(capPlate);

                // Handle
                if (capType.Equals(RoundCap.withHandle))
                {
                    // Example: height 4, width 2, depth 3 and length 10 give handleZ = -1.5 and
                    // corners (10,-1.5,2), (10,-1.5,-2), (12,-1.5,-2), (12,-1.5,2), a rectangle in
                    // the plane y = handleZ reaching outward from the plate along +X.
                    double handleZ = -handleDepth / 2;
                    DPoint3d[] pnts = new DPoint3d[4];
                    pnts[0] = DPoint3d.FromXYZ(length, handleZ, handleHeight / 2.0);
                    pnts[1] = DPoint3d.FromXYZ(length, handleZ, pnts[0].Z - handleHeight);
                    pnts[2] = DPoint3d.FromXYZ(pnts[1].X + handleWidth, handleZ, pnts[1].Z);
                    pnts[3] = DPoint3d.FromXYZ(pnts[2].X, handleZ, pnts[0].Z);

                    ElementHolder[] chainTool = new ElementHolder[4];
                    chainTool[0] = _app.CreateLineElement(pnts[0], pnts[1]);
                    chainTool[1] = _app.CreateLineElement(pnts[1], pnts[2]);
                    chainTool[2] = _app.CreateLineElement(pnts[2], pnts[3]);
                    chainTool[3] = _app.CreateLineElement(pnts[3], pnts[0]);
                    ElementHolder compTool = _app.CreateComplexShapeElement(chainTool, 0);
                    compTool = _app.CreateComplexShapeElement(chainTool, 0);

                    // Three points at z = 0, running from x = length to the handle's middle and
                    // across its depth, are passed as the face argument of the projected surface.
                    DPoint3d[] face = new DPoint3d[3];
                    face[0] = DPoint3d.FromXYZ(length + handleWidth / 2, handleZ, 0);
                    face[1] = DPoint3d.FromXYZ(length + handleWidth / 2, handleZ + handleDepth, 0);
                    face[2] = DPoint3d.FromXYZ(length, handleZ, 0);

                    // Projecting the rectangle by handleDepth along +Y from y = -handleDepth / 2
                    // ends it at y = +handleDepth / 2, centering the handle on the cap's axis.
                    pGatheredElement.AddProjectedSurfaceWithFaceRemoval(
                                compTool,
                                face,
                                BMdGraphicsType.Primary,
                                BMdComponentType.Attachment,
                                handleDepth,
                                DPoint3d.FromXYZ(0, 1, 0));
                }

                // The gathered element, holding the cylinder and any handle, is created only after
                // all its surfaces are added, and its surface area is passed on for the component
                // total.
                holder.Add(pGatheredElement.Create());
                CalculateOutsideSurfaceArea(pGatheredElement.SurfaceArea);
                SetTypeAndSymbology(ref holder, BMdGraphicsType.Primary);
            }
            catch (Exception)
            {
                // ignore errors and return not fully defined component
            }
            // If anything threw, holder still contains whatever was added before the failure,
            // possibly only the plate.
            return holder;
        }

        /// <summary>
        ///  creates a centerline for the hvac component
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> line = new List<ElementHolder>();
            DPoint3d centerEndPoint = DPoint3d.FromXYZ(0, 0, 0);
            // The centerline always runs from the origin to x = length, even when Setup has moved
            // the port back for an EPF device code.
            centerEndPoint.X = centerEndPoint.X + length;
            line.Add(_app.CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), centerEndPoint));
            if (line != null) SetTypeAndSymbology(ref line, BMdGraphicsType.CenterLine);
            return line;
        }

        /// <summary>
        ///  obtains all necessary parameters to create the new hvac component
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            mainPort = _ports[0] as RoundGasPort;

            // All dimensions are re-read on every Setup call, replacing whatever values the fields
            // held.
            length = _bmECObject.GetDoubleValue("LENGTH");
            mainDiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            handleHeight = _bmECObject.GetDoubleValue("HANDLE_HEIGHT");
            handleWidth = _bmECObject.GetDoubleValue("HANDLE_WIDTH");
            handleDepth = _bmECObject.GetDoubleValue("HANDLE_DEPTH");
            capType = GetPropertyAsString("CAP_TYPE");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");

            // The port sits at the origin facing -X, at the opposite end from the plate at x =
            // length.
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Diameter = mainDiameter;

            string devtypecode = GetPropertyAsString("DEVICE_TYPE_CODE");
            // Any code containing "EPF" matches, which includes every "EPFI" code; the inherited
            // flag is then set and the port moved back along -X by its end preparation length.
            if (devtypecode.Contains("EPF") || devtypecode.Contains("EPFI"))
            {
                LindabFemaleFlag = true;
                mainPort.Location = DPoint3d.FromXYZ(-mainPort.EndPreparationLength, 0, 0);
            }

            PlacementPoint mainPP = new PlacementPoint(mainPort); mainPP.IsPort = true;
            _placementPoints.Add(mainPP);
        }

        /// <summary>
        ///  creates all neccessary 3d elements for the hvac cap
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea is reset before the profile and insulation passes call
            // CalculateOutsideSurfaceArea.
            surfaceArea = 0;
            _elements = new List<ElementHolder>();
            try
            {
                // Setup runs on every call, so changes to the EC object's properties show up in
                // the next rebuild.
                Setup();
                List<ElementHolder> holder = Create3DProfile();
                if (holder != null) _elements.AddRange(holder);

                // create insulation
                if (_insulationThickness != 0) _elements.AddRange(CreateInsulation());

                // create elements inside the hvac component
                // preps
                _elements.AddRange(CreateHvacEndPreps());

                // centerline
                _elements.AddRange(CreateCenterLine());
            }
            catch (Exception)
            {
                // ignore errors and show not fully defined component
            }
            // Exceptions are swallowed, so the list may hold only the elements created before the
            // failure.
            return _elements;
        }

        /// <summary>
        /// Creates insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> holder = new List<ElementHolder>();

            // change paras
            mainDiameter += (2 * _insulationThickness);
            length += _insulationThickness;
            handleDepth += (2 * _insulationThickness);
            handleHeight += (2 * _insulationThickness);
            handleWidth += (_insulationThickness);

            // create insulation
            holder.AddRange(Create3DProfile());

            // restore paras
            mainDiameter -= (2 * _insulationThickness);
            // Subtracting the same amounts restores the fields; Create3DProfile catches its own
            // exceptions, so this step is reached even when building fails.
            length -= _insulationThickness;
            handleDepth -= (2 * _insulationThickness);
            handleHeight -= (2 * _insulationThickness);
            handleWidth -= (_insulationThickness);

            // set params
            if (holder != null)
                SetTypeAndSymbology(ref holder, BMdGraphicsType.Insulation);

            // The Insulation graphics type is applied after the Primary type that Create3DProfile
            // set on the same elements.
            return holder;
        }
    }
}
