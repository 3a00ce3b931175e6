/*
 * Builds a U-bolt style support as a list of drawing elements: a half-turn torus arch around the
 * pipe, four short rods, two small square plates, a base plate and two vertical plates.
 * Create3DElements first calls Setup, which reads the plate and bolt dimensions from the
 * instance's properties and derives the arch radii and rod diameter from the pipe diameter. It
 * then places each primitive by a location and a direction vector, asks the primitive for its
 * elements and appends them in order. At the end it adds a point-string element, records the
 * support length and applies type and symbology to the whole list. Both methods swallow any
 * exception, so the caller may receive a partial or empty list.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class AngledUBolt : Supports
    {
        /// <summary>
        /// Setup fills all of these. SecondaryRadius and UBoltRadius are half of UBOLT_DIAMETER,
        /// RodDiameter is the full bolt diameter, and PrimaryRadius is the pipe radius plus
        /// SecondaryRadius. VerticalPlateLength already has the plate thickness subtracted.
        /// </summary>
        protected double BasePlateWidth, BasePlateLength, VerticalPlateWidth, VerticalPlateLength, Thickness, UBoltRadius, VerticalPlateThickness, PrimaryRadius, SecondaryRadius, RodDiameter;
        public AngledUBolt()
        {
            // _app is used to start the gathered element and to build the point-string element
            // below.
            _app = new BMApplication();
        }
        public override List<ElementHolder> Create3DElements()
        {

            List<ElementHolder> elementList = new List<ElementHolder>();
            try
            {
                // Setup must run first because every dimension used below comes from it. If
                // SetPipeDiameter fails, the fields keep their earlier values, which are zero on a
                // fresh instance.
                Setup();
                _app.CreateGatheredElement();
                DPoint3d location = DPoint3d.Zero;
                DVector3d vector = DVector3d.Zero, ellipseNormal = DVector3d.Zero;

                // The support point lies on the pipe surface at the bottom of the y axis, one pipe
                // radius below the origin.
                location = DPoint3d.FromXYZ(0.0, -pipeDiameter * 0.5, 0);
                SetSupportPoint(location);
                location = DPoint3d.FromXYZ(0, 0, PrimaryRadius);
                vector = DVector3d.FromXYZ(0, -1, 0);
                ellipseNormal = DVector3d.FromXYZ(0, 0, 1);
                // location is left at (0, 0, PrimaryRadius) after this call and is reused as the
                // base of the first rod.
                Torus archCircle = new Torus(PrimaryRadius, SecondaryRadius, -Angle.PI, location, vector, ellipseNormal);
                elementList.AddRange(archCircle.Create3DElements());

                SolidCylinder[] TopVerticalCylinder = new SolidCylinder[4];
                vector = DVector3d.FromXYZ(0, 1, 0);
                // The first two rods each run pipeDiameter/2 along +Y, one at z = +PrimaryRadius
                // and one at z = -PrimaryRadius.
                TopVerticalCylinder[0] = new SolidCylinder(RodDiameter, RodDiameter, pipeDiameter * 0.5, 0, location, vector);
                elementList.AddRange(TopVerticalCylinder[0].Create3DElements());
                location = DPoint3d.FromXYZ(0, 0, -PrimaryRadius);
                TopVerticalCylinder[1] = new SolidCylinder(RodDiameter, RodDiameter, pipeDiameter * 0.5, 0, location, vector);
                elementList.AddRange(TopVerticalCylinder[1].Create3DElements());

                // The x start of minus half the plate side (0.75 × RodDiameter) centres a plate of
                // side 1.5 × RodDiameter on x = 0 as it extends along +X. The plate sits 1.5 ×
                // Thickness beyond the pipe radius in y.
                location = DPoint3d.FromXYZ(-RodDiameter*1.50*0.5, (pipeDiameter * 0.5) + (Thickness*1.5), PrimaryRadius);
                vector = DVector3d.FromXYZ(1, 0, 0);
                Plate[] TopVerticalPlate = new Plate[2];
                TopVerticalPlate[0] = new Plate(RodDiameter*1.50, Thickness, RodDiameter * 1.50, 0, location, vector);
                elementList.AddRange(TopVerticalPlate[0].Create3DElements());
                location = DPoint3d.FromXYZ(-RodDiameter * 1.50 * 0.5, (pipeDiameter * 0.5) + (Thickness * 1.5), -PrimaryRadius);
                TopVerticalPlate[1] = new Plate(RodDiameter * 1.50, Thickness, RodDiameter * 1.50, 0, location, vector);
                elementList.AddRange(TopVerticalPlate[1].Create3DElements());

                vector = DVector3d.FromXYZ(0, 1, 0);
                 // The second pair of rods starts at 2 × Thickness past the pipe radius, beyond
                 // the small plates, at the same two z positions as the first pair.
                 location = DPoint3d.FromXYZ(0, (pipeDiameter * 0.5) + (Thickness * 2.0), PrimaryRadius);
                TopVerticalCylinder[2] = new SolidCylinder(RodDiameter, RodDiameter, pipeDiameter * 0.5, 0, location, vector);
                elementList.AddRange(TopVerticalCylinder[2].Create3DElements());
                location = DPoint3d.FromXYZ(0, (pipeDiameter * 0.5) + (Thickness * 2.0), -PrimaryRadius);
                TopVerticalCylinder[3] = new SolidCylinder(RodDiameter, RodDiameter, pipeDiameter * 0.5, 0, location, vector);
                elementList.AddRange(TopVerticalCylinder[3].Create3DElements());

                // The base plate is centred in x by starting at -BasePlateLength/2. Its z position
                // puts it half a thickness past the lower end of the vertical plate.
                location = DPoint3d.FromXYZ(-BasePlateLength * 0.5, ((pipeDiameter) + Thickness) * 0.5, -((VerticalPlateLength + Thickness * 0.5)));
                DVector3d plateOrientation = DVector3d.Zero;
                plateOrientation = DVector3d.FromXYZ(1, 0, 0);
                Plate basePlate = new Plate(BasePlateLength, BasePlateWidth, Thickness,0, location, plateOrientation);
                elementList.AddRange(basePlate.Create3DElements());

                location = DPoint3d.FromXYZ(0, (pipeDiameter + VerticalPlateThickness)* 0.5, -VerticalPlateLength);
               plateOrientation = DVector3d.FromXYZ(0,0,1);

               double driftOffFromPrimaryCircle = (pipeDiameter * 0.5) + (RodDiameter * 0.5) + (RodDiameter * 0.75);
               double extraOffSet = driftOffFromPrimaryCircle * .10;
               driftOffFromPrimaryCircle += extraOffSet;
               Plate verticalplate = new Plate(VerticalPlateLength + driftOffFromPrimaryCircle, VerticalPlateThickness, VerticalPlateWidth, 0, location, plateOrientation);
               elementList.AddRange(verticalplate.Create3DElements());
                double widthADJustmentfactor = 0.0;
               double verticalplateOffset = VerticalPlateWidth + VerticalPlateThickness;
                if(verticalplateOffset > pipeDiameter){
                widthADJustmentfactor = (verticalplateOffset - pipeDiameter)/2;
                    location = DPoint3d.FromXYZ((VerticalPlateWidth + VerticalPlateThickness)/2, pipeDiameter + widthADJustmentfactor,location.z);
                }else{
                    widthADJustmentfactor = (pipeDiameter-verticalplateOffset)/2;
                    location = DPoint3d.FromXYZ((VerticalPlateWidth + VerticalPlateThickness)/2, pipeDiameter -widthADJustmentfactor,location.z);
                }

               // This plate swaps roles with the first vertical plate: its breadth is width plus
               // thickness and its height is one thickness.
               Plate verticalPlateToCreateGap = new Plate(VerticalPlateLength + driftOffFromPrimaryCircle, verticalplateOffset, VerticalPlateThickness, 0, location, plateOrientation);

               elementList.AddRange(verticalPlateToCreateGap.Create3DElements());

                location = DPoint3d.FromXYZ(0, 0, 0);
                // The point-string element is placed at the origin with directions -X and +Z.
                ElementHolder pointString = _app.CreatePointStringElement(location, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elementList.Add(pointString);
                // The recorded support length is VerticalPlateLength, which is the property value
                // minus the plate thickness.
                supportLength = VerticalPlateLength;
                SetSupportLength(supportLength);
                // Symbology is applied after every element has been collected, so it covers the
                // point string too.
                SetTypeAndSymbology(ref elementList);
            }
            catch (Exception)
            {
            }
            return elementList;
        }

        public override void Setup()
        {
            try
            {
                // Properties are read only when SetPipeDiameter reports success, because
                // PrimaryRadius depends on pipeDiameter.
                if (SetPipeDiameter())
                {
                    Thickness = _bmECObject.Instance.GetPropertyValue("PLATE_THICKNESS").DoubleValue;
                    BasePlateWidth = _bmECObject.Instance.GetPropertyValue("BASE_PLATE_WIDTH").DoubleValue;
                    BasePlateLength = _bmECObject.Instance.GetPropertyValue("BASE_PLATE_LENGTH").DoubleValue;
                    VerticalPlateWidth = _bmECObject.Instance.GetPropertyValue("VERTICAL_PLATE_WIDTH").DoubleValue;
                    VerticalPlateLength = _bmECObject.Instance.GetPropertyValue("VERTICAL_PLATE_LENGTH").DoubleValue - Thickness;
                    UBoltRadius = _bmECObject.Instance.GetPropertyValue("UBOLT_DIAMETER").DoubleValue / 2;
                    VerticalPlateThickness = Thickness;
                    SecondaryRadius = UBoltRadius;
                    // For example, pipe 100 and UBOLT_DIAMETER 12 give SecondaryRadius 6,
                    // PrimaryRadius 56 and RodDiameter 12.
                    PrimaryRadius = (pipeDiameter * 0.5) + SecondaryRadius;
                    RodDiameter = (SecondaryRadius * 2);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
