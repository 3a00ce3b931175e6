/*
 * Defines a piping component whose constructor creates two fluid ports; its three protected
 * diameter and length fields are only declared here and stay at zero until other code assigns
 * them.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;
    public class Olet:PipingComponent
    {
        #region Constructor / Destructor
        protected double mainDiameter;
        protected double runDiameter;
        protected double compLength;
        /// <summary>
        /// Constructor.
        /// </summary>
        public Olet()
        {

            _ports.Add(new Components.FluidPort());
            _ports.Add(new Components.FluidPort());
        }
        #endregion

    }
}
