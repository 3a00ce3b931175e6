using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Bentley.Interop.MicroStationDGN;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;
using B = Bentley.Building.Mechanical.ComponentLibrary.Common;
using D = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
    /// <summary>
    /// A valve built from one to three stacked stages. Each stage takes its ports from one named
    /// port group and its port layout from a STAGE_n type string.
    /// </summary>
    public class MultiStageValve : Bentley.Building.Mechanical.ComponentLibrary.Common.PipingComponent
    {
        #region References and Member Variables
        //geometry component/shape
        protected double valveLength; //INCH - valve body length
        protected double stageHeight; //INCH - height of each small stage
        protected double stageWidth; //INCH - total width OR longest length of a stage
        protected double distToOutlet; //INCH - outlet distance from center of valve
        protected double distToBranch; //INCH - branch distance from center of valve
        protected String actuatorType = ""; //valve actuator type
        protected double actuatorDiameter; //INCH - actuator diameter
        protected double actuatorLength; //INCH - length of the actuator
        //stage header names
        protected String stage1 = "";
        protected String stage2 = "";
        protected String stage3 = "";
        protected double angleStage2; //angle between outlet of stage 2 and x axis, in deg
        protected double angleStage3; //angle between outlet of stage 3 and x axis, in deg
        //ports per stage
        protected List<Port> stage1Ports;
        protected List<Port> stage2Ports;
        protected List<Port> stage3Ports;
        //number of stages
        protected int stages;
        //center of a stage
        protected DPoint3d baseStageCenter = DPoint3d.FromXYZ(0, 0, 0);
        #endregion

        #region Constructors
        public MultiStageValve()
        {

        }
        #endregion

        #region IComponent Setup
        //deserialize ECClass instance of component
        public override void Setup()
        {
            base.Setup();
            // Stage 1 uses the MAIN_PORT ports, stage 2 the RUN_PORT ports and stage 3 the
            // BRANCH_PORT ports. Each list needs as many ports as its stage type places: one, two
            // or three.
            stage1Ports = BMEndPrepHelper.GetAllPortsByName(this._ports, "MAIN_PORT");
            stage2Ports = BMEndPrepHelper.GetAllPortsByName(this._ports, "RUN_PORT");
            stage3Ports = BMEndPrepHelper.GetAllPortsByName(this._ports, "BRANCH_PORT");

            this.valveLength = this._bmECObject.GetDoubleValue("LENGTH");
            this.stageHeight = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            this.stageWidth = this._bmECObject.GetDoubleValue("STAGE_WIDTH");
            this.distToOutlet = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END"); 
            this.distToBranch = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END"); 
            this.actuatorType = this._bmECObject.GetStringValue("ACTUATOR");
            this.actuatorDiameter = this._bmECObject.GetDoubleValue("ACTUATOR_DIAMETER");
            this.actuatorLength = this._bmECObject.GetDoubleValue("ACTUATOR_LENGTH");
            // A zero actuator diameter falls back to 1.9 times the nominal diameter, e.g. nominal
            // 4 gives 7.6.
            if (this.actuatorDiameter == 0)
            {
                this.actuatorDiameter = this._bmECObject.GetDoubleValue("NOMINAL_DIAMETER") * 1.9;
            }
            this.stage1 = this._bmECObject.GetStringValue("STAGE_1");
            this.stage2 = this._bmECObject.GetStringValue("STAGE_2");
            this.stage3 = this._bmECObject.GetStringValue("STAGE_3");
            this.angleStage2 = this._bmECObject.GetDoubleValue("ANGLE_STAGE_2");
            this.angleStage3 = this._bmECObject.GetDoubleValue("ANGLE_STAGE_3");

            // Only filled prefixes count: stage 1 alone, stages 1 and 2, or all three. Any other
            // mix, such as stage 2 without stage 1, leaves stages unchanged, which is 0 on a fresh
            // instance.
            if (stage1 != "" && stage2 == "" && stage3 == "")
            {
                //stage 1 has been defined but stage 2 and stage 3 haven't
                //this.stages equals 1
                this.stages = 1;
            }
            else if (stage1 != "" && stage2 != "" && stage3 == "")
            {
                //stage 1 has been defined, stage 2 has been defined but stage 3 hasn't
                //this.stages equals 2
                this.stages = 2;
            }
            else if (stage1 != "" && stage2 != "" && stage3 != "")
            {
                //stage 1 has been defined, stage 2 has been defined, stage 3 has been defined
                //this.stages equals 3
                this.stages = 3;
            }

            // Runs after the stages, angles and distances are read, because port placement uses
            // all of them.
            portInitializationSetup();
        }

        public override List<ElementHolder> Create3DElements()
        {
            this.elements = new List<ElementHolder>();
            try
            {
                // Call component setup
                this.Setup();
                //Draw the component
                MultiStageValveDraw valveDraw = null;

                if(stages == 1)
                {
                    //create an instance of the multi-stage valve geometry class for a single stage
                    valveDraw = new MultiStageValveDraw(stage1Ports, valveLength, stageHeight, stageWidth, distToOutlet, distToBranch, actuatorType, actuatorDiameter, actuatorLength, stage1, baseStageCenter);
                }
                else if(stages == 2) 
                {
                    //create an instance of the multi-stage valve geometry class for two stages
                    valveDraw = new MultiStageValveDraw(stage1Ports, stage2Ports, valveLength, stageHeight, stageWidth, distToOutlet, distToBranch, actuatorType, actuatorDiameter, actuatorLength, stage1, stage2, angleStage2, baseStageCenter);
                }
                if(stages == 3) 
                {
                    //create an instance of the multi-stage valve geometry class for three stages
                    valveDraw = new MultiStageValveDraw(stage1Ports, stage2Ports, stage3Ports, valveLength, stageHeight, stageWidth, distToOutlet, distToBranch, actuatorType, actuatorDiameter, actuatorLength, stage1, stage2, stage3, angleStage2, angleStage3, baseStageCenter);
                }      

                // valveDraw stays null when stages is not 1, 2 or 3. The exception that follows is
                // caught below and the list comes back empty.
                List<ElementHolder> compShape = valveDraw.Create3DElements();

                //Check for null (Create3DElements may return a list containing null) and add to output list
                if (compShape != null)
                {
                    this.elements.AddRange(compShape);
                }

                // A thickness at or below 0.001 counts as no insulation.
                if (insulationThickness > 0.001)
                {
                    //create insulation if insulation is turned on for the component
                    this.elements.AddRange(valveDraw.CreateInsulation(insulationThickness));
                }

                //Use this utility if the main port is female. Place it before end treatment geometry creation if caps are to be rendered with shrink or weld.
                this.AdjustGeometryForFemaleEndPreps(stage1Ports[0]);

                //perform the following commands regardless of insulation type
                CreateEndPreps();

                //set the symbology for valves
                D.BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.ByDiscipline, this._bmECObject);
            }
            catch (System.Exception e)
            {
                //dump the error message
                String mes = e.Message;
            }
            return this.elements;
        }

        /// <summary>
        /// Rebuilds the placement points from scratch, top stage first. Because of the exception
        /// handler, a stage with too few ports stops the loop and leaves only the points added so
        /// far.
        /// </summary>
        protected void portInitializationSetup()
        {
            try
            {
                DPoint3d currentStageCenter = DPoint3d.FromXYZ(0, 0, 0);
                this.baseStageCenter = DPoint3d.FromXYZ(0, 0, 0);
                this._placementPoints = new List<PlacementPoint>();
                // True only on the first pass, for the top stage. Only that pass may shift
                // baseStageCenter, and later stages are laid out around the shifted center.
                bool isTopStage = false;
                //placement points will be numbered from the highest stage to 0 - appearing from top of the valve going down
                for (int i = stages; i >= 1; i--)
                {
                    // Stage i sits at a Z offset of stageHeight × (stages − i) from the base
                    // center. For example, with 3 stages and a height of 4, stage 3 is at Z 0,
                    // stage 2 at 4 and stage 1 at 8.
                    currentStageCenter = DPoint3d.FromXYZ(this.baseStageCenter.X, this.baseStageCenter.Y, this.baseStageCenter.Z + this.stageHeight * (stages - i));
                    //if this is the topstage we know we need to plot the second placement point otherwise we won't since it will always be the same as the base stage
                    if (i == stages)
                    {
                        isTopStage = true;
                    }
                    else
                    {
                        isTopStage = false;
                    }

                    // Stage 1 is always placed at angle 0; stages 2 and 3 use their own angles, in
                    // degrees.
                    if (i == 1)
                    {
                        InitializeStagePorts(this.stage1Ports, this.stage1, currentStageCenter, 0, isTopStage);
                    }
                    else if (i == 2)
                    {
                        InitializeStagePorts(this.stage2Ports, this.stage2, currentStageCenter, this.angleStage2, isTopStage);
                    }
                    else if (i == 3)
                    {
                        InitializeStagePorts(this.stage3Ports, this.stage3, currentStageCenter, this.angleStage3, isTopStage);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets the orientation, direction and location of each port in StagePorts and adds one
        /// port placement point per port, in list order. An unrecognized StageType places nothing,
        /// yet LengthAdjustment still runs. isBaseStage is true for the top stage only.
        /// </summary>
        public virtual void InitializeStagePorts(List<Port> StagePorts, String StageType, DPoint3d Location, double stageAngle, bool isBaseStage)
        {
            if (StageType == "ONE_PORT_SIDE"
                || StageType == "ONE_PORT_SIDE_NOZZLE_END")
            {
                //if we need to account for the base stage we need to draw a placement point
                if (isBaseStage)
                {
                    // Shifting the center by distToOutlet first means that at angle 0 the main
                    // port lands back on the original center. For example, a center X of 0 and a
                    // distToOutlet of 6 put the stage center at 6 and the port at 0.
                    Location = DPoint3d.FromXYZ(Location.X + distToOutlet, Location.Y, Location.Z);
                    this.baseStageCenter = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z);
                }
                Port port = StagePorts[0];
                port.Orientation = DVector3d.FromXYZ(0, 0, 1);
                // Angles are in degrees. Angle 0 points the port along −X; angle 90 gives
                // direction (0, 1, 0) and moves the port distToOutlet along +Y.
                port.Direction = DVector3d.FromXYZ(-Math.Cos(stageAngle * Math.PI / 180), Math.Sin(stageAngle * Math.PI / 180), 0);
                port.Location = DPoint3d.FromXYZ(Location.X - distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y + distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                PlacementPoint pt1 = new PlacementPoint(port);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
            }
            else if (StageType == "ONE_PORT_LOWER")
            {
                //if we need to account for the base stage we need to draw a placement point
                if (isBaseStage)
                {
                    // Here the shift is up by distToBranch, so the downward-facing port lands at
                    // the original center height.
                    Location = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z + distToBranch);
                    this.baseStageCenter = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z);
                }                
                Port port = StagePorts[0];
                port.Orientation = DVector3d.FromXYZ(1, 0, 0);
                port.Direction = DVector3d.FromXYZ(0, 0, -1);
                port.Location = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z - distToBranch);
                PlacementPoint pt1 = new PlacementPoint(port);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
            }
            else if (StageType == "TWO_PORT_STRAIGHT"
                || StageType == "TWO_PORT_STRAIGHT_NOZZLE_END")
            {
                //if we need to account for the base stage we need to draw a placement point
                if (isBaseStage)
                {
                    Location = DPoint3d.FromXYZ(Location.X + distToOutlet, Location.Y, Location.Z);
                    this.baseStageCenter = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z);
                }
                Port port1 = StagePorts[0];
                Port port2 = StagePorts[1];
                port1.Orientation = DVector3d.FromXYZ(0, 0, 1);
                port1.Direction = DVector3d.FromXYZ(-Math.Cos(stageAngle * Math.PI / 180), Math.Sin(stageAngle * Math.PI / 180), 0);
                port1.Location = DPoint3d.FromXYZ(Location.X - distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y + distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                PlacementPoint pt1 = new PlacementPoint(port1);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
                port2.Orientation = DVector3d.FromXYZ(0, 0, 1);
                // The second port mirrors the first through the stage center, with the opposite
                // direction and location, so the two ends are 2 × distToOutlet apart.
                port2.Direction = DVector3d.FromXYZ(Math.Cos(stageAngle * Math.PI / 180), -Math.Sin(stageAngle * Math.PI / 180), 0);
                port2.Location = DPoint3d.FromXYZ(Location.X + distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y - distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                pt1 = new PlacementPoint(port2);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);

            }
            else if (StageType == "TWO_PORT_ELBOW")
            {
                //if we need to account for the base stage we need to draw a placement point
                if (isBaseStage)
                {
                    Location = DPoint3d.FromXYZ(Location.X + distToOutlet, Location.Y, Location.Z);
                    this.baseStageCenter = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z);
                }
                Port mainPort = StagePorts[0];
                Port branch1Port = StagePorts[1];
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-Math.Cos(stageAngle * Math.PI / 180), Math.Sin(stageAngle * Math.PI / 180), 0);
                mainPort.Location = DPoint3d.FromXYZ(Location.X - distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y + distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                PlacementPoint pt1 = new PlacementPoint(mainPort);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
                // The branch always points straight down (−Z), whatever the stage angle, and sits
                // distToBranch below the center.
                branch1Port.Orientation = DVector3d.FromXYZ(1, 0, 0);
                branch1Port.Direction = DVector3d.FromXYZ(0, 0, -1);
                branch1Port.Location = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z - distToBranch);
                pt1 = new PlacementPoint(branch1Port);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
            }
            else if (StageType == "THREE_PORT_TEE")
            {
                //if we need to account for the base stage we need to draw a placement point
                if (isBaseStage)
                {
                    Location = DPoint3d.FromXYZ(Location.X + distToOutlet, Location.Y, Location.Z);
                    this.baseStageCenter = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z);
                }
                Port mainPort = StagePorts[0];
                Port runPort = StagePorts[1];
                Port branch1Port = StagePorts[2];
                mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Direction = DVector3d.FromXYZ(-Math.Cos(stageAngle * Math.PI / 180), Math.Sin(stageAngle * Math.PI / 180), 0);
                mainPort.Location = DPoint3d.FromXYZ(Location.X - distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y + distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                PlacementPoint pt1 = new PlacementPoint(mainPort);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
                runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                runPort.Direction = DVector3d.FromXYZ(Math.Cos(stageAngle * Math.PI / 180), -Math.Sin(stageAngle * Math.PI / 180), 0);
                runPort.Location = DPoint3d.FromXYZ(Location.X + distToOutlet * Math.Cos(stageAngle * Math.PI / 180), Location.Y - distToOutlet * Math.Sin(stageAngle * Math.PI / 180), Location.Z);
                pt1 = new PlacementPoint(runPort);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
                branch1Port.Orientation = DVector3d.FromXYZ(1, 0, 0);
                branch1Port.Direction = DVector3d.FromXYZ(0, 0, -1);
                branch1Port.Location = DPoint3d.FromXYZ(Location.X, Location.Y, Location.Z - distToBranch);
                pt1 = new PlacementPoint(branch1Port);
                pt1.IsPort = true;
                this._placementPoints.Add(pt1);
            }

            LengthAdjustment();
        }

        /// <summary>
        /// Returns true once any operator target class defines CREATION_ATTRIBUTE; this class does
        /// not read any operator sizes.
        /// </summary>
        public override bool Convert()
        {
            foreach (IECRelationshipInstance rel in this._bmECObject.Instance.GetRelationshipInstances())
            {
                if (rel.ClassDefinition.Name == "VALVE_HAS_VALVE_OPERATING_DEVICE" && rel.Source == this._bmECObject.Instance)
                {
                    if (rel.Target.ClassDefinition.IsDefined("CREATION_ATTRIBUTE"))
                    {
                        //get attribute and setting
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
