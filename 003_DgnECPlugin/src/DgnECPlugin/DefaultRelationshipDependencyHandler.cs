using System.Collections.Generic;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The dependency handler of the relationships of the schemas the default strategy handles: when the element a
    /// stored relationship points to is deleted, the dangling relationship is removed from the source element.
    /// </summary>
    internal sealed class DefaultRelationshipDependencyHandler : IECXRelationshipDependencyHandler
    {
        static DefaultRelationshipDependencyHandler s_instance;

        DefaultRelationshipDependencyHandler ()
        {
        }

        internal static DefaultRelationshipDependencyHandler GetInstance ()
        {
            if (null == s_instance)
                s_instance = new DefaultRelationshipDependencyHandler ();
            return s_instance;
        }

        public bool RequiresTargetChangeNotification (DirectedRelationship classDefinition)
        {
            return true;
        }

        public unsafe void ECXRelationshipTargetChanged (ECXRelationshipRootChangedArgs arg)
        {
            if (IDependencyHandler.ChangeStatus.Deleted != arg.ChangeStatus && IDependencyHandler.ChangeStatus.Delete != arg.ChangeStatus)
                return;

            RelationArgs relationArgs = new RelationArgs (null, arg.ThisModelRef, arg.ThisElementRef, arg.ThisLocalKey, arg.DirectedRelation, null, arg.RootElementRef, arg.RootLocalKey, null);
            ECXRelationshipsManager.DeleteECRelation (relationArgs);
        }

        public unsafe bool RequiresDeletedLocalKeysCheck (IElementRef* elRef)
        {
            return false;
        }

        public unsafe IEnumerable<string> GetMissingLocalKeys (IElementRef* elRef, IEnumerable<string> targetLocalKeys)
        {
            return new List<string> ();
        }
    }
}
