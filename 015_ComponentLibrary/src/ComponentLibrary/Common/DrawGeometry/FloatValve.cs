/*
 * Builds a float valve from a chain of cylinders along the main port, a float rod with a ball on
 * its end, and a branch cylinder pointing along -Z. The constructor splits the component length
 * into fixed fractions stored in fields, and Create3DElements lays the pieces out along x by
 * adding those fields up. CreateInsulation widens the main diameter and reruns Create3DElements,
 * whose shapes are then relabelled as Insulation.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using OPM = Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Float valve component draw geometry .
    /// </summary>
    public class FloatValveDraw : ValveDraw
    {
        #region private fields
        /// <summary>
        /// Section lengths are fractions of compLength set once in the constructor; for compLength
        /// 1000 they are 300, 120 and 60.
        /// </summary>
        private double middeljointLength;
        private double jointlength;
        private double midCylinderlength;
        #endregion

        // Additional Float Valve Length variables
        private double floatRodDia;
        /// <summary>
        /// Rod length and ball diameter come straight from the constructor; the rod diameter is set
        /// to jointlength.
        /// </summary>
        private double floatRodLength;
        private double floatBallDia;
        /// <summary>
        /// Full component length, kept because mainLength and runLength hold only fractions of it;
        /// the branch cylinder is sized from it.
        /// </summary>
        private double compeLength;

        /// <summary>
        /// No base constructor arguments are passed, so this sets mainPort, mainLength and
        /// runLength itself; the 0.1, 0.6 and 0.3 fractions for mainLength, runLength and the
        /// middle joint add up to the whole length, e.g. 100, 600 and 300 for 1000.
        /// </summary>
        public FloatValveDraw(FluidPort mainPort, double compLength, double RodLenght, double BallDia)
        {
            compeLength = compLength;
            this.mainPort = new FluidPort(mainPort);
            this.mainLength = compLength * 0.1;
            this.runLength = compLength * 0.6;
            middeljointLength = compLength * 0.3;
            jointlength = middeljointLength * 0.4;
            midCylinderlength = middeljointLength * 0.2;
            floatRodDia = jointlength;
            floatRodLength = RodLenght;
            floatBallDia = BallDia;
        }

        /// <summary>
        /// Creates float valve element
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            try
            {
                // Only mainOffset is refreshed here; runOffset is read below as it stands on the
                // instance.
                mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                DPoint3d center = DPoint3d.FromXYZ(mainOffset, 0, 0);
                // The inlet length is negated, -(mainLength - mainOffset), which is -95 for
                // mainLength 100 and offset 5.
                Cylindrical FloatValve = new Cylindrical(mainPort.Diameter, mainPort.Diameter, -(mainLength - mainOffset), DPoint3d.FromXYZ(0, 0, 0), center, mainPort.Direction);
                List<ElementHolder> floatValveElement = FloatValve.Create3DElements();
                if (floatValveElement != null)
                    elementsList.AddRange(floatValveElement);
                DPoint3d point = DPoint3d.FromXYZ(mainLength + jointlength, 0, 0);
                // Joint rings are solid cylinders 1.5 times the main diameter, each jointlength
                // long; the first sits at mainLength + jointlength, 220 for compLength 1000.
                SolidCylinder jointValue = new SolidCylinder(mainPort.Diameter * 1.5, mainPort.Diameter * 1.5, jointlength, DPoint3d.FromXYZ(0, 0, 0), point, mainPort.Direction);
                List<ElementHolder> jointValveElement = jointValue.Create3DElements();
                if (jointValveElement != null)
                    elementsList.AddRange(jointValveElement);
                // The narrower mid cylinder sits at 100 + 120 + 60 = 280 in that example, and the
                // second joint ring at mainLength + middeljointLength = 400.
                DPoint3d midvalue = DPoint3d.FromXYZ(mainLength + jointlength + midCylinderlength, 0, 0);
                Cylindrical midvalveValue = new Cylindrical(mainPort.Diameter, mainPort.Diameter, midCylinderlength, DPoint3d.FromXYZ(0, 0, 0), midvalue, mainPort.Direction);
                List<ElementHolder> midvalueElements = midvalveValue.Create3DElements();
                if (midvalueElements != null)
                    elementsList.AddRange(midvalueElements);
                DPoint3d jointpoint = DPoint3d.FromXYZ(mainLength + middeljointLength, 0, 0);
                SolidCylinder midjointValue = new SolidCylinder(mainPort.Diameter * 1.5, mainPort.Diameter * 1.5, jointlength, DPoint3d.FromXYZ(0, 0, 0), jointpoint, mainPort.Direction);
                List<ElementHolder> midjointValveElement = midjointValue.Create3DElements();
                if (midjointValveElement != null)
                    elementsList.AddRange(midjointValveElement);
                // The rod starts at the far end of the run section less runOffset, 100 + 300 + 600
                // = 1000 when runOffset is 0.
                DPoint3d floatRodPoint = DPoint3d.FromXYZ(mainLength + middeljointLength + runLength - runOffset, 0, 0);
                BMGatheredElement floatRodData = bmApp.CreateGatheredElement();

                BMechEndData endata = new BMechEndData();
                floatRodData.Cursor.Initialize();
                floatRodData.Cursor.Location = floatRodPoint;
                // A circular end profile with width and depth both equal to floatRodDia is swept
                // for floatRodLength to make the rod.
                endata.Width = floatRodDia;
                endata.Depth = endata.Width;
                endata.Shape = BMdEndShape.Circular;
                floatRodData.AddSurface(endata, endata, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Fabrication, BMdComponentType.Fabrication, floatRodLength);
                elementsList.Add(floatRodData.Create());


                // The ball is centred one rod length past the rod start, with radius half of
                // floatBallDia.
                DPoint3d floatBallPoint = DPoint3d.FromXYZ(mainLength + middeljointLength + runLength - runOffset + floatRodLength, 0, 0);
                ElementHolder floatBallData = bmApp.CreateSphereElement(floatBallPoint, floatBallDia / 2);
                elementsList.Add(floatBallData);
                DPoint3d middeljointvalue = DPoint3d.FromXYZ(mainLength + middeljointLength + runLength, 0, 0);
                SolidCylinder middlevalveValue = new SolidCylinder(mainPort.Diameter , mainPort.Diameter ,runLength, DPoint3d.FromXYZ(0, 0, 0), middeljointvalue, mainPort.Direction);
                List<ElementHolder> middlevalueElements = middlevalveValue.Create3DElements();
                if (middlevalueElements != null)
                    elementsList.AddRange(middlevalueElements);

                // The branch has 0.7 of the main diameter and sits at half the component length
                // plus its own radius; compLength 1000 and diameter 100 give a 70 wide branch at x
                // = 535, running compLength / 2 - runOffset along -Z.
                double offset = compeLength / 2; 
                double originX= compeLength / 2+((mainPort.Diameter *0.7)/2);
                double diameter = mainPort.Diameter * 0.7;

                DPoint3d Spherecenter = DPoint3d.FromXYZ(originX, 0, 0);
                DVector3d uDir = new DVector3d(0, 0, -1);

                Cylindrical Sphere = new Cylindrical(diameter, diameter, offset- runOffset, DPoint3d.FromXYZ(0, 0, 0), Spherecenter, uDir);

                List<ElementHolder> SphereList = Sphere.Create3DElements();
                if (SphereList != null)
                    elementsList.AddRange(SphereList);

                // All shapes are marked Fabrication; CreateInsulation relabels them afterwards.
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Fabrication);
             }
            catch (System.Exception)
            {
                
            }
            // Exceptions are swallowed, so a failure part way returns a partial list.
            return elementsList;
        }

        /// <summary>
        /// Create3DElements here never reads insulationThickness, so insulation differs from the
        /// body only through the widened main diameter; rod, ball and section lengths stay as
        /// constructed, and the wider diameter remains on mainPort after the call.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            mainPort.Diameter = mainPort.Diameter + 2 * insulationThickness;
            this.insulationThickness = insulationThickness;
            elementsList.AddRange(Create3DElements());
            if (elementsList != null)
            {
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Insulation);
            }
            this.insulationThickness = 0;
            return elementsList;
        }
    }
}
