using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Implements the class for WeldNeck type reducing type flanges.
    /// </summary>
    public class ReducingWeldneckFlange : Flanges
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReducingWeldneckFlange()
            {
            }
        }
    }
