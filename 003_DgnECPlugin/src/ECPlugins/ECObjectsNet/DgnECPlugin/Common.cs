using System.Xml.Serialization;

using Bentley.Collections;
using Bentley.PowerPlatform.FeatureAspects;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Formats;
using Bentley.EC.Persistence;
using Bentley.ECSystem;

using Bentley.Logging;
using Bentley.Geometry.Common;
using Bentley.Geometry.SymbologyStroker;
using Bentley.Geometry;

using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.UI.Controls.MicroStation;
using Bentley.MicroStation.Interfaces;
using Bentley.IO;
using Bentley.MicroStation;
using Bentley.MicroStation.Elements;
using Bentley.MicroStation.Elements.Behaviour;
using Bentley.MicroStation.DataCollectionInterop;
using Bentley.MicroStation.Elements.Handlers;
using Bentley.ECPlugin.Common;
using Bentley.Windowing;
using Bentley.Internal.MicroStation.Interop;

using Bentley.DGNECPlugin.Common;

#region Native access

namespace Bentley.DGNECPlugin.MdlHelpers
    {
    /// <summary>
    /// This is a helper class for onInterupt() support
    /// </summary>
    unsafe public sealed class NativeScanner
        {
        private NativeScanner ()
            {
            //no one can construct me
            }
        }
    #endregion
    }
