/*
 * Draws a four-way tray cross. Create3DElements runs Setup to read the face-to-center lengths and
 * radius and to lay out the ports. It then builds a DrawTrayCrossBase from the port widths, main
 * height, lengths and radius, and projects that drawer's first element through five frame points
 * into a gathered main body. Center lines from the same drawer follow. The whole list is then
 * moved by half the main port height in Z, after which end preps are created and port symbology is
 * applied.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;




namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public class TrayCross:FourPortTrayComponent
    {
        protected double angle;
        protected DVector3d axis;
        protected double radius;
        public TrayCross():base()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();
            // Setup runs on every call, so the port locations and the three lengths reflect the
            // current property values before drawing.
            Setup();
            Building.Mechanical.ComponentLibrary.Common.DrawGeometry.DrawTrayCrossBase trayCross = new ComponentLibrary.Common.DrawGeometry.DrawTrayCrossBase(mainPort.Width, branchPort.Width, mainPort.Height,
            _mainLength, _runLength, _branchLength,  radius);
            List<ElementHolder> outerBends = trayCross.Create3DElements();
            if (outerBends != null)
            {
                BMGatheredElement mainBody = app.CreateGatheredElement();
                DPoint3d[] trayFrames = new DPoint3d[5];

                // The first four frame points are the port locations raised by half the main port
                // height, and the last is the center raised by the full height. With main length
                // 300 and height 100, the main frame is (0,0,50) and the center is (300,0,100).
                trayFrames[0] = DPoint3d.FromXYZ(mainPort.Location.x,
                    mainPort.Location.y, mainPort.Location.z + mainPort.Height / 2);
                trayFrames[1] = DPoint3d.FromXYZ(runPort.Location.x,
                    runPort.Location.y, runPort.Location.z + mainPort.Height / 2);
                trayFrames[2] = DPoint3d.FromXYZ(branchPort.Location.x,
                    branchPort.Location.y, branchPort.Location.z + mainPort.Height / 2);
                trayFrames[3] = DPoint3d.FromXYZ(branchRunPort.Location.x,
                    branchRunPort.Location.y, branchRunPort.Location.z + mainPort.Height / 2);
                trayFrames[4] = DPoint3d.FromXYZ(mainPort.Location.x + _mainLength,
                    mainPort.Location.y, mainPort.Location.z + mainPort.Height);


                mainBody.AddProjectedSurfaceWithFaceRemoval(outerBends[0], trayFrames, BMdGraphicsType.Primary,
                    BMdComponentType.None, mainPort.Height, DPoint3d.FromXYZ(0, 0, 1));
                ElementHolder eh = mainBody.Create();
                if (eh != null)
                {
                    elements.Add(eh);
                }
            }
            // Only the main body is in the list at this point, so the center lines added below
            // keep their CenterLine type.
            foreach (ElementHolder element in elements)
            {
                element.SetGraphicsType(BMdGraphicsType.Primary, false);
            }
            List<ElementHolder> centerLines = trayCross.CreateCenterLineElements();
            if (centerLines != null)
            {
                foreach (ElementHolder element in centerLines)
                {
                    element.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }

                elements.AddRange(centerLines);
            }

            DVector3d adjustmentAxis = DVector3d.FromXYZ(1, 0, 0);
            // With a main port height of 100, this point is (0,0,-50).
            DPoint3d adjustmentPoint = DPoint3d.FromXYZ(0, 0, -(mainPort.Height / 2));
            elements = app.TranslateElement(elements, adjustmentAxis, adjustmentPoint);

            CreateEndPreps();

            Building.Mechanical.ComponentLibrary.Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Port, _bmECObject);

            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            double mainLength;
            double runLength;
            double branchLength;
            //Do the Getting of the Properties.
            mainLength = this._bmECObject.GetDoubleValue("FACE_TO_CENTER_MAIN");
            runLength = this._bmECObject.GetDoubleValue("FACE_TO_CENTER_RUN");
            branchLength = this._bmECObject.GetDoubleValue("FACE_TO_CENTER_BRANCH");
            radius = this._bmECObject.GetDoubleValue("RADIUS");
            // The angle is fixed at 90°, so the branch and branch-run ports lie at +90° and -90°
            // from the run.
            angle = 90;
            // A zero run or branch length falls back to the main length; for example, main 300 and
            // run 0 give run 300.
            if (runLength == 0)
            {
                runLength = mainLength;
            }
            if (branchLength == 0)
            {
                branchLength = mainLength;
            }
            portInitializationSetup(mainLength, runLength, branchLength, angle);
        }

    }
}
