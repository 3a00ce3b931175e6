using ECObjects = Bentley.ECObjects;
using Dgn = Bentley.DGNECPlugin;
using Ustn = Bentley.Ustn;

namespace Bentley.Building.Mechanical.Api
    {
    /// <summary>
    /// The helper class to ensure the elements store the required ECInstance
    /// </summary>
    /// <remarks>When we create the elements these will be used to set all properties selected.</remarks>
    internal class BMAgendaEntry
        {
        /// <summary>
        /// The entry stores these raw unmanaged pointers as given and never frees them. They stay
        /// usable only while the caller keeps the element and model alive.
        /// </summary>
        private unsafe IElementRef* _elementRef;
        private unsafe Ustn.DgnModelRef* _modelRef;
        private ECObjects.Instance.IECInstance _instance;
        /// <summary>
        /// Constructor for creating an agenda entry 
        /// </summary>
        /// <param name="elementRef">Pointer to the unmanaged element</param>
        /// <param name="modelRef">Pointer to the unmanaged model ref</param>
        /// <param name="instance">The ECInstance</param>
        public unsafe BMAgendaEntry(IElementRef* elementRef, Ustn.DgnModelRef* modelRef, ECObjects.Instance.IECInstance instance)
            {
            // Nothing here is checked. A null pointer or instance is stored and later returned
            // unchanged.
            _elementRef = elementRef;
            _modelRef = modelRef;
            _instance = instance;
            }
        /// <summary>
        /// Gets the unmanaged element to which this entry is pointing to
        /// </summary>
        public unsafe IElementRef* Element
            {
            get { return _elementRef; }
            }
        /// <summary>
        /// Gets the unmanaged model to which this entry pertains to
        /// </summary>
        public unsafe Ustn.DgnModelRef* ModelRef
            {
            get { return _modelRef; }
            }
        /// <summary>
        /// The required information (ECInstance) for this entry
        /// </summary>
        public ECObjects.Instance.IECInstance Instance
            {
            get { return _instance; }
            // Only the instance can be replaced after construction, so properties can be swapped
            // without resolving the element or model again.
            set { _instance = value; }
            }
        }
    }
