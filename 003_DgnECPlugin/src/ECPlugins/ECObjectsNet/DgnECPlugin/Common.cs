using System.Xml.Serialization;

using Bentley.Collections;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.ECSystem;

using Bentley.Logging;
using Bentley.Geometry.Common;
using Bentley.Geometry;

using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.MicroStation.Interfaces;
using Bentley.MicroStation;
using Bentley.ECPlugin.Common;
using Bentley.Windowing;
using Bentley.Internal.MicroStation.Interop;


#region Native access

namespace Bentley.DGNECPlugin.MdlHelpers
    {
    /// <summary>
    /// This is a helper class for onInterupt() support
    /// </summary>
    unsafe public sealed class NativeScanner
        {
        /// <summary>
        /// Private and the only constructor, so the class can never be instantiated from outside;
        /// it is reached only through the type itself.
        /// </summary>
        private NativeScanner ()
            {
            //no one can construct me
            }
        }
    #endregion
    }
