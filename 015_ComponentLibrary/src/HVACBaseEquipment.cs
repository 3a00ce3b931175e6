using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// built-in component library for HVAC equipment example pump
    /// </summary>
    public abstract class HVACBaseEquipment : BaseEquipment
    {
        public HVACBaseEquipment()
        {
            this._app = new BMApplication();
            this._fluidPorts = new List<Port>();
            this._placementPoints = new List<PlacementPoint>();
        }

        /// <summary>
        /// builder is not aware of how ports are loaded or generated. Generation of the ports meta-data is delegated
        /// to the component if the user wants to inject additional code to load the need informations. 
        /// This is the base pump implementation for loading ports from MEPComponent-Stuff relationship
        /// 
        /// </summary>
        public void PopulatePorts()
        {
            try
            {
                // This is set when any relationship target goes to a port with ID 0. In that case
                // every port is then renumbered 1, 2, ... in list order.
                bool removeExistingPorts = false;

                // See if there are any post 08.11.00 ports laying around for us to use
                foreach (IECRelationshipInstance Rel in _bmECObject.Instance.GetRelationshipInstances())
                {
                    if (Rel.ClassDefinition.Name == "EQUIPMENT_HAS_PORT")
                    {
                        if (Rel.Target.ClassDefinition.Name.Equals("TAP_PORT")) // _taps are also ports, but will be processed by the _tap code.
                            continue;


                        foreach (Port myPort in _fluidPorts)
                        {
                            // A port matches when its ID is 0 or equals the target's
                            // PORT_SEQUENCE_NUMBER. The sequence number is read only when the ID
                            // is not zero.
                            if (myPort.ID == 0 ||
                                myPort.ID == Rel.Target["PORT_SEQUENCE_NUMBER"].IntValue)
                            {
                                // The PORT_ASSIGNED marker stops a port from taking a second
                                // target in the same pass, so the first unassigned match wins.
                                if (!myPort.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
                                {
                                    myPort.Instance = Rel.Target;
                                    myPort.Instance.ExtendedDataValueSetter["PORT_ASSIGNED"] = true;
                                    if (myPort.ID != 0)
                                    {
                                        break;
                                    }
                                    removeExistingPorts = true; // Mark this one for deletion; it's an old style port
                                    break;
                                }
                            }
                        }

                    }
                }

                int seqNo = 1;
                foreach (Port myPort in _fluidPorts)
                {
                    if (removeExistingPorts)
                    {
                        // The renumbering covers all ports, including those that matched by
                        // sequence number.
                        myPort.ID = seqNo++;
                    }

                    if (myPort.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))  // Clean up for subsequent updates
                        myPort.Instance.ExtendedData.Remove("PORT_ASSIGNED");
                }
            }
            catch (Exception ex)
            {
              string msg=  ex.Message;
                // The exception is rethrown with its original stack trace.
                throw;
            }
        }
    }
}
