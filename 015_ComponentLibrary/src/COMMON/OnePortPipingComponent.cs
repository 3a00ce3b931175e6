using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    /// <summary>
    /// Base Mechanical One Port Piping Component implementation.
    /// 
    /// Note: The local X-axis of the component's placement coordinate system must point down the 
    /// length of the piping.
    /// </summary>
	public abstract class OnePortPipingComponent : PipingComponent
	{
		#region Protected Fields
		protected double _mainLength = 0;
		#endregion

		protected FluidPort mainPort = null;

		/// <summary>
		/// The constructor adds one FluidPort so _ports is never empty. PopulatePorts later binds
		/// that port to a port relationship.
		/// </summary>
		public OnePortPipingComponent()
		{
            //Add atleast one port in to the collection by default
			_ports.Add(new FluidPort());
		}

        //Invokes the base-class method followed by calling a method to handle end-preps specific logic
        public override void Setup()
        {
            // base.Setup must run first because it numbers the ports and creates _placementPoints,
            // which portsinitialization appends to.
            base.Setup();
            // mainPort stays null if the lookup finds nothing or returns a non-FluidPort, and port
            // placement is then skipped.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
        }

		protected void portInitializationSetup()
		{
			portsinitialization();
		}

		protected void portInitializationSetup(double mainLength)
		{
			_mainLength = mainLength;
			portInitializationSetup();
		}

		protected void portsinitialization()
		{
			if (mainPort != null)
			{
				BMEndPrepHelper.GetEngagementLength(mainPort);

				// The port sits at the local origin facing -X, because the piping runs along +X.
				mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);

				mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);

				mainPort.Location = (DPoint3d)DVector3d.Zero;
                       
				PlacementPoint dummyPlacement = new PlacementPoint(mainPort);
				dummyPlacement.IsPort = true;
				_placementPoints.Add(dummyPlacement);
			}
			// Length adjustment runs even when mainPort is null.
			LengthAdjustment();
        }       
	}
}
