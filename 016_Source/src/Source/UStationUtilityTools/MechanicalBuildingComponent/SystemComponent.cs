using System.Collections.Generic;


using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    /// Provides information about a component that is connected to a
    /// network along with the information about the other components 
    /// to which it is connected
    /// </summary>
    public class SystemComponent
        {
        IBMECObject _component;
        /// <summary>
        /// A plain count, not checked against how many connections the lists hold.
        /// </summary>
        int _numEnds;
        List<IBMECObject> _connectedComponentList;
        List<int> _connectedComponentEndNumberList;
        List<double> _connectedSizeList;
        List<double> _connectedFlowRateList;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SystemComponent()
            {
            // All four lists are created here and have no setters, so they are never null and
            // callers fill them in place.
            _connectedComponentList = new List<IBMECObject>();
            _connectedComponentEndNumberList = new List<int> ();
            _connectedSizeList = new List<double> ();
            _connectedFlowRateList = new List<double> ();
            }

        /// <see cref="Component"/>
        public IBMECObject Component
            {
            get { return _component; }
            set { _component = value; }
            }

        /// <see cref="NumEnds"/>
        public int NumEnds
            {
            get { return _numEnds; }
            set { _numEnds = value; }
            }

        /// <see cref="ConnectedComponents"/>
        public List<IBMECObject> ConnectedComponents
            {
            // Returns the live list, not a copy, so additions by the caller change this component.
            get { return _connectedComponentList; }
            }

        /// <see cref="ConnectedComponentsEndNumber"/>
        public List<int> ConnectedComponentsEndNumber
            {
            get { return _connectedComponentEndNumberList; }
            }

        /// <see cref="ConnectedSizes"/>
        public List<double> ConnectedSizes
            {
            get { return _connectedSizeList; }
            }

        /// <see cref="ConnectedFlowRates"/>
        public List<double> ConnectedFlowRates
            {
            get { return _connectedFlowRateList; }
            }
        }
    }
