/*
 * A pipe elbow under its own class name. It adds no fields or overrides, so all setup and geometry
 * come from PipeElbow.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class GenericBend : PipeElbow
    {
        public GenericBend()
        {

        }
    }
}
