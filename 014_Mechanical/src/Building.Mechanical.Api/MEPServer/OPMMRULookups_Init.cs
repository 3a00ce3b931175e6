using System;
using System.IO;

namespace Bentley.Building.Mechanical.Api
{
    public partial class MRULookups
    {
        /// <summary>
        /// Reads the lookups once: the file MRULookups.xml of the workspace system directory (OPM_DIR_WORKSPACE_SYSTEM).
        /// </summary>
        private void Init()
        {
            string directory = BMECInstanceManager.FindConfigVariableName("OPM_DIR_WORKSPACE_SYSTEM");
            _mruLookupFile = String.IsNullOrEmpty(directory) ? "" : Path.Combine(directory, "MRULookups.xml");
            _initialized = true;
            ReadFile();
        }
    }
}
