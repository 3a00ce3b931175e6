/*
 * Builds a straight round flexible duct connection: a cylinder of the given length along +X
 * between a main port at the origin and a run port at x = length, marked by nine rings slightly
 * wider than the duct. Setup loads the dimensions through setFittingDefaults, places both ports by
 * ID and adds a placement point for each port. Create3DElements then gathers the profile, optional
 * insulation, end preps and a centerline into _elements. Insulation reuses Create3DProfile with
 * the rings switched off.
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
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    ///  Round Connection class
    /// </summary>
    public class RoundFlexConnection : HvacComponent
    {
        private double length;
        private double mainDiameter;
        private double runDiameter;
        private RoundGasPort mainPort;
        private RoundGasPort runPort;
        /// <summary>
        /// Number of rings drawn along the connection; each sits one tenth of the length after the
        /// previous one, so 9 rings fill the interior without reaching either end.
        /// </summary>
        private int flexcount = 9;

        /// <summary>
        /// Ports are added main (ID 1) then run (ID 2); CreateCenterLine reads them by index and
        /// Setup by ID.
        /// </summary>
        public RoundFlexConnection()
        {
            _discipline = (ushort)BMdDiscipline.Hvac;
            // need two own ports
            mainPort = new RoundGasPort(); mainPort.ID = 1; mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort(); runPort.ID = 2; runPort.Name = "RUN_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        #region helper methods

        /// <summary>
        ///  sets the defaults for the flex connection object
        /// </summary>
        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            runDiameter = GetPropertyAsDouble("RUN_DIAMETER", true);

            // temp fix to set run diameter to match main diameter
            if (runDiameter != mainDiameter)
            {
                runDiameter = mainDiameter;
                SetPropertyAsDouble("RUN_DIAMETER", runDiameter, true);
            }
        }

        /// <summary>
        ///  creates the geometry of the hvac flex connection
        ///  <para>
        ///  gets the geometry data from the ec object
        ///  </para>
        /// </summary>
        private List<ElementHolder> Create3DProfile(bool insulation)
        {
            // Diameters of 0.0001 or less build nothing and return the shared _elements list
            // rather than a new one.
            if (mainDiameter <= 0.0001) return _elements;   // return nothing if no element shall be created
            List<ElementHolder> holder = new List<ElementHolder>();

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
                pGatheredElement.SaveBodySet(pGatheredElement.Cursor.TranslatePointByDirection(pGatheredElement.Cursor.Location, BMdCursorDirection.Down, pMainEnd.Width / 2.0));
                // The cylinder is created and added first, so the rings follow it in the holder
                // list.
                holder.Add(pGatheredElement.Create());

                // also calculate curkface surface area
                CalculateOutsideSurfaceArea(pGatheredElement.SurfaceArea);

                if (!insulation)
                {
                    // Example: length 20 and diameter 10 give a gap of 2 and rings of diameter
                    // 10.125 at x = 2, 4, ..., 18; the circle built at the origin is only a
                    // template and is never added.
                    double flexgap = length * 0.1;
                    double diameter = mainDiameter + 0.125;
                    DPoint3d center = DPoint3d.Zero;
                    // The rows permute the axes, and the resulting matrix orients the full 360
                    // degree arc that serves as the ring template.
                    DMatrix3d rotation = new DMatrix3d();
                    DVector3d row0 = new DVector3d() { x = 0, y = 0, z = 1 };
                    DVector3d row1 = new DVector3d() { x = 1, y = 0, z = 0 };
                    DVector3d row2 = new DVector3d() { x = 0, y = 1, z = 0 };
                    rotation.InitRows(ref row0, ref row1, ref row2);
                    ElementHolder onecircle =
                        _app.CreateArcElement(center, diameter / 2.0, diameter / 2.0, rotation, 0.0, Angle.TWOPI.Degrees);
                    rotation = DMatrix3d.Identity;
                    // Each pass clones the previous ring and shifts the clone by flexgap, so the
                    // offsets add up; the identity rotation keeps each move a pure shift.
                    for (int counter = 0; counter < flexcount; counter++)
                    {
                        DPoint3d translation = DPoint3d.FromXYZ(flexgap, 0, 0);
                        ElementHolder translatedcircle = (ElementHolder)onecircle.Clone();
                        _app.TranslateElement(translatedcircle, rotation, translation);
                        holder.Add(translatedcircle);
                        onecircle = translatedcircle;
                    }
                }

                SetTypeAndSymbology(ref holder, BMdGraphicsType.Primary);
            }
            catch (Exception)
            {
                // ignore errors and return not fully defined component
            }
            // On failure, holder keeps whatever was added before the exception.
            return holder;
        }

        /// <summary>
        ///  creates a centerline for the hvac component
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> line = new List<ElementHolder>();
            // Index 0 and 1 are the main and run ports, which Setup places at the origin and at x
            // = length.
            line.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (line != null) SetTypeAndSymbology(ref line, BMdGraphicsType.CenterLine);
            return line;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Setup data shared by Create3DElements and Create3DGeometry
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            // Looking ports up by ID rather than position tolerates a reordered _ports list; a
            // missing or differently typed port comes back null and is left unplaced.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as RoundGasPort;

            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = mainDiameter;
            }

            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Diameter = runDiameter;
            }

            // create placement points based on ports
            foreach (RoundGasPort port in _ports)
            {
                PlacementPoint newPP = new PlacementPoint(port);
                newPP.IsPort = true;
                _placementPoints.Add(newPP);
            }
        }

        /// <summary>
        ///  creates all neccessary 3d elements for the hvac flex connection
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea is reset before the passes that call CalculateOutsideSurfaceArea.
            surfaceArea = 0;
            _elements = new List<ElementHolder>();
            try
            {
                Setup();
                List<ElementHolder> holder = Create3DProfile(false);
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
            // Exceptions are swallowed, so a partial list may be returned.
            return _elements;
        }

        /// <summary>
        /// create insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> holder = new List<ElementHolder>();
            // Example: thickness 1 turns diameter 10 into 12, and length is unchanged, so the
            // insulation grows only radially; the enlarged values are not subtracted afterwards,
            // and the next Setup reloads them from the EC object.
            mainDiameter += (2 * _insulationThickness);
            runDiameter += (2 * _insulationThickness);
            // Passing true skips the rings, so the insulation is a plain cylinder.
            holder.AddRange(Create3DProfile(true));
            if (holder != null)
                SetTypeAndSymbology(ref holder, BMdGraphicsType.Insulation);
            return holder;
        }

        #endregion
    }
}
