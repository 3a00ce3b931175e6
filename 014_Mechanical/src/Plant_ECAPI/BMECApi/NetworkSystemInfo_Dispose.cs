using System;

namespace Bentley.Building.Mechanical.Api
{
    public partial class NetworkSystemInfo
    {
        /// <summary>
        /// Nothing to release: the information is plain names.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
