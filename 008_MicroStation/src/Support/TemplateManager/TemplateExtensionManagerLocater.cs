using System;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager
    {
        /// <summary>The manager finds the customize schemas; it is asked in the default order.</summary>
        public virtual int GetPriority (object context)
            {
            return 0;
            }
    }
}
