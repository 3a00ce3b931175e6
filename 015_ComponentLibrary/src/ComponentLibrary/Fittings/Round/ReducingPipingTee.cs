using Bentley.Geometry;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// this is stright tee with all with the same diameter 
    /// and the ports are all reducing (larger to smaller)
    /// </summary>
    public class ReducingPipingTee : PipingTee
    {
        #region Constructor / Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ReducingPipingTee()
        { } // ReducingPipingTee

        #endregion // Constructor / Destructor
    } // class ReducingPipingTee
} // namespace
