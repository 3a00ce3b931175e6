/*
 * Records the model and element reference that an ECInstance maps to, and whether that element is
 * new, deleted or existing. Get looks up the record attached to an instance through
 * ElementRefInfoAccessor and throws when none is found, so a record must be attached before Get is
 * called.
 */
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.Exceptions;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    public class ElementRefInfo 
        {
        public enum ElementState 
            {
            /// <summary>
            /// Explicit numbers fix the integer that each state converts to.
            /// </summary>
            New         = 0, 

            Deleted     = 1,
            
            Existing    = 2,
            }

        private ElementState    m_state;
        private unsafe DgnModelRef* m_elementModel;
        private unsafe IElementRef* m_elementRef;

        /// <summary>
        /// The pointers are stored unchecked, so a null pointer is accepted here and returned
        /// unchanged by the properties.
        /// </summary>
        public unsafe ElementRefInfo (DgnModelRef* elementModel, IElementRef* elementRef, ElementState state)
            {
            m_elementModel = elementModel;
            m_elementRef = elementRef;
            m_state = state;
            }

        public unsafe IElementRef* ElementRef
            {
            get { return m_elementRef; }
            }
        
        public unsafe DgnModelRef* ElementModel
            {
            get { return m_elementModel; }
            }

        public ElementState State
            {
            get { return m_state; }
            }

        public static ElementRefInfo Get (IECInstance ecInstance)
            {
            ElementRefInfo info = null;
            bool elementRefKeyFound = ElementRefInfoAccessor.TryGetFrom (ecInstance, out info);

            // The exception is built here and passed to ThrowingPolicy.Apply, and the result of
            // that call is what gets thrown.
            if (!elementRefKeyFound)
                throw ThrowingPolicy.Apply (new ProgrammerException
                    (
                    "A DgnECRepository persistence operation was attempted for ECInstance " + ecInstance.ToString() + ", but the instance does not contain ElementRefInfo in its ExtendedData. " +
                    "Adding a valid ElementRefInfo is the responsiblity of the PreProcessOperations method of the PersistenceStrategy."
                    ));

            return info;
            }



        }
    }
