/*
 * Bundles a newly built ECXDataTreeNode with a parent ID that the node's constructor never
 * receives.
 */
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	public class ScanDataTreeNode
	{
		public ECXDataTreeNode DataTreeNode;
		public ulong ParentID;
		
		/// <summary>
		/// Unsafe only because fileObjP is a raw pointer, passed through unchanged.
		/// </summary>
		unsafe public ScanDataTreeNode(ECXDataTree dataTree, string name, ulong elementID, Bentley.DgnFile* fileObjP, int sortValue, bool allowChildren, ulong parentID)
		{
			DataTreeNode = new ECXDataTreeNode(dataTree, name, elementID, fileObjP, sortValue, allowChildren);
			ParentID = parentID;
		}

	}
}
