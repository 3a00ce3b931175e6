namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by a class that owns an ECXDataTreeNodeCollection
	//! @bsiclass
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface	IECXDataTreeNodeCollectionOwner
	{
		bool			IsInActiveFile
		{
			get;
		}

		bool			IsReadOnly
		{
			get;
		}

		/// <summary>
		/// Exposed as a raw native pointer, so callers must compile with unsafe code enabled.
		/// </summary>
		unsafe Bentley.DgnFile* DgnFileP
		{
			get;
		}

		string			DgnFileName
		{
			get;
		}

		ECXDataTree ParentTree
		{
			get;
		}

		ECXDataTreeNodeCollection Nodes
		{
			get;
		}

		/// <summary>
		/// includeSubTrees selects whether nested trees count toward the total.
		/// </summary>
		int GetNodeCount
		(
		bool	includeSubTrees
		);

	}	//	end interface IECXDataTreeNodeCollectionOwner


}	//	end namespace Bentley.MicroStation.Templates.Support
