/*
 * Models a straight round HVAC duct, plus a helper that sizes branches. Setup reads diameter,
 * length, end type and connection lengths from the component's property object. It writes
 * TOTAL_DIAMETER, EQUIVALENT_DIAMETER and, for one manufacturer, DEVICE_TYPE_CODE back to that
 * object, then places the two ports at either end of the x axis. Create3DElements calls Setup
 * first, so the body, optional insulation, end preparations and centre line are always built from
 * the current property values and port locations.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Holds shared minimum dimensions and the angle window used for branch sizing. The length and
    /// distance limits pass through HvacUtil.ConvertValue, while the two angles stay in degrees.
    /// </summary>
    internal static class Branch
    {
        public static double LowestLength = HvacUtil.ConvertValue(2.5); 
        public static double LowestMainDistance = HvacUtil.ConvertValue(2.0);
        public static double LowestRunDistance = HvacUtil.ConvertValue(2.0);
        public static double LowestDimension = HvacUtil.ConvertValue(1.0);
        public static double LowestAngle = 15.0;
        public static double MaximumAngle = 90.0;
        
        /// <summary>
        /// Returns the length along the main duct taken up by a branch at the given angle in
        /// degrees. For 15 ≤ angle &lt; 90 it adds half the duct diameter over sin(angle) to half
        /// the branch diameter over tan(angle): duct 10, branch 6 and angle 30 give 5/0.5 + 3/0.577
        /// ≈ 15.2. At 90 or outside the window it returns half the duct diameter, 5 here.
        /// </summary>
        public static double InlineLength(double ductDia, double branchDia, double angle)
        {
            double length = ductDia * 0.5;
            if (angle >= Branch.LowestAngle && angle < Branch.MaximumAngle)
            {
                //Get the Radian...
                double dRadAngle = angle * (Math.PI / 180.0);
                length = (ductDia * 0.5 / Math.Sin(dRadAngle) + branchDia * 0.5 / Math.Tan(dRadAngle));
            }
            return length;
        }
    } 

    #region HvacComponent Properties
    /// <summary>
    /// Defines the attributes of an round duct.
    /// </summary>
    public class RoundDuct : HvacComponent
    {
        private bool _initialized = false;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected double diameter;              // Main_Dia
        protected double length;                // Length
        private string endtype;
        private double mainConnectionLength;    // Length of connection on main port
        private double runConnectionLength;    // Length of connection on  port

        /// <summary>
        /// Creates the two ports in a fixed order, main (ID 1) at index 0 and run (ID 2) at index
        /// 1. Setup and CreateCenterLine read the ports by these indexes.
        /// </summary>
        public RoundDuct()
        {
            this._discipline = (ushort)BMdDiscipline.Hvac;
            this.mainPort = new RoundGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort = new RoundGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
        }
        public override void Setup()
        {
            // This floor keeps the duct from having zero or negative extent, so a stored LENGTH of
            // 0 or -3 is used as 0.001.
            double Lowestlength = 0.001;// invalid length for RoundDuct if <=0.0
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // The port fields are re-read from the list after base.Setup so they refer to the
            // objects the list now holds. The run port is only taken when a second entry exists.
            this.mainPort = this._ports[0] as RoundGasPort;
            if (this._ports.Count > 1)
            {
                this.runPort = this._ports[1] as RoundGasPort;
            }

            this.diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.length = _bmECObject.GetDoubleValue("LENGTH");

            if (this.length < Lowestlength)
                this.length = Lowestlength;
           
            this.endtype = _bmECObject.GetStringValue("END_TYPE");

            this.mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            this.runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            double wallThickness = GetWallThickness();
            // The outside diameter counts the wall on both sides, so diameter 10 with wall 0.5
            // stores 11.
            _bmECObject.SetDoubleValue("TOTAL_DIAMETER", diameter + 2.0 * wallThickness);

            DVector3d orient = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            
            // The main port sits at the origin facing -x and the run port at (length, 0, 0) facing
            // +x, so the duct runs along +x with +z as the port orientation.
            if (this.mainPort != null)
            {
                this.mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                this.mainPort.Orientation = orient;
                this.mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                this.mainPort.Diameter = diameter;
            }
            if (this.runPort != null)
            {
                this.runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);
                this.runPort.Orientation = orient;
                this.runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                this.runPort.Diameter = diameter;
            }

            //only 2 ports, and only 2 PPoints have their physics ON.
            int iMaxPorts = 2;

            // Only the first two ports in the list get placement points.
            int iCurPort = 0;
            foreach(RoundGasPort port in _ports)
            {
                if (iCurPort < iMaxPorts)
                {
                    PlacementPoint pp = new PlacementPoint(port);
                    pp.IsPort = true;
                    _placementPoints.Add(pp);
                }

                iCurPort++;
            }

            ////Setting preport Properties////
            CalculateOperatingConditions();
            // For one manufacturer, the device type code is rebuilt from its first dash-separated
            // word, the diameter and the length rounded up. For example, "AB-100-3" with diameter
            // 12.5 and length 2.3 becomes "AB-12.5-3".
            string sMANUFACTURER = GetPropertyAsString("MANUFACTURER", false);
            if(sMANUFACTURER == "Lindab")
            {
                string sDEVTYPECODE = _bmECObject.GetStringValue("DEVICE_TYPE_CODE");
                if(sDEVTYPECODE != "")
                {
                    string[] sWords = sDEVTYPECODE.Split('-');
                    if(sWords.Length >0)
                    {
                        double dLength = Math.Ceiling(length);
                        int iLength = (int)dLength;
                        _bmECObject.SetStringValue("DEVICE_TYPE_CODE",
                            sWords[0] + "-" + diameter.ToString() + "-" + iLength.ToString());
                    }
                }
            }
        }
        public void CalculateOperatingConditions()
        {
            _bmECObject.SetDoubleValue("EQUIVALENT_DIAMETER", Math.Round(diameter, 2));
            return;
        }
        /// <summary>
        /// Draws a line from the first port's location to the second's, so the port list must hold
        /// at least two entries.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elHolder = new List<ElementHolder>();
            elHolder.Add(_app.CreateLineElement(_ports[0].Location,
                            _ports[1].Location));
            if (elHolder != null)
                this.SetTypeAndSymbology(ref elHolder, BMdGraphicsType.CenterLine);
            return elHolder;
        }

        /// <summary>
        /// Builds a round insulation shell as long as the duct, grown by the insulation thickness
        /// on each side, so diameter 10 with thickness 1 gives 12.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elHolder = new List<ElementHolder>();
            BMechEndData endData = new BMechEndData();
            endData.Width = diameter + 2.0 * this._insulationThickness;
            endData.Depth = diameter + 2.0 * this._insulationThickness;
            endData.Shape = BMdEndShape.Round;

            DPoint3d Center = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

            BMGatheredElement gEl = _app.CreateGatheredElement();

            gEl.AddSurface( endData, endData, Center, 
                            Bentley.Building.Mechanical.Components.BMdGraphicsType.Insulation, 
                            BMdComponentType.HvacDuct, length);

            elHolder.Add(gEl.Create());
            

            if (elHolder != null)
                SetTypeAndSymbology(ref elHolder, BMdGraphicsType.Insulation);
            return elHolder;
        }

        /// <summary>
        /// Resets the surface area and reruns Setup, then returns the body, the insulation only
        /// when its thickness is nonzero, the end preparations and the centre line. The outside
        /// area is taken from the body element alone.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            //Initialize
            surfaceArea = 0.0;

            List<ElementHolder> elHolder = new List<ElementHolder>();

            Setup();

            BMechEndData endData = new BMechEndData();
            endData.Width = diameter;
            endData.Depth = endData.Width;
            endData.Shape = BMdEndShape.Round;

            DPoint3d org = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            BMGatheredElement gEl = _app.CreateGatheredElement();

            gEl.isHVAC = true;
                
            gEl.AddSurface(endData, endData, org, BMdGraphicsType.Normal, 
                            BMdComponentType.HvacDuct, length);

            elHolder.Add(gEl.Create());
            //Calculate surface area
            CalculateOutsideSurfaceArea(gEl.SurfaceArea);

            if (elHolder != null)
                SetTypeAndSymbology(ref elHolder, BMdGraphicsType.Normal);
            if (_insulationThickness != 0.0)
            {
                List<ElementHolder> insuHolder = new List<ElementHolder>();
                insuHolder = CreateInsulation();
                elHolder.AddRange(insuHolder);
            }
            elHolder.AddRange(CreateHvacEndPreps());
            elHolder.AddRange(CreateCenterLine());

            return elHolder;
        }

    }
    #endregion HvacComponent Properties
}
