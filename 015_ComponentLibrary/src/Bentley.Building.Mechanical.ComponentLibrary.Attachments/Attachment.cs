/*
 * Draws the 3D symbol for a piping attachment and sizes every part from the instance's
 * NOMINAL_DIAMETER. Setup must run first, because it caches that diameter. Create3DElements then
 * builds one of two shapes. If the instance is a FLOW_ARROW, it builds an arrow made of a shaft
 * and a tapered tip, and writes the arrow's overall length back to the instance. Otherwise it
 * builds a ball-and-stick symbol with three arms. In both cases the finished elements are marked
 * as construction Body graphics and take their symbology from the equipment.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Attachments
{
    public class Attachment : PipingComponent
    {
        /// <summary>
        /// Cached by Setup. If Create3DElements runs before Setup, this stays 0 and every size
        /// derived from it becomes 0.
        /// </summary>
        private double nominalDia;

        public Attachment()
            : base()
        {
            return;
        }

        public override void Setup()
        {
            nominalDia = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
            return;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> attachmentElementList = new List<ElementHolder>();

            BMApplication app = new BMApplication();
            BMECApi api = BMECApi.Instance;

            // The class test picks the shape. Flow arrows get the shaft-and-tip arrow, and every
            // other instance gets the three-armed symbol.
            bool isArrow = api.InstanceDefinedAsClass(this._bmECObject.Instance, "FLOW_ARROW", true);
            if (isArrow)
            {
                // Worked example with nominalDia = 10: coneDia = 6, boxWidth = 8, elev = 10 - 3 =
                // 7 and length = 8. The shaft spans x = 0 to 7, and the tip spans x = 7 to 15.
                double coneDia = nominalDia * 0.6d;
                double boxWidth = nominalDia * 0.8d;
                double elev = nominalDia - coneDia * 0.5d;
                double length = boxWidth;
                // Stores the arrow's full extent along X, which is shaft plus tip (15 in the
                // example above), on the instance.
                _bmECObject.SetDoubleValue("LENGTH", elev + length);
                // Equal start and end diameters make the shaft a straight piece of constant width,
                // elev long, starting at the origin.
                DrawCone coneGeom = new DrawCone(DPoint3d.FromXYZ(0, 0, 0), coneDia, coneDia, elev, 0, BMdCursorDirection.Input);
                List<ElementHolder> l = coneGeom.Create3DElements();
                if(l != null)
                    attachmentElementList.AddRange(l);

                // Starts where the shaft ends, at x = elev, and narrows from boxWidth to 0 to form
                // the arrow tip.
                DrawCone boxGeom = new DrawCone(DPoint3d.FromXYZ(elev, 0, 0), boxWidth, 0, length, 0, BMdCursorDirection.Input);
                List<ElementHolder> m = boxGeom.Create3DElements();
                // A point string at the origin with direction -X and up +Z is added to the list in
                // both branches.
                ElementHolder pt = app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                if (pt != null)
                    attachmentElementList.Add(pt);
                if (m != null)
                    attachmentElementList.AddRange(m);
            }
            else
            {

                // Worked example with nominalDia = 12: sphereRadius = 2, and the upright arm
                // reaches z = 15 - 1 = 14, where the first ball is centred.
                double sphereRadius = nominalDia / 6d;
                ElementHolder sphereElement = app.CreateSphereElement((DPoint3d.FromXYZ(0, 0, nominalDia * 1.25d - sphereRadius * 0.5d)), sphereRadius);
                if (sphereElement != null)
                    attachmentElementList.Add(sphereElement);

                double tempLen = nominalDia * 1.25d - sphereRadius * 0.5d;
                // Each side arm keeps the upright arm's length (tempLen) and is swung 35 degrees
                // below the Y axis in the Y-Z plane. With tempLen = 14 this gives xLen ≈ 11.47 and
                // yLen ≈ -8.03, so the arms end at (0, ±11.47, -8.03).
                double negThirtyFive = Angle.DegreesToRadians(-35.0);
                double xLen = tempLen * Math.Cos(negThirtyFive);
                double yLen = tempLen * Math.Sin(negThirtyFive);
                ElementHolder lineElement = app.CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(0, 0, nominalDia * 1.25d - sphereRadius * 0.5d));
                if (lineElement != null)
                    attachmentElementList.Add(lineElement);

                lineElement = app.CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(0, xLen, yLen));
                if (lineElement != null)
                    attachmentElementList.Add(lineElement);

                sphereElement = app.CreateSphereElement((DPoint3d.FromXYZ(0, xLen, yLen)), sphereRadius);
                if (sphereElement != null)
                    attachmentElementList.Add(sphereElement);

                lineElement = app.CreateLineElement(DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(0, -xLen, yLen));
                if (lineElement != null)
                    attachmentElementList.Add(lineElement);

                sphereElement = app.CreateSphereElement((DPoint3d.FromXYZ(0, -xLen, yLen)), sphereRadius);
                if (sphereElement != null)
                    attachmentElementList.Add(sphereElement);

                ElementHolder pt = app.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                if (pt != null)
                    attachmentElementList.Add(pt);
            }

            // Runs over whichever branch's elements were collected, so both shapes get the same
            // construction flag and Body graphics type.
            foreach (ElementHolder el in attachmentElementList)
            {
                el.Construction = true;
                el.SetGraphicsType(BMdGraphicsType.Body, false);
            }

            // Symbology is applied to the whole list at once, taking its basis from the equipment.
            BaseGeometry.SetSymbologyForElementTypes(attachmentElementList, 0, -1, BMSymbolBasisType.ByEquipment, _bmECObject);

            return attachmentElementList;                       
        }

    }
}
