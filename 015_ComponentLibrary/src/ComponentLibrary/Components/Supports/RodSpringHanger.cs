/*
 * Builds a rod hanger from a pad plate around the pipe, a vertical rod that runs from under the
 * pad down to the total length, and a cylinder hanging below the rod's end, then adds a placement
 * point string, the support point, the support length and the symbology. Setup reads the sizes
 * from the EC instance, runs the value checks and derives the pad thickness from the support and
 * pipe diameters. Create3DElements calls Setup first and then places the pieces top to bottom
 * along -Z, with the pipe centre at the origin.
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
    public class RodSpringHanger : Supports
    {
        /// <summary>
        /// Depth from the pipe centre to the bottom end of the rod, where the lower cylinder
        /// begins.
        /// </summary>
        protected double TotalLength;
        protected double SupportDiameter;
        protected double BaseWidth;                     //  support base allow hanger rod in supports
        protected double TopHeight;
        protected double TopDiameter;
        protected double RodSize;                       //  diameter of rod cylinder
        protected double PadThickness;                  //  cap plate Thickness     
        protected double PrimaryRadius;
        protected double SecondaryRadius;
        protected double RodDiameter;
    
	    public RodSpringHanger ()
	    {
            _app = new BMApplication ();
	    }

        override public System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> recompList = new List<ElementHolder>();
            try
            {
                // Setup must come first, because all sizes, including the derived PadThickness,
                // are set there.
                Setup();
                _app.CreateGatheredElement();
                DPoint3d origin = DPoint3d.Zero;
                DVector3d dirX = DVector3d.Zero;
                // The pad starts a quarter of BaseWidth toward -X, runs along +X and sweeps 2π
                // around the pipe radius.
                origin = DPoint3d.FromXYZ(-this.BaseWidth * 0.25, 0.0, 0.0);
                dirX = DVector3d.FromXYZ(1, 0, 0);

                // top Plate and flange creation
                PadPlate padP = new PadPlate(BaseWidth, pipeDiameter * 0.5, PadThickness, origin,
                                                  dirX, 2 * Math.PI);
                recompList.AddRange(padP.Create3DElements());

                // Set up coordinates of Supports.
                origin = DPoint3d.FromXYZ(0.0, 0.0, -(pipeDiameter * 0.5));
                // The support point is the pipe's bottom, half a pipe diameter below the centre.
                SetSupportPoint(origin);

                // cylinder above bottom threaded rod
                origin = DPoint3d.FromXYZ(0, 0, -(pipeDiameter * 0.5 + PadThickness));
                SolidCylinder[] cyl = new SolidCylinder[2];
                DVector3d dir = DVector3d.FromXYZ(0, 0, -1);
                // The rod starts under the pad, and its length makes it end exactly at
                // -TotalLength. For example, with pipeDiameter 4, PadThickness 0.5 and TotalLength
                // 20, it starts at -2.5, is 17.5 long and ends at -20.
                cyl[0] = new SolidCylinder(RodSize, RodSize,
                                           TotalLength - (pipeDiameter * 0.5 + PadThickness),
                                           0.0, origin, dir);
                recompList.AddRange(cyl[0].Create3DElements());

                origin = DPoint3d.FromXYZ(0, 0, -TotalLength);
                // The lower cylinder starts where the rod ends and extends TopHeight further down.
                cyl[1] = new SolidCylinder(TopDiameter, TopDiameter, TopHeight,
                                           0.0, origin, dir);
                recompList.AddRange(cyl[1].Create3DElements());

                // Create the point string to capture support placement
                origin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder eh = _app.CreatePointStringElement(origin,
                           DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                recompList.Add(eh);

                // Set the support length
                supportLength = TotalLength + TopHeight;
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
                    BaseWidth = _bmECObject.Instance.GetPropertyValue("BASE_WIDTH").DoubleValue;
                    RodSize = _bmECObject.Instance.GetPropertyValue("ROD_DIAMETER").DoubleValue;
                    SupportDiameter = _bmECObject.Instance.GetPropertyValue("SUPPORT_DIAMETER").DoubleValue;
                    // Each check receives bounds computed from values read earlier, so the reads
                    // must stay ahead of the checks that use them.
                    CheckForInvalidValue("SUPPORT_DIAMETER", pipeDiameter, pipeDiameter + 1);
                    CheckForZeroValue("ROD_DIAMETER", 1);
                    TopDiameter = _bmECObject.Instance.GetPropertyValue("TOP_DIAMETER").DoubleValue;
                    TopHeight = _bmECObject.Instance.GetPropertyValue("TOP_HEIGHT").DoubleValue;
                    TotalLength = _bmECObject.Instance.GetPropertyValue("TOTAL_LENGTH").DoubleValue;
                    // The pad fills the gap between the support and pipe diameters. For example,
                    // 4.5 - 4 gives 0.5. It must be computed before the TOTAL_LENGTH check, whose
                    // bounds use it.
                    PadThickness = SupportDiameter - pipeDiameter;
                    CheckForInvalidValue("TOTAL_LENGTH", SupportDiameter, SupportDiameter + PadThickness + 1);
                    CheckForZeroValue("TOP_DIAMETER", 1);
                    CheckForZeroValue("TOP_HEIGHT", 1);
                    CheckForZeroValue("BASE_WIDTH", 1);

                }
            }

            catch (Exception ex)
            {
            }
        }

    }
}
