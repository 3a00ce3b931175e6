/*
 * Draws a valve of one, two or three stacked stages, with their nozzles and an actuator on top.
 * Each constructor stores the dimensions and port lists and sets Stages to the number of lists it
 * takes. Create3DElements walks the stages from Stages down to 1 and raises each one by
 * stageHeight, so the highest-numbered stage sits at baseStageCenter and stage 1 ends up on top.
 * Sphere bodies go straight into the result, while every cylinder shares one gathered element that
 * is created last. CreateInsulation sets the inherited insulationThickness, which only enlarges
 * the spheres, retags everything as insulation and resets the thickness to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
   {
    public class MultiStageValveDraw : BaseGeometry
        {
        protected double valveLength;
        protected double stageHeight;
        protected double stageWidth;
        /// <summary>
        /// Nozzle length for ports that are not vertical.
        /// </summary>
        protected double distToOutlet;
        /// <summary>
        /// Nozzle length for vertical ports, and also the length of the small extra nozzle on
        /// NOZZLE stages.
        /// </summary>
        protected double distToBranch;
        protected string actuatorType = "";
        /// <summary>
        /// Diameter of the actuator body and stem; the actuator cap uses the top stage's main port
        /// diameter instead.
        /// </summary>
        protected double actuatorDiameter;
        /// <summary>
        /// Overall actuator length; the actuator body height is this value minus the stage body
        /// height.
        /// </summary>
        protected double actuatorLength;
        /// <summary>
        /// Stage type text; Create3DElements only checks whether it contains NOZZLE.
        /// </summary>
        protected string stage1 = "";
        protected string stage2 = "";
        protected string stage3 = "";
        protected double angleStage2;
        protected double angleStage3;
        /// <summary>
        /// Stage count read by Create3DElements. The default constructor leaves it at 1 with no
        /// port lists, so drawing then fails at the first port lookup and returns an empty list.
        /// </summary>
        protected int Stages = 1;
        /// <summary>
        /// Port lists per stage; the first entry of each gives that stage's main diameter and must
        /// be a FluidPort.
        /// </summary>
        protected List<Port> stage1Ports;
        protected List<Port> stage2Ports;
        protected List<Port> stage3Ports;
        protected DPoint3d baseStageCenter = DPoint3d.FromXYZ (0, 0, 0); //center of the cylindrical portion at the bottom of the valve
        protected double mainOffset;
        protected double runOffset;
        protected double branchOffset;

        public MultiStageValveDraw ()
            {

            }
        /// <summary>
        /// Three-stage form. The other constructors leave the higher stage lists null, and Stages
        /// keeps the loop from reaching them.
        /// </summary>
        public MultiStageValveDraw (List<Port> stage1Ports, List<Port> stage2Ports, List<Port> stage3Ports, double valveLength, double stageHeight,
                                double stageWidth, double distToOutlet, double distToBranch, string actuatorType, double actuatorDiameter, double actuatorLength,
                                string stage1, string stage2, string stage3, double angleStage2, double angleStage3, DPoint3d baseStageCenter)
            {

            this.stage1Ports = stage1Ports;
            this.stage2Ports = stage2Ports;
            this.stage3Ports = stage3Ports;
            this.valveLength = valveLength;
            this.stageHeight = stageHeight;
            this.stageWidth = stageWidth;
            this.distToOutlet = distToOutlet;
            this.distToBranch = distToBranch;
            this.actuatorType = actuatorType;
            this.actuatorDiameter = actuatorDiameter;
            this.actuatorLength = actuatorLength;
            this.stage1 = stage1;
            this.stage2 = stage2;
            this.stage3 = stage3;
            this.angleStage2 = angleStage2;
            this.angleStage3 = angleStage3;
            this.baseStageCenter = baseStageCenter;
            this.Stages = 3;
            }

        public MultiStageValveDraw (List<Port> stage1Ports, List<Port> stage2Ports, double valveLength, double stageHeight,
                                    double stageWidth, double distToOutlet, double distToBranch, string actuatorType, double actuatorDiameter, double actuatorLength,
                                    string stage1, string stage2, double angleStage2, DPoint3d baseStageCenter)
            {

            this.stage1Ports = stage1Ports;
            this.stage2Ports = stage2Ports;
            this.valveLength = valveLength;
            this.stageHeight = stageHeight;
            this.stageWidth = stageWidth;
            this.distToOutlet = distToOutlet;
            this.distToBranch = distToBranch;
            this.actuatorType = actuatorType;
            this.actuatorDiameter = actuatorDiameter;
            this.actuatorLength = actuatorLength;
            this.stage1 = stage1;
            this.stage2 = stage2;
            this.angleStage2 = angleStage2;
            this.baseStageCenter = baseStageCenter;
            this.Stages = 2;
            }

        public MultiStageValveDraw (List<Port> stage1Ports, double valveLength, double stageHeight, double stageWidth,
                                double distToOutlet, double distToBranch, string actuatorType, double actuatorDiameter, double actuatorLength, string stage1,
                                DPoint3d baseStageCenter)

            {

            this.stage1Ports = stage1Ports;
            this.valveLength = valveLength;
            this.stageHeight = stageHeight;
            this.stageWidth = stageWidth;
            this.distToOutlet = distToOutlet;
            this.distToBranch = distToBranch;
            this.actuatorType = actuatorType;
            this.actuatorDiameter = actuatorDiameter;
            this.actuatorLength = actuatorLength;
            this.stage1 = stage1;
            this.baseStageCenter = baseStageCenter;
            this.Stages = 1;
            }


        public override List<ElementHolder> Create3DElements ()
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // Any exception, such as a null stage list or a first port that is not a FluidPort, is
            // discarded and the elements built so far are returned.
            try
                {
                // Working copies, so the baseStageCenter field is not changed as the stages are
                // stacked.
                DPoint3d stageCenter = DPoint3d.FromXYZ (baseStageCenter.X, baseStageCenter.Y, baseStageCenter.Z);
                DPoint3d actuatorLocation = DPoint3d.FromXYZ (stageCenter.X, stageCenter.Y, stageCenter.Z);
                // After the loop these hold the values of the last stage processed, stage 1, for
                // the actuator section.
                double stageBodyHeight = 0;
                // This local hides the actuatorDiameter field; the actuator cap uses the local and
                // the body and stem use the field.
                double actuatorDiameter = 0;
                //This loop does all of the gathering of the cylindrical components that include the mechanism on top of the stages, the pipes that protrud 
                //and the cylindrical portion at the bottom of the valve. We are using the BMGather element class to do this.
                BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();
                // Counts down, so the first pass draws stage Stages at the base and stage 1 comes
                // last, at the top.
                for (int component = Stages; component >= 1; component--)
                    {
                    string stage = "";
                    List<Port> stagePorts = null;
                    if (component == 1)
                        {
                        stagePorts = stage1Ports;
                        stage = this.stage1;
                        }
                    else if (component == 2)
                        {
                        stagePorts = stage2Ports;
                        stage = this.stage2;
                        }
                    else if (component == 3)
                        {
                        stagePorts = stage3Ports;
                        stage = this.stage3;
                        }

                    FluidPort mainport = stagePorts[0] as FluidPort;
                    // Example: stageHeight 400 and a main diameter of 100 give a body height of
                    // 300.
                    stageBodyHeight = stageHeight - mainport.Diameter; //Overall height of the Component - The cylindrical portion at the bottom of the valve.
                    actuatorDiameter = mainport.Diameter;
                    //Calculate the location of the actuator for this stage.
                    if (component == Stages)
                        {
                        // The first stage drawn lifts the actuator point by half its main
                        // diameter, and each later stage by a full stageHeight. With three stages,
                        // diameter 100 and height 400, the point goes to 50, 450 and 850, which is
                        // half a diameter above the top stage centre at 800.
                        actuatorLocation = DPoint3d.FromXYZ (actuatorLocation.X, actuatorLocation.Y, actuatorLocation.Z + mainport.Diameter / 2);
                        }
                    else
                        {
                        actuatorLocation = DPoint3d.FromXYZ (actuatorLocation.X, actuatorLocation.Y, actuatorLocation.Z + stageHeight);
                        }

                    //This loop generates the nozzles that protrude from this stage.
                    bool isBranch = false;
                    foreach (Port port in stagePorts)
                        {
                        FluidPort fluidPort = port as FluidPort;
                        // Non-vertical ports get distToOutlet; vertical ports switch to
                        // distToBranch below.
                        double endLength = distToOutlet;
                        DVector3d tempDir = DVector3d.FromXYZ (0, 0, -1);
                        // The cross product with straight down is zero only for a port along Z,
                        // e.g. direction (0,0,1); a port along X gives (0,1,0).
                        tempDir = fluidPort.Direction.CrossProduct (ref tempDir);
                        DMatrix3d orientation = new DMatrix3d ();
                        if (tempDir.X == 0 && tempDir.Y == 0 && tempDir.Z == 0) //if this is the Y port. We need to swap x and y axes.
                            {
                            // Marks the stage as having a vertical port. isBranch stays set for
                            // the remaining ports of this stage and suppresses the stage's
                            // vertical body solid below.
                            endLength = distToBranch;
                            DVector3d tempY = port.Direction;
                            DVector3d tempZ = port.Orientation;
                            DVector3d tempX = tempZ.CrossProduct (ref tempY);

                            //start axes swapping code
                            tempY.ScaleInPlace (-1);
                            tempX.NegateInPlace ();
                            tempZ = tempX.CrossProduct (ref tempY);
                            // The negated port direction becomes the first column of the cursor
                            // matrix, followed by the rebuilt orientation and the negated cross
                            // axis.
                            orientation.InitColumns (ref tempY, ref tempZ, ref tempX);
                            //end axes swapping code
                            isBranch = true;

                            }

                        else //Any other nozzle
                            {
                            DVector3d tempY = port.Orientation;
                            DVector3d tempX = port.Direction;
                            DVector3d tempZ = tempX.CrossProduct (ref tempY);
                            //start axes swapping code
                            tempX.ScaleInPlace (-1);
                            tempZ.NegateInPlace ();
                            tempY = tempX.CrossProduct (ref tempZ);
                            // Same pattern for the other ports: the negated direction is the first
                            // column, then the negated cross product, then their cross product.
                            orientation.InitColumns (ref tempX, ref tempZ, ref tempY);
                            }

                        // Re-initialising before each port keeps cursor state from the previous
                        // nozzle out of this one.
                        gatheredElement.Cursor.Initialize ();
                        // Set the orientation of the cursor to match that of the port we wish to append.
                        gatheredElement.Cursor.Orientation = orientation; //Set rotation matrix
                                                                          // Set the location of the cursor to the location we wish to append along the direction
                                                                          // indicated by the port orientation.
                        gatheredElement.Cursor.Location = DPoint3d.FromXYZ (fluidPort.Location.X, fluidPort.Location.Y, fluidPort.Location.Z);

                        BMechEndData end = new BMechEndData ();
                        // Round nozzle section sized to the port diameter.
                        end.Width = fluidPort.Diameter;
                        end.Depth = end.Width;

                        end.Shape = BMdEndShape.Circular;
                        // Call the Append function.  This places the cylinder "body" in the gathered
                        // element and sets the cursor to the base of the cylinder, oriented
                        // so that the positive z axis is along the appropriate port outflow direction.
                        gatheredElement.AddSurface (end, end, DPoint3d.FromXYZ (0, 0, 0), BMdGraphicsType.Body, BMdComponentType.Nozzle, endLength);

                        // The body set point is the port location moved half a diameter along
                        // cursor Z; for a vertical port the current cursor location is used
                        // instead.
                        DPoint3d bodyTrans = gatheredElement.Cursor.TranslatePointByDirection (DPoint3d.FromXYZ (fluidPort.Location.X, fluidPort.Location.Y, fluidPort.Location.Z), BMdCursorDirection.Z, end.Width / 2);
                        if (tempDir.X == 0 && tempDir.Y == 0 && tempDir.Z == 0) //if this is the Y port. We need to swap x and y axes.
                            {
                            bodyTrans = gatheredElement.Cursor.Location;
                            }
                        gatheredElement.SaveBodySet (bodyTrans, 0);
                        }

                    //Add the cylindrical body to the gathered element
                    gatheredElement.Cursor.Initialize ();
                    // The stage body is a sphere with a radius of half the main diameter plus 0.4
                    // of the insulation thickness, so 100 and 25 give 60. It is added directly,
                    // outside the gathered element.
                    var stageBody = bmApp.CreateSphereElement (stageCenter, mainport.Diameter / 2 + insulationThickness * 0.4);
                    elementList.Add (stageBody);
                        {
                        BMechEndData end = new BMechEndData ();
                        end.Width = mainport.Diameter;
                        end.Depth = end.Width;
                        end.Shape = BMdEndShape.Circular;
                        // Stages with a vertical port skip this solid.
                        if (!isBranch)
                            {
                            gatheredElement.Cursor.Initialize ();
                            // Starts half a diameter off the stage centre along cursor X and,
                            // after the 90 degree turn, runs for stageBodyHeight.
                            gatheredElement.Cursor.Location = gatheredElement.Cursor.TranslatePointByDirection (stageCenter, BMdCursorDirection.X, -mainport.Diameter / 2);
                            gatheredElement.Cursor.Rotate (BMdCursorDirection.Z, Angle.DegreesToRadians (90));
                            gatheredElement.AddSolid (end, end, DPoint3d.Zero, BMdGraphicsType.Body, BMdComponentType.Nozzle, stageBodyHeight);
                            }
                        // Case-sensitive substring test on the stage text.
                        if (stage.Contains ("NOZZLE"))
                            {

                            BMechEndData end2 = new BMechEndData ();
                            end2.Width = mainport.Diameter / 4;
                            end2.Depth = end2.Width;
                            end2.Shape = BMdEndShape.Circular;

                            gatheredElement.Cursor.Initialize ();
                            // Placed past the end of the body solid, at half the diameter plus
                            // stageBodyHeight, with a quarter-diameter section and a length of
                            // distToBranch.
                            gatheredElement.Cursor.Location = gatheredElement.Cursor.TranslatePointByDirection (stageCenter, BMdCursorDirection.X, -(mainport.Diameter / 2 + stageBodyHeight));
                            gatheredElement.Cursor.Rotate (BMdCursorDirection.Z, Angle.DegreesToRadians (90));
                            gatheredElement.AddSolid (end2, end2, DPoint3d.Zero, BMdGraphicsType.Body, BMdComponentType.Nozzle, distToBranch);
                            }
                        // The next stage is stacked one stageHeight higher.
                        stageCenter = DPoint3d.FromXYZ (stageCenter.X, stageCenter.Y, stageCenter.Z + stageHeight);
                        }

                    }

                // Start Actuator
                    {
                    BMechEndData end = new BMechEndData ();
                    end.Width = actuatorDiameter;
                    end.Depth = end.Width;
                    end.Shape = BMdEndShape.Circular;
                    // Uses the last stage's stageBodyHeight, so an actuatorLength of 500 and a
                    // body of 300 give 200. The actuator body takes half of that, and the stem
                    // takes that half minus stageBodyHeight.
                    double actuatorBodyHeight = actuatorLength - stageBodyHeight;
                    //Actuator cap
                    gatheredElement.Cursor.Initialize ();
                    // This rotation stays on the cursor for the body and stem as well, because
                    // only their locations are reset below.
                    gatheredElement.Cursor.Rotate (BMdCursorDirection.Z, Angle.DegreesToRadians (-90));
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ (actuatorLocation.X, actuatorLocation.Y, actuatorLocation.Z);
                    gatheredElement.AddSolid (end, end, DPoint3d.Zero, BMdGraphicsType.Body, BMdComponentType.Nozzle, stageBodyHeight);

                    end.Width = this.actuatorDiameter;
                    end.Depth = end.Width;
                    end.Shape = BMdEndShape.Circular;

                    //Actuator
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ (actuatorLocation.X, actuatorLocation.Y, actuatorLocation.Z + actuatorBodyHeight / 2);
                    // The actuator body starts half its height above the actuator point, is half
                    // its height long and uses the field actuatorDiameter.
                    gatheredElement.AddSolid (end, end, DPoint3d.Zero, BMdGraphicsType.Body, BMdComponentType.Nozzle, actuatorBodyHeight / 2);
                    //Actuator stem
                    end.Width = this.actuatorDiameter / 4;
                    end.Depth = end.Width;
                    end.Shape = BMdEndShape.Circular;
                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ (actuatorLocation.X, actuatorLocation.Y, actuatorLocation.Z + stageBodyHeight);
                    gatheredElement.AddSolid (end, end, DPoint3d.Zero, BMdGraphicsType.Body, BMdComponentType.Nozzle, actuatorBodyHeight / 2 - stageBodyHeight);

                    // All cylinders from every stage and the actuator become one holder, appended
                    // after the sphere bodies.
                    elementList.Add (gatheredElement.Create ());
                    }

                // End Actuator
                }
            catch (Exception)
                {

                }
            return elementList;
            }
        public override List<ElementHolder> CreateInsulation (double insulationThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // Set before drawing so the spheres pick it up; the cylinders ignore it.
            this.insulationThickness = insulationThickness;

            elementList.AddRange (Create3DElements ());
            if (elementList != null)
                {
                foreach (ElementHolder element in elementList)
                    {
                    // Every element, spheres and gathered cylinders alike, is retagged as
                    // insulation.
                    element.SetGraphicsType (BMdGraphicsType.Insulation, false);
                    }
                }
            // Reset so that later body drawing is not inflated by the insulation thickness.
            this.insulationThickness = 0;
            return elementList;
            }

        }
    }
