/*
 * Builds an oval-to-round HVAC duct transition from properties stored on its EC object. Setup
 * reads the main size, run diameter, length, offsets and transition type, clamps them to minimums,
 * limits the offsets by the maximum angle, may rewrite length and catalogue fields by spec rules,
 * and then places the main port at the origin facing -X and the run port at (length, run offset,
 * rise offset) facing +X. Create3DElements calls Setup first, so the solid, insulation and
 * centerline all read the field values Setup just computed. Corrected values are written back to
 * the EC object so stored properties match the drawn geometry.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Component with two ports kept in _ports in a fixed order: index 0 is the oval main end and
    /// index 1 is the round run end, and both Setup and CreateCenterLine rely on that order.
    /// </summary>
    public class OvalToRoundTransition : HvacComponent
    {
        private bool _initialized;
        /// <summary>
        /// Distance along X from the main port to the run port; clamped to at least 1 in Setup
        /// before the angle rule and the spec rules may replace it.
        /// </summary>
        private double  length;
        /// <summary>
        /// Shift of the run end along Z; used as the Z of the run port and of the far end of the
        /// gathered surfaces, and its sign is kept through clamping.
        /// </summary>
        private double  riseoffset;
        /// <summary>
        /// Shift of the run end along Y, playing the same role as riseoffset on the other axis.
        /// </summary>
        private double  runoffset;
        private double  mainwidth;
        private double  mainheight;
        private double  runwidth;
        /// <summary>
        /// Always set equal to runwidth in Setup, so the round run end can be passed wherever a
        /// width and height pair is expected.
        /// </summary>
        private double  runheight;
        /// <summary>
        /// Both port fields are reassigned in Setup from _ports by cast before they are positioned.
        /// </summary>
        OvalGasPort     mainPort;
        RoundGasPort    runPort;
        /// <summary>
        /// Upper-cased in Setup and defaulted to CONCENTRIC when empty; the spec switch accepts
        /// both the underscore and the space spelling of each flat type.
        /// </summary>
        string          sTType; // Transition Type

        public OvalToRoundTransition() :
            base()
        {
            _discipline = 0;

            // The ports are created once here with fixed IDs and names; Setup only moves and
            // resizes them afterwards.
            mainPort    = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Adding main before run gives them indices 0 and 1, which the casts in Setup and the
            // line in CreateCenterLine depend on.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // get the variables from the ECClass
            mainwidth       = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            // Any width below 1, including zero or a negative value, becomes 1 and is written back
            // so the stored property agrees with the geometry.
            if (mainwidth < 1) // Ensure that a minimum width exists
            {
                mainwidth   = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
            mainheight      = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            if (mainheight < 1) // Ensure that a minimum width exists
            {
                mainheight  = 1;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }
            // When height and width are within 0.001 of each other the height is lowered by 0.001
            // so the two never match; for example width 10 and height 10 give height 9.999.
            if (Math.Abs(mainheight - mainwidth) < 1E-3)
            {
                mainheight = mainwidth - 1E-3;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }
            runwidth        = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            if (runwidth < 1) // Ensure that a minimum width exists
            {
                runwidth    = 1;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", runwidth);
            }
            // The run end is round, so its height mirrors its diameter.
            runheight       = runwidth;
            length          = _bmECObject.GetDoubleValue("LENGTH");
            if (length < 1) // Ensure that a minimum width exists
            {
                length      = 1;
                _bmECObject.SetDoubleValue("LENGTH", length);
            }
            riseoffset      = _bmECObject.GetDoubleValue("RISE_OFFSET");
            runoffset       = _bmECObject.GetDoubleValue("RUN_OFFSET");
            sTType          = GetPropertyAsString("TYPE");
            // An empty TYPE falls back to CONCENTRIC; upper-casing afterwards lets the switch in
            // GetLindabValues match whatever letter case was entered.
            if (sTType == "")
            {
                sTType      = "CONCENTRIC";
            }
            sTType          = sTType.ToUpper();

            // calculate the max, min transition length and min offsets from the transition angle
            double          angle = _bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT");
            // Length is passed by ref, so the helper may replace it using the angle limit, and the
            // result is stored back at once.
            getTransitionLengthFromAngle(mainwidth, mainheight, runwidth, runheight, angle, ref length);
            _bmECObject.SetDoubleValue("LENGTH", length);
            // The angle checks measure each offset against the length, so they are skipped when
            // length is not positive.
            if (length > 0)
            {
                double dAngle = Math.Abs(_bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT"));
                // An offset is clamped when its slope, atan(|offset| / length) in degrees, exceeds
                // the absolute angle limit; it then becomes length × tan(limit) with its original
                // sign. Example: length 10, limit 30, rise -8 gives 38.66° > 30, so rise becomes
                // -10 × 0.577 = -5.77.
                if (Math.Abs(riseoffset) > 0)
                { 
                    if (Angle.RadiansToDegrees(Math.Atan2(Math.Abs(riseoffset), length)) > dAngle)
                    {
                        // offset / |offset| is the sign, +1 or -1; a zero offset never reaches
                        // this division because of the > 0 test above.
                        riseoffset = (riseoffset / Math.Abs(riseoffset)) * length * Math.Tan(Angle.DegreesToRadians(dAngle));
                        _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
                    }
                }
                // The run offset follows the same angle rule along Y.
                if (Math.Abs(runoffset) > 0)
                { 
                    if (Angle.RadiansToDegrees(Math.Atan2(Math.Abs(runoffset), length)) > dAngle)
                    {
                        runoffset = (runoffset / Math.Abs(runoffset)) * length * Math.Tan(Angle.DegreesToRadians(dAngle));
                        _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                    }
                }
            }

            // Both offsets go in by ref with the sizes and type; only when the calculator returns
            // true are the possibly changed offsets written back to the EC object.
            if (TransionOffsetCalculator.Offset(mainwidth, mainheight, runwidth, runheight, sTType, ref runoffset, ref riseoffset))
            {
                _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
            }

            // Spec-based overrides run before the ports are placed, so a length changed there
            // already sets the run port's X position below.
            if (imperialFlag) // Get new values from external data
            {
                GetLindabValues();
            }
            // Ports are re-read from _ports with as-casts; a port of another type becomes null and
            // is then skipped by the null checks that follow.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as RoundGasPort;

            // Both ports share +Z as orientation while their directions point away from each
            // other, -X at the main end and +X at the run end.
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                mainPort.Location    = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = orientation;
                mainPort.Direction   = DVector3d.FromXYZ(-1, 0, 0);
                // Sizes are read from the EC object rather than the fields, so they pick up the
                // clamped values written back above.
                mainPort.Width       = _bmECObject.GetDoubleValue("MAIN_WIDTH");
                mainPort.Height      = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            }
            if (runPort != null)
            {
                // The run port sits at the far end: X is length, Y the run offset, Z the rise
                // offset, the same point the gathered surface uses as its end offset.
                DPoint3d pPt = DPoint3d.FromXYZ(length, runoffset, riseoffset);
                DVector3d pVec = DVector3d.FromXYZ(1, 0, 0);
                runPort.Location    = pPt;
                runPort.Orientation = orientation;
                runPort.Direction   = pVec;
                runPort.Diameter    = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            }

            // Each non-null port gets a placement point flagged as a port.
            foreach (var port in _ports)
            {
                if (port != null)
                {
                    PlacementPoint pPt = new PlacementPoint(port);
                    pPt.IsPort = true;
                    _placementPoints.Add(pPt);
                }
            }
        }

        /// <summary>
        /// Builds the insulation shell as a gathered surface between two end profiles, each
        /// enlarged by the insulation thickness on both sides; a 20 by 10 main end with thickness 1
        /// becomes 22 by 12. It uses length and offsets from the last Setup, so it must run after
        /// Setup, as Create3DElements does.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder>     eh = new List<ElementHolder>();
            BMechEndData            pBMechEndData1, pBMechEndData2;
            pBMechEndData1          = new BMechEndData();
            pBMechEndData2          = new BMechEndData();
            pBMechEndData1.Width    = mainwidth + 2.0 * (_insulationThickness);
            pBMechEndData1.Depth    = mainheight + 2.0 * (_insulationThickness);
            pBMechEndData1.Shape    = BMdEndShape.Rectangle;
            pBMechEndData2.Width    = runwidth + 2.0 * (_insulationThickness);
            pBMechEndData2.Depth    = runwidth + 2.0 * (_insulationThickness);
            pBMechEndData2.Shape    = BMdEndShape.Rectangle;

            BMGatheredElement gather = _app.CreateGatheredElement();
            // When either offset is non-zero the surface is skewed and four iso lines are
            // requested; a straight transition keeps the gather's default.
            if (Math.Abs(runoffset) > 0 || Math.Abs(riseoffset) > 0)
                gather.IsoLines = 4;
            // The end offset (0, run offset, rise offset) matches the run port location relative
            // to the main port at the origin.
            gather.AddSurface(pBMechEndData1, pBMechEndData2, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Insulation, BMdComponentType.Round, length);
            eh.Add(gather.Create());

            SetTypeAndSymbology(ref eh, BMdGraphicsType.Insulation);

            return eh;
        }

        /// <summary>
        /// Draws a straight line between the locations of the first two ports; with fewer than two
        /// ports the returned list is empty, though symbology is still applied to it.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> eh = new List<ElementHolder>();
            if (_ports.Count > 1)
            {
                eh.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            }
            if (eh != null)
                SetTypeAndSymbology(ref eh, BMdGraphicsType.Centerline);
            return eh;
        }

        /// <summary>
        /// Aligns COMPONENT_TYPE with the active spec name: when the name contains the vendor
        /// keyword tested here plus doublewall or singlewall, the type is forced to DOUBLEWALL_ONE
        /// or SINGLEWALL unless it already contains double or single. All comparisons are
        /// case-insensitive through ToLower.
        /// </summary>
        void checkContructionConfiguration()
        {
            BMECApi api = BMECApi.Instance;
            // The spec name comes from the API, so GetLindabValues sets CurrentSpecName before
            // calling this method.
            string specname = api.CurrentSpecName;
            // Logic to set component type to DOUBLEWALL_ONE
            if (specname.ToLower().Contains("lindab"))
            {
                if (specname.ToLower().Contains("doublewall"))
                {
                    string compType = GetPropertyAsString("COMPONENT_TYPE");
                    if (!compType.ToLower().Contains("double"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                    }
                }
                else if (specname.ToLower().Contains("singlewall"))
                {
                    string compType = GetPropertyAsString("COMPONENT_TYPE");
                    if (!compType.ToLower().Contains("single"))
                    {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                    }
                }
            }
        }

        /// <summary>
        /// Turns plain ends on both ports into male ends, sets the main end prep length to 2 and
        /// derives the run end prep length from the run diameter.
        /// </summary>
        private void SetEndprepValues()
        {
            if (mainPort.EndPreparation == "HVAC_PLAIN_END")
                mainPort.EndPreparation = "HVAC_MALE_END";
            if (runPort.EndPreparation == "HVAC_PLAIN_END")
                runPort.EndPreparation = "HVAC_MALE_END";
            mainPort.EndPreparationLength = 2;
            runPort.EndPreparationLength = Get_ConnectionLength(runPort.Diameter);
        }

        /// <summary>
        /// Applies catalogue rules when the spec matches one of the single or double wall names
        /// below and does not contain safe: it normalises end preps, then for a female main end
        /// with a male run end, or male ends on both, sets length, DEVICE_TYPE_CODE and DESCRIPTION
        /// from the transition type and wall thickness. Other spec names get an empty
        /// DEVICE_TYPE_CODE.
        /// </summary>
        private void GetLindabValues()
        {
            BMECApi api = BMECApi.Instance;
            // Get the current value
            string specname = "";
            specname = GetPropertyAsString("SPECIFICATION");
            // A null SPECIFICATION skips everything; an empty one falls back to the API's current
            // spec, and a non-empty one becomes the API's current spec, so
            // checkContructionConfiguration sees the same name in both cases.
            if (specname != null)
            {
                if (specname != "")
                {
                    api.CurrentSpecName = specname;
                }
                else
                {
                    specname = api.CurrentSpecName;
                }


                checkContructionConfiguration();

                if (specname.ToLower().Contains("lindab-singlewall") || specname.ToLower().Contains("lindab-doublewall"))
                {
                    if (!specname.ToLower().Contains("safe"))
                    {
                        // End preps are normalised first so the branch tests below see male ends
                        // where plain ends were set.
                        SetEndprepValues();
                        double thickness = GetWallThickness();
                        _bmECObject.SetStringValue("SPECIFICATION", specname);

                        // Female main end with male run end: flat types use mainwidth - runwidth +
                        // 8 and concentric uses half the width difference plus 8; for main width
                        // 20 and run diameter 12 that gives 16 and 12. A type outside the listed
                        // cases leaves length and the codes unchanged.
                        if (mainPort.EndPreparation == "HVAC_FEMALE_END" && runPort.EndPreparation == "HVAC_MALE_END")
                        {
                            // A non-zero wall thickness is appended to the device code; zero
                            // thickness uses the shorter code without it.
                            if (thickness != 0)
                            {
                                switch (sTType)
                                {
                                    case "FLAT_TOP":
                                    case "FLAT TOP":
                                        length = mainwidth - runwidth + 8.0;
                                        // The code joins a prefix, main width, main height, run
                                        // diameter and thickness with hyphens, followed by a
                                        // suffix per flat side; the numbers use default double
                                        // formatting.
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEFI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOT");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_BOTTOM":
                                    case "FLAT BOTTOM":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEFI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOB");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_LEFT":
                                    case "FLAT LEFT":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEFI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOL");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_RIGHT":
                                    case "FLAT RIGHT":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEFI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOR");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "CONCENTRIC":
                                        length = 0.5 * (mainwidth - runwidth) + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCFI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round concentric reducer");
                                        break;
                                }
                            }
                            else
                            {
                                switch (sTType)
                                {
                                    case "FLAT_TOP":
                                    case "FLAT TOP":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEF-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOT");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_BOTTOM":
                                    case "FLAT BOTTOM":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEF-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOB");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_LEFT":
                                    case "FLAT LEFT":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEF-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOL");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_RIGHT":
                                    case "FLAT RIGHT":
                                        length = mainwidth - runwidth + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEF-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOR");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "CONCENTRIC":
                                        length = 0.5 * (mainwidth - runwidth) + 8.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCF-" + mainwidth + "-" + mainheight + "-" + runwidth);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round concentric reducer");
                                        break;
                                }
                            }
                        }
                        else if (mainPort.EndPreparation == "HVAC_MALE_END" && runPort.EndPreparation == "HVAC_MALE_END")
                        {
                            if (thickness != 0)
                            {
                                switch (sTType)
                                {
                                    case "FLAT_TOP":
                                    case "FLAT TOP":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOT");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_BOTTOM":
                                    case "FLAT BOTTOM":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOB");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_LEFT":
                                    case "FLAT LEFT":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOL");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_RIGHT":
                                    case "FLAT RIGHT":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness + "_FOR");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "CONCENTRIC":
                                        length = 0.5 * (mainwidth - runwidth) + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCEI-" + mainwidth + "-" + mainheight + "-" + runwidth + "-" + thickness);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round concentric reducer");
                                        break;
                                }
                            }
                            else
                            {
                                switch (sTType)
                                {
                                    case "FLAT_TOP":
                                    case "FLAT TOP":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCE-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOT");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_BOTTOM":
                                    case "FLAT BOTTOM":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCE-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOB");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_LEFT":
                                    case "FLAT LEFT":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCE-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOL");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "FLAT_RIGHT":
                                    case "FLAT RIGHT":
                                        length = mainwidth - runwidth + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORCE-" + mainwidth + "-" + mainheight + "-" + runwidth + "_FOR");
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round eccentric reducer");
                                        break;
                                    case "CONCENTRIC":
                                        length = 0.5 * (mainwidth - runwidth) + 6.0;
                                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORC-" + mainwidth + "-" + mainheight + "-" + runwidth);
                                        _bmECObject.SetStringValue("DESCRIPTION", "Oval to round concentric reducer");
                                        break;
                                }
                            }

                        }
                        // Runs after either end prep pair or neither; with neither, length keeps
                        // the value Setup computed, and the manufacturer and material fields are
                        // still written.
                        _bmECObject.SetDoubleValue("LENGTH", length);
                        _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                        _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                    }
                }
                else
                {
                    // Spec names outside the listed ones clear any earlier device code.
                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
                }
            }
        }

        /// <summary>
        /// Rebuilds the solid: resets surfaceArea, runs Setup to refresh dimensions and ports, then
        /// lofts from a Rectangle-shaped main end of mainwidth by mainheight to a Round run end of
        /// the run diameter over length and the two offsets.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            List<ElementHolder> eh = new List<ElementHolder>();
            Setup();
            BMechEndData pBMechEndData1, pBMechEndData2;
            pBMechEndData1 = new BMechEndData();
            pBMechEndData2 = new BMechEndData();
            pBMechEndData1.Width = mainwidth;
            pBMechEndData1.Depth = mainheight;
            pBMechEndData1.Shape = BMdEndShape.Rectangle;
            pBMechEndData2.Width = runwidth;
            pBMechEndData2.Depth = runwidth;
            pBMechEndData2.Shape = BMdEndShape.Round;

            BMGatheredElement gather = _app.CreateGatheredElement();
            gather.isHVAC = true;
            if (Math.Abs(runoffset) > 0 || Math.Abs(riseoffset) > 0)
                gather.IsoLines = 4;
            gather.AddSurface(pBMechEndData1, pBMechEndData2, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Solid, BMdComponentType.Round, length);
            eh.Add(gather.Create());
            // The gathered surface's area feeds the outside surface area, which starts from the
            // zero set at the top of this method.
            CalculateOutsideSurfaceArea(gather.SurfaceArea);

            SetTypeAndSymbology(ref eh, BMdGraphicsType.Solid);

            // Insulation, end preps and the centerline are appended after the solid to the same
            // list, in that order.
            if (_insulationThickness != 0)
            {
                List<ElementHolder> insulation = CreateInsulation();
                eh.AddRange(insulation);
            }

            eh.AddRange(CreateHvacEndPreps());

            if (_addcenterline)
                eh.AddRange(CreateCenterLine());

            return eh;
        }
    }
}
