/*
 * Models a round HVAC transition between two diameters, plus a helper that turns a TYPE position
 * keyword into run and rise offsets. Setup reads sizes and offsets from the property object,
 * derives LENGTH from the angle limit and replaces invalid values through ValidateProperties. It
 * then caps the offsets to the angle limit and, when no manufacturer is set, takes them from the
 * TYPE keyword instead. The resulting offsets place the run port at (length, runoffset,
 * riseoffset) and are reused by the body and insulation surfaces. Create3DElements runs Setup and
 * returns the body, end preparations, centre line and optional insulation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;

using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    #region HvacComponent Properties

    /// <summary>
    /// Calculates the offsets of a transition.
    /// </summary>
    public class TransionOffsetCalculator
    {
        /// <summary>
        /// Gives the vertical offset of the run centre that lines up one edge of the two ends. With
        /// main height 20 and run height 12, FLAT_TOP gives 4 (both tops at 10) and FLAT_BOTTOM
        /// gives -4, and any other keyword gives 0. Keywords are matched exactly and are
        /// case-sensitive.
        /// </summary>
        public static double RiseOffset(double dMainHeight, double dRunHeight, string sPosition)
        {
            switch (sPosition)
            {
                case "FLAT_TOP":
                    return (dMainHeight - dRunHeight) * 0.5;
                case "FLAT_BOTTOM":
                    return (dRunHeight - dMainHeight) * 0.5;
            }
            return 0.0;
        }

        /// <summary>
        /// Applies the same rule across the width: FLAT_LEFT gives half the width difference,
        /// FLAT_RIGHT its negative, and any other keyword 0.
        /// </summary>
        public static double RunOffset(double dMainWidth, double dRunWidth, string sPosition)
        {
            switch (sPosition)
            {
                case "FLAT_LEFT":
                    return (dMainWidth - dRunWidth) * 0.5;
                case "FLAT_RIGHT":
                    return (dRunWidth - dMainWidth) * 0.5;
            }
            return 0.0;
        }

        /// <summary>
        /// Sets both offsets at once. Flat-top and flat-bottom zero the run offset, flat-left and
        /// flat-right zero the rise offset, and CONCENTRIC zeroes both. For any other keyword it
        /// returns false and leaves both ref values as they were.
        /// </summary>
        public static bool Offset(double dMainWidth, double dMainHeight, double dRunWidth,
                                    double dRunHeight, string sPosition, ref double dRunOffset, ref double dRiseOffset)
        {
            switch (sPosition)
            {
                case "FLAT_TOP":
                    dRunOffset = 0.0;
                    dRiseOffset = (dMainHeight - dRunHeight) * 0.5;
                    return true;
                case "FLAT_BOTTOM":
                    dRunOffset = 0.0;
                    dRiseOffset = (dRunHeight - dMainHeight) * 0.5;
                    return true;
                case "FLAT_LEFT":
                    dRunOffset = (dMainWidth - dRunWidth) * 0.5;
                    dRiseOffset = 0.0;
                    return true;
                case "FLAT_RIGHT":
                    dRunOffset = (dRunWidth - dMainWidth) * 0.5;
                    dRiseOffset = 0.0;
                    return true;
                case "CONCENTRIC":
                    dRunOffset = 0.0;
                    dRiseOffset = 0.0;
                    return true;
            }

            return false;
        }
    }

    public class RoundTransition : HvacComponent
    {
        private bool _initialized = false;
        private double length;
        private double maindiameter;
        private double rundiameter;
        /// <summary>
        /// These are the sideways (y) and vertical (z) displacements of the run port; both feed the
        /// run port location and the point passed to AddSurface.
        /// </summary>
        private double runoffset;
        private double riseoffset;
        /// <summary>
        /// When true, Create3DElements skips Setup; Setup sets it back to false.
        /// </summary>
        private bool creatingInsulation;
        private double mainConnectionLength;    // Length of connection on main port
        private double runConnectionLength;    // Length of connection on  port
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;


        public RoundTransition()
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
        /// <summary>
        /// Replaces a non-positive length or diameter with 1.0 and a negative connection length
        /// with 0.0. Each replacement is written back so the stored property matches the field.
        /// </summary>
        public void ValidateProperties()
        {
            if (length <= 0.0)
            {
                length = 1.0;
                _bmECObject.SetDoubleValue("LENGTH", length);
            }
            if (maindiameter <= 0.0)
            {
                maindiameter = 1.0;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER",maindiameter);
            }
            if (rundiameter <= 0.0)
            {
                rundiameter = 1.0;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            if (mainConnectionLength < 0.0)
            {
                mainConnectionLength = 0.0;
                _bmECObject.SetDoubleValue("MAIN_CONNECTION_LENGTH", mainConnectionLength);
            }
            if (runConnectionLength < 0.0)
            {
                runConnectionLength = 0.0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }
        }
        public override void Setup()
        {

            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();

            this.mainPort = this._ports[0] as RoundGasPort;
            if (this._ports.Count > 1)
            {
                this.runPort = this._ports[1] as RoundGasPort;
            }

            this.length = _bmECObject.GetDoubleValue("LENGTH");
            this.maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            this.rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            this.runoffset = _bmECObject.GetDoubleValue("RUN_OFFSET");
            this.riseoffset = _bmECObject.GetDoubleValue("RISE_OFFSET");
            this.mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            this.runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // An empty TYPE means concentric. The value is upper-cased because the offset keywords
            // are matched case-sensitively.
            string sPosition = GetPropertyAsString("TYPE", false);
            if (sPosition == "")
            {
                sPosition = "CONCENTRIC";
            }
            sPosition = sPosition.ToUpper();

            // For one manufacturer the angle limit is set to 60 degrees before it is read, so that
            // limit is always 60.
            string manufacturer = GetPropertyAsString("MANUFACTURER", false);
            if(manufacturer =="Lindab")
            {
                _bmECObject.SetDoubleValue("MAXIMUM_ANGLE_LIMIT", 60.0);
            }
            double angle = _bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT");
            //To Set lenth for Ashrea transitons
            getTransitionLengthFromAngle(maindiameter, maindiameter, rundiameter, rundiameter, angle, ref length);
            _bmECObject.SetDoubleValue("LENGTH", length);

            ValidateProperties();
            // Caps each nonzero offset so the slope stays within the angle limit, keeping its
            // sign. For example, with length 10, rise offset -8 and limit 30, atan(8/10) ≈ 38.7
            // degrees exceeds 30, so the rise offset becomes -10 × tan 30 ≈ -5.77 and is written
            // back.
            if (Math.Abs(riseoffset) > 0.0 || Math.Abs(runoffset) > 0.0)
            {
                //Calculate max allowed rise and run offset based on angle fed
                //Then set the values fron calculated angle values
                if (length > 0.0)
                {
                    double absoluteAngle = Math.Abs(_bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT"));
                    if (Math.Abs(riseoffset) > 0.0)
                    {
                        double SlopeAngle = Angle.RadiansToDegrees(Math.Atan2(Math.Abs(riseoffset), length));
                        if (SlopeAngle > absoluteAngle)
                        {
                            riseoffset = riseoffset / Math.Abs(riseoffset) * length * Math.Tan(Angle.DegreesToRadians(absoluteAngle));
                            _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
                        }
                    }
                    if (Math.Abs(runoffset) > 0.0)
                    {
                        double SlopeAngle = Angle.RadiansToDegrees(Math.Atan2(Math.Abs(runoffset), length));
                        if (SlopeAngle > absoluteAngle)
                        {
                            runoffset = runoffset / Math.Abs(runoffset) * length * Math.Tan(Angle.DegreesToRadians(absoluteAngle));
                            _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                        }
                    }
                }
            }
            // With no manufacturer and a recognised TYPE keyword, the offsets are recomputed from
            // the diameters and stored, replacing the values capped above. For FLAT_TOP with main
            // 20 and run 12, the rise offset becomes 4 and the run offset 0.
            if (manufacturer == "" && TransionOffsetCalculator.Offset(maindiameter, maindiameter, rundiameter, rundiameter, sPosition,
                                                    ref runoffset, ref riseoffset))
            {
                _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
            }
            this.creatingInsulation = false;

            DVector3d orient = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            if (this.mainPort != null)
            {
                this.mainPort.Orientation = orient;
                this.mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                this.mainPort.Diameter = maindiameter;
            }
            if (this.runPort != null)
            {
                this.runPort.Location = DPoint3d.FromXYZ(length, runoffset, riseoffset);
                this.runPort.Orientation = orient;
                this.runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                this.runPort.Diameter = rundiameter;
            }

            // A device type code containing any listed fragment marks the component as female and
            // moves the main port back along -x by its end preparation length. Matching is by
            // substring, so a code containing "RCFUI" already passes the "RCF" test.
            string endPrepSymbologyLayer = GetPropertyAsString("DEVICE_TYPE_CODE", false);
            if (endPrepSymbologyLayer.Contains("RCFU") ||
                endPrepSymbologyLayer.Contains("RCLFU") ||
                endPrepSymbologyLayer.Contains("RLFU") ||
                endPrepSymbologyLayer.Contains("RCFUI")||
                endPrepSymbologyLayer.Contains("RLFUI") ||
                endPrepSymbologyLayer.Contains("RCLFUI") ||
                endPrepSymbologyLayer.Contains("RCF") ||
                endPrepSymbologyLayer.Contains("RCLF") || 
                endPrepSymbologyLayer.Contains("RLF"))
             {
                 this.LindabFemaleFlag = true;
                 this.mainPort.Location = DPoint3d.FromXYZ(-1.0 * this.mainPort.EndPreparationLength, 0.0, 0.0);
             }

             //all ports interface points have their physics ON.
             foreach(RoundGasPort port in _ports)
             {
                 PlacementPoint pp = new PlacementPoint(port);
                 pp.IsPort = true;
                 _placementPoints.Add(pp);
             }
        }
        /// <summary>
        /// The line follows the run offsets and, for female ends, starts behind the origin.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elHolder = new List<ElementHolder>();
            elHolder.Add(_app.CreateLineElement(mainPort.Location,
                            runPort.Location));
            if (elHolder != null)
                this.SetTypeAndSymbology(ref elHolder, BMdGraphicsType.CenterLine);
            return elHolder;
        }

        /// <summary>
        /// Both end diameters grow by twice the insulation thickness, so main 10, run 6 and
        /// thickness 1 give 12 and 8. Four iso lines are requested only when an offset is nonzero.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elHolder = new List<ElementHolder>();
            BMechEndData mMainData = new BMechEndData();
            BMechEndData mRunData = new BMechEndData();

            mMainData.Width = maindiameter + 2.0 * this._insulationThickness;
            mMainData.Depth = mMainData.Width;
            mMainData.Shape = BMdEndShape.Round;

            mRunData.Width = rundiameter + 2.0 * this._insulationThickness;
            mRunData.Depth = mRunData.Width;
            mRunData.Shape = BMdEndShape.Round;

            BMGatheredElement gEl = _app.CreateGatheredElement();

            if (Math.Abs(runoffset) > 0.0 || Math.Abs(riseoffset) > 0.0)
                gEl.IsoLines = 4;

            gEl.AddSurface(mMainData, mRunData, DPoint3d.FromXYZ(0.0, runoffset, riseoffset), BMdGraphicsType.Insulation,
                            BMdComponentType.HvacTransition, this.length);

            elHolder.Add(gEl.Create());

            if (elHolder != null)
                SetTypeAndSymbology(ref elHolder, BMdGraphicsType.Insulation);

            return elHolder;
        }

        /// <summary>
        /// Builds the tapered body from both diameters and the offsets and records its outside
        /// area. It then appends the end preparations, the centre line and, last, the insulation
        /// when its thickness is nonzero.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            //Initialize 
            surfaceArea = 0.0;

            List<ElementHolder> elHolder = new List<ElementHolder>();
            if (!this.creatingInsulation)
                Setup();

            BMechEndData mMainData = new BMechEndData();
            BMechEndData mRunData = new BMechEndData();

            mMainData.Width = maindiameter;
            mMainData.Depth = mMainData.Width;
            mMainData.Shape = BMdEndShape.Round;

            mRunData.Width = rundiameter;
            mRunData.Depth = mRunData.Width;
            mRunData.Shape = BMdEndShape.Round;

            BMGatheredElement gEl = _app.CreateGatheredElement();
            gEl.isHVAC = true;

            if (Math.Abs(runoffset) > 0.0 || Math.Abs(riseoffset) > 0.0)
                gEl.IsoLines = 4;
            gEl.AddSurface( mMainData, mRunData, DPoint3d.FromXYZ(0.0, runoffset, riseoffset),
                            BMdGraphicsType.Normal,
                            BMdComponentType.HvacTransition, this.length);
            elHolder.Add(gEl.Create());
            //Calculate Surface area
            CalculateOutsideSurfaceArea(gEl.SurfaceArea);
            if (elHolder != null)
                SetTypeAndSymbology(ref elHolder, BMdGraphicsType.Normal);
            elHolder.AddRange(CreateHvacEndPreps());
            elHolder.AddRange(CreateCenterLine());
            if (_insulationThickness != 0.0)
                elHolder.AddRange(CreateInsulation());
            return elHolder;
        }
    }
    #endregion HvacComponent Properties
}
