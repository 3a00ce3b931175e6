using System;
using Bentley.ECSystem;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Type = System.Type;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin.Publishing
    {
    /// <summary>
    /// This interface is implemented by a strategy component that can create serialized streams for a published DGN
    /// </summary>
    public interface IPublishingSupport
        {
        /// <summary>
        /// Removes the native data from the given element
        /// </summary>
        unsafe void RemoveNativeDataFromElement ( DgnModelRef* dgnModelRef, IElementRef* elementRef, Bentley.Collections.IExtendedParameters extendedParameters );
        }	//End of interface IPublishingSupport declaration
    }
