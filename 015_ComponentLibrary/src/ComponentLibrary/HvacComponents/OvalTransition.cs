/*
 * Models an oval-to-oval duct reducer as an HVAC component with two ports. Setup runs the base
 * setup, rebinds the two ports from _ports and calls setFittingDefaults. That method reads the
 * sizes, offsets and transition type from the object's properties, derives and clamps the length
 * and offsets, and writes the corrected values back. For imperial models it also applies
 * spec-driven rules that can change the end preparations, length, device code and description. The
 * ports are then placed from those fields. Create3DElements calls Setup before building the body,
 * insulation, end preparations and centerline, so every geometry method works from freshly derived
 * field values.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using System;
using System.Collections.Generic;
using System.Linq;












namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// The fields below are working copies of the object's size and offset properties. They are
    /// refreshed on every Setup, so changing a property only affects geometry after the next Setup
    /// or Create3DElements call.
    /// </summary>
    public class OvalTransition : HvacComponent
    {
        bool m_initialized = false;

        /// <summary>
        /// Axial distance from the main port at the origin to the run port along +X; it may be
        /// replaced by the angle-based length or the spec-driven length.
        /// </summary>
        double m_length = 0;
        double m_main_Height = 0;
        double m_main_Width = 0;
        double m_run_Height = 0;
        double m_run_Width = 0;
        /// <summary>
        /// Rise and run offsets shift the run end along Z and Y relative to the main end's
        /// centerline.
        /// </summary>
        double m_rise_Offset = 0;
        double m_run_Offset = 0;
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort;

        /// <summary>
        /// Upper-cased TYPE property, for example CONCENTRIC, FLAT_TOP or FLAT TOP; an empty
        /// property becomes CONCENTRIC.
        /// </summary>
        string sTType;

        public OvalTransition()
        {
            // The port order here is relied on: Setup treats _ports[0] as the main port and
            // _ports[1] as the run port.
            _discipline = 0;

            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        public override void Setup()
        {
            // Only flips the flag; nothing else in Setup depends on it.
            if (!m_initialized)
            {
                m_initialized = true;
            }
            base.Setup();

            // Ports are re-fetched from _ports because base.Setup may have replaced the list
            // contents; the 'as' casts leave a field null if the entry is not an OvalGasPort, and
            // the null checks below then skip that port.
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as OvalGasPort;
            }
            // Must run before the ports are placed, because it produces the sizes, length and
            // offsets used for the port locations.
            setFittingDefaults();
            if (mainPort != null)
            {
                // The main port sits at the origin facing -X, and the run port faces +X, so the
                // fitting always runs along the X axis.
                mainPort.Location = Bentley.Geometry.DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0);

                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
                // The placement points are cleared only inside this branch, so when mainPort is
                // null the run point is appended to whatever list already exists.
                _placementPoints.Clear();
                PlacementPoint pP = new PlacementPoint(mainPort);
                pP.IsPort = true;
                _placementPoints.Add(pP);

            }

            if (runPort != null)
            {
                // Example: length 16, run offset 2, rise offset 0 puts the run port at (16, 2, 0).
                runPort.Location = Bentley.Geometry.DPoint3d.FromXYZ(m_length, m_run_Offset, m_rise_Offset);
                runPort.Orientation = Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0);
                runPort.Height = m_run_Height;
                runPort.Width = m_run_Width;
                PlacementPoint pP = new PlacementPoint(runPort);
                pP.IsPort = true;
                _placementPoints.Add(pP);
            }
        }

        // Check to see if Ovals come in SW versions and if this is an SW model.  If so modify COMPONENT_TYPE if nessecary

        private void checkContructionConfiguration()
            {
            // Uses the global current spec name, which GetLindabValues synchronises with the
            // SPECIFICATION property before calling this method. For spec names carrying the
            // vendor marker, the COMPONENT_TYPE property is forced to a double-wall or single-wall
            // value when it does not already mention the matching wall kind. A spec name with
            // neither 'doublewall' nor 'singlewall' leaves COMPONENT_TYPE unchanged.
            BMECApi api = BMECApi.Instance;
            string sCurrentSpecName = api.CurrentSpecName;

            if (sCurrentSpecName.ToLower().Contains("lindab"))
                {
                if (sCurrentSpecName.ToLower().Contains("doublewall"))
                    {
                    string sFittingType = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!sFittingType.ToLower().Contains("double"))
                        {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "DOUBLEWALL_ONE");
                        }
                    }
                else if (sCurrentSpecName.ToLower().Contains("singlewall"))
                    {
                    string sFittingType = this.GetPropertyAsString("COMPONENT_TYPE", false);
                    if (!sFittingType.ToLower().Contains("single"))
                        {
                        _bmECObject.SetStringValue("COMPONENT_TYPE", "SINGLEWALL");
                        }
                    }
                }
             }
            /// <summary>
            /// Turns plain ends into male ends and fixes both end-preparation lengths at 2.0. It
            /// dereferences both ports without a null check. Because it runs before the
            /// end-preparation comparison in GetLindabValues, a plain end is treated there as male.
            /// </summary>
            private void SetEndprepValues()
                {
                if (mainPort.EndPreparation == "HVAC_PLAIN_END")
                    {
                    mainPort.EndPreparation = "HVAC_MALE_END";
                    }
                if (runPort.EndPreparation == "HVAC_PLAIN_END")
                    {
                    runPort.EndPreparation = "HVAC_MALE_END";
                    }
                // so that Oval flanges will work.
                mainPort.EndPreparationLength = 2.0;
                runPort.EndPreparationLength = 2.0;
                }


        /// <summary>
        /// Spec-driven override of length and catalogue data, called from setFittingDefaults only
        /// for imperial models, after the angle-based length has been stored and before the
        /// minimum-size clamps. The device code and length are therefore built from unclamped
        /// sizes.
        /// </summary>
        private void GetLindabValues()
            {
            BMECApi api = BMECApi.Instance;
            string sCurrentSpecName = "";

            // A null property aborts with nothing changed. A non-empty value is pushed into the
            // shared API state as the current spec, and an empty value falls back to that shared
            // state, so both sides agree before checkContructionConfiguration reads it.
            sCurrentSpecName = this.GetPropertyAsString("SPECIFICATION", false);
            if (sCurrentSpecName == null)
                {
                return;
                }
            if (sCurrentSpecName != "")
                {
                api.CurrentSpecName = sCurrentSpecName;

                }
            else
                {
                sCurrentSpecName = api.CurrentSpecName;
                }
            // Check to see if Ovals come in SW versions and if this is an SW model.  If so modify COMPONENT_TYPE if nessecary
            checkContructionConfiguration();

            // Only single-wall or double-wall spec names carrying the vendor marker get catalogue
            // values; any other spec has DEVICE_TYPE_CODE cleared in the else branch.
            if (sCurrentSpecName.ToLower().Contains("lindab-singlewall") || sCurrentSpecName.ToLower().Contains("lindab-doublewall"))
                {

                // With a 'safe' spec this whole block is skipped, so the end preparations, length,
                // device code, manufacturer and material are left as they were, and
                // DEVICE_TYPE_CODE is not cleared either.
                if (!sCurrentSpecName.ToLower().Contains("safe"))   // a "safe" spec keeps this transition plain end.
                    {
                    SetEndprepValues();
                    _bmECObject.SetStringValue("SPECIFICATION", sCurrentSpecName);


                    // A non-zero wall thickness selects the code variants that carry an extra 'I'
                    // and end with the thickness.
                    double wallThk = GetWallThickness();

                    // A female main end with a male run end adds 10 to the size step; a
                    // male-to-male pair uses 8 below. Any other pair leaves m_length and the codes
                    // untouched, although LENGTH, manufacturer and material are still written.
                    if (mainPort.EndPreparation == "HVAC_FEMALE_END" && runPort.EndPreparation == "HVAC_MALE_END")
                        {
                        // The step is taken from whichever dimension shrinks more; concentric
                        // transitions split it across both sides. Example: main 20x10, run 14x8
                        // gives a width step of 6 against a height step of 2, so concentric is
                        // 6*0.5+10 = 13 and eccentric is 6+10 = 16.
                        if ((m_main_Width - m_run_Width) > (m_main_Height - m_run_Height))
                            {
                            if (sTType == "CONCENTRIC")
                                {
                                m_length = (((m_main_Width - m_run_Width) * 0.5) + 10);
                                }
                            else
                                {
                                m_length = m_main_Width - m_run_Width + 10;
                                }
                            }
                        else
                            {
                            if (sTType == "CONCENTRIC")
                                {
                                m_length = (((m_main_Height - m_run_Height) * 0.5) + 10);
                                }
                            else
                                {
                                m_length = m_main_Height - m_run_Height + 10;
                                }
                            }

                        if (wallThk != 0)
                        {
                            // The code joins the main width, main height, run width, run height
                            // and wall thickness with hyphens. The suffix names the flat side, so
                            // FLAT_TOP with 20, 10, 14, 8 and a thickness of 0.5 gives
                            // FOREFI-20-10-14-8-0.5_FOT. double.ToString uses the current culture
                            // for decimals. Types that match no case leave the device code and
                            // description unchanged.
                            switch (sTType)
                            {
                                case "FLAT_TOP":
                                case "FLAT TOP":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREFI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOT");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;

                                case "FLAT_BOTTOM":
                                case "FLAT BOTTOM":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREFI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOB");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "FLAT_LEFT":
                                case "FLAT LEFT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREFI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOL");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "FLAT_RIGHT":
                                case "FLAT RIGHT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREFI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOR");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "CONCENTRIC":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORFI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval to oval concentric reducer " + "Large end: duct size");
                                    break;
                                default:
                                    //no nothing
                                    break;


                            }
                            }
                        else
                        {
                            switch (sTType)
                            {
                                case "FLAT_TOP":
                                case "FLAT TOP":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREF-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOT");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;

                                case "FLAT_BOTTOM":
                                case "FLAT BOTTOM":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREF-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOB");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "FLAT_LEFT":
                                case "FLAT LEFT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREF-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOL");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "FLAT_RIGHT":
                                case "FLAT RIGHT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREF-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOR");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer " + "Large end: duct size");
                                    break;
                                case "CONCENTRIC":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORF-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval concentric reducer " + "Large end: duct size");
                                    break;
                                default:
                                    //no nothing
                                    break;


                            }
                        }

                    }
                    else if (mainPort.EndPreparation == "HVAC_MALE_END" && runPort.EndPreparation == "HVAC_MALE_END")

                    {
                        // Same rule as above with an allowance of 8. Example: width step 6 gives
                        // 11 for concentric and 14 for eccentric.
                        if ((m_main_Width - m_run_Width) > (m_main_Height - m_run_Height))
                        {
                            if (sTType == "CONCENTRIC")
                            {
                                m_length = (((m_main_Width - m_run_Width) * 0.5) + 8);
                            }
                            else
                            {
                                m_length = m_main_Width - m_run_Width + 8;
                            }
                        }
                        else
                        {
                            if (sTType == "CONCENTRIC")
                            {
                                m_length = (((m_main_Height - m_run_Height) * 0.5) + 8);
                            }
                            else
                            {
                                m_length = m_main_Height - m_run_Height + 8;
                            }
                        }
                        if (wallThk != 0)
                        {
                            switch (sTType)
                            {
                                case "FLAT_TOP":
                                case "FLAT TOP":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOT");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;

                                case "FLAT_BOTTOM":
                                case "FLAT BOTTOM":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOB");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "FLAT_LEFT":
                                case "FLAT LEFT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOL");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "FLAT_RIGHT":
                                case "FLAT RIGHT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOREI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString() + "_FOR");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "CONCENTRIC":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORI-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "-" + wallThk.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Doubel wall Oval to oval concentric reducer");
                                    break;

                                default:
                                    //no nothing
                                    break;


                            }

                        }
                        else
                        {
                            // Only the underscore spellings are matched here, so a spaced type
                            // such as FLAT TOP leaves the previous device code in place.
                            switch (sTType)
                            {
                                case "FLAT_TOP":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORE-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOT");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;

                                case "FLAT_BOTTOM":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORE-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOB");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "FLAT_LEFT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORE-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOL");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "FLAT_RIGHT":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORE-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString() + "_FOR");
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer");
                                    break;
                                case "CONCENTRIC":
                                    _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORE-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString());
                                    _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval eccentric reducer"); ;
                                    break;

                                default:
                                    //no nothing
                                    break;
                            }
                            // Runs after the switch, so for CONCENTRIC the code and description
                            // set by the CONCENTRIC case are replaced by these.
                            if (sTType == "CONCENTRIC")
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOR-" + m_main_Width.ToString() + "-" + m_main_Height.ToString() + "-" + m_run_Width.ToString() + "-" + m_run_Height.ToString());
                                _bmECObject.SetStringValue("DESCRIPTION", "Oval to oval concentric reducer");
                            }

                        }

                    }
                    // now set length
                    _bmECObject.SetDoubleValue("LENGTH", m_length);
                    // Manufacturer and material are fixed whenever the non-safe branch runs,
                    // whatever the end preparations were.
                    _bmECObject.SetStringValue("MANUFACTURER", "Lindab");
                    // lock insulation materials to steel
                    _bmECObject.SetStringValue("MATERIAL", "Galvanized Steel");
                }
            }
            else
            {
                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");

            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // The surface area is reset first because CalculateOutsideSurfaceArea is given the new
            // body's area below.
            surfaceArea = 0;
            List<ElementHolder> geometry = new List<ElementHolder>();
            // Setup refreshes the sizes, offsets and port locations from the properties, so
            // callers need not call it first.
            this.Setup();
            BMechEndData startEnd = new BMechEndData();
            startEnd.Width = m_main_Width;
            startEnd.Depth = m_main_Height;
            // Both ends are passed as rectangle end shapes sized from the port dimensions.
            startEnd.Shape = BMdEndShape.Rectangle;
            BMechEndData endEnd = new BMechEndData();
            endEnd.Width = m_run_Width;
            endEnd.Depth = m_run_Height;
            endEnd.Shape = BMdEndShape.Rectangle;

            BMGatheredElement geom3d = _app.CreateGatheredElement();
            geom3d.isHVAC = true;
            geom3d.Cursor.Initialize();
            geom3d.Cursor.Location = DPoint3d.Zero;
            // The run end's centre is offset by the run and rise offsets, matching the run port
            // location set in Setup.
            DPoint3d centerLinePoint = DPoint3d.FromXYZ(0, m_run_Offset, m_rise_Offset);
            geom3d.AddSurface(startEnd, endEnd, centerLinePoint, BMdGraphicsType.Thick, BMdComponentType.Transition, m_length);
            // After AddSurface the cursor is at the far end of the surface, and that point becomes
            // the run port location; the cursor is then reset so later builders start at the
            // origin.
            runPort.Location = geom3d.Cursor.Location;
            geom3d.Cursor.Location = DPoint3d.Zero;
            geometry.Add(geom3d.Create());

            CalculateOutsideSurfaceArea(geom3d.SurfaceArea);

            SetTypeAndSymbology(ref geometry, BMdGraphicsType.Thick);

            // Insulation is built only for a non-zero thickness, and a null result is ignored.
            if (_insulationThickness != 0)
            {
                // CreateInsulation reads the fields filled by the Setup call above, so it reflects
                // the current properties.
                List<ElementHolder> insulation = CreateInsulation();
                if (insulation != null)
                {
                    geometry.AddRange(insulation);
                }
            }

            // by default HVAC elements use standard 2-way end preparations, if the port is not connected
            geometry.AddRange(CreateHvacEndPreps());

            // for creating HVAC elements, its neat to show a nominal curve at the default orientation
            if (_addcenterline)
            {
                // The centerline uses the run port location that was just taken from the cursor.
                geometry.AddRange(CreateCenterLine());
            }

            return geometry;
        }

        public override List<ElementHolder> CreateInsulation()
        {
            // Builds an enlarged copy of the body with the same length and offsets. Each end grows
            // by twice the insulation thickness, so a 20x10 end with thickness 1 becomes 22x12. It
            // does not call Setup, so the fields must already be current.
            List<ElementHolder> insulation = new List<ElementHolder>();

            BMechEndData startEnd = new BMechEndData();
            startEnd.Width = m_main_Width + (_insulationThickness * 2.0);
            startEnd.Depth = m_main_Height + (_insulationThickness * 2.0);
            startEnd.Shape = BMdEndShape.Rectangle;
            BMechEndData endEnd = new BMechEndData();
            endEnd.Width = m_run_Width + (_insulationThickness * 2.0);
            endEnd.Depth = m_run_Height + (_insulationThickness * 2.0);
            endEnd.Shape = BMdEndShape.Rectangle;

            BMGatheredElement geom3d = _app.CreateGatheredElement();
            geom3d.isHVAC = true;
            geom3d.Cursor.Initialize();
            geom3d.Cursor.Location = DPoint3d.Zero;
            DPoint3d centerLinePoint = DPoint3d.FromXYZ(0, m_run_Offset, m_rise_Offset);
            geom3d.AddSurface(startEnd, endEnd, centerLinePoint, BMdGraphicsType.Thick, BMdComponentType.Transition, m_length);
            // Unlike the body, this does not move the run port.
            geom3d.Cursor.Location = DPoint3d.Zero;
            insulation.Add(geom3d.Create());

            // jive with category
            if (insulation != null)
            {
                SetTypeAndSymbology(ref insulation, BMdGraphicsType.ThickInsulationFitting);
            }
            return insulation;
        }

        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> geometry = new List<ElementHolder>(2);
            // A single straight line from the main port to the run port; with offsets it runs
            // diagonally, for example from (0,0,0) to (16,2,0).
            geometry.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            // jive with category
            if (geometry != null)
            {
                SetTypeAndSymbology(ref geometry, BMdGraphicsType.Centerline);
            }
            return geometry;
        }

        // Added to keep the model from getting stupid.
        public void setFittingDefaults()
        {
            // Reads all sizes, offsets and TYPE from the object, then derives the length from the
            // angle limit and writes it back. Imperial models next get the spec overrides. After
            // that the sizes are clamped to at least 1.0, the offsets are limited by the angle
            // limit, and the offset calculator gets the final say. Every clamped value is written
            // back, except the near-equal height tweak.
            double minimumHeight = 1.0;
            double minimumWidth = 1.0;

            m_length = _bmECObject.GetDoubleValue("LENGTH");

            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_rise_Offset = _bmECObject.GetDoubleValue("RISE_OFFSET");
            m_run_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_run_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run_Offset = _bmECObject.GetDoubleValue("RUN_OFFSET");

            // Concentric (Default), Flat Top, Flat Bottom, Flat Left, Flat Right
            sTType = this.GetPropertyAsString("TYPE", false);
            if (sTType == "")
                {
                sTType = "CONCENTRIC";
                }
            // Upper-casing lets a property such as 'Flat Top' match the 'FLAT TOP' cases in
            // GetLindabValues.
            sTType = sTType.ToUpper();

            double maximumAngle = _bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT");

            // m_length is passed by reference so the angle-based result can replace the stored
            // length before it is persisted.
            this.getTransitionLengthFromAngle(m_main_Width, m_main_Height, m_run_Width, m_run_Height, maximumAngle, ref m_length);
            _bmECObject.SetDoubleValue("LENGTH", m_length);

            // Make Lindab Spec work
            if (this.imperialFlag == true)
                {
                GetLindabValues();
                }

            double minimumLength = 1.0;
            // For example, a stored length of 0.4 becomes 1.0 and is written back.
            if (m_length < minimumLength)
            {
                // if the fitting is so small, as to allow the Start end to intersect the End end
                // the output as sheet metal becomes corrupt
                m_length = minimumLength;
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            if (m_main_Height < minimumHeight)
            {
                m_main_Height = minimumHeight;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }

            if (m_main_Width < minimumWidth)
            {
                m_main_Width = minimumWidth;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            if (m_run_Height < minimumHeight)
            {
                m_run_Height = minimumHeight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run_Height);
            }

            if (m_run_Width < minimumWidth)
            {
                m_run_Width = minimumWidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run_Width);
            }

            // Keeps each oval end from becoming exactly round. Example: a 12x12 main end gets a
            // height of 11.999. This change stays in the field only and is not written back to
            // MAIN_HEIGHT or RUN_HEIGHT.
            if (Math.Abs(m_main_Height - m_main_Width) < 0.001)
                {
                m_main_Height = m_main_Width - 0.001;
                }

            if (Math.Abs(m_run_Height - m_run_Width) < 0.001)
                {
                m_run_Height = m_run_Width - 0.001;
                }

            if (Math.Abs(m_rise_Offset) > 0 || Math.Abs(m_run_Offset) > 0)
            {
                // A zero length would make every offset angle 90 degrees, so the limit is applied
                // only for positive lengths.
                if (m_length > 0)
                    {
                    double maximumAngleLimit = Math.Abs(_bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT"));
                    // If an offset's slope over the length exceeds the limit, it is reduced to
                    // length*tan(limit) with its sign kept. Example: a rise of 5 over a length of
                    // 5 is 45 degrees, and with a 30 degree limit it becomes 5*tan(30°), about
                    // 2.887.
                    if ((Math.Abs(m_rise_Offset) > 0) && (Angle.RadiansToDegrees(Math.Atan2(Math.Abs(m_rise_Offset), m_length)) > maximumAngleLimit))
                        {
                        m_rise_Offset = m_rise_Offset / Math.Abs(m_rise_Offset) * m_length * Math.Tan(Angle.DegreesToRadians(maximumAngleLimit));
                        _bmECObject.SetDoubleValue("RISE_OFFSET", m_rise_Offset);
                        }
                    if ((Math.Abs(m_run_Offset) > 0) && (Angle.RadiansToDegrees(Math.Atan2(Math.Abs(m_run_Offset), m_length)) > maximumAngleLimit))
                        {
                        m_run_Offset = m_run_Offset / Math.Abs(m_run_Offset) * m_length * Math.Tan(Angle.DegreesToRadians(maximumAngleLimit));
                        _bmECObject.SetDoubleValue("RUN_OFFSET", m_run_Offset);
                        }
                    }
            }

            // Runs after the angle clamp and may replace both offsets based on the type and the
            // end sizes; they are persisted only when it returns true.
            if(TransionOffsetCalculator.Offset(m_main_Width, m_main_Height, m_run_Width, m_run_Height, sTType, ref m_run_Offset, ref m_rise_Offset))
            {
                _bmECObject.SetDoubleValue("RUN_OFFSET", m_run_Offset);
                _bmECObject.SetDoubleValue("RISE_OFFSET", m_rise_Offset);
            }        
        }


    }
    }
