/*
 * Builds a spring hanger under the pipe: a pad plate around the pipe, a rod down to the spring, a
 * square plate standing in for the spring, a second rod below the spring, and a short horizontal
 * bar at the bottom. It then adds a placement point string and records the support point, the
 * support length and the symbology. Setup reads the sizes from the EC instance, runs the value
 * checks and derives the pad thickness. Create3DElements calls Setup first and stacks the pieces
 * along -Z from the pipe centre at the origin.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class SpringHanger : Supports
    {
        protected double TotalLength;
        protected double SupportDiameter;
        protected double BaseWidth;                     //  support base allow hanger rod in supports
        /// <summary>
        /// Depth from the pipe centre to the top of the spring.
        /// </summary>
        protected double SpringDistance;                //  the distance of support diameter and spring
        protected double SpringLength;                  //  spring length     
        protected double SpringWidth;                   //  spring width     
        protected double RodSize;                       //  diameter of rod cylinder
        protected double PadThickness;
        protected double primaryRadius;
        protected double secondaryRadius;
    
	    public SpringHanger ()
	    {
            _app = new BMApplication ();
	    }

        override public System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> recompList = new List<ElementHolder>();
            try
            {
                // Setup must run first, because every size, including PadThickness, is set there.
                Setup();
                _app.CreateGatheredElement();
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, 0);
                DVector3d dirX = DVector3d.FromXYZ(1, 0, 0);
                DVector3d dirY = DVector3d.FromXYZ(0, -1, 0);
                DVector3d dir = DVector3d.FromXYZ(0, 0, -1);

                // top Plate and flange creation
                origin = DPoint3d.FromXYZ (-this.BaseWidth * 0.25, 0.0, 0.0);
                PadPlate padP = new PadPlate(BaseWidth, pipeDiameter * 0.5, PadThickness, origin,
                                                  dirX, 2 * Math.PI);
                recompList.AddRange(padP.Create3DElements());
                
                // Set up coordinates of Supports.
                origin = DPoint3d.FromXYZ(0.0, 0.0, -pipeDiameter * 0.5);
                // The support point is the pipe's bottom.
                SetSupportPoint(origin);

                // cylinder above spring
                origin = DPoint3d.FromXYZ(0, 0, -(pipeDiameter * 0.5 + PadThickness));
                SolidCylinder[] cyl = new SolidCylinder[3];
                // The upper rod starts under the pad and ends at -SpringDistance, where the spring
                // begins. For example, with pipeDiameter 4, PadThickness 0.5 and SpringDistance 6,
                // it starts at -2.5 and is 3.5 long.
                cyl[0] = new SolidCylinder(RodSize, RodSize, SpringDistance - (pipeDiameter * 0.5 + PadThickness),
                                           0.0, origin, dir);
                recompList.AddRange(cyl[0].Create3DElements());

                // creating spring shape
                origin = DPoint3d.FromXYZ(0, 0, -SpringDistance);
                DVector3d dir1 = DVector3d.Zero;
                dir1 = DVector3d.FromXYZ(0, 0, -1);
                // The spring is a plate SpringLength deep along -Z with a square section
                // SpringWidth on each side.
                Plate plt = new Plate(SpringLength, SpringWidth, SpringWidth,
                                           0.0, origin, dir1);
                recompList.AddRange(plt.Create3DElements());

                // cylinder within spring
                origin = DPoint3d.FromXYZ(0, 0, -SpringDistance - SpringLength);
                Double cylinderLength = 0.0;
                // The lower rod runs from the spring's bottom and stops RodSize short of
                // TotalLength, leaving room for the bottom bar. For example, with TotalLength 20,
                // SpringLength 5, SpringDistance 6 and RodSize 1, it starts at -11, is 8 long and
                // ends at -19.
                cylinderLength = TotalLength - SpringLength - SpringDistance - RodSize;
                cyl[1] = new SolidCylinder(RodSize, RodSize, cylinderLength, 
                                           0.0, origin, dir);
                recompList.AddRange(cyl[1].Create3DElements());

                // create the bottom rod
                cylinderLength = RodSize * 4;
                // The bar is four rod diameters long and centred on the axis. It lies along +X at
                // TotalLength - RodSize/2, so with RodSize 1 it runs from x -2 to 2 at z -19.5.
                origin = DPoint3d.FromXYZ(-cylinderLength * 0.5, 0.0, -(TotalLength - RodSize * 0.5));
                dir = DVector3d.FromXYZ(1, 0, 0);
                cyl[2] = new SolidCylinder(RodSize, RodSize, cylinderLength,
                                           0.0, origin, dir);
                recompList.AddRange(cyl[2].Create3DElements());

                // Create the point string to capture support placement
                origin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder eh = _app.CreatePointStringElement(origin,
                           DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                recompList.Add(eh);

                // Set the support length
                supportLength = TotalLength;
                SetSupportLength(supportLength);
                SetTypeAndSymbology(ref recompList);
            }
            catch (System.Exception ex)
            {
            }

            return recompList;
        }

        public override void Setup()
        {
            try
            {
                if (SetPipeDiameter())
                {
                    // get the symbology and placement related feature definition properties
                    TotalLength = _bmECObject.Instance.GetPropertyValue("TOTAL_LENGTH").DoubleValue;
                    SupportDiameter = _bmECObject.Instance.GetPropertyValue("SUPPORT_DIAMETER").DoubleValue;
                    CheckForInvalidValue("SUPPORT_DIAMETER", pipeDiameter, pipeDiameter + 1);
                    BaseWidth = _bmECObject.Instance.GetPropertyValue("BASE_WIDTH").DoubleValue;
                    SpringDistance = _bmECObject.Instance.GetPropertyValue("SPRING_DISTANCE").DoubleValue;
                    SpringLength = _bmECObject.Instance.GetPropertyValue("SPRING_LENGTH").DoubleValue;
                    SpringWidth = _bmECObject.Instance.GetPropertyValue("SPRING_WIDTH").DoubleValue;
                    RodSize = _bmECObject.Instance.GetPropertyValue("ROD_DIAMETER").DoubleValue;
                    // The bounds for SPRING_DISTANCE and TOTAL_LENGTH come from SUPPORT_DIAMETER,
                    // ROD_DIAMETER and the spring values, so those must be read before these
                    // checks.
                    CheckForInvalidValue("SPRING_DISTANCE", SupportDiameter / 2.0, SupportDiameter / 2.0 + RodSize);
                    CheckForInvalidValue("TOTAL_LENGTH", SpringDistance + SpringLength, SpringDistance + SpringLength + 2 * RodSize);
                    CheckForZeroValue("ROD_DIAMETER", 1);
                    CheckForZeroValue("SPRING_WIDTH", 1);
                    CheckForZeroValue("BASE_WIDTH", 1.0);
                    CheckForZeroValue("SPRING_LENGTH", 1.0);
                    // The pad fills the gap between the support and pipe diameters. For example,
                    // 4.5 - 4 gives 0.5.
                    PadThickness = SupportDiameter - pipeDiameter;
                }
            }

            catch (Exception ex)
            {
            }
        }

    }
}
