using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Components.NonGraphical
{
    /// <summary>
    /// Entities of type NonGraphical can be described at the component model level as behaving as a piping or hvac component of infinitly small size.
    /// for instance a ISO qualified end of a branch pipe is defined to be infinitly small.  Fittings that attach to this ISO end, such as an elbow or a tee
    /// will work correctly since the implmentation of these inline components is largely driven by there basic placement intelligence driven by the ports of other
    /// adjacent elements.  To see this in action you can place a 45 tee, then a pipe with a default length and snap that 45 tee to the pipe.  You will get the expected intelligent placement and the tee will rotate to proper angle since it is driven at basic level by ports. building a database populated with NonGraphical.NonGraphical piping of various directions.
    /// Add a project space element to the database to prevent the automatic clean up of the NonGraphical.NonGraphical element. Select one of the built in starters.
    /// </summary> 
    public partial class NonGraphical : IBMechComponent
    {
        private ushort _discipline;
        private IBMECObject _bmECObject;
        private List<Port> _fluidPorts;
        private bool _initialized;
        private BMApplication _app;

        public NonGraphical()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();

        }
        public List<BMechEndData> EndDataCollection
        {
            // Each get returns a new empty list, so items added to it are lost.
            get
            {
                List<BMechEndData> list = new
               List<BMechEndData>();

                return list;
            }
        }

        public ushort Discipline
        {
            get
            {
                return this._discipline;
            }
            set
            {
                this._discipline = value;
            }
        }
        /// <summary>
        /// Create3DElements creates a application element for this component.
        /// Component as set up has no ports or port collection attached.  To have ports in the dataCollection a BMECObject 
        /// with a port to parse must be attached to the component port manager.
        /// </summary>
        /// <returns> List of ElementHolders</returns>
        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            this.Setup();
            ElementHolder application = _app.CreateApplicationElement(1);
            elementList.Add(application);
            return elementList;
        }

        public IBMECObject BMECObject
        {
            get
            {
                return _bmECObject;
            }
            set
            {
                _bmECObject = value;
            }
        }

        /// <summary>
        /// This starts empty and nothing in this class adds ports.
        /// </summary>
        public List<Port> Ports
        {
            get
            {
                return this._fluidPorts;
            }

        }
        public List<PlacementPoint> PlacementPoints
        {
            // Always null, not an empty list.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This only sets the flag; repeated calls have no further effect.
        /// </summary>
        public void Setup()
        {
            if (!this._initialized)
            {
                this._initialized = true;
            }
        }

        public bool IsFlowBreak()
        {
            return false;
        }

        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        public virtual bool Convert()
        {
            return false;
        }

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }
    }
}
