/*
 * Draws a sweepolet from three parts: a cone along Z tapering from mainDiameter to runDiameter
 * over compLength, a half-ellipse at the origin, and a curved pad of thickness wallThickness. The
 * pad is built from lofted surfaces between four half-circle arcs. Create3DElements derives the
 * pad radius from mainDiameter on each call, so CreateInsulation only enlarges the diameters
 * before calling it. An exception ends drawing and returns whatever was added before it.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;

using Bentley.Building.Mechanical.ComponentLibrary.Equipment;


using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawSweepolet : DrawOlet
    {
        /// <summary>
        /// Pad radius; it stays zero until Create3DElements sets it from mainDiameter.
        /// </summary>
        double plateWidth;
        double wallThickness;
        public DrawSweepolet(double mainDiameter, double runDiameter, double compLength, double wallthickness)
        {
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.compLength = compLength;
            this.wallThickness = wallthickness;
            this.plateWidth = 0;
        }

        public override List<ElementHolder> Create3DElements()
        {

            List<ElementHolder> listElements = new List<ElementHolder>();
            try
            {
                // e.g. a mainDiameter of 80 gives 50, which is 10 beyond the cone's base radius of
                // 40.
                plateWidth = (mainDiameter / 2) * 1.25;

                DPoint3d posMain = DPoint3d.FromXYZ(0, 0, 0);
                DrawCone iOuterCylinder = new DrawCone(posMain, mainDiameter, runDiameter, compLength, 0.0, BMdCursorDirection.eCDZ);
                List<ElementHolder> listcone = iOuterCylinder.Create3DElements();
                if (listcone != null) listElements.AddRange(listcone);

                BMCursor cur = new BMCursor();
                DMatrix3d mat = DMatrix3d.Identity;
                DPoint3d position = cur.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDZ, 0);
                // Half ellipse (180 degrees) with semi-axes -compLength/2 and the base radius,
                // centred at the origin with identity orientation.
                ElementHolder cutplate = bmApp.CreateEllipticalElement(position, -compLength * 0.5, mainDiameter / 2, mat, 1, Angle.DegreesToRadians(180));

                if (cutplate != null)
                {
                    cutplate.SetGraphicsType(BMdGraphicsType.eByLevel, false);
                    listElements.Add(cutplate);

                }

                foreach (ElementHolder eholder in listElements)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eByLevel, false);
                }

                // Depth of the lower arc pair; the pad runs from y = 0 down to y = -wallThickness.
                double negwallThickness = -this.wallThickness;

                DPoint3d pa1 = DPoint3d.FromXYZ(0, 0, 0);
                DPoint3d pb1 = DPoint3d.FromXYZ(-plateWidth, 0, 0);
                DPoint3d pc1 = DPoint3d.FromXYZ(0, 0, -plateWidth);
                DPoint3d pd1 = DPoint3d.FromXYZ(plateWidth, 0, 0);
                DPoint3d pa2 = DPoint3d.FromXYZ(-plateWidth, 0, 0);
                DPoint3d pc2 = DPoint3d.FromXYZ(0, 0, plateWidth);
                DPoint3d pd2 = DPoint3d.FromXYZ(plateWidth, 0, 0);
                BMGatheredElement gat = bmApp.CreateGatheredElement();
                gat.Cursor.Initialize();
                gat.Cursor.Location = pa1;
                gat.Cursor.Rotate(BMdCursorDirection.eCDY, Angle.DegreesToRadians(90));
                // arc1 and arc2 are half circles of radius plateWidth in the y = 0 plane, passing
                // through (0,0,-plateWidth) and (0,0,plateWidth) respectively; they share end
                // points on the X axis, and the loft between them forms the top face.
                ElementHolder arc1 = bmApp.CreateArcElementByPoints(pb1, pc1, pd1);
                ElementHolder arc2 = bmApp.CreateArcElementByPoints(pa2, pc2, pd2);

                gat.AddLoftingSurface(arc1, arc2, BMdGraphicsType.eByLevel);

                DPoint3d pa3 = DPoint3d.FromXYZ(-plateWidth, negwallThickness, 0);

                DPoint3d pc3 = DPoint3d.FromXYZ(0, negwallThickness , -plateWidth);
                DPoint3d pd3 = DPoint3d.FromXYZ(plateWidth, negwallThickness , 0);

                DPoint3d pa4 = DPoint3d.FromXYZ(-plateWidth, negwallThickness , 0);
  

                DPoint3d pc4 = DPoint3d.FromXYZ(0, negwallThickness, plateWidth);
                DPoint3d pd4 = DPoint3d.FromXYZ(plateWidth, negwallThickness , 0);

                // The same two arcs moved down by wallThickness, lofted into the bottom face.
                ElementHolder arc3 = bmApp.CreateArcElementByPoints(pa3, pc3, pd3);
                ElementHolder arc4 = bmApp.CreateArcElementByPoints(pa4, pc4, pd4);

                gat.AddLoftingSurface(arc3, arc4, BMdGraphicsType.eByLevel);

                // These two lofts join each top arc to the arc beneath it, closing the sides of
                // the pad.
                gat.AddLoftingSurface(arc1, arc3, BMdGraphicsType.eByLevel);

                gat.AddLoftingSurface(arc2, arc4, BMdGraphicsType.eByLevel);
                // Added after the by-level loop, so its surfaces keep the by-level type passed to
                // each AddLoftingSurface.
                listElements.Add(gat.Create());
               
                

            }
            catch (Exception)
            {
            }
            return listElements;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> listElementHolder = new List<ElementHolder>();
            
            // Both diameters grow by twice the thickness in place, while compLength and
            // wallThickness stay unchanged; e.g. t = 5 turns 80 into 90, and the pad radius
            // becomes 56.25.
            mainDiameter = mainDiameter + (insulationThickness * 2);
            runDiameter = runDiameter + (insulationThickness * 2);

            listElementHolder = Create3DElements();

            if (listElementHolder != null)
            {
                foreach (ElementHolder eholder in listElementHolder)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eGap, false);
                }
            
            }
            // Reset after the insulation body is built; the flag belongs to the base class.
            drawInsulationFlag = false;

        return listElementHolder;

        }
    }
}
