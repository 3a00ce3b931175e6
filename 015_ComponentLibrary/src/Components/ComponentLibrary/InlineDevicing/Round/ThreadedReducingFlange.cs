using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Implements the class for Threaded reduceing type flanges.
    /// </summary>
    public class ReducingThreadedFlange : Flanges
        {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReducingThreadedFlange()
            {
            }
        }
    }
