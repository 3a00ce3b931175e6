/*
 * Builds a needle valve by inheriting everything from GateValve, so its geometry and setup are the
 * same.
 */
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
    {
    public class NeedleValve : GateValve
        {
        public NeedleValve ()
            {
            }
        }
    }
