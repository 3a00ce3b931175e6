using static Module1;
#pragma warning disable
namespace Bentley.DGNECPlugin {
    //__PUBLISH_SECTION_START__
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Bentley.Collections;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Transformation;
    using Bentley.ECSystem.Operations;
    using Bentley.ECObjects.Standards;
    using Bentley.EC.Persistence.Operations;
    using Bentley.Logging;
    using Bentley.Ustn;
    using Bentley.EC.Persistence;

    /// <summary>
    /// The Default persistence strategy actually persists the ECInstances onto the DGN file.
    /// </summary>
    public class ComplexElementDefaultPersistenceStrategy : DefaultPersistenceStrategy {
        /// <summary>
        /// DefaultPersistenceStrategy Constructor
        /// </summary>
        /// <param name="schemasBeingHandled">ECschema that needs to be handled.</param>
        public ComplexElementDefaultPersistenceStrategy (IEnumerable<IECSchema> schemasBeingHandled)
            : base (schemasBeingHandled) {
            }

        /// <summary>
        /// Compares the given (ECInstance - and associated Conditions/operation from the IElementAndECInstanceFilter) against the DGN ECRepository
        /// to see if it is either a User Wants/Doesn't Want acceptable instance, or a Repository Wants/Doesn't Want Acceptable instance.  This function, however we're calling QuerySemantics not ECQueries
        /// wants to filter instances.
        /// </summary>
        /// <param name="dgnConnection">The DGN connection the filter action is to be enacted against</param>
        /// <param name="elementModel">The IModelRef that may contains IElementRefs</param>
        /// <param name="elementRef">The IElementRef to process and filter</param>
        /// <param name="extendedParameters">Extended query parameters</param>
        /// <returns>
        /// <para>
        /// True if the operation should proceed normally and the acceptibility of
        /// IElementRef should be confirmed by the Query Rules block.
        /// </para>
        /// <para>
        /// False if the diagnostics omission reason should be default to DiagnosticsOmissionReason::FilteredOut
        /// </para>
        /// </returns>
        public override unsafe bool IsAcceptableElement (DgnRepositoryConnection dgnConnection, DgnModelRef* elementModel, IElementRef* elementRef, IExtendedParameters extendedParameters) {
            // Acceptance here rests only on the element ref being non-null and its deleted flag
            // reading zero. Whether the element actually carries an ECInstance is settled later,
            // per the note below.
            if ((null != elementRef) && (0 == elementRef_isElementDeleted (elementRef))) {
                return true; // for complex elements, even if a child element has no serialized ECInstance, it will still be returned back to us via IsAcceptableElement. We then handle it in IsAcceptableECInstance by returning false.
                }
            // A null or deleted element ref is rejected, which per the summary leaves the omission
            // reason at its FilteredOut default.
            return false;
            }
        }
}
