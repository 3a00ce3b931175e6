using ECObjects = Bentley.ECObjects;

namespace Bentley.Building.Mechanical.Api
    {
    /// <summary>
    /// Used to store the connected elements id and the corresponding mapped instances for a "source" instance.
    /// </summary>
    internal class BMJointMapEntry
        {
        /// <summary>
        /// Both values are set only by the constructor and exposed read-only, so an entry cannot
        /// change after it is created. Null values are not rejected.
        /// </summary>
        private string _instanceId;
        private ECObjects.Instance.IECInstance _mappedInstance;

        /// <summary>
        /// Constructor for an map entry.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="mappedInstance"></param>
        public BMJointMapEntry(string instanceId, ECObjects.Instance.IECInstance mappedInstance)
            {
            _instanceId = instanceId;
            _mappedInstance = mappedInstance;
            }

        /// <summary>
        /// ElementId
        /// </summary>
        public string InstanceId { get { return _instanceId; } }

        /// <summary>
        /// Instance associated with the element id.
        /// </summary>
        public ECObjects.Instance.IECInstance MappedInstance { get { return _mappedInstance; } }
        }
    }
