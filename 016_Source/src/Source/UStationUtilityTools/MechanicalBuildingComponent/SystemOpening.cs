using System.Linq;


using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
	/// Provides class containing component and control point assembly.  Control points are 
	/// relative locations and sizes from a mechanical component.
    /// </summary>
    public class SystemOpening
        {
        /// <summary>
        /// Both fields stay at their defaults, a null component and control point 0, until set; the
        /// constructor does nothing.
        /// </summary>
        IBMECObject _component;
        int _cpNumber;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SystemOpening()
            {
            }

        /// <see cref="Component"/>
        public IBMECObject Component
            {
            get { return _component; }
            set { _component = value; }
            }

        /// <see cref="CPNumber"/>
        public int CPNumber
            {
            get { return _cpNumber; }
            set { _cpNumber = value; }
            }
        }
    }
