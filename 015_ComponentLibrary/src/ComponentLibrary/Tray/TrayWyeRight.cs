/*
 * Builds the 3D geometry for a 45 degree tray wye with the same steps as the left-hand wye, but
 * with the height sign reversed throughout and a final half turn of the whole set about the x
 * axis. Setup passes 360 - 45 = 315 degrees to portInitializationSetup instead of 45.
 * Create3DElements then builds the plate from corners lowered below the ports, adds centerlines,
 * offsets everything upward by half the height, and applies end preps and symbology. Only after
 * that does it rotate the list.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

using Symbol = Bentley.Building.Mechanical.Api.BMSymbolBasisType;


namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    /// <summary>
    /// Class for creating Tray Components
    /// </summary>
    public class TrayWyeRight : ThreePortTrayComponent
    {
        // Member Variables
        protected double angle;
        protected double radius;

        /// <summary>
        ///Contructor 
        /// </summary>
        public TrayWyeRight()
        {
        }

        /// <summary>
        /// Override Function to create 3D graphic ( String of Primitive geo) for 
        /// drawing the Elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list on each call keeps earlier geometry from being carried over.
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();
            // Setup has to come first because the lengths, angle and radius below are set there.
            Setup();

            // The third argument is the negated height, where the left-hand wye passes the
            // positive height.
            DrawTrayTeeBase mainRun = new DrawTrayTeeBase( mainPort.Width, branchPort.Width, -mainPort.Height, 
                _mainLength, _runLength, _branchLength, angle, radius);

            var elems = mainRun.Create3DElements();
            if (elems != null)
            {
                var plate = app.CreateGatheredElement();
                var pts = new DPoint3d[4];

                // The corners are lowered rather than raised; with height 4, the port corners are
                // at z - 2 and the fourth corner is at z - 4.
                pts[0] = DPoint3d.FromXYZ(mainPort.Location.x, mainPort.Location.y,
                    mainPort.Location.z - mainPort.Height/2.0);
                pts[1] = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y,
                    runPort.Location.z - mainPort.Height/2.0);
                // The branch corner takes the negated y of the branch port, which is its mirror
                // image across y = 0.
                pts[2] = DPoint3d.FromXYZ(branchPort.Location.x, -branchPort.Location.y,
                    branchPort.Location.z - mainPort.Height/2.0);
                pts[3] = DPoint3d.FromXYZ(mainPort.Location.x + _mainLength, mainPort.Location.y,
                     mainPort.Location.z - mainPort.Height);

                // The signed projection height is negative while the direction stays (0, 0, 1),
                // which is the reverse of the left-hand wye's positive height.
                plate.AddProjectedSurfaceWithFaceRemoval
                    (elems[0],
                     pts, BMdGraphicsType.kBMdGraphicsTypeSurface,
                     BMdComponentType.kBMdComponentTypeBase,
                     -mainPort.Height,
                     DPoint3d.FromXYZ(0, 0, 1));
               
                var el = plate.Create();
                if (el != null)
                    elements.Add(el);
            }

            // This runs before the centerlines are added, so they keep the line-code type set just
            // below.
            foreach (var elem in elements)
                elem.SetGraphicsType(BMdGraphicsType.kBMdGraphicsTypeSurface);

            //Run
            var elems1 = mainRun.CreateCenterLineElements();
            if (elems1 != null)
            {
                foreach (var elem in elems1)
                    elem.SetGraphicsType(BMdGraphicsType.kBMdGraphicsTypeLineCode);
                elements.AddRange(elems1);
            }

            //Move to [0,0,mainPort.Height/2][ST point]
            DVector3d vec = DVector3d.FromXYZ(1, 0, 0);
            // The offset is +Height/2, the opposite of the left-hand wye; with height 4 it is (0,
            // 0, 2).
            DPoint3d pt = (DPoint3d.FromXYZ(0, 0, mainPort.Height / 2));
            //Translate
            elements = app.TranslateElement(elements, vec, pt);
            //Add End Preps
            CreateEndPreps();
            //Mark the elements as Visible SYmbology
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Symbol.Profile, _bmECObject);

            //Additional Move to get the mould on the right side
            DMatrix3d mat = DMatrix3d.Zero;
            // These columns form a half turn about the x axis, mapping (x, y, z) to (x, -y, -z); a
            // point at y = 2, z = 3 ends at y = -2, z = -3.
            DVector3d vectorX = DVector3d.FromXYZ(1, 0, 0);
            DVector3d vectorY = DVector3d.FromXYZ(0, -1, 0);
            DVector3d vectorZ = DVector3d.FromXYZ(0, 0, -1);
            
            mat.InitColumns(ref vectorX, ref vectorY, ref vectorZ);
            
            // The zero offset means this step only rotates and does not shift the elements.
            pt = DPoint3d.Zero;
            // The rotation is applied after symbology is set, to the list as it stands, and the
            // result replaces elements before it is returned.
            elements = app.TranslateElement(elements, mat, pt);
            return elements;
        }

        /// <summary>
        /// Set up the Component for Drawing depending on the Properties of the Component
        /// </summary>
        public override void Setup()
        {
            // Call the base setup routine.
            base.Setup();

            // Setup start point.
            double faceToCenterMain = _bmECObject.GetDoubleValue("FACE_TO_CENTER_MAIN");
            double faceToCenterRun = _bmECObject.GetDoubleValue("FACE_TO_CENTER_RUN");
            double faceToCenterBranch = _bmECObject.GetDoubleValue("FACE_TO_CENTER_BRANCH");
            radius = _bmECObject.GetDoubleValue("RADIUS");
            // The angle is fixed at 45 degrees, but Setup sends the complement to 360 below.
            angle = 45;

            // A zero run or branch length defaults to the main face-to-center value.
            if (faceToCenterRun == 0)
                faceToCenterRun = faceToCenterMain;

            if (faceToCenterBranch == 0)
                faceToCenterBranch = faceToCenterMain;

            // This passes 360 - 45 = 315 degrees, where the left-hand wye passes 45.
            portInitializationSetup(faceToCenterMain, faceToCenterRun, faceToCenterBranch,
                360 - angle);
        }
    }

}
