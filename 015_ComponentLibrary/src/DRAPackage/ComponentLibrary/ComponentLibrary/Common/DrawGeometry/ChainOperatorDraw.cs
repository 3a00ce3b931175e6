/*
 * Builds two solids stacked along +Z from one diameter and one length, adds a point-string element
 * at the origin, and returns them all as element holders. The constructor only stores the two
 * sizes, and each Create3DElements call builds a fresh list.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ChainOperatorDraw
    {
        /// <summary>
        /// Assigned only inside Create3DElements, so it stays null until that method has run.
        /// </summary>
        protected BMApplication bmApp;

        protected double m_operatorDiameter;

        protected double m_operatorLength;

        public ChainOperatorDraw(double operatorDiameter, double operatorLength)
        {
            m_operatorDiameter = operatorDiameter;
            m_operatorLength = operatorLength;
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            try
            {
                DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);

                // The length is split 10/90. With m_operatorLength 100, the lower Cylindrical is
                // 90 long and the SolidCylinder, 10 long, is placed at z = 90.
                double heightofcone = m_operatorLength * 0.1;
                double yAxisheigthofcyclinder = m_operatorLength - heightofcone;

                Cylindrical cylinder = new Cylindrical(0, m_operatorDiameter, yAxisheigthofcyclinder, 0, startPoint, DVector3d.FromXYZ(0, 0, 1));

                // This solid passes the diameter in both of its first two slots, while the
                // Cylindrical above passes 0 and then the diameter.
                SolidCylinder cylinder2 = new SolidCylinder(m_operatorDiameter, m_operatorDiameter, heightofcone, 0, DPoint3d.FromXYZ(startPoint.x, startPoint.y, startPoint.z + yAxisheigthofcyclinder), DVector3d.FromXYZ(0, 0, 1));

                elementHolders.AddRange(cylinder.Create3DElements());
                elementHolders.AddRange(cylinder2.Create3DElements());


                bmApp = new BMApplication();
                ElementHolder elementHolder = bmApp.CreatePointStringElement(startPoint, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elementHolders.Add(elementHolder);

                foreach (var elementHolder2 in elementHolders)
                    elementHolder2.SetGraphicsType(BMdGraphicsType.Physical, false);               
            }
            catch (Exception)
            {
            }
            // An exception anywhere in the try block ends the building early, and the list is
            // returned as far as it got, so a caller may get a partial or empty list.
            return elementHolders;
        }
    }
}
