/*
 * Computes a component's center vertex point from its ports and a transform.
 */
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.ECObjects.Instance;

 namespace Bentley.Building.Mechanical.Components {
    public interface IVertexHandler {
        DPoint3d ComputeCenterVertex (List<Port> ports, DTransform3d transform);
    }
}
