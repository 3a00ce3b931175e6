using Bentley.Ustn;
using System;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Delegate for ECRelationship traversals of MSElements
    /// </summary>
    /// <param name="scannedModelRef"></param>
    /// <param name="elementRef"></param>
    /// <param name="relationBlockSetCache">Read-only block set of instance informaiton about this element's ECDRelationships</param>
    /// <param name="context">A context </param>
    /// <returns></returns>
    internal unsafe delegate bool ECRelationsTraversalDelegate ( DgnModelRef* scannedModelRef, IElementRef* elementRef, RelationBlockSetCache relationBlockSetCache, object context );
    }
