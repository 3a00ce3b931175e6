using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.EC.AbstractUI;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;
using Bentley.Collections;

using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Internal.MicroStation.Elements;
using Bentley.DesignExplorer;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// This extended ElementLocator provides the services needed to locate the Element in the DgnFile represented by the DisplayItem in the HierarchyTree.
    /// </summary>
    [ECExtension]
    public class AdapterElementLocator : ElementLocator
    {
        /// <summary>
        /// Determines if the connection is an external repository connection that this class can get data from.
        /// </summary>
        public override bool IsSupportedConnection(RepositoryConnection connection, IExtendedParameters extendedParameters)
        { return DEARepositoryConnectionProvider.IsOurConnection(connection); }

        /// <summary>
        /// Determines if the display item represents an element that is in the model that this class supports.
        /// </summary>		
        public override bool IsSupportedDisplayItem(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
        { return false; ; }

        /// <summary>
        /// Gets the element represented by the display item.  This method may be called even if IsSupportedConnection or IsSupportedDisplayItem returns false.  
        /// It is the responsibility of this method to return null if the instance is not supported.
        /// </summary>		
        public override unsafe IList<IntPtr> GetElement(RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
        {
            // A null connection is the only input that throws; every other unsupported case
            // returns null, as the base contract asks.
            if (null == connection)
            { throw ThrowingPolicy.Apply(new ArgumentNullException("connection")); }

            if (!DEARepositoryConnectionProvider.IsOurConnection(connection))
            { return null; }

            // Only items tagged with the navigation type system carry a navigator node, which
            // DEATreeDefinition.CreateNodeFromNavigatorNode stores under NAVIGATOR_NODE.
            if (null != displayItem
                && displayItem.Key.TypeSystem == AdapterConstants.NAVIGATION_TYPE_SYSTEM)
            {
                if (!displayItem.ExtendedData.ContainsKey(AdapterConstants.NAVIGATOR_NODE))
                { return null; }

                // The cast yields null if the stored value is not a NavigatorNode, which falls
                // through to return null.
                NavigatorNode navigatorNode = displayItem.ExtendedData[AdapterConstants.NAVIGATOR_NODE] as NavigatorNode;

                if (null != navigatorNode && null != navigatorNode.DomainObject)
                {
                    Element element = navigatorNode.DomainObject as Element;
                    if (null == element)
                    { return null; }

                    IList<IntPtr> elementIDs = new List<IntPtr>();
                    // The handle lives in unmanaged memory from AllocHGlobal, which only
                    // Marshal.FreeHGlobal releases. This method never frees it, so ownership
                    // passes to the caller.
                    ElemHandle* elemHandle = (ElemHandle*)Marshal.AllocHGlobal(sizeof(ElemHandle)).ToPointer();
                    *elemHandle = new ElemHandle(element.ElemRef, element.DgnModelRefP);

                    IntPtr tempPointer = new IntPtr(elemHandle);
                    // The returned list holds at most one pointer.
                    if (IntPtr.Zero != tempPointer)
                    { elementIDs.Add(tempPointer); }
                    return elementIDs;
                }
                return null;
            }

            return null;

        }
    }
}
