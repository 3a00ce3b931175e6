using System;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// This interface is implemented by client code and then is handed to IStrategyComponent.IndexECXAttributes to customize indexing result
    /// Additional client-defined data can be cached in the index by implementing this interface
    /// </summary>
    public interface IIndexItemFilter
        {
        /// <summary>
        /// Determine whether the index item is to be indexed. Additional data can also be cached in the item.
        /// </summary>
        /// <param name="elementRef"></param>
        /// <param name="localKey"></param>
        /// <returns></returns>
        unsafe Boolean AcceptableItem ( Bentley.IElementRef* elementRef, string localKey );
        }

	/// <summary>
	/// Internal, so setting the shared-cell local key id stays out of the public IIndexItemFilter
	/// contract.
	/// </summary>
	internal interface IIndexSharedCellItemFilter
		{
		void SetSharedCellLocalKeyId ( string sharedCellLocalKeyId );
		}
    }
