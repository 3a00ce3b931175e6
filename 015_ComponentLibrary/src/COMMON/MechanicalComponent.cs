/*
 * Abstract base for mechanical components that holds the EC object, ports, placement points, an
 * application handle and a discipline code, while derived classes supply geometry, drawing
 * symbols, labels, setup and port population. Its concrete helpers map component-local points to
 * world coordinates through the EC object's 3D transform, optionally scaling to UORs first, and
 * add centerline segments from ports wired to tap connections. BMECObject must be assigned before
 * either helper runs, because both read its transform or pass it to the API.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
        /// <summary>
        /// Base Mechanical Component implementation
        /// </summary>
        public abstract class BaseComponent : IBMechComponent
        {
            #region Protected Fields

            protected IBMECObject _bmECObject;
            protected List<Port> _ports;
            /// <summary>
            /// Not created here, so PlacementPoints returns null until a derived class assigns this
            /// list.
            /// </summary>
            protected List<PlacementPoint> _placementPoints;
            protected BMApplication _app;
            /// <summary>
            /// Piping subclasses copy this value into every BMechEndData they report.
            /// </summary>
            protected UInt16 _discipline;//Discipline for the component in order to be able to create elements accordingly

            #endregion
            #region Properties
            public abstract List<BMechEndData> EndDataCollection { get; }

            public abstract List<ElementHolder> Create3DElements();

            public abstract List<ElementHolder> CreateKeyPoints();

            public abstract List<ElementHolder> CreateDimensions();
            protected abstract void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings);

            protected abstract void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings);

            protected abstract void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings);

            public abstract DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings);

            /// <summary>
            /// Creates point and curve elements to label the component, using the given property as the label text.
            /// </summary>
            /// <param name="propertyName">Name of the property whose value will be used as the label text.</param>
            /// <returns>Point and curve elements for the annotation.</returns>
            public abstract List<ElementHolder> CreateLabel(string propertyName);

            public abstract void Setup();

            public abstract void PopulatePorts();

            /// <summary>
            /// Constructor
            /// </summary>
            public BaseComponent()
            {
                _app = new BMApplication();
                // The base constructor body runs before any derived constructor body, so
                // subclasses can add default ports to this list in their own constructors.
                _ports = new List<Port>();
            }
            /// <summary>
            /// Gets/Sets the discipline for the component
            /// </summary>
            public UInt16 Discipline { get { return _discipline; } set { _discipline = value; } }

            /// <summary>
            /// Gets/Sets the IBMECObject corresponding to the component
            /// </summary>
            public IBMECObject BMECObject{get{ return _bmECObject; } set { _bmECObject = value; }}

            /// <summary>
            /// Gets a collection of Ports for this component
            /// </summary>
            public List<Port> Ports { get { return _ports; } }

            /// <summary>
            /// Gets a collection of Placement Points for this Base Component
            /// </summary>
            public List<PlacementPoint> PlacementPoints { get { return _placementPoints; } }

            #endregion

            #region Public functions
            public virtual bool IsFlowBreak() => false;
            public virtual bool HasNonDisciplinePorts() => false;

            public virtual bool Convert() => true;

            /// <summary>
            /// Null means no traversal, and AddSegmentsForTapPortConnectionsToCenterlineTraversal
            /// returns at once when given null, so the default adds nothing.
            /// </summary>
            public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs) => null;

            public void AddSegmentsForTapPortConnectionsToCenterlineTraversal(CenterlineTraversal traversal, bool scaleToUORs)
            {
                // A null traversal is ignored rather than treated as an error.
                if (traversal == null)
                    return;

                // Each entry is cast to FluidPort as it is read from the port list.
                foreach (FluidPort fp in _ports)
                {
                    // A port is skipped when it has no connected port instance, no connected
                    // component, or a connected component without a Component.
                    IECInstance portInstance = BMECApi.Instance.GetConnectedPortInstance(fp.Instance);
                    if (portInstance == null)
                        continue;
                    BMECObject connectedComponent = BMECApi.Instance.GetConnectedComponent((Bentley.Building.Mechanical.Api.BMECObject)BMECObject, fp);
                    if (connectedComponent == null)
                        continue;
                    if (connectedComponent.Component == null)
                        continue;

                    // Only a TapConnection produces a segment, and every other kind of connected
                    // component is passed over.
                    TapConnection tc = connectedComponent.Component as TapConnection;
                    if (tc != null)
                    {
                        try
                        {
                            // The tap's reference point comes from three coordinate properties on
                            // its own instance.
                            IECInstance cs = tc.BMECObject.Instance;
                            DPoint3d referencePoint = DPoint3d.Zero;
                            referencePoint.x = cs["REFERENCE_POINT_X"].DoubleValue;
                            referencePoint.y = cs["REFERENCE_POINT_Y"].DoubleValue;
                            referencePoint.z = cs["REFERENCE_POINT_Z"].DoubleValue;
                            // The same flag scales the port location inside TransformPointWorld,
                            // so both segment ends are in the same units.
                            if (scaleToUORs)
                                referencePoint.ScaleInPlace(BMECInstanceManager.GetUORPerSub());

                            // The port location is local to this component and is transformed to
                            // world coordinates, while the tap reference point is used as stored.
                            DPoint3d portLocation = TransformPointWorld(fp.Location, scaleToUORs);

                            // One segment is added per tap-connected port, running from the port
                            // to the tap's reference point.
                            CenterlineTraversalSegment s = new CenterlineTraversalSegment(portLocation, referencePoint);                            
                            traversal.AddSegment(s);                           
                            }
                        catch
                        {
                            throw;
                        }
                    }
                }
            }

            /// <summary>
            /// Keeps the point in its stored units because no UOR scaling is applied.
            /// </summary>
            public Bentley.Geometry.DPoint3d TransformPointWorld(DPoint3d pt) => TransformPointWorld(pt, false);

            public Bentley.Geometry.DPoint3d TransformPointWorld(DPoint3d pt, bool scaleToUOR)
            {
                DTransform3d trans3d = this.BMECObject.Transform3d;
                DPoint3d localPoint = pt;
                // Scaling happens in local space before the transform, so the transform's
                // translation is not scaled. For example, local (1,0,0) with 1000 UORs per
                // sub-unit and a pure translation of (5,0,0) becomes (1000,0,0) and then
                // (1005,0,0).
                if (scaleToUOR)
                    localPoint.ScaleInPlace(BMECInstanceManager.GetUORPerSub());
                DPoint3d worldPoint = DPoint3d.Zero;
                // The transform writes its result into worldPoint through the ref argument.
                trans3d.Multiply(ref worldPoint, ref localPoint);
                return worldPoint;
            }
            #endregion
     
    }
}
