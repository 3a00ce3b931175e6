/*
 * Draws a reducing coupling along +X: a cylinder at the main port's diameter, a cylinder at the
 * run port's diameter, a circle where they meet, and a centerline. The three-argument constructor
 * reads both port diameters and subtracts each port's end-preparation length from the body length.
 * Create3DElements starts the geometry after the main port's end-prep offset and gives each
 * cylinder half of the remaining length. CreateInsulation widens both diameters before reusing
 * Create3DElements and retags everything, centerline included, as insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ReducerCouplingDraw : BaseGeometry
    {
        /// <summary>
        /// Set only by the three-argument constructor; Create3DElements reads mainPort for the
        /// end-prep orientation.
        /// </summary>
        private FluidPort mainPort, runPort;
        private double compLength;
        /// <summary>
        /// End-preparation length of each port; mainOffsetLength also sets where the geometry
        /// starts on X.
        /// </summary>
        private double mainOffsetLength, runOffsetLength;
    
        //! The diameters of the main and run cylinders
        protected double nominalDiameter, runDiameter;

        /// <summary>
        /// Leaves the ports unset and all lengths and diameters at zero.
        /// </summary>
        public ReducerCouplingDraw()
        {
        }

        //!<param name = "compLength"> Length of the cylinder in the middle </param>
        //!<param name = "mainPort"> MainPort </param>
        //!<param name = "runPort"> second or tap port</param> 
        public ReducerCouplingDraw(double compLength, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.compLength = compLength;

            this.nominalDiameter = mainPort.Diameter;
            this.runDiameter = runPort.Diameter;

            //Any end-preparation needs to be included in the length

            mainOffsetLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            runOffsetLength = BMEndPrepHelper.GetEndPrepLength(runPort);

            // The body keeps only the length between the end preparations: 100 with offsets of 5
            // and 5 leaves 90.
            this.compLength -= mainOffsetLength;
            this.compLength -= runOffsetLength;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            try
            {
                DPoint3d mainPortLoc = DPoint3d.FromXYZ(mainOffsetLength, 0, 0);
                // The run section starts halfway along the reduced body: with mainOffsetLength 5
                // and compLength 90 it is at X = 50.
                DPoint3d runPortLoc = DPoint3d.FromXYZ(mainOffsetLength + compLength / 2.00, 0, 0);
                DMatrix3d endPrepOrientation;
                DMatrix3d rotation = new DMatrix3d();
                DVector3d aroundY = new DVector3d(0, 1, 0);

                endPrepOrientation = BMEndPrepHelper.GetEndPrepOrientation(mainPort); 
                // A 90-degree rotation about Y is combined with the main port's end-prep
                // orientation to set the plane of the circle drawn at the junction.
                rotation.InitRotation(ref aroundY, new Angle() { Degrees = 90 });

                endPrepOrientation.ProductOf(ref endPrepOrientation, ref rotation);

                // Equal radii of half the main diameter make this a circle of the main size,
                // placed at the step to the run size.
                ElementHolder eh = bmApp.CreateEllipseElement(runPortLoc, nominalDiameter / 2.0, nominalDiameter / 2.0,
                                                                    endPrepOrientation, 0);
                components = new List<ElementHolder>();
                if (eh != null)
                {
                    eh.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeEquipment, false);
                    components.Add(eh);
                }
                // The main and run cylinders each get half the body length, placed at the start
                // point and at the midpoint respectively.
                Cylindrical cylMain = new Cylindrical(nominalDiameter, nominalDiameter, compLength / 2, 0.00, mainPortLoc,
                                                    DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> mainComponents = cylMain.Create3DElements();
                if (mainComponents != null)
                {
                    foreach (ElementHolder holder in mainComponents)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeEquipment, false);
                    }
                    components.AddRange(mainComponents);
                }

                Cylindrical cylRun = new Cylindrical(runDiameter, runDiameter, compLength / 2.0, 0, runPortLoc,
                                                    DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> runComponents = cylRun.Create3DElements();
                if (runComponents != null)
                {
                    foreach (ElementHolder holder in runComponents)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeEquipment, false);
                    }
                    components.AddRange(runComponents);
                }
                
                //Create the centerline
                ElementHolder centerline = bmApp.CreateLineElement(mainPortLoc, DPoint3d.FromXYZ(mainPortLoc.x + compLength, 0, mainPortLoc.z));
                if (centerline != null)
                {
                    centerline.LineWeight = 1;
                    centerline.LineStyle = 4;
                    centerline.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeCenterline, false);
                    components.Add(centerline);
                }
            }
            catch (Exception ex)
            {
            }
            return components;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> components = new List<ElementHolder>();
            // Only the diameters grow, by twice the thickness, while the lengths stay the same.
            // The enlargement persists in the fields, and the loop below also retags the
            // centerline as insulation.
            this.insulationThickness = insulationThickness;
            this.nominalDiameter += insulationThickness * 2;
            this.runDiameter += insulationThickness * 2;

            components = Create3DElements();
            if (components != null)
            {
                foreach (ElementHolder holder in components)
                {
                    holder.SetGraphicsType(BMdGraphicsType.BMdGraphicsTypeInsulation, false);
                }
            }
            return components;
        }
    }
}
