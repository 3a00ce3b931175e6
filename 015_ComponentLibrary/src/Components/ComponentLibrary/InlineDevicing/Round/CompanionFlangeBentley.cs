/*
 * Declares a companion flange that adds nothing to Flanges, so all of its behavior comes from that
 * base class.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
    {
    /// <summary>
    /// Class used for companion flanges.
    /// </summary>
    public class CompanionFlange : Flanges
        {
        public CompanionFlange()
            : base()
            {
            }
        }
    }
