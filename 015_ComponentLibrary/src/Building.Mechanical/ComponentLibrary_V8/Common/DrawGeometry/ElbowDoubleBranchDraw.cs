/*
 * Builds the solid and centerline geometry of an elbow that splits into two radius bends, one
 * swept by the given angle and one by its negative, both starting at the origin. Create3DElements
 * sweeps each bend from a reset cursor and writes each bend's end point into its branch port. It
 * then trims the combined body with two cutting tools and calls CreateCenterlines, which reads
 * those port locations back to draw one arc per branch. CreateInsulation temporarily widens all
 * three port diameters and reruns Create3DElements, so the three methods share the port objects as
 * mutable state.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ElbowDoubleBranchDraw
    {
        protected double m_branch1Length; //distance from the center of the main to the beginning of the centerline of the first branch
        /// <summary>
        /// This only reflects the bend end after Create3DElements has run, because that method
        /// writes the cursor position into the port.
        /// </summary>
        public DPoint3d Branch1PortLocation
        {
            get { return m_branch1Port.Location; }
        }

        protected double m_branch2Length; //distance from the center of the main to the beginning of the centerline of the second branch
        public DPoint3d Branch2PortLocation
        {
            get { return m_branch2Port.Location; }
        }
        protected double m_mainLength;
        /// <summary>
        /// Sweep of each bend: branch 1 bends by this value and branch 2 by its negative, and
        /// CreateCenterlines treats it as degrees.
        /// </summary>
        protected double m_angle;
        protected FluidPort m_mainPort;
        protected FluidPort m_branch1Port;
        protected FluidPort m_branch2Port;

        public ElbowDoubleBranchDraw(double branch1Length,
                                        double branch2Length,
                                        double mainLength,
                                        double angle,
                                        FluidPort mainPort,
                                        FluidPort branch1Port,
                                        FluidPort branch2Port)
        {
            m_branch1Length = branch1Length;
            m_branch2Length = branch2Length;

            m_mainLength = mainLength;
            m_angle = angle;

            m_mainPort = mainPort;
            m_branch1Port = branch1Port;
            m_branch2Port = branch2Port;
        }

        /// <summary>
        /// Any exception is swallowed, so the caller gets whatever was gathered so far, possibly an
        /// empty list, and the branch port locations may already have been moved.
        /// </summary>
        public List<ElementHolder> Create3DElements()
        {
            BMApplication app = new BMApplication();
            List<ElementHolder> components = new List<ElementHolder>();
            try
            {
                DPoint3d lineStart = DPoint3d.FromXYZ(0, 0, 0);
                BMechEndData endData = new BMechEndData();
                endData.Width = m_mainPort.Diameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.Round;

                BMGatheredElement gatherElement = app.CreateGatheredElement();

                //Create the branch1 components
                endData.Width = m_branch1Port.Diameter;
                endData.Depth = endData.Width;
                endData.Shape = BMdEndShape.Round;

                // Set the position and orientation guides for the central line
                gatherElement.Cursor.Initialize();
                // Each bend starts from a freshly initialized cursor at the origin, so the second
                // branch does not continue from where the first one ended.
                gatherElement.Cursor.Rotate(BMdCursorDirection.West, Angle.DegreesToRadians(0));
                gatherElement.Cursor.Location = lineStart;

                
                gatherElement.AddRadiusBend(endData, m_branch1Length, m_angle, DPoint3d.FromXYZ(0, 1, 0),
                                                    BMdComponentType.Equipment, BMdGraphicsType.Equipment);
                gatherElement.SaveBodySet(gatherElement.Cursor.Location, (short)BMSave.Normal);
                // The cursor now sits at the bend's far end, and storing it here is what
                // CreateCenterlines later uses as the arc end point.
                m_branch1Port.Location = gatherElement.Cursor.Location;

                //Create the branch2 components
                endData.Width = m_branch2Port.Diameter;
                endData.Depth = endData.Width;
                gatherElement.Cursor.Initialize();
                gatherElement.Cursor.Rotate(BMdCursorDirection.West, Angle.DegreesToRadians(0));
                gatherElement.Cursor.Location = lineStart;

                gatherElement.AddRadiusBend(endData, m_branch2Length, -m_angle, DPoint3d.FromXYZ(0, 1, 0),
                                                    BMdComponentType.Equipment, BMdGraphicsType.Equipment);
                gatherElement.SaveBodySet(gatherElement.Cursor.Location, (short)BMSave.Normal);
                m_branch2Port.Location = gatherElement.Cursor.Location;
                
                //Set the location guides for solid creation
                endData.Width = m_mainPort.Diameter - 0.001;
                endData.Depth = endData.Width - 0.001;
                endData.Shape = BMdEndShape.Round;

                //Create the main body and save the body-set and cutting tool-set if cuttingToolSet exists
                gatherElement.Cursor.Initialize();

                // Create the elbow component to cut the branch1 area
                gatherElement.Cursor.Location = DPoint3d.Zero;
                gatherElement.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Equipment, BMdComponentType.FlangeNut, m_mainLength);
                // The first tool is placed a quarter diameter up Z, so a main diameter of 0.2 puts
                // it at z = 0.05, while the second tool sits at 0.1 + 0.05 = 0.15.
                gatherElement.SaveCuttingToolSet(DPoint3d.FromXYZ(0, 0, 0.5 * m_mainPort.Diameter / 2), (short)BMSave.Normal);

                //Create the elbow component to cut and the branch2 area
                gatherElement.Cursor.Initialize();
                gatherElement.Cursor.Location = DPoint3d.Zero;
                gatherElement.AddSurface(endData, endData, DPoint3d.FromXYZ(0, 0, 0),
                                            BMdGraphicsType.Equipment, BMdComponentType.FlangeNut, m_mainLength);
                gatherElement.SaveCuttingToolSet(DPoint3d.FromXYZ(0, 0, m_mainPort.Diameter / 2 + 0.5 * m_mainPort.Diameter / 2), (short)BMSave.Normal);

                
                BMFlangeUnionType updateType = BMFlangeUnionType.FlangeFlange;
                                
                //Here we consider that Branch1 should stay
                DPoint3d branch1Point = DPoint3d.FromXYZ(lineStart.X, lineStart.Y - 0.5 * m_branch1Port.Diameter, lineStart.Z);
                // The keep point lies half a branch 1 diameter along negative Y from the origin,
                // so the subset on that side of the cutting tools is the one retained.
                gatherElement.SetCuttingToolSubsetKeepPoint(branch1Point, (short)updateType);
                gatherElement.SaveBodySet(lineStart, (short)BMSave.Normal);

                components.Add(gatherElement.Create());

                //Create Branch Centerlines
                components.AddRange(CreateCenterlines());
            }
            catch (Exception)
            {
            }
            return components;
        }

        public List<ElementHolder> CreateCenterlines()
        {
            // Create Lateral
            List<ElementHolder> centerlines = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            //Branch1Centerline
            double angleRadianX = Angle.DegreesToRadians(-m_angle/2);

            // This relies on Create3DElements having set the branch port locations first;
            // otherwise the arc ends at whatever location the port already holds.
            double tempZ = m_branch1Port.Location.z;
            DPoint3d tempPoint = m_mainPort.Location;
            // The arc's middle point comes from the branch port height: for m_angle 90 and a port
            // z of 1, the half angle is -45 degrees, giving an X shift of about -0.707 and a Z of
            // 1 - 0.707 ≈ 0.293.
            tempPoint.X += tempZ * Math.Sin(angleRadianX);
            tempPoint.Z = tempZ - tempZ * Math.Cos(angleRadianX);

            ElementHolder centerline;
            // This draws a three-point arc from the main port through the computed point to the
            // branch port, and a null result is skipped rather than added.
            centerline = app.CreateArcElementByPoints(m_mainPort.Location, tempPoint, m_branch1Port.Location);
            if (centerline != null)
            {
                centerline.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(centerline);
            }
            
            //Branch2Centerline
            angleRadianX = Angle.DegreesToRadians(m_angle/2);

            // Same construction with the positive half angle, which mirrors the middle point's X
            // shift for the second branch.
            tempZ = m_branch2Port.Location.z;
            tempPoint = m_mainPort.Location;
            tempPoint.X += tempZ * Math.Sin(angleRadianX);
            tempPoint.Z = tempZ - tempZ * Math.Cos(angleRadianX);

            
            centerline = app.CreateArcElementByPoints(m_mainPort.Location, tempPoint, m_branch2Port.Location);
            if (centerline != null)
            {
                centerline.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(centerline);
            }

            return centerlines;
        }

        public List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> insulation = new List<ElementHolder>();

            // Each port is widened by twice the thickness, so a 0.1 diameter with 0.025 insulation
            // becomes 0.15 while Create3DElements runs.
            m_mainPort.Diameter += 2 * insulationThickness;
            m_branch1Port.Diameter += 2 * insulationThickness;
            m_branch2Port.Diameter += 2 * insulationThickness;
            
            insulation.AddRange(Create3DElements());

            // The same amount is subtracted to put the shared ports back to their sizes for later
            // calls.
            m_mainPort.Diameter -= 2 * insulationThickness;
            m_branch1Port.Diameter -= 2 * insulationThickness;
            m_branch2Port.Diameter -= 2 * insulationThickness;

            if (insulation != null)
            {
                // Every returned element, including the centerlines that Create3DElements
                // appended, is reclassified as insulation.
                foreach (ElementHolder ehole in insulation)
                    ehole.SetGraphicsType(BMdGraphicsType.Insulation);
            }

            return insulation;
        }
    }
}
