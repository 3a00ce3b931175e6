using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Symbol = Bentley.Building.Mechanical.Api.BMSymbolBasisType;

namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    /// <summary>
    /// Class for creating Tray Components
    /// </summary>
    public class TrayTeeUp : ThreePortTrayComponent
    {
        /// <summary>
        /// Fixed at 90 in Setup. Radius comes from the RADIUS property, and both go to
        /// DrawTrayTeeBase unchanged.
        /// </summary>
        protected double angle;
        protected double radius;

        /// <summary>
        ///Contructor 
        /// </summary>
        public TrayTeeUp()
        {
        }

        /// <summary>
        /// Override Function to create 3D graphic ( String of Primitive geo) for 
        /// drawing the Elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication app = new BMApplication();
            // Setup must run first, since it fills the lengths and port locations used below.
            Setup();

            BMApplication brich = new BMApplication();

            // The tray height serves as both wall widths and as the half-offsets below. A main
            // port is needed here, even though Setup skips a null one.
            double width = mainPort.Height;
            // Make the males coming in and going out of the component.
            DrawTrayTeeBase port0 = new DrawTrayTeeBase( width, width, 0, 
                _mainLength, _runLength, _branchLength - width / 2.0, //Length is distance from tip to center... for branch compensate for half of depth
                angle, radius );
            // The branch length passed in is shortened by half the width, whereas TrayTeeDown
            // lengthens it by the same amount.
            var elems = port0.Create3DElements();
            if ( elems != null )
            {
                // Make it opposite to the original run.
                DMatrix3d mat = DMatrix3d.Zero;
                DVector3d vecX = DVector3d.FromXYZ( 1, 0, 0 );
                DVector3d vecY = DVector3d.FromXYZ( 0, 0, 1 );
                DVector3d vecZ = DVector3d.FromXYZ( 0, -1, 0 ); // Flip.
                // Local Y maps to world +Z and local Z to world -Y. The profile stands in the XZ
                // plane with local +Y pointing up, the mirror of the matrix in TrayTeeDown.
                mat.InitColumns( ref vecX, ref vecY, ref vecZ );

                // Move to the side by half the width.
                DPoint3d pt = (DPoint3d.FromXYZ( 0, mainPort.Width / 2.0, 0 ));

                // Translate the points.
                elems = brich.TranslateElement( elems, mat, pt );
                elements.AddRange( elems );
            }
            // Second side wall from identical inputs. Only the sign of the Y offset separates the
            // two walls.
            DrawTrayTeeBase port1 = new DrawTrayTeeBase( width, width, 0, 
                _mainLength, _runLength, _branchLength - width / 2.0, //Length is distance from tip to center... for branch compensate for half of depth
                angle, radius );

            elems = port1.Create3DElements();
            if ( elems != null )
            {
                // Make it opposite to the original run.
                DMatrix3d mat = DMatrix3d.Zero;
                DVector3d vectorX = DVector3d.FromXYZ( 1, 0, 0 );
                DVector3d vectorY = DVector3d.FromXYZ( 0, 0, 1 );
                DVector3d vectorZ = DVector3d.FromXYZ( 0, -1, 0 ); // Flip.
                mat.InitColumns( ref vectorX, ref vectorY, ref vectorZ );

                // Move to the side by half the width.
                DPoint3d pt = (DPoint3d.FromXYZ( 0, -mainPort.Width / 2.0, 0 ));

                // Translate the points.
                elems = brich.TranslateElement( elems, mat, pt );
                elements.AddRange( elems );
            }

            var points = new List<DPoint3d>();
            // One floor plate spans the whole run from x 0 to _mainLength + _runLength, with no
            // gap, because the branch leaves upward. With 300 and 300 it is 600 long.
            points.Add( DPoint3d.FromXYZ( 0, -mainPort.Width/2.0, -mainPort.Height/2.0 ) );
            points.Add( DPoint3d.FromXYZ( 0, mainPort.Width/2.0, -mainPort.Height/2.0 ) );
            points.Add( DPoint3d.FromXYZ( _mainLength + _runLength, mainPort.Width/2.0, -mainPort.Height/2.0 ) );
            points.Add( DPoint3d.FromXYZ( _mainLength + _runLength, -mainPort.Width/2.0, -mainPort.Height/2.0 ) );
            var shape = brich.CreateShapeElement(points.ToArray(), 0);
            if ( shape != null)
                elements.Add(shape);

            // This runs before the centerlines are added, so only walls and the plate become
            // surfaces.
            foreach ( var elem in elements )
                elem.SetGraphicsType( BMdGraphicsType.kBMdGraphicsTypeSurface );

             //Set up centerline
            var centerLines = new List<ElementHolder>();

            //Main
            var cl1Start = new DPoint3d(0.00, 0.00, -mainPort.Height / 2.0);
            var cl1End = new DPoint3d(_mainLength + _runLength, 0.0, -mainPort.Height/2.0);

            var el = brich.CreateLineElement(cl1Start, cl1End);
            if (el != null)
                centerLines.Add(el);
            
            //Branch
            var cl2Start  = new DPoint3d(_mainLength + mainPort.Height / 2.0, 0, -mainPort.Height / 2.0);
            // Rises from the floor at -Height/2 to z = _branchLength, the same height the branch
            // port gets in Setup.
            var cl2End = new DPoint3d(_mainLength + mainPort.Height / 2.0, 0.0, _branchLength);

            el = brich.CreateLineElement(cl2Start, cl2End);
            if (el != null)
                centerLines.Add(el);

            if (centerLines != null)
            {
                foreach (var elem in centerLines)
                    elem.SetGraphicsType(BMdGraphicsType.kBMdGraphicsTypeLineCode);
                port1.MarkAsCenterline(centerLines);
                elements.AddRange(centerLines);
            }



            // End preps and symbology come after all geometry is collected so they cover every
            // element.
            CreateEndPreps();
            //Mark the elements as Visible SYmbology
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, Symbol.Profile, _bmECObject);
            

            //Return the Elements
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
            double depth = _bmECObject.GetDoubleValue("DEPTH");
            angle = 90;

            // A zero run or branch length falls back to the main face-to-center length, so only
            // FACE_TO_CENTER_MAIN must be set.
            if (faceToCenterRun == 0)
                faceToCenterRun = faceToCenterMain;

            if (faceToCenterBranch == 0)
                faceToCenterBranch = faceToCenterMain;

            _mainLength = faceToCenterMain;
            _runLength = faceToCenterRun;
            _branchLength = faceToCenterBranch;

            // define start point.
            DPoint3d start = DPoint3d.FromXYZ( _mainLength, 0, 0 );
            PlacementPoint pp = null;

            // Main Port
            if ( mainPort != null )
            {
                mainPort.Location = (DPoint3d)(DVector3d.FromXYZ( start.x - _mainLength, start.y, start.z ));
                mainPort.Direction = DVector3d.FromXYZ( -1, 0, 0 );
                mainPort.Orientation = DVector3d.FromXYZ( 0, 0, 1 );
                pp = new PlacementPoint( mainPort );
                pp.IsPort = true;
                _placementPoints.Add( pp );
            }

            // Run Port
            if ( runPort != null )
            {
                runPort.Location = (DPoint3d)(DVector3d.FromXYZ( start.x + _runLength, start.y, start.z ));
                runPort.Direction = DVector3d.FromXYZ( 1, 0, 0 );
                runPort.Orientation = DVector3d.FromXYZ( 0, 0, 1 );
                pp = new PlacementPoint( runPort );
                pp.IsPort = true;
                _placementPoints.Add( pp );
            }

            // Add Placement point
            if ( branchPort != null )
            {
                // The branch port sits directly above the center at +_branchLength, pointing +Z.
                // DEPTH does not shift it here, unlike in the downward tee.
                branchPort.Location = (DPoint3d)(DVector3d.FromXYZ( start.x, start.y, start.z + _branchLength ));
                branchPort.Direction = DVector3d.FromXYZ( 0, 0, 1 );
                branchPort.Orientation = DVector3d.FromXYZ( -1, 0, 0 );
                pp = new PlacementPoint( branchPort );
                pp.IsPort = true;
                _placementPoints.Add( pp );
            }

            // The center is added last as a non-port placement point, after any port points.
            pp = new PlacementPoint( start );
            pp.IsPort = false;
            _placementPoints.Add( pp );
        }
    }
}
