/*
 * Models a flexible hose whose shape follows an assigned path element rather than a stored length.
 * Assigning PathElement moves the path into the component's frame and writes its measured length
 * to LENGTH. It also places the main port at the path start and the run port at the path end.
 * Create3DElements then builds the hose along that same path between those ports, adds insulation
 * and end preparations, and applies symbology. Without a path nothing is drawn.
 */
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	/// <summary>
	/// Class to model a flexible hose
	/// </summary>
	public class FlexibleHose : TwoPortPipingComponent, Bentley.Building.Mechanical.Components.IFlexible
	{
		/// <summary>
		/// Path geometry the hose follows. It stays null until PathElement is set, and
		/// Create3DElements draws nothing while it is null.
		/// </summary>
		private ElementHolder pathElement;

		/// <summary>
		/// Default Constructor for FlexibleHose Class
		/// </summary>
		public FlexibleHose(){}

		/// <summary>
		/// Property to get/set path element
		/// </summary>
		public virtual ElementHolder PathElement
		{
			get
			{
				return pathElement;
			}

			set
			{
                if (pathElement != null)
                {
                    pathElement = null;
                }

                pathElement = value;
                if (pathElement != null)
                {
                    // The application object is created only when a path is given, and it is
                    // disposed at the end of this block.
                    using (BMApplication app = new BMApplication())
                    {
                        // The transform is stored on the component first and then applied to the
                        // path, so the port positions read below and the later drawing both use
                        // the path in that frame.
                        _bmECObject.Transform3d = app.TransformFromPath(pathElement);

                        pathElement.Transform(_bmECObject.Transform3d, true);

                        // LENGTH is overwritten from the measured path, so the hose length always
                        // tracks its path rather than a user value.
                        _bmECObject.SetDoubleValue("LENGTH", app.getPathLength(pathElement));

                        DPoint3d startPoint = (DPoint3d)DVector3d.FromXYZ(0,0,0);
                        DVector3d startDirection = DVector3d.FromXYZ(0,0,0);
                        DPoint3d endPoint = DPoint3d.FromXYZ(0,0,0);
                        DVector3d endDirection = DVector3d.FromXYZ(0,0,0);

                        // Fills the four locals with the B-spline's end points and tangents. The
                        // zero values above only give the ref arguments a starting value.
                        app.GetBSplineEndOrientations(ref startPoint, ref startDirection,ref endPoint,ref endDirection, pathElement);

                        // The main port sits at the path start and the run port at its end, both
                        // oriented to +Z. For example, a path from (0,0,0) to (1000,0,0) puts
                        // runPort at (1000,0,0), with the end tangent as its direction.
                        mainPort.Location = startPoint;
                        mainPort.Direction = startDirection;
                        mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1.0);

                        runPort.Location = endPoint;
                        runPort.Direction = endDirection;
                        runPort.Orientation = DVector3d.FromXYZ(0, 0, 1.0);
                    }
                }
			}
		}

        public override void Setup()
        {
            base.Setup();
        }

        /// <summary>
        /// Create3DElements function for FlexibleHose
        /// </summary>
        /// <returns>List of Element holders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Returns null rather than an empty list when no path has been assigned.
            if (pathElement == null)
                return null;

            elements = new List<ElementHolder>();
            try
            {
                Setup();
                DrawFlexibleHose elem = new DrawFlexibleHose(pathElement, mainPort, runPort);
                List<ElementHolder> tempElems = elem.Create3DElements();

                if (tempElems != null)
                    elements.AddRange(tempElems);

                // Insulation is added only when the thickness exceeds 0.001, so a zero or tiny
                // thickness yields the hose body alone.
                if (insulationThickness > 0.001)
                {
                    tempElems = elem.CreateInsulation(insulationThickness);

                    if (tempElems != null)
                        elements.AddRange(tempElems);
                }

                CreateEndPreps();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySymbology, _bmECObject);
            }
            catch (System.Exception ex)
            {
                // Any failure is caught here, and the elements built up to that point are
                // returned.
                string errorMessage = ex.Message;
            }
            return elements;
        }
    }
}
