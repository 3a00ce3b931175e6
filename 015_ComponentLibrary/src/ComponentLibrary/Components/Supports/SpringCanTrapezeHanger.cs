/*
 * Builds a spring-can trapeze hanger: two channels placed side by side form a beam under the pipe,
 * a spring-can cylinder stands at each end of the beam, and a rod rises from each can. A placement
 * point string, the support point, the support length and the symbology are added afterwards.
 * Setup reads nine properties from the EC instance and fixes the beam thickness, the beam breadth
 * and the channel gap. Create3DElements calls Setup first, and every position is relative to the
 * pipe centre at the origin, with the beam running along Y and depths along -Z.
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
    public class SpringCanTrapezeHanger : Supports
    {
        /// <summary>
        /// Sizes read or fixed in Setup and used only by Create3DElements.
        /// </summary>
        protected double DistanceBetweenTwoCylinder;
        protected double DistanceFromPipeToCylinder;
        protected double CylinderHeight;
        protected double DistanceFromBeamToTopOfCylinder;
        protected double BeamHeight;
        protected double BeamThickness;
        protected double CylinderDiameter;
        protected double RodDiameter;
        protected double DistanceFromPipeToTopOfRod;
        protected double DistanceFromPipeToTopOfBeam;
        protected double BeamBreadth;
        protected double DistanceBetweenTwoChannel;
    
	    public SpringCanTrapezeHanger ()
	    {
            _app = new BMApplication ();
	    }

        override public System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> recompList = new List<ElementHolder>();
            try
            {
                Setup();
                _app.CreateGatheredElement();
                DPoint3d origin = DPoint3d.Zero;
                DVector3d dirX = DVector3d.Zero;
                // The channels span between the inner edges of the two cans. For example, with
                // DistanceBetweenTwoCylinder 24, DistanceFromPipeToCylinder 8 and CylinderDiameter
                // 4, the cans sit at y -16 and 8, and the channel runs from -14 to 6, a length of
                // 20. The z value is the beam's mid-height.
                origin = DPoint3d.FromXYZ(-(DistanceBetweenTwoChannel + BeamThickness) * 0.5, - (DistanceBetweenTwoCylinder - DistanceFromPipeToCylinder - CylinderDiameter * 0.5), -(this.DistanceFromPipeToTopOfBeam + BeamHeight * 0.5));
                dirX = DVector3d.FromXYZ(0, 1, 0);

                DVector3d rotationAxis = DVector3d.Zero;
                rotationAxis = DVector3d.FromXYZ(0, 0, 1);

                Channel[] chan = new Channel[2];
                // The two channels take opposite quarter-turn angles about Z.
                chan[0] = new Channel(DistanceBetweenTwoCylinder - CylinderDiameter, BeamHeight, BeamThickness, BeamBreadth, origin, dirX, rotationAxis, dirX, Math.PI * 0.5);
                recompList.AddRange(chan[0].Create3DElements());

                // The second channel is moved one gap plus one thickness along +X, so the pair is
                // symmetric about x = 0. For example, with the fixed values 0.3125 and 1, the
                // channels sit at x -0.65625 and +0.65625.
                origin = DPoint3d.FromXYZ(origin.x + DistanceBetweenTwoChannel + BeamThickness, origin.y, origin.z);
                chan[1] = new Channel(DistanceBetweenTwoCylinder - CylinderDiameter, BeamHeight, BeamThickness, BeamBreadth, origin, dirX, rotationAxis, dirX, -Math.PI * 0.5);
                recompList.AddRange(chan[1].Create3DElements());

                // cylinder above beam
                origin = DPoint3d.FromXYZ(0, -(DistanceBetweenTwoCylinder - DistanceFromPipeToCylinder), -((DistanceFromPipeToTopOfBeam - DistanceFromBeamToTopOfCylinder)));
                SolidCylinder[] cyl = new SolidCylinder[2];
                DVector3d dir = DVector3d.FromXYZ(0, 0, -1);
                cyl[0] = new SolidCylinder(CylinderDiameter, CylinderDiameter, 
                                           CylinderHeight, 0.0, origin, dir);
                recompList.AddRange(cyl[0].Create3DElements());

                origin = DPoint3d.FromXYZ(0, DistanceFromPipeToCylinder, -((DistanceFromPipeToTopOfBeam - DistanceFromBeamToTopOfCylinder)));
                dir = DVector3d.FromXYZ(0, 0, -1);
                cyl[1] = new SolidCylinder(CylinderDiameter, CylinderDiameter,
                                           CylinderHeight, 0.0, origin, dir);
                recompList.AddRange(cyl[1].Create3DElements());

                // Set up coordinates of Supports.
                origin = DPoint3d.FromXYZ(0.0, 0.0, -DistanceFromPipeToTopOfBeam);
                SetSupportPoint(origin);

                SolidCylinder[] cyl1 = new SolidCylinder[2];
                origin = DPoint3d.FromXYZ(0, -(DistanceBetweenTwoCylinder - DistanceFromPipeToCylinder), -((DistanceFromPipeToTopOfBeam - DistanceFromBeamToTopOfCylinder)));
                dir = DVector3d.FromXYZ(0, 0, 1);
                double height;
                // Each rod starts at its can's top and rises along +Z to
                // DistanceFromPipeToTopOfRod above the pipe centre. For example, with
                // PIPE_TO_BEAMTOP 10, BEAM_TO_CYLINDERTOP 6 and PIPE_TO_RODTOP 30, a rod starts at
                // -4, is 34 long and ends at 30.
                height = DistanceFromPipeToTopOfRod + DistanceFromPipeToTopOfBeam - DistanceFromBeamToTopOfCylinder;
                cyl1[0] = new SolidCylinder(RodDiameter, RodDiameter,
                                            height, 0.0, origin, dir);
                recompList.AddRange(cyl1[0].Create3DElements());

                origin = DPoint3d.FromXYZ(0, DistanceFromPipeToCylinder, -((DistanceFromPipeToTopOfBeam - DistanceFromBeamToTopOfCylinder)));
                dir = DVector3d.FromXYZ(0, 0, 1);
                cyl1[1] = new SolidCylinder(RodDiameter, RodDiameter,
                                            height, 0.0, origin, dir);
                recompList.AddRange(cyl1[1].Create3DElements());

                // Create the point string to capture support placement
                origin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder eh = _app.CreatePointStringElement(origin,
                           DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                recompList.Add(eh);

                // Set the support length
                supportLength = DistanceFromPipeToTopOfRod;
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
                    DistanceFromPipeToCylinder = _bmECObject.Instance.GetPropertyValue("PIPE_TO_CYLINDER").DoubleValue;
                    DistanceBetweenTwoCylinder = _bmECObject.Instance.GetPropertyValue("DISTANCE_BETWEEN_CYLINDER").DoubleValue;
                    CylinderHeight = _bmECObject.Instance.GetPropertyValue("CYLINDER_HEIGHT").DoubleValue;
                    DistanceFromBeamToTopOfCylinder = _bmECObject.Instance.GetPropertyValue("BEAM_TO_CYLINDERTOP").DoubleValue;
                    BeamHeight = _bmECObject.Instance.GetPropertyValue("BEAM_HEIGHT").DoubleValue;
                    CylinderDiameter = _bmECObject.Instance.GetPropertyValue("CYLINDER_DIAMETER").DoubleValue;
                    RodDiameter = _bmECObject.Instance.GetPropertyValue("ROD_DIAMETER").DoubleValue;
                    DistanceFromPipeToTopOfRod = _bmECObject.Instance.GetPropertyValue("PIPE_TO_RODTOP").DoubleValue;
                    DistanceFromPipeToTopOfBeam = _bmECObject.Instance.GetPropertyValue("PIPE_TO_BEAMTOP").DoubleValue;
                    // beam thickness would not be updated by user
                    BeamThickness = 1.0;
                    // The beam breadth is a quarter of the beam height, and the gap between the
                    // channels is a fixed value.
                    BeamBreadth = BeamHeight * 0.25;
                    DistanceBetweenTwoChannel = 0.3125;
                }
            }

            catch (Exception ex)
            {
            }
        }

    }
}
