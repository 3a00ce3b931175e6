/*
 * Builds a tray elbow that bends about the y axis. Its geometry also depends on tray depth, an
 * elbow type string and wall thickness. Setup places the ports a tangent length short of the
 * face-to-center values, then writes the full values back into _mainLength and _runLength. As a
 * result, Create3DElements gives TrayBendInside the full lengths while the ports sit at the
 * reduced ones.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public class InsideElbowTray : TwoPortTrayComponent
    {
        protected double angle = 0;
        protected double radius = 0;
        protected string trayElbowType;
        protected double webThickness;
        protected DVector3d axis = DVector3d.FromXYZ(0, 0, 0);

        public InsideElbowTray() { }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            Setup();
            // Half the height, not the width, is added to a radius above .001, so RADIUS 100 with
            // height 80 gives 90; a smaller radius gives 0.
            double radiusCenter = radius > .001 ? radius + mainPort.Height / 2 : 0;
            TrayBendInside bend = new TrayBendInside(mainPort.Width, mainPort.Height, angle, radiusCenter, _mainLength, _runLength, trayElbowType, webThickness);

            List<ElementHolder> tmpList = bend.Create3DElements();
            if (tmpList != null)
            {
                foreach (ElementHolder geom in tmpList)
                {
                    geom.SetGraphicsType(BMdGraphicsType.Solid, false);
                }
                elements.AddRange(tmpList);
            }

            tmpList = bend.CreateCenterLineElements();
            if (tmpList != null)
            {
                foreach (ElementHolder geom in tmpList)
                {
                    geom.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }
                elements.AddRange(tmpList);
            }

            DVector3d xVect = DVector3d.FromXYZ(1, 0, 0);
            DPoint3d origin = DPoint3d.FromXYZ(0, 0, -mainPort.Height / 2);
            elements = app.TranslateElement(elements, xVect, origin);
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1,
                            BMSymbolBasisType.ComponentType, _bmECObject);

            return elements;
        }

        public override void Setup()
        {

            base.Setup();  
            double faceToCenterMain = _bmECObject.GetDoubleValue("FACE_TO_CENTER_MAIN");
            double faceToCenterRun = _bmECObject.GetDoubleValue("FACE_TO_CENTER_RUN");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            radius = _bmECObject.GetDoubleValue("RADIUS");
            double depth = _bmECObject.GetDoubleValue("DEPTH");
            trayElbowType = _bmECObject.GetStringValue("TYPE");
            webThickness = _bmECObject.GetDoubleValue("WALL_THICKNESS");


            // A run value under .001 counts as unset and copies the main value.
            if (faceToCenterRun < .001)
            {
                faceToCenterRun = faceToCenterMain;
            }

            axis = DVector3d.FromXYZ(0, -1, 0);
            // tangLength = tan(angle/2) * depth/2: for a 90 degree elbow 100 deep, tan 45 = 1
            // gives 50, so ports sit 50 short of each face-to-center value.
            double tangLength = Math.Tan(Angle.DegreesToRadians(angle / 2)) * depth / 2;
            // Ports must be placed before the next two lines overwrite the leg lengths that this
            // call stored.
            portInitializationSetup(faceToCenterMain - tangLength, faceToCenterRun - tangLength, angle, axis);

            // The full face-to-center lengths are restored here for the bend geometry built in
            // Create3DElements.
            _mainLength = faceToCenterMain;
            _runLength = faceToCenterRun;
            PlacementPoint pPt = new PlacementPoint(DPoint3d.FromXYZ(faceToCenterMain, 0, 0));
            pPt.IsPort = false;
            _placementPoints.Add(pPt);
        }
    }
}
