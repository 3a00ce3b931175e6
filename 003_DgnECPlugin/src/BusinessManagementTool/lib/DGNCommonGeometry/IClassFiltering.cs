using System;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Interface to enable index item filters to support property filtering by class in the PropertyPane  
    /// </summary>
    public interface IClassFiltering
        {
        /// <summary>
        /// True if the filter is applied during PropertyPane attachment
        /// </summary>
        Boolean ClassFiltering { get; set; }
        }
    }
