using System;

namespace Bentley.Building.Mechanical.Api
{
    internal partial class FittingInsertionData
    {
        /// <summary>
        /// Releases the inserted instance and the rule.
        /// </summary>
        public void Dispose()
        {
            _instance = null;
            _rule = null;
        }
    }
}
