using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.Components {
	/// <summary>
	/// Provides an interface for mechanical components that have joint item attached 
	/// to them.
	/// </summary>
    public interface IJointScript {
		/// <summary>
		/// Read/Write access to the first component a joint/seal is being inserted between
		/// </summary>
        IBMECObject ComponentA { get; set;  }

		/// <summary>
		/// Read/Write access to the second component a joint/seal is being inserted between
		/// </summary>
        IBMECObject ComponentB { get; set; }

		/// <summary>
		/// Read/Write access to the first component's port which is supporting the joint
		/// </summary>
        Port PortA { get; set; }

		/// <summary>
		/// Read/Write access to the second component's port which is supporting the joint
		/// </summary>
        Port PortB { get; set; }

		/// <summary>
		/// Read/Write access to the seal instance that is being inserted between
		/// the two mechanical components
		/// </summary>
        IECInstance Seal { get; set; }

		/// <summary>
		/// Determines if the named bolt class is available within the part catalog associated
		/// with the wafer or bolt
		/// </summary>
		/// <param name="boltClassName">name of the class to search for within the system catalog</param>
        [return:MarshalAs(UnmanagedType.U1)]
            bool IsBoltWafered(string boltClassName);

		/// <summary>
		/// Fetches the associated jointed parts names
		/// </summary>
		/// <returns></returns>
        List<string> GetAssociatedJointItemNames();

		/// <summary>
		/// Commences the insertion work of determining joint placement location, which joint to 
		/// utilize, what size, length, and climb it requires
		/// </summary>
		void ExecuteScript();

        /// <summary>
        /// Results come back as ECInstances rather than elements; by the summary above, joint
        /// choice, size and length are determined in ExecuteScript, so read these after it runs.
        /// </summary>
        List<IECInstance> GetResults();

		/// <summary>
		/// Calculates the bolt length needed to fit the two components together using joint provided
		/// internally within this mechanical part.
		/// </summary>
		/// <param name="boltClassName">name of the class to use to determine the bolt length</param>
		/// <returns></returns>
    	double CalculateBoltLength(string boltClassName);
    }
}
