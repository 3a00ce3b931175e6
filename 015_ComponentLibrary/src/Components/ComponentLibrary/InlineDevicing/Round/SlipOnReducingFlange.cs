using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Implements the class for Slip on type reducing flages.
    /// </summary>
    public class ReducingSlipOnFlange : SlipOnFlanges
        {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReducingSlipOnFlange()
            {
            }
        }
    }
