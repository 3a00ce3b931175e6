/*
 * Builds the 3D model of a TEMA shell-and-tube heat exchanger as a list of element holders, with
 * an optional insulation layer over it. Setup reads the dimensions and head and shell type codes
 * from the component's properties into the fields. It zeroes any part too small to draw and forces
 * the combinations that certain type letters require. Create3DElements calls Setup first, then
 * places solids one after another along the X axis, from the stationary head through the shell to
 * the tail head, then adds saddles, placement points and named datums. It then rebuilds the same
 * run with every diameter and end grown by the insulation thickness.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using MCM = Bentley.Building.Mechanical.Components;
using MCL = Bentley.Building.Mechanical.ComponentLibrary;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// The fields are written only by Setup and then read by Create3DElements. A thickness or
    /// length of zero is how a part is switched off, because every drawing step tests for a value
    /// above .0001.
    /// </summary>
    public class TemaHeatExchanger : BaseEquipment
    {
        #region VARIABLES
        /// <summary>
        /// Setup compares this against "K" to turn on the tapered kettle transition between the
        /// stationary end and the shell.
        /// </summary>
        protected string shellType;
        protected bool shellHasTransition;

        /// <summary>
        /// Shell length is the overall span between the pipe1 and pipe2 ports, so the nozzle
        /// flanges, necks and transition are cut from it rather than added to it.
        /// </summary>
        protected double shellDiameter;
        protected double shellLength;

        /// <summary>
        /// The stationary nozzle flange is drawn twice at the pipe1 port, once on the head side and
        /// once on the shell side, so its thickness counts against both the head length and the
        /// shell length.
        /// </summary>
        protected double stationaryFlangeThickness;
        protected double stationaryFlangeDiameter;
        protected double stationaryFlangeNeckLength;
        protected double stationaryFlangeNeckDiameter;

        protected double tailFlangeThickness;
        protected double tailFlangeDiameter;
        protected double tailFlangeNeckLength;
        protected double tailFlangeNeckDiameter;

        /// <summary>
        /// In Setup the transition diameter and length get defaults when a kettle shell is chosen,
        /// and kettleHeadHeight also becomes the tail head length and dome height.
        /// </summary>
        protected double kettleTransitionDiameter;
        protected double kettleTransitionLength;
        protected double kettleHeadHeight;

        /// <summary>
        /// Head type codes are single letters: "B" gives an elliptical stationary head, while "D"
        /// and "N" drop the head flange or the nozzle flange.
        /// </summary>
        protected string stationaryHeadType;
        protected bool isStationaryElliptical;
        protected double stationaryHeadDiameter;
        protected double stationaryHeadLength;
        /// <summary>
        /// Depth of the stationary dome along X: a quarter of the head diameter for type "B",
        /// otherwise 0.
        /// </summary>
        protected double stationaryHeadHeight;
        protected double stationaryHeadFlangeThickness;
        protected double stationaryHeadFlangeDiameter;
        protected double stationaryFlangeX;

        protected string tailHeadType;
        protected bool isTailHeadElliptical;
        /// <summary>
        /// False only for tail type "U". It decides whether the tail datum starts at the pipe2 port
        /// or at the shell start.
        /// </summary>
        protected bool tailHasNozzles;
        protected double tailHeadFlangeThickness;
        protected double tailHeadFlangeDiameter;
        protected double tailHeadDiameter;
        protected double tailHeadLength;
        protected double tailHeadHeight;

        /// <summary>
        /// Saddle positions are measured along X from the pipe1 port. The second saddle sits
        /// saddleSpacing further on.
        /// </summary>
        protected double stationaryFlangeToSaddleCl;
        protected double saddleLength;
        protected double saddleDepth;
        protected double saddleSpacing;
        protected double shellClToFloor;
        /// <summary>
        /// When this is near zero, the saddle top is lowered to where a chord of width saddleDepth
        /// meets the shell circle.
        /// </summary>
        protected double saddleHeightAboveShellCl;
        #endregion

        /// <summary>
        /// Create new TEMA HeatExchanger.
        /// </summary>
        public TemaHeatExchanger()
        {
            // The placement point list starts empty, and Create3DElements appends to it on each
            // call.
            _app = new MCM.BMApplication();
            _fluidPorts = new List<MCM.Port>();
            _placementPoints = new List<MCM.PlacementPoint>();
        }

        /// <summary>
        /// Create 3D elements for TEMA heat exchanger equipment.
        /// X Axis is along tube bundle axis (ALONG_PIPE), positive towards pipe 2 (shell head opening).
        /// Y Axis is radial, along maximum extent of saddles from equipment origin.
        /// Z Axis is vertical, positive upwards.
        /// </summary>
        public override List<MCM.ElementHolder> Create3DElements()
        {
            // Gathers model solids, then datum elements, then insulation. The order matters
            // because the model and insulation are marked in separate calls.
            List<MCM.ElementHolder> elms = new List<MCM.ElementHolder>();

            // Any exception is caught and ignored, so the method returns whatever elements were
            // added before the failure.
            try
                {
                // Setup must run first, because every dimension and flag read below is filled and
                // trimmed there.
                Setup();
                _app.CreateGatheredElement();

                DPoint3d org;
                double x = 0;
                double z = shellClToFloor;
                // The vector named yAxis points along +X and is the extrusion direction for nearly
                // every cylinder. The vector named xAxis points along -X and is used for pieces
                // that face back toward the stationary end.
                DVector3d yAxis = DVector3d.FromXYZ(1, 0, 0);
                DVector3d xAxis = DVector3d.FromXYZ(-1, 0, 0);
                DVector3d zAxis = DVector3d.FromXYZ(0, 0, 1);

                // With a kettle shell, the stationary head centreline is lowered so the bottoms of
                // the head and shell line up. For example, shell diameter 2, transition diameter 1
                // and centreline 3 give z = 3 - 1 + 0.5 = 2.5. The head bottom is then at 2.0, the
                // same as the shell bottom.
                if (shellHasTransition)
                    {
                    z = shellClToFloor - shellDiameter / 2 + kettleTransitionDiameter / 2;
                    }
                // originZ is kept for the stationary head, transition, placement points and
                // datums, because z is reset to the shell centreline later.
                double originZ = z;

                // Create TEMA stationary head
                double lenAdj = stationaryHeadLength - stationaryFlangeThickness;
                // The head starts at minus its own length, so the head plus its nozzle flange end
                // at x = 0. For example, head length 1.0, flange 0.1 and elliptical diameter 0.8
                // give a dome height of 0.2. The dome spans -1.0 to -0.8, the main section -0.8 to
                // -0.1 and the flange -0.1 to 0.
                x = -stationaryHeadLength;
                double orgX = x;
                // flangeX stays at the head start unless a flanged cap moves it past the cap. It
                // is only used for the pcp2 midpoint.
                double flangeX = x;
                Elliptical headElliptical;
                SolidCylinder headCylinder, headCylinder2;

                // Draw stationary head ellipsoid or cap
                if (isStationaryElliptical)
                    {
                    // x first moves forward by the dome height, and the dome is then built back
                    // along -X from there. Its crown therefore lands on the head start.
                    if (stationaryHeadHeight > .0001)
                        {
                        x += stationaryHeadHeight;
                        lenAdj -= stationaryHeadHeight;

                        org = DPoint3d.FromXYZ(x, 0, z);
                        headElliptical = new Elliptical(stationaryHeadHeight, stationaryHeadDiameter / 2, stationaryHeadDiameter / 2, Angle.FromDegrees(180), org, xAxis);
                        elms.AddRange(headElliptical.Create3DElements());
                        }
                    }
                else if (stationaryHeadFlangeThickness > .0001)
                    {
                    // The cap is a pair of equal discs meeting at x. One is extruded back along -X
                    // and one forward along +X, so together they use twice the cap thickness of
                    // the head length.
                    x += stationaryHeadFlangeThickness;
                    org = DPoint3d.FromXYZ(x, 0, z);
                    headCylinder = new SolidCylinder(stationaryHeadFlangeDiameter, stationaryHeadFlangeDiameter, stationaryHeadFlangeThickness, 0, org, xAxis);
                    elms.AddRange(headCylinder.Create3DElements());
                    headCylinder2 = new SolidCylinder(stationaryHeadFlangeDiameter, stationaryHeadFlangeDiameter, stationaryHeadFlangeThickness, 0, org, yAxis);
                    elms.AddRange(headCylinder2.Create3DElements());
                    x += stationaryHeadFlangeThickness;
                    lenAdj -= stationaryHeadFlangeThickness + stationaryHeadFlangeThickness;
                    flangeX = x;
                    }

                // Draw stationary head main section
                if (lenAdj > .0001)
                    {
                    // The main head cylinder fills whatever length the dome or cap and the nozzle
                    // flange left over. It is skipped when nothing remains.
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder headCylinderMain = new SolidCylinder(stationaryHeadDiameter, stationaryHeadDiameter, lenAdj, 0, org, yAxis);
                    elms.AddRange(headCylinderMain.Create3DElements());
                    x += lenAdj;
                    }


                // Create shell
                lenAdj = shellLength;
                // stationaryX marks the end of the main head section. It is used only for the
                // midpoint placement point pcp2.
                double stationaryX = x;

                // Draw stationary head nozzle flange
                if (stationaryFlangeThickness > .0001)
                    {
                    // The head-side nozzle flange ends exactly at the pipe1 port.
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder holder = new SolidCylinder(stationaryFlangeDiameter, stationaryFlangeDiameter, stationaryFlangeThickness, 0, org, yAxis);
                    elms.AddRange(holder.Create3DElements());
                    x += stationaryFlangeThickness;
                    }

                // With every part present, pipe1X is 0. The stationary datum, transition datum and
                // shell start all begin here until a transition moves shellX.
                double pipe1X = x; // equipment pipe1 port
                double stationaryHeadX = x;
                double transitionX = x;
                double shellX = x;

                // Draw shell nozzle flange
                if (stationaryFlangeThickness > .0001)
                    {
                    // The shell-side mating flange starts at the port, and its thickness is taken
                    // from the shell length.
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder holder = new SolidCylinder(stationaryFlangeDiameter, stationaryFlangeDiameter, stationaryFlangeThickness, 0, org, yAxis);
                    elms.AddRange(holder.Create3DElements());
                    x += stationaryFlangeThickness;
                    lenAdj -= stationaryFlangeThickness;
                    }

                // Draw stationary head nozzle flange neck
                if (stationaryFlangeNeckLength > 0.0001)
                    {
                    // The neck tapers from the nozzle neck diameter, or from the head diameter
                    // when there is no flange, out to the transition or shell diameter.
                    double stationaryHeadNozzleDiameter = stationaryFlangeThickness > .0001 ? stationaryFlangeNeckDiameter : stationaryHeadDiameter;
                    double dia2 = shellHasTransition ? kettleTransitionDiameter : shellDiameter;
                    org = DPoint3d.FromXYZ(x, 0, z);
                    Cylindrical neck = new Cylindrical(stationaryHeadNozzleDiameter, dia2, stationaryFlangeNeckLength, 0, org, yAxis);
                    elms.AddRange(neck.Create3DElements());
                    x += stationaryFlangeNeckLength;
                    lenAdj -= stationaryFlangeNeckLength;
                    }

                // Draw kettle transition neck (tapered)
                if (shellHasTransition)
                    {
                    org = DPoint3d.FromXYZ(x, 0, z);
                    // The far-end offset equals the rise from the lowered head centreline to the
                    // shell centreline. With 2 and 1 as above, it is 0.5.
                    DPoint3d rel = DPoint3d.FromXYZ(0, 0, shellDiameter / 2 - kettleTransitionDiameter / 2);
                    Cylindrical neck = new Cylindrical(kettleTransitionDiameter, shellDiameter, kettleTransitionLength, rel, org, yAxis);
                    elms.AddRange(neck.Create3DElements());
                    x += kettleTransitionLength;
                    shellX = x;
                    lenAdj -= kettleTransitionLength;
                    }

                // Everything from here to the tail end sits on the shell centreline.
                z = shellClToFloor;

                // calculate length of nozzle flanges in lenAdjustment
                if (tailFlangeNeckLength > .0001)
                    {
                    // The tail neck and tail flange are reserved from the shell length so the
                    // pipe2 port lands at pipe1X plus shellLength. For example, with length 5,
                    // flanges 0.1 and necks 0.3, the main cylinder is 5 - 0.1 - 0.3 - 0.3 - 0.1 =
                    // 4.2.
                    lenAdj -= tailFlangeNeckLength;
                    }
                if (tailFlangeThickness > .0001)
                    {
                    lenAdj -= tailFlangeThickness;
                    }

                // Create shell main cylinder
                if (lenAdj > .0001)
                    {
                    // The main shell cylinder uses the full shell diameter. It is skipped when the
                    // reserved parts use up the whole length.
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder shellCylinder = new SolidCylinder(shellDiameter, shellDiameter, lenAdj, 0, org, yAxis);
                    elms.AddRange(shellCylinder.Create3DElements());
                    x += lenAdj;
                    }

                // Create tail head nozzle flange neck
                if (tailFlangeNeckLength > .0001)
                    {
                    // This mirrors the stationary neck, tapering from the shell diameter down to
                    // the tail neck diameter, or to the tail head diameter when there is no
                    // flange.
                    double tailHeadNozzleDiameter = tailFlangeThickness > .0001 ? tailFlangeNeckDiameter : tailHeadDiameter;
                    org = DPoint3d.FromXYZ(x, 0, z);
                    Cylindrical neck = new Cylindrical(shellDiameter, tailHeadNozzleDiameter, tailFlangeNeckLength, 0, org, yAxis);
                    elms.AddRange(neck.Create3DElements());
                    x += tailFlangeNeckLength;
                    }

                // Draw rear head nozzle flange
                if (tailFlangeThickness > .0001)
                    {
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder holder = new SolidCylinder(tailFlangeDiameter, tailFlangeDiameter, tailFlangeThickness, 0, org, yAxis);
                    elms.AddRange(holder.Create3DElements());
                    x += tailFlangeThickness;
                    }

                // pipe2X is the end of the shell-side tail flange and the origin of the tail datum
                // when the tail has nozzles.
                double pipe2X = x; // equipment pipe2 port
                double tailX = x;

                // Draw shell nozzle flange
                lenAdj = tailHeadLength;
                // The tail-head-side mating flange counts against the tail head length, just as
                // the shell-side flange counted against the shell.
                if (tailFlangeThickness > .0001)
                    {
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder holder = new SolidCylinder(tailFlangeDiameter, tailFlangeDiameter, tailFlangeThickness, 0, org, yAxis);
                    elms.AddRange(holder.Create3DElements());
                    x += tailFlangeThickness;
                    lenAdj -= tailFlangeThickness;
                    }

                // Create tail head ellipsoid
                if (isTailHeadElliptical)
                    {
                    // The end piece's length is reserved before the main tail cylinder is sized:
                    // the dome height, or two cap-flange thicknesses.
                    lenAdj -= tailHeadHeight;
                    }
                else
                    {
                    lenAdj -= tailHeadFlangeThickness + tailHeadFlangeThickness;
                    }

                // draw main cylinder section
                if (lenAdj > .0001)
                    {
                    org = DPoint3d.FromXYZ(x, 0, z);
                    SolidCylinder tailHeadCylinder = new SolidCylinder(tailHeadDiameter, tailHeadDiameter, lenAdj, 0, org, yAxis);
                    elms.AddRange(tailHeadCylinder.Create3DElements());
                    x += lenAdj;
                    }

                // The end piece starts where the main tail cylinder stopped.
                org = DPoint3d.FromXYZ(x, 0, z);
                if (isTailHeadElliptical)
                    {
                    if (tailHeadHeight > .0001)
                        {
                        // The tail dome is built along +X, so its crown points away from the
                        // shell.
                        Elliptical tailElliptical = new Elliptical(tailHeadHeight, tailHeadDiameter / 2, tailHeadDiameter / 2, Angle.FromDegrees(180), org, yAxis);
                        elms.AddRange(tailElliptical.Create3DElements());
                        x += tailHeadHeight;
                        }
                    }
                else
                    {
                    if (tailHeadFlangeThickness > .0001)
                        {
                        // The two back-to-back discs close the tail end, each of the cap flange
                        // thickness.
                        SolidCylinder tailHeadCylinder1 = new SolidCylinder(tailHeadFlangeDiameter, tailHeadFlangeDiameter, tailHeadFlangeThickness, 0, org, yAxis);
                        elms.AddRange(tailHeadCylinder1.Create3DElements());
                        x += tailHeadFlangeThickness;

                        org = DPoint3d.FromXYZ(x, 0, z);
                        SolidCylinder tailHeadCylinder2 = new SolidCylinder(tailHeadFlangeDiameter, tailHeadFlangeDiameter, tailHeadFlangeThickness, 0, org, yAxis);
                        elms.AddRange(tailHeadCylinder2.Create3DElements());
                        x += tailHeadFlangeThickness;
                        }
                    }
                // tailHeadEnd is the far end of the exchanger. It gives the axis point of the tail
                // datum.
                double tailHeadEnd = x;


                // Create geometry for saddles if dimensions are given.
                if (saddleLength > .0001 && saddleDepth > .0001)
                    {
                    // The saddle centreline is measured from pipe1X, and half a saddle length is
                    // subtracted from it. For example, pipe1X 0, centreline distance 1.5 and
                    // length 0.4 give x = 1.3.
                    x = pipe1X + stationaryFlangeToSaddleCl - saddleLength / 2; // pipe1X is the start of the shell (i.e. after the stationary flange)
                    double pz = shellClToFloor + saddleHeightAboveShellCl;
                    double saddleGap;
                    // if gap then compute gap below (saddle top surface) shellCl, and reduce saddle height
                    if (saddleHeightAboveShellCl < .0001 && saddleDepth < shellDiameter)
                        {
                        // This is the half chord depth. For shell diameter 2 and saddle depth 1.2,
                        // it is sqrt(4 - 1.44) / 2 = 0.8, so the top drops 0.8 below the
                        // centreline.
                        saddleGap = Math.Sqrt(shellDiameter * shellDiameter - saddleDepth * saddleDepth) / 2;
                        pz -= saddleGap;
                        }
                    // The saddle is drawn only when the resulting top lies above the floor at z =
                    // 0.
                    if (pz > .0001)
                        {
                        // The plate origin is placed at half of pz, which is also its height.
                        z = pz / 2;
                        org = DPoint3d.FromXYZ(x, 0, z);
                        Plate saddle1 = new Plate(saddleLength, saddleDepth, pz, 0, org, yAxis);
                        elms.AddRange(saddle1.Create3DElements());
                        // The second saddle repeats the first one saddleSpacing further along X.
                        if (saddleSpacing > .0001)
                            {
                            x += saddleSpacing;
                            org = DPoint3d.FromXYZ(x, 0, z);
                            Plate saddle2 = new Plate(saddleLength, saddleDepth, pz, 0, org, yAxis);
                            elms.AddRange(saddle2.Create3DElements());
                            }
                        }
                    }

                // Only the solids added so far are marked as model. The datums and insulation
                // added afterwards are handled separately.
                MarkAsModel(elms, 0);


                // Create Other placement points for open/closed floor sketching purposes
                if (shellClToFloor > shellDiameter / 2 + .0001)
                    {
                    // This floor point below the first saddle centreline is added only when the
                    // shell bottom clears the floor.
                    MCM.PlacementPoint pcp0 = new MCM.PlacementPoint(DPoint3d.FromXYZ(pipe1X + stationaryFlangeToSaddleCl, 0, 0));
                    pcp0.IsPort = false;
                    this._placementPoints.Add(pcp0);
                    }

                // Non-port point at the pipe1 port, at the stationary head height.
                MCM.PlacementPoint pcp1 = new MCM.PlacementPoint(DPoint3d.FromXYZ(pipe1X, 0, originZ));
                pcp1.IsPort = false;
                this._placementPoints.Add(pcp1);

                // Midpoint of the main stationary head section. For an elliptical head, it runs
                // from the head start to stationaryX.
                MCM.PlacementPoint pcp2 = new MCM.PlacementPoint(DPoint3d.FromXYZ((flangeX + stationaryX) / 2, 0, originZ));
                pcp2.IsPort = false;
                this._placementPoints.Add(pcp2);

                // ADD Datums for positive X of shell, convex part of rear head, convex part of stationary head
                EquipDatum.Origin = DPoint3d.FromXYZ(shellX, 0, shellClToFloor);
                // The axis points are built from EquipDatum.Origin, so Origin must be assigned
                // before them for each datum. The shell datum points from the shell start toward
                // the pipe2 port.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(pipe2X, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + shellDiameter / 2);
                EquipDatum.DatumName = "shell";
                // Each datum is built from the shared EquipDatum after its fields are set. The
                // next datum then overwrites those fields.
                EquipmentDatum shellDatum = new EquipmentDatum(EquipDatum);
                elms.AddRange(shellDatum.Create3DElements());

                // create transition datum at start of transition
                if (shellHasTransition && kettleTransitionLength > 0.0001 && kettleTransitionDiameter > 0.0001)
                    {
                    // The transition datum runs from the pipe1 port to the shell start at the
                    // lowered head height, with its Y point one transition radius up.
                    EquipDatum.Origin = DPoint3d.FromXYZ(transitionX, 0, originZ);
                    EquipDatum.ZAxisPt = DPoint3d.FromXYZ(shellX, EquipDatum.Origin.y, EquipDatum.Origin.z);
                    EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + kettleTransitionDiameter / 2);
                    EquipDatum.DatumName = "transition";
                    EquipmentDatum shellTransition = new EquipmentDatum(EquipDatum);
                    elms.AddRange(shellTransition.Create3DElements());
                    }

                // create datum at head origin for stationary head 
                EquipDatum.Origin = DPoint3d.FromXYZ(stationaryHeadX, 0, originZ);
                // The stationary datum points back along -X toward the head start orgX.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(orgX, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + stationaryHeadDiameter / 2);
                EquipDatum.DatumName = "stationary";
                EquipmentDatum stationaryHeadDatum = new EquipmentDatum(EquipDatum);
                elms.AddRange(stationaryHeadDatum.Create3DElements());

                // create datum at head origin for tail head
                EquipDatum.Origin = DPoint3d.FromXYZ(tailHasNozzles ? tailX : shellX, 0, shellClToFloor);
                // The tail datum origin is the pipe2 port when the tail has nozzles, otherwise the
                // shell start. It points toward tailHeadEnd either way.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ(tailHeadEnd, EquipDatum.Origin.y, EquipDatum.Origin.z);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ(EquipDatum.Origin.x, EquipDatum.Origin.y, EquipDatum.Origin.z + tailHeadDiameter / 2);
                EquipDatum.DatumName = "tail";
                EquipmentDatum tailHeadDatum = new EquipmentDatum(EquipDatum);
                elms.AddRange(tailHeadDatum.Create3DElements());







                // The insulation repeats the model layout with diameters grown by twice the
                // thickness and the ends pushed out by the thickness.
                if (this.insulationThickness > .0001)
                    {
                    // create insulation geometry
                    List<MCM.ElementHolder> insulationElms = new List<MCM.ElementHolder>();
                    const double eps = .0001;
                    double thickness = this.insulationThickness;
                    double thickness2 = this.insulationThickness * 2;

                    // Create TEMA stationary head
                    x = -stationaryHeadLength;
                    // The stationary insulation starts on the lowered head centreline again.
                    z = originZ;
                    // Unlike the model pass, the full head length is taken here. The nozzle flange
                    // allowance is removed further down.
                    lenAdj = stationaryHeadLength;
                    x = -stationaryHeadLength;
                    double expandedWidth, expandedHeight;

                    // Draw stationary head ellipsoid or cap
                    if (isStationaryElliptical)
                        {
                        // x advances by the dome height even when no dome is drawn, matching where
                        // the model's main section begins.
                        x += stationaryHeadHeight;
                        if (stationaryHeadHeight> eps)
                            {
                            expandedWidth = stationaryHeadDiameter + thickness2;
                            // The dome gains one thickness in depth and two in diameter, so the
                            // insulation shell covers the crown and sides.
                            expandedHeight = stationaryHeadHeight + thickness;
                            org = DPoint3d.FromXYZ(x, 0, z);
                            headElliptical = new Elliptical(expandedHeight, expandedWidth/2, expandedWidth/2, Angle.FromDegrees(180), org, xAxis);
                            insulationElms.AddRange(headElliptical.Create3DElements());
                            lenAdj -= stationaryHeadHeight;
                            }
                        }
                    else
                        {
                        // A non-elliptical head starts one thickness early so the insulation
                        // covers the end face.
                        x -= thickness;
                        lenAdj += thickness;
                        if (stationaryHeadFlangeThickness > eps)
                            {
                            org = DPoint3d.FromXYZ(x, 0, z);
                            expandedWidth = stationaryHeadFlangeDiameter + thickness2;
                            // The cap insulation covers both cap discs plus one thickness on each
                            // side. For example, disc 0.05 and thickness 0.05 give 0.2.
                            expandedHeight = stationaryHeadFlangeThickness + stationaryHeadFlangeThickness + thickness2;
                            SolidCylinder c = new SolidCylinder(expandedWidth, expandedWidth, expandedHeight, 0, org, yAxis);
                            insulationElms.AddRange(c.Create3DElements());
                            x += expandedHeight;
                            lenAdj -= expandedHeight;
                            }
                        }
                    if (stationaryFlangeThickness > eps)
                        {
                        // This leaves room for the flange insulation, which starts one thickness
                        // before the nozzle flanges.
                        lenAdj -= stationaryFlangeThickness + thickness;
                        }

                    // Draw stationary head main section
                    if (lenAdj > eps)
                        {
                        // insulation around main cylinder only (assume to be cylindrical)
                        org = DPoint3d.FromXYZ(x, 0, z);
                        // The main head section insulation is a plain cylinder over the head
                        // diameter.
                        expandedWidth = stationaryHeadDiameter + thickness2;
                        SolidCylinder c1 = new SolidCylinder(expandedWidth, expandedWidth, lenAdj, 0, org, yAxis);
                        insulationElms.AddRange(c1.Create3DElements());
                        x += lenAdj;
                        }

                    // The shell allowance restarts here, as in the model pass.
                    lenAdj = shellLength;

                    // Draw stationary head nozzle flange
                    if (stationaryFlangeThickness > eps)
                        {
                        org = DPoint3d.FromXYZ(x, 0, z);
                        expandedWidth = stationaryFlangeDiameter + thickness2;
                        // The flange insulation spans both nozzle flanges and a thickness on each
                        // side, but only the shell-side flange plus one thickness comes off the
                        // shell length.
                        expandedHeight = stationaryFlangeThickness + stationaryFlangeThickness + thickness2;
                        SolidCylinder c2 = new SolidCylinder(expandedWidth, expandedWidth, expandedHeight, 0, org, yAxis);
                        insulationElms.AddRange(c2.Create3DElements());
                        x += expandedHeight;
                        lenAdj -= stationaryFlangeThickness + thickness;
                        }

                    // Draw stationary head nozzle flange neck
                    if (stationaryFlangeNeckLength > 0.0001)
                        {
                        double stationaryHeadNozzleInnerDiameter = 0.0;
                        double stationaryHeadNozzleInsulationRadius;
                        // These are the same nozzle and far-end diameters as the model neck,
                        // passed as radii to truncatedConeInsulationValues.
                        double stationaryHeadNozzleDiameter = stationaryFlangeThickness > eps ? stationaryFlangeNeckDiameter : stationaryHeadDiameter;
                        double stationaryHeadNozzleOuterDiameter = shellHasTransition ? kettleTransitionDiameter : shellDiameter;
                        // Add tapered ring to expanded nozzle based upon inner and outer diameters
                        truncatedConeInsulationValues(out stationaryHeadNozzleInnerDiameter, out stationaryHeadNozzleInsulationRadius, stationaryFlangeNeckLength, 
                            stationaryHeadNozzleOuterDiameter / 2, stationaryHeadNozzleDiameter / 2, thickness);

                        // The neck insulation length is the neck length plus the first value
                        // returned, minus a thickness when the flange insulation already overlaps
                        // the neck.
                        double neckLength = stationaryFlangeNeckLength + stationaryHeadNozzleInnerDiameter;
                        if (stationaryFlangeThickness > eps)
                            {
                            neckLength -= thickness; 
                            } 
                        else
                            {
                            // Without a flange, the near-end radius is reset to the nozzle radius
                            // plus the thickness.
                            stationaryHeadNozzleInsulationRadius = stationaryHeadNozzleDiameter / 2 + thickness;
                            }
                        if (neckLength > eps)
                            {
                            org = DPoint3d.FromXYZ(x, 0, z);
                            expandedWidth = stationaryHeadNozzleInsulationRadius * 2;
                            // The far end grows to the transition or shell diameter plus twice the
                            // thickness.
                            expandedHeight = stationaryHeadNozzleOuterDiameter + thickness2;
                            Cylindrical cylinder4 = new Cylindrical(expandedWidth, expandedHeight, neckLength, 0, org, yAxis);
                            insulationElms.AddRange(cylinder4.Create3DElements());
                            x += neckLength;
                            lenAdj -= neckLength;
                            }
                        }

                    // Despite their names, the first holds the tail neck insulation length and the
                    // second a radius, which is doubled when drawn.
                    double pipe2NozzleInnderInsulationDiameter = 0.0;
                    double pipe2NozzleOuterInsulationDiameter = 0.0;
                    // calculate for inside diameter of tail flange or head to expand
                    if (tailFlangeThickness > .0001)
                        {
                        // Room is reserved for the shell-side part of the tail flange insulation.
                        lenAdj -= tailFlangeThickness + thickness;
                        } 
                    
                    // Add tapered ring to expanded nozzle based upon inner and outer diameters
                    if (tailFlangeNeckLength > eps)
                        {
                        double tailHeadNozzleInnerDiameter = 0.0;
                        double tailHeadNozzleOuterDiameter = tailFlangeThickness > 0.0001 ? tailFlangeNeckDiameter : tailHeadDiameter;
                        truncatedConeInsulationValues(out tailHeadNozzleInnerDiameter, out pipe2NozzleOuterInsulationDiameter, tailFlangeNeckLength,
                            shellDiameter / 2, tailHeadNozzleOuterDiameter / 2, thickness);

                        // This is sized the same way as the stationary neck: neck length plus the
                        // returned value, less a thickness when a flange is present.
                        pipe2NozzleInnderInsulationDiameter = tailFlangeNeckLength + tailHeadNozzleInnerDiameter;
                        if (tailFlangeThickness > .0001) 
                            { 
                            pipe2NozzleInnderInsulationDiameter -= thickness; 
                            }
                        else
                            {
                            pipe2NozzleOuterInsulationDiameter = tailHeadNozzleOuterDiameter / 2 + thickness;
                            }
                        // The tail neck insulation length is reserved from the shell.
                        lenAdj -= pipe2NozzleInnderInsulationDiameter;
                        }

                    // Create kettle transition neck (tapered)
                    if (shellHasTransition)
                        {
                        // The transition insulation uses the same offset as the model cone, with
                        // both ends grown by twice the thickness.
                        org = DPoint3d.FromXYZ(x, 0, z);
                        DPoint3d rel = DPoint3d.FromXYZ(0, 0, shellDiameter / 2 - kettleTransitionDiameter / 2);
                        expandedWidth = kettleTransitionDiameter + thickness2;
                        expandedHeight = shellDiameter + thickness2; 
                        Cylindrical cylinder5 = new Cylindrical(expandedWidth, expandedHeight, kettleTransitionLength, rel, org, yAxis);
                        insulationElms.AddRange(cylinder5.Create3DElements());
                        x += kettleTransitionLength;
                        lenAdj -= kettleTransitionLength;
                        }

                    // Create shell main cylinder
                    z = shellClToFloor;
                    // The shell cylinder insulation takes the length left after all reservations,
                    // on the shell centreline.
                    if (lenAdj > eps)
                        {
                        org = DPoint3d.FromXYZ(x, 0, z);
                        expandedWidth = shellDiameter + thickness2;
                        SolidCylinder c5 = new SolidCylinder(expandedWidth, expandedWidth, lenAdj, 0, org, yAxis);
                        insulationElms.AddRange(c5.Create3DElements());
                        x += lenAdj;
                        }

                    // Create tail head nozzle flange neck
                    if (pipe2NozzleInnderInsulationDiameter > eps)
                        { 
                        // The tail neck insulation is drawn only when a positive length was
                        // computed above.
                        org = DPoint3d.FromXYZ(x, 0, z);
                        expandedWidth = shellDiameter + thickness2;
                        Cylindrical neck2 = new Cylindrical(expandedWidth, pipe2NozzleOuterInsulationDiameter*2, pipe2NozzleInnderInsulationDiameter, 0, org, yAxis);
                        insulationElms.AddRange(neck2.Create3DElements());
                        x += pipe2NozzleInnderInsulationDiameter;
                        }

                    // Draw tail head nozzle flange
                    lenAdj = tailHeadLength;
                    // The tail flange insulation again spans both mating flanges plus a thickness
                    // each side, and one flange plus a thickness comes off the tail head length.
                    if (tailFlangeThickness > eps)
                        {
                        org = DPoint3d.FromXYZ(x, 0, z);
                        expandedWidth = tailFlangeDiameter + thickness2;
                        expandedHeight = tailFlangeThickness + tailFlangeThickness + thickness2;
                        SolidCylinder c6 = new SolidCylinder(expandedWidth, expandedWidth, expandedHeight, 0, org, yAxis);
                        insulationElms.AddRange(c6.Create3DElements());
                        x += expandedHeight;
                        lenAdj -= tailFlangeThickness + thickness;
                        }

                    // Create tail head ellipsoid
                    if (isTailHeadElliptical)
                        {
                        // The dome's model height is reserved, and the extra thickness is added to
                        // the dome itself.
                        lenAdj -= tailHeadHeight;
                        }
                    else
                        {
                        if (tailHeadFlangeThickness > eps)
                            {
                            // The cap discs plus one thickness are reserved, and the cap
                            // insulation adds the other thickness beyond the end.
                            lenAdj -= tailHeadFlangeThickness + tailHeadFlangeThickness + thickness;
                            }
                        else
                            {
                            // With no end piece, the main cylinder is extended by a thickness to
                            // cover the open end.
                            lenAdj += thickness; // adjust for reduced head height
                            }
                        }

                    // Create main cylinder of tail head
                    if (lenAdj > eps)
                        {
                        // The main tail head cylinder insulation is grown by twice the thickness.
                        org = DPoint3d.FromXYZ(x, 0, z);
                        expandedWidth = tailHeadDiameter + thickness2;
                        SolidCylinder tailHeadCylinder = new SolidCylinder(expandedWidth, expandedWidth, lenAdj, 0, org, yAxis);
                        insulationElms.AddRange(tailHeadCylinder.Create3DElements());
                        x += lenAdj;
                        }

                    // The end insulation starts where the main tail cylinder insulation stopped.
                    org = DPoint3d.FromXYZ(x, 0, z);
                    if (isTailHeadElliptical)
                        {
                        if (tailHeadHeight > eps)
                            {
                            expandedWidth = tailHeadDiameter + thickness2;
                            // The tail dome insulation is one thickness deeper and two wider, with
                            // its crown along +X.
                            expandedHeight = tailHeadHeight + thickness;
                            Elliptical tailElliptical = new Elliptical(expandedHeight, expandedWidth / 2, expandedWidth / 2, Angle.FromDegrees(180), org, yAxis);
                            insulationElms.AddRange(tailElliptical.Create3DElements());
                            }
                        }
                    else
                        { 
                        if (tailHeadFlangeThickness > eps)
                            {
                            expandedWidth = tailHeadFlangeDiameter + thickness2;

                            // The cap insulation covers both tail cap discs plus a thickness on
                            // each side.
                            expandedHeight = tailHeadFlangeThickness + tailHeadFlangeThickness + thickness2;
                            SolidCylinder tailFlangeCylinder = new SolidCylinder(expandedWidth, expandedWidth, expandedHeight, 0, org, yAxis);
                            insulationElms.AddRange(tailFlangeCylinder.Create3DElements());
                            }
                        }

                    // Only the insulation list is marked, and it is then appended after the model
                    // and datum elements.
                    MarkAsInsulation(insulationElms);
                    elms.AddRange(insulationElms);
                    }
                // Symbology is applied to the whole combined list, including model, datums and
                // insulation.
                MCL.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elms, 0, -1, Api.BMSymbolBasisType.SymbolBasisByClass, this._bmECObject);
                }
            catch (Exception)
                {

                }
            // The list is empty if Setup or an early step threw.
            return elms;
        }
        /// <summary>
        /// Setup basic equipment TEMA requirements.
        /// </summary>
        public override void Setup()
        {
            // Failures are swallowed. Fields read before the exception keep their new values, and
            // the rest keep earlier ones.
            try
                {
                // Gather variables from selection set
                shellType = GetPropertyAsString("SHELL_TYPE", true);
                // The REAR_ property names fill the tail fields.
                stationaryFlangeThickness = GetPropertyAsDouble("STATIONARY_FLANGE_THICKNESS", true);
                stationaryFlangeDiameter = GetPropertyAsDouble("STATIONARY_FLANGE_DIAMETER", true);
                stationaryFlangeNeckLength = GetPropertyAsDouble("STATIONARY_FLANGE_NECK_LENGTH", true);
                stationaryFlangeNeckDiameter = GetPropertyAsDouble("STATIONARY_FLANGE_NECK_DIAMETER", true);

                shellDiameter = GetPropertyAsDouble("SHELL_DIAMETER", true);
                shellLength = GetPropertyAsDouble("SHELL_LENGTH", true);
                tailFlangeThickness = GetPropertyAsDouble("REAR_FLANGE_THICKNESS", true);
                tailFlangeDiameter = GetPropertyAsDouble("REAR_FLANGE_DIAMETER", true);
                tailFlangeNeckLength = GetPropertyAsDouble("REAR_FLANGE_NECK_LENGTH", true);
                tailFlangeNeckDiameter = GetPropertyAsDouble("REAR_FLANGE_NECK_DIAMETER", true);

                kettleTransitionDiameter = GetPropertyAsDouble("KETTLE_TRANSITION_DIAMETER", true);
                kettleTransitionLength = GetPropertyAsDouble("KETTLE_TRANSITION_LENGTH", true);

                stationaryHeadType = GetPropertyAsString("STATIONARY_HEAD_TYPE", true);
                stationaryHeadDiameter = GetPropertyAsDouble("STATIONARY_HEAD_DIAMETER", true);
                stationaryHeadLength = GetPropertyAsDouble("STATIONARY_HEAD_LENGTH", true);
                stationaryHeadFlangeThickness = GetPropertyAsDouble("STATIONARY_HEAD_FLANGE_THICKNESS", true);
                stationaryHeadFlangeDiameter = GetPropertyAsDouble("STATIONARY_HEAD_FLANGE_DIAMETER", true);

                tailHeadType = GetPropertyAsString("REAR_HEAD_TYPE", true);
                tailHeadDiameter = GetPropertyAsDouble("REAR_HEAD_DIAMETER", true);
                tailHeadLength = GetPropertyAsDouble("REAR_HEAD_LENGTH", true);
                tailHeadFlangeThickness = GetPropertyAsDouble("REAR_HEAD_FLANGE_THICKNESS", true);
                tailHeadFlangeDiameter = GetPropertyAsDouble("REAR_HEAD_FLANGE_DIAMETER", true);

                stationaryFlangeToSaddleCl = GetPropertyAsDouble("STATIONARY_HEAD_TO_CL_SADDLE", true);
                saddleLength = GetPropertyAsDouble("SADDLE_LENGTH", true);
                saddleDepth = GetPropertyAsDouble("SADDLE_DEPTH", true);
                saddleSpacing = GetPropertyAsDouble("SADDLE_SPACING", true);
                shellClToFloor = GetPropertyAsDouble("SHELL_CL_TO_FLOOR", true);
                saddleHeightAboveShellCl = GetPropertyAsDouble("SADDLE_HEIGHT_ABOVE_CL", true);

                // The insulation thickness comes from a property as well and turns on the whole
                // insulation pass when above .0001.
                insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);

                // Turn off elements if too small.

                // Stationary head
                if (stationaryHeadDiameter <= .0001 || stationaryHeadLength <= .0001)
                    {
                    // A head without usable diameter or length is removed entirely. Its dome
                    // height then also computes to 0.
                    stationaryHeadLength = 0;
                    stationaryHeadDiameter = 0;
                    isStationaryElliptical = false;
                    }
                // Stationary flange on stationary head
                if (stationaryHeadFlangeDiameter <= .0001 || stationaryHeadFlangeThickness <= .0001)
                    {
                    // A cap flange needs both a diameter and a thickness. Otherwise the cap is
                    // skipped.
                    stationaryHeadFlangeThickness = 0;
                    }

                // Stationary flange on shell
                if (stationaryFlangeDiameter <= .0001 || stationaryFlangeThickness <= .0001)
                    {
                    // Zeroing the thickness removes both stationary nozzle flanges and their
                    // allowances.
                    stationaryFlangeThickness = 0;
                    }
                if (stationaryFlangeNeckDiameter <= .0001 || stationaryFlangeNeckLength <= .0001)
                    {
                    stationaryFlangeNeckLength = 0;
                    }
                // A shell with no usable diameter leaves no main cylinder. Its flanges and necks
                // then come out of a zero length.
                if (shellDiameter <= .0001 || shellLength <= .0001)
                    {
                    shellLength = 0;
                    }
                if (tailFlangeNeckDiameter <= .0001 || tailFlangeNeckLength <= .0001)
                    {
                    tailFlangeNeckLength = 0;
                    }

                // Rear flange on shell
                if (tailFlangeDiameter <= .0001 || tailFlangeThickness <= .0001)
                    {
                    tailFlangeThickness = 0;
                    }

                // Rear head
                if (tailHeadDiameter <= .0001 || tailHeadLength <= .0001)
                    {
                    // The tail head is cleared the same way as the stationary head.
                    tailHeadLength = 0;
                    tailHeadDiameter = 0;
                    isTailHeadElliptical = false;
                    }
                // Rear flange on rear head
                if (tailHeadFlangeDiameter <= .0001 || tailHeadFlangeThickness <= .0001)
                    {
                    // The tail cap is skipped unless both its diameter and thickness are usable.
                    tailHeadFlangeThickness = 0;
                    }

                // Set semi-ellipsoid height as 1/4 diameter
                stationaryHeadHeight = "B" == stationaryHeadType ? stationaryHeadDiameter / 4 : 0;
                // The dome height is a quarter of the tail head diameter for types M, S, T and U.
                // For example, a diameter of 0.8 gives 0.2.
                tailHeadHeight = ("M" == tailHeadType || "S" == tailHeadType || "T" == tailHeadType || "U" == tailHeadType) ? tailHeadDiameter / 4 : 0;

                // Since rainbow allows more combinations than TEMA, fix some combinations
                if ("D" == stationaryHeadType)
                    {
                    // Type "D" has no cap flange. Type "N" has no stationary nozzle flange pair.
                    stationaryHeadFlangeThickness = 0;
                    } else if ("N" == stationaryHeadType)
                    {
                    stationaryFlangeThickness = 0;
                    }
                if ("N" == tailHeadType)
                    {
                    // Tail type "N" removes the tail nozzle flange pair.
                    tailFlangeThickness = 0;
                    }

                // Now we can set flags to indicate type of heads to draw
                isStationaryElliptical = "B" == stationaryHeadType;
                // These flags replace any set when a head was zeroed, and a zeroed diameter still
                // yields a height of 0.
                if (!isStationaryElliptical)
                    {
                    stationaryHeadHeight = 0;
                    }
                isTailHeadElliptical = "M" == tailHeadType || "S" == tailHeadType || "T" == tailHeadType || "U" == tailHeadType;
                // Non-elliptical tail heads get no dome height, so only cap discs or an open end
                // are drawn.
                if (!isTailHeadElliptical)
                    {
                    tailHeadHeight = 0;
                    }

                // check if tail head has nozzles since that can affect datum origin of shell
                tailHasNozzles = "U" != tailHeadType;

                // Set flags to initiate kettle shell transition
                shellHasTransition = "K" == shellType;
                // Any transition dimensions are ignored unless the shell type is "K".
                if (!shellHasTransition)
                    {
                    kettleTransitionDiameter = 0;
                    kettleTransitionLength = 0;
                    }
                else
                    {
                    // Ensure dimensions for kettle transition are provided.
                    kettleHeadHeight = shellDiameter / 4;
                    // A kettle shell forces a flangeless elliptical tail head of shell diameter
                    // whose whole length is the dome. The main tail cylinder then sizes to 0.
                    tailFlangeThickness = 0;
                    stationaryFlangeNeckLength = 0;
                    isTailHeadElliptical = true;
                    tailHeadLength = kettleHeadHeight;
                    // For example, shell diameter 2 gives a tail head length and dome height of
                    // 0.5.
                    tailHeadHeight = kettleHeadHeight;
                    tailHeadDiameter = shellDiameter;
                    if (kettleTransitionDiameter <= .0001)
                        {
                        // The default transition diameter is half the shell diameter. For example,
                        // 2 gives 1.
                        kettleTransitionDiameter = shellDiameter / 2;
                        }
                    if (kettleTransitionLength <= .0001)
                        {
                        // The default transition length is a quarter of the shell length. For
                        // example, 8 gives 2.
                        kettleTransitionLength = shellLength / 4;
                        }
                    }

                // Half the head length measured back from the origin. For example, a length of 1.0
                // gives -0.5.
                stationaryFlangeX = -stationaryHeadLength / 2;
                }
            catch (Exception)
                {
                }
        }
    }
}
