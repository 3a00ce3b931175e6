/*
 * Builds the 3D model of a reboiler heat exchanger from dimensions read off the component's
 * properties. The parts are a small shell split by two ribs, a tapered transition, a large shell
 * closed by an elliptical head, and two plate supports. Create3DElements calls Setup, then
 * advances a running X coordinate so the shell parts follow one another along +X, keeping the
 * small shell's bottom level with the large shell's bottom. It then adds two equipment datums,
 * optional insulation, component symbology and up to three placement points. Setup also works out
 * the support height so the supports reach the large shell's surface.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public class ReboilerHeatExchanger : BaseEquipment
    {
        #region constructor

        /// <summary>
        /// Creates the application handle and empty port and placement-point lists;
        /// Create3DElements appends to _placementPoints.
        /// </summary>
        public ReboilerHeatExchanger()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
            _placementPoints = new List<PlacementPoint>();
        }
        #endregion constructor

        #region fields

        /// <summary>
        /// Size of each of the two ribs that flank the first small shell section.
        /// </summary>
        protected double shellRibDiameter;
        protected double shellRibThickness;
        protected double smallShellDiameter;
        protected double smallShell1stLength;
        protected double smallShell2ndLength;
        protected double transitionLength;
        protected double largeShellDiameter;
        protected double largeShellLength;
        protected double headHeight;
        /// <summary>
        /// Height of the large shell's centreline above the floor; the small shell centre, the
        /// support height and the placement points are all derived from it.
        /// </summary>
        protected double shellClToFloor;
        /// <summary>
        /// X of the first support's centreline; the second support's centreline lies supportSpacing
        /// further along.
        /// </summary>
        protected double leftTo1stSupport;
        protected double supportWidth;
        protected double supportDepth;
        protected double supportSpacing;
        /// <summary>
        /// Not read from a property; Setup computes it from the shell centre height, the large
        /// shell diameter and the support depth.
        /// </summary>
        protected double supportHeight;

        #endregion fields

        #region implementations of abstract methods

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Exceptions are rethrown unchanged to the caller.
            try
            {
                // Setup must run first so the fields and the derived supportHeight match the
                // current properties.
                Setup();
                this._app.CreateGatheredElement();

                DPoint3d localOrigin;
                double originX = 0;
                double originZ = 0;
                DVector3d xAxis = DVector3d.FromXYZ(1, 0, 0);
                
                // draw small shell rib
                originZ = shellClToFloor - largeShellDiameter / 2 + smallShellDiameter / 2;
                // The Z above puts the small shell's bottom level with the large shell's bottom.
                // Example: shell centre at 1000, large diameter 800 and small diameter 400 place
                // the small centre at 800, with both bottoms at 600.
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                // The first rib starts at X = 0, and the small shell begins after the rib's
                // thickness.
                SolidCylinder shellRib1st = new SolidCylinder(shellRibDiameter, shellRibDiameter, shellRibThickness, 0, localOrigin, xAxis);
                elements.AddRange(shellRib1st.Create3DElements());
                originX += shellRibThickness;
                
                // datum element for small shell
                double smallShellOriginZ = originZ;
                // The small shell datum is anchored at the start of the first small section, just
                // past the first rib.
                double datumOriginX = originX;
                // draw small shell 1st part
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Cylindrical smallShell1st = new Cylindrical(smallShellDiameter, smallShellDiameter, smallShell1stLength, 0, localOrigin, xAxis);
                elements.AddRange(smallShell1st.Create3DElements());
                // Midpoint of the first small section; it is reused as the X of the small and
                // large placement points.
                double smallPortOriginX = originX + smallShell1stLength / 2;
                originX += smallShell1stLength;
                
                // draw small shell rib
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                SolidCylinder shellRib2nd = new SolidCylinder(shellRibDiameter, shellRibDiameter, shellRibThickness, 0, localOrigin, xAxis);
                elements.AddRange(shellRib2nd.Create3DElements());
                originX += shellRibThickness;

                // draw small shell 2nd part
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Cylindrical smallShell2nd = new Cylindrical(smallShellDiameter, smallShellDiameter, smallShell2ndLength, 0, localOrigin, xAxis);
                elements.AddRange(smallShell2nd.Create3DElements());
                originX += smallShell2ndLength;

                // draw transition
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                // centerOffset raises the transition's far end by half the difference in
                // diameters, moving its axis from the small shell centre up to the large shell
                // centreline. With the example numbers the offset is 200, taking the axis from 800
                // to 1000.
                DPoint3d centerOffset = DPoint3d.FromXYZ(0, 0, largeShellDiameter / 2 - smallShellDiameter / 2);
                Cylindrical transition = new Cylindrical(smallShellDiameter, largeShellDiameter, transitionLength, centerOffset, localOrigin, xAxis);
                elements.AddRange(transition.Create3DElements());
                originX += transitionLength;

                // draw large shell
                originZ = shellClToFloor;
                // From here on, parts sit on the large shell centreline; its start point is kept
                // for the large shell datum.
                double largeShellOriginZ = originZ;
                double largeShellOriginX = originX;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Cylindrical largeShell = new Cylindrical(largeShellDiameter, largeShellDiameter, largeShellLength, 0, localOrigin, xAxis);
                elements.AddRange(largeShell.Create3DElements());
                originX += largeShellLength;
                
                // draw head
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                // The head is placed at the end of the large shell, with both semi-axes equal to
                // the large shell's radius and its size along the axis set by headHeight.
                Elliptical head = new Elliptical(headHeight, largeShellDiameter / 2, largeShellDiameter / 2, Angle.FromDegrees(180), localOrigin, xAxis);
                elements.AddRange(head.Create3DElements());
                
                // draw support
                originX = leftTo1stSupport - supportWidth / 2;
                // Supports are measured from X = 0 again, independent of the shell's running X.
                // Each plate starts half its width before the support centreline, and its Z origin
                // is half the support height.
                originZ = supportHeight / 2;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Plate leftSupport = new Plate(supportWidth, supportDepth, supportHeight,0, localOrigin, xAxis);
                elements.AddRange(leftSupport.Create3DElements());

                // The second support is offset by the centre-to-centre spacing.
                originX += supportSpacing;
                localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                Plate rightSupport = new Plate(supportWidth, supportDepth, supportHeight, 0, localOrigin, xAxis);
                elements.AddRange(rightSupport.Create3DElements());

                // Only the rib, shell, transition, head and support parts are marked as model
                // here.
                MarkAsModel(elements);

                // -----set datum-----
                // small shell
                double elementOriginX = 0;
                elementOriginX = datumOriginX;                
                // The datum length is one rib plus both small sections, measured from the end of
                // the first rib, which reaches exactly the end of the second section. Example: rib
                // 20 with sections of 300 and 200 gives 520.
                double length = shellRibThickness + smallShell1stLength + smallShell2ndLength;
                EquipDatum.Origin = DPoint3d.FromXYZ(elementOriginX, 0, smallShellOriginZ);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x + length, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + smallShellDiameter / 2);

                EquipDatum.DatumName = "smallShell";
                // Each datum is built from the shared EquipDatum before that object is rewritten
                // for the next datum.
                EquipmentDatum smallShellDatum = new EquipmentDatum(EquipDatum);
                elements.AddRange(smallShellDatum.Create3DElements());

                // large shell
                elementOriginX = largeShellOriginX;
                // The large shell datum starts at the large shell's start, spans its length along
                // +X, and has its Y axis point one radius above the origin.
                EquipDatum.Origin = DPoint3d.FromXYZ(elementOriginX, 0, largeShellOriginZ);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x + largeShellLength, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + largeShellDiameter / 2);
                EquipDatum.DatumName = "largeShell";
                EquipmentDatum largeShellDatum = new EquipmentDatum(EquipDatum);
                elements.AddRange(largeShellDatum.Create3DElements());
                
                // draw insulation
                if (insulationThickness > 0.0001)
                {
                    // Insulation is drawn only when the thickness is above 0.0001. diam adds one
                    // thickness and overDiam adds one per side, and the supports get no
                    // insulation.
                    List<ElementHolder> insulations = new List<ElementHolder>();
                    double diam = insulationThickness;
                    double overDiam = insulationThickness * 2.0;
                    originX = 0;
                    originZ = shellClToFloor - largeShellDiameter / 2 + smallShellDiameter / 2;
                    // Each rib's insulation starts one thickness before the rib and is two
                    // thicknesses longer, so it wraps both faces of the rib.
                    localOrigin = DPoint3d.FromXYZ(originX-diam, 0, originZ);
                    SolidCylinder insShellRib1st = new SolidCylinder(shellRibDiameter + overDiam, shellRibDiameter + overDiam, shellRibThickness + overDiam, 0, localOrigin, xAxis);
                    insulations.AddRange(insShellRib1st.Create3DElements());
                    originX += shellRibThickness;

                    // The first small section's insulation starts one thickness past the rib and
                    // is two thicknesses shorter, so it fits between the two ribs' insulation.
                    localOrigin = DPoint3d.FromXYZ(originX+diam, 0, originZ);
                    Cylindrical insSmallShell1st = new Cylindrical(smallShellDiameter + overDiam, smallShellDiameter + overDiam, smallShell1stLength - overDiam, 0, localOrigin, xAxis);
                    insulations.AddRange(insSmallShell1st.Create3DElements());
                    originX += smallShell1stLength;

                    localOrigin = DPoint3d.FromXYZ(originX-diam, 0, originZ);
                    SolidCylinder insShellRib2nd = new SolidCylinder(shellRibDiameter + overDiam, shellRibDiameter + overDiam, shellRibThickness + overDiam, 0, localOrigin, xAxis);
                    insulations.AddRange(insShellRib2nd.Create3DElements());
                    originX += shellRibThickness;

                    localOrigin = DPoint3d.FromXYZ(originX+diam, 0, originZ);
                    // The second section's insulation starts one thickness in and is one thickness
                    // shorter, so it ends exactly where the section ends.
                    Cylindrical insSmallShell2nd = new Cylindrical(smallShellDiameter + overDiam, smallShellDiameter + overDiam, smallShell2ndLength-diam, 0, localOrigin, xAxis);
                    insulations.AddRange(insSmallShell2nd.Create3DElements());
                    originX += smallShell2ndLength;

                    localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                    // The transition and large shell insulation keep the model parts' X positions
                    // and lengths and reuse centerOffset, so only their diameters grow.
                    Cylindrical insTransition = new Cylindrical(smallShellDiameter + overDiam, largeShellDiameter + overDiam, transitionLength, centerOffset, localOrigin, xAxis);
                    insulations.AddRange(insTransition.Create3DElements());
                    originX += transitionLength;
                    
                    originZ = shellClToFloor;
                    localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                    Cylindrical insLargeShell = new Cylindrical(largeShellDiameter + overDiam, largeShellDiameter + overDiam, largeShellLength, 0, localOrigin, xAxis);
                    insulations.AddRange(insLargeShell.Create3DElements());
                    originX += largeShellLength;
                    
                    localOrigin = DPoint3d.FromXYZ(originX, 0, originZ);
                    // The head insulation adds one thickness to the head height and to each
                    // semi-axis.
                    Elliptical insHead = new Elliptical(headHeight + diam, largeShellDiameter / 2+diam, largeShellDiameter / 2+diam, Angle.FromDegrees(180), localOrigin, xAxis);
                    insulations.AddRange(insHead.Create3DElements());

                    MarkAsInsulation(insulations);
                    elements.AddRange(insulations);
                }

                // -----set symbology
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Component, this._bmECObject);

                 // add placement ports
                if (shellClToFloor > largeShellDiameter / 2 + 0.0001)
                {
	                // This point is added only when the shell centre is more than one radius plus
	                // 0.0001 above the floor, which means the shell bottom is above Z = 0. The
	                // point sits on the floor at the first support's centreline.
	                PlacementPoint leftSupportPoint = new PlacementPoint(DPoint3d.FromXYZ(leftTo1stSupport,0,0));
	                leftSupportPoint.IsPort = false;
	                _placementPoints.Add(leftSupportPoint);
                }

                // Small shell point: at the middle of the first small section, on the small
                // shell's centreline.
                PlacementPoint smallPlacementPoint = new PlacementPoint(DPoint3d.FromXYZ(smallPortOriginX, 0, shellClToFloor - largeShellDiameter / 2 + smallShellDiameter / 2 ));
                smallPlacementPoint.IsPort = false;
                _placementPoints.Add(smallPlacementPoint);

                // Large shell point: at the same X, at the large shell's bottom, which is level
                // with the small shell's bottom. None of the three points is marked as a port.
                PlacementPoint largePlacementPoint = new PlacementPoint(DPoint3d.FromXYZ(smallPortOriginX, 0, shellClToFloor - largeShellDiameter / 2));
                largePlacementPoint.IsPort = false;
                _placementPoints.Add(largePlacementPoint);
            }
            catch (System.Exception)
            { throw; }
            return elements;
        }

        /// <summary>
        /// Loads the dimensions and insulation thickness from named properties, then derives
        /// supportHeight, which needs the diameter and depth read before it.
        /// </summary>
        public override void Setup()
        {
            try
            {
                shellRibDiameter = GetPropertyAsDouble("SHELL_RIB_DIAMETER", true);
                shellRibThickness = GetPropertyAsDouble("SHELL_RIB_THICKNESS", true);
                smallShellDiameter = GetPropertyAsDouble("SMALL_SHELL_DIAMETER", true);
                smallShell1stLength = GetPropertyAsDouble("SMALL_SHELL_1ST_LENGTH", true);
                smallShell2ndLength = GetPropertyAsDouble("SMALL_SHELL_2ND_LENGTH", true);
                transitionLength = GetPropertyAsDouble("TRANSITION_LENGTH", true);
                largeShellDiameter = GetPropertyAsDouble("LARGE_SHELL_DIAMETER", true);
                largeShellLength = GetPropertyAsDouble("LARGE_SHELL_LENGTH", true);
                headHeight = GetPropertyAsDouble("HEAD_HEIGHT", true);
                shellClToFloor = GetPropertyAsDouble("LARGE_SHELL_CL_TO_FLOOR", true);
                insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);
                leftTo1stSupport = GetPropertyAsDouble("SURVEY_TO_CL_SUPPORT", true);
                supportWidth = GetPropertyAsDouble("SUPPORT_WIDTH", true);
                supportDepth = GetPropertyAsDouble("SUPPORT_DEPTH", true);
                supportSpacing = GetPropertyAsDouble("SUPPORT_CL_TO_CL", true);
                // The shell centre height minus the vertical distance from the shell axis to its
                // surface at a sideways offset of half the support depth, so each support's top
                // meets the shell at its edges. Example: diameter 800 and depth 480 give
                // sqrt(640000 − 230400) / 2 = 320, so 1000 − 320 = 680. A depth larger than the
                // diameter makes Math.Sqrt return NaN.
                supportHeight = shellClToFloor - Math.Sqrt(largeShellDiameter* largeShellDiameter - supportDepth* supportDepth) / 2;  
            }
            catch (System.Exception)
            { throw; }
        }
        #endregion  implementations of abstract methods
    }
}
