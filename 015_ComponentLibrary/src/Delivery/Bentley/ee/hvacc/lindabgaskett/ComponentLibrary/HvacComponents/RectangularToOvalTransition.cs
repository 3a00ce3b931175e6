/*
 * Builds an HVAC transition from a rectangular main end to an oval run end. Setup reads sizes and
 * offsets from the EC object, recalculates the length from the maximum angle limit, and limits the
 * rise and run offsets to that angle. It then passes the offsets through TransionOffsetCalculator,
 * writes the results back and places the two ports. Create3DElements runs Setup and builds a
 * lofted surface between the two end profiles. It then adds insulation when a thickness is set,
 * the end preparations, and a center line if one is requested. For Privoza specifications,
 * GetPrivozaValues sets end preparations and catalog properties; it runs inside Setup and again
 * from Create3DElements.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularToOvalTransition : HvacComponent
    {
        private bool _initialized = false;

        private double length;
        private double riseoffset;
        private double runoffset;
        private double mainwidth;
        private double mainheight;
        private double runwidth;
        private double runheight;
        /// <summary>
        /// Read in Setup from MAXIMUM_ANGLE_LIMIT; besides setting the length, it decides in
        /// GetPrivozaValues whether catalog codes are written, which happens only when it is 45 or
        /// less.
        /// </summary>
        private double maxAngleLimit;
        /// <summary>
        /// The port fields hold the same objects the constructor adds to _ports, and Setup
        /// reassigns them from _ports by position.
        /// </summary>
        private RectangularGasPort mainPort = null;
        private OvalGasPort runPort;

        private double mainConnectionLength;
        private double runConnectionLength;

        /// <summary>
        /// Main port is added first with ID 1 and run port second with ID 2; Setup and
        /// CreateCenterLine depend on this order, because they treat _ports[0] as the rectangular
        /// main end and _ports[1] as the oval run end.
        /// </summary>
        public RectangularToOvalTransition()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RectangularGasPort();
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
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();

            // The `as` casts yield null if a list entry has another port type, which the null
            // checks before port placement allow for.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as OvalGasPort;
            }

            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            length = _bmECObject.GetDoubleValue("LENGTH");
            riseoffset = _bmECObject.GetDoubleValue("RISE_OFFSET");
            runoffset = _bmECObject.GetDoubleValue("RUN_OFFSET");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");
            
            // An empty TYPE falls back to CONCENTRIC, and the value is upper-cased before it
            // reaches TransionOffsetCalculator.Offset.
            string type = GetPropertyAsString("TYPE", false);
            if (type == "")
            {
                type = "CONCENTRIC";
            }
            type = type.ToUpper();

            //Length Logic-----------------------------------------  
            this.maxAngleLimit = _bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT");
            // The length can be changed here through ref from the four end sizes and the angle
            // limit. It is stored back in LENGTH so the property matches the geometry. This must
            // come before the offset limit below, which measures angles against this length.
            this.getTransitionLengthFromAngle(this.mainwidth, this.mainheight, this.runwidth,
                this.runheight, this.maxAngleLimit, ref this.length);
            _bmECObject.SetDoubleValue("LENGTH", this.length);
            //------------------------------------------------------


            //Offset Logic----------------------------------------- 
            /*The given rise and run offset of the transition cannot create an angle more than the 
             * maximum allowed angle. If so the offset is reduced to the maximum allowed angle.
             */
            double offsetMaxAngle;
            // The offset limit runs only when an offset is nonzero and the length is positive;
            // with zero length, tan times length would force every offset to zero.
            if (Math.Abs(riseoffset) > 0 || Math.Abs(runoffset) > 0)
            {
                if (length > 0)
                {
                    // The absolute value treats a negative limit as its magnitude.
                    offsetMaxAngle = Math.Abs(_bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT"));

                    // Rise offset correction
                    if (Math.Abs(riseoffset) > 0)
                    {
                        // Example: length 20, rise -15, limit 30 degrees. atan2(15, 20) is about
                        // 36.87 degrees, which is over 30, so the rise becomes -1 * 20 * tan(30°),
                        // about -11.55. The sign is kept and the size is cut to the limit.
                        if (Bentley.Geometry.Angle.RadiansToDegrees(Math.Atan2(Math.Abs(riseoffset), this.length)) > offsetMaxAngle)
                        {
                            riseoffset = (riseoffset / Math.Abs(riseoffset)) * length * Math.Tan(Bentley.Geometry.Angle.DegreesToRadians(offsetMaxAngle));
                            _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
                        }
                    }
                    // Run offset correction.
                    if (Math.Abs(runoffset) > 0)
                    {
                        if (Bentley.Geometry.Angle.RadiansToDegrees(Math.Atan2(Math.Abs(runoffset), this.length)) > offsetMaxAngle)
                        {
                            runoffset = (runoffset / Math.Abs(runoffset)) * length * Math.Tan(Bentley.Geometry.Angle.DegreesToRadians(offsetMaxAngle));
                            _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                        }
                    }
                }
            }
            // After the angle limit, the calculator may adjust both offsets from TYPE and the end
            // sizes. Note that runoffset is passed before riseoffset. Both values are then written
            // back whether or not they changed.
            TransionOffsetCalculator.Offset(mainwidth, mainheight, runwidth, runheight, type, ref runoffset, ref riseoffset);
            _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
            _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset); 
            //---------------------------------------------------------

            GetPrivozaValues();//to set the manufacturer specific details in the Privoza delivery
            
            // Port frame: the main port sits at the origin facing -X and the run port sits at
            // (length, runoffset, riseoffset) facing +X, both oriented along +Z. So run offset is
            // a Y shift and rise offset is a Z shift.
            DVector3d direction = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = direction;
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
                mainPort.Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            }
            DPoint3d distance = DPoint3d.FromXYZ(length, runoffset, riseoffset);
            DVector3d rundirection = DVector3d.FromXYZ(1, 0, 0);
            if (runPort != null)
            {
                runPort.Location = distance;
                runPort.Orientation = direction;
                runPort.Direction = rundirection;
                runPort.Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
                runPort.Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            }
            // Each non-null port gets one placement point flagged as a port.
            foreach (Port port in _ports)
            {
                if (port != null)
                {
                    PlacementPoint pp = new PlacementPoint(port);
                    pp.IsPort = true;
                    _placementPoints.Add(pp);
                }
            }

        }

        /// <summary>
        /// Builds the same loft as Create3DElements but grows each end by twice the insulation
        /// thickness in both directions. For example, a 300x200 main end with thickness 25 becomes
        /// 350x250. The offsets stay unchanged, so the insulation follows the duct. The method uses
        /// field values from the last Setup, so it must run after Setup.
        /// </summary>
        public override List<Components.ElementHolder> CreateInsulation()
        {
            List<ElementHolder> threeDElements = new List<ElementHolder>();



            Bentley.Building.Mechanical.Components.BMechEndData mainend = new Bentley.Building.Mechanical.Components.BMechEndData();
            mainend.Width = this.mainwidth + 2 * _insulationThickness;
            mainend.Depth = this.mainheight + 2 * _insulationThickness;
            mainend.Shape = BMdEndShape.ForR;

            Bentley.Building.Mechanical.Components.BMechEndData runend = new Bentley.Building.Mechanical.Components.BMechEndData();
            runend.Width = this.runwidth + 2 * _insulationThickness;
            runend.Depth = this.runheight + 2 * _insulationThickness;
            runend.Shape = BMdEndShape.RtoO;

            DPoint3d offsets = DPoint3d.FromXYZ(0, this.runoffset, riseoffset);
            BMGatheredElement gatheredele = _app.CreateGatheredElement();

            // Four isolines are requested only for eccentric shapes; concentric ones keep the
            // element's default.
            if (Math.Abs(runoffset) > 0 || Math.Abs(riseoffset) > 0)
            {
                gatheredele.IsoLines = 4;
            }

            gatheredele.AddSurface(mainend, runend, offsets, BMdGraphicsType.Insulation, BMdComponentType.Transition, this.length);
            threeDElements.Add(gatheredele.Create());

            this.SetTypeAndSymbology(ref threeDElements, BMdGraphicsType.Insulation);

            return threeDElements;
        }

        /// <summary>
        /// Draws a straight line between the locations of the first two ports, that is, from the
        /// origin to the offset run end. It returns an empty list when fewer than two ports exist.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> threeDElements = new List<ElementHolder>();
            if (_ports.Count > 1)
            {
                threeDElements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            }
            if (threeDElements != null)
            {
                this.SetTypeAndSymbology(ref threeDElements, BMdGraphicsType.CenterLine);
            }
            return threeDElements;
        }

        /// <summary>
        /// Gives both ports a male end of length 2.0. It is called from GetPrivozaValues only for
        /// Privoza specifications that do not contain "safe", and it uses both port fields
        /// directly.
        /// </summary>
        private void SetEndprepValues()
        {
            this.mainPort.EndPreparation = "HVAC_MALE_END";
            this.mainPort.EndPreparationLength = 2.0;
            
            this.runPort.EndPreparation = "HVAC_MALE_END";
            this.runPort.EndPreparationLength = 2.0;
        }

        /// <summary>
        /// A null SPECIFICATION returns at once. An empty one falls back to the API's current spec
        /// name, while a non-empty one is made the API's current spec name, a change that outlives
        /// this call. Spec matching is case-insensitive substring search.
        /// </summary>
        private void GetPrivozaValues()
        {
            BMECApi api = BMECApi.Instance;
            string spec = "";
            spec = GetPropertyAsString("SPECIFICATION", false);
            if (spec == null)
                return;

            if (spec != "")
            {
                api.CurrentSpecName = spec;
            }
            else
            {
                spec = api.CurrentSpecName;
            }
            if ((spec.ToLower()).Contains("privoza-singlewall") || (spec.ToLower()).Contains("privoza-doublewall"))
            {
                // A wall thickness of zero selects the single-wall codes. A nonzero thickness
                // selects the double-wall codes, with the thickness added as a last code segment.
                double width = GetWallThickness();
            
                if (!((spec.ToLower()).Contains("safe")))
                {
                    this.SetEndprepValues();//to set the endprep values

                    //to identify in privoza delivery during catalog publish
                    _bmECObject.SetStringValue("SPECIFICATION", spec);

                    // Above a 45-degree limit no device code, description or manufacturer is
                    // written, so any earlier values stay in place.
                    if (this.maxAngleLimit <= 45)
                    {
                        if (width == 0)
                        {
                            if (riseoffset == 0 && runoffset == 0)
                            {
                                // Example: main 300x200, run width 250, length 150 with no offsets
                                // gives "FOROR-300-200-250-150". Run height is not part of the
                                // code, and numbers are formatted with Convert.ToString's culture
                                // rules.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOROR-" + System.Convert.ToString(mainwidth) + "-" + System.Convert.ToString(mainheight) + "-" +
                                System.Convert.ToString(runwidth) + "-" + System.Convert.ToString(length));
                                _bmECObject.SetStringValue("DESCRIPTION", "Rectangular to oval concentric transition");
                                _bmECObject.SetStringValue("MANUFACTURER", "Privoza");
                            }
                            else
                            {
                                // Eccentric codes apply when either offset is nonzero after the
                                // angle limit and the calculator.
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORORE-" + System.Convert.ToString(mainwidth) + "-" + System.Convert.ToString(mainheight) + "-" +
                                System.Convert.ToString(runwidth) + "-" + System.Convert.ToString(length));
                                _bmECObject.SetStringValue("DESCRIPTION", "Rectangular to oval eccentric transition");
                                _bmECObject.SetStringValue("MANUFACTURER", "Privoza");
                            }
                        }
                        else
                        {
                            if (riseoffset == 0 && runoffset == 0)
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FORORI-" + System.Convert.ToString(mainwidth) + "-" + System.Convert.ToString(mainheight) + "-" +
                                    System.Convert.ToString(runwidth) + "-" + System.Convert.ToString(length) + "-" + System.Convert.ToString(width));
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall-Rectangular to oval concentric transition");
                                _bmECObject.SetStringValue("MANUFACTURER", "Privoza");
                            }
                            else
                            {
                                _bmECObject.SetStringValue("DEVICE_TYPE_CODE", "FOROREI-" + System.Convert.ToString(mainwidth) + "-" + System.Convert.ToString(mainheight) + "-" +
                                System.Convert.ToString(runwidth) + "-" + System.Convert.ToString(length) + "-" + System.Convert.ToString(width));
                                _bmECObject.SetStringValue("DESCRIPTION", "Double wall-Rectangular to oval eccentric transition");
                                _bmECObject.SetStringValue("MANUFACTURER", "Privoza");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the surface area and runs Setup, which already calls GetPrivozaValues, then calls
        /// it again. It lofts from the rectangular end (ForR) to the oval end (RtoO), shifted by
        /// the run and rise offsets over the length.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> threeDElements = new List<ElementHolder>();

            this.Setup();
            GetPrivozaValues();
            Bentley.Building.Mechanical.Components.BMechEndData mainend = new Bentley.Building.Mechanical.Components.BMechEndData();
            Bentley.Building.Mechanical.Components.BMechEndData runend = new Bentley.Building.Mechanical.Components.BMechEndData();

            mainend.Width = this.mainwidth;
            mainend.Depth = this.mainheight;
            mainend.Shape = BMdEndShape.ForR;

            runend.Width = this.runwidth;
            runend.Depth = this.runheight;
            runend.Shape = BMdEndShape.RtoO;

            DPoint3d offsets = DPoint3d.FromXYZ(0, this.runoffset, riseoffset);
            BMGatheredElement gatheredele = _app.CreateGatheredElement();

            gatheredele.isHVAC = true; //to avoid unwanted merging of HVAC components

            if (Math.Abs(runoffset) > 0 || Math.Abs(riseoffset) > 0)
            {
                gatheredele.IsoLines = 4;
            }
            gatheredele.AddSurface(mainend, runend, offsets, BMdGraphicsType.Cap, BMdComponentType.Transition, this.length);
            // The element is created before its SurfaceArea is read for the outside area
            // calculation.
            threeDElements.Add(gatheredele.Create());

            //Area Calculator for the privoza transitions
            CalculateOutsideSurfaceArea(gatheredele.SurfaceArea);
            //------------------------------------------

            this.SetTypeAndSymbology(ref threeDElements, BMdGraphicsType.Cap);

            if (_insulationThickness != 0)
            {
                List<ElementHolder> tempElements = CreateInsulation();
                threeDElements.AddRange(tempElements);
            }
            // End preparations are always added; insulation depends on a nonzero thickness and the
            // center line on _addcenterline.
            threeDElements.AddRange(CreateHvacEndPreps());
            if (_addcenterline)
            {
                threeDElements.AddRange(CreateCenterLine());
            }
            return threeDElements;
        }
    }
}
