namespace Bentley.MicroStation.Templates.Support
{
	public partial class ECXDataTreeNode
	{
		/// <summary>The name of the file that holds the node, as IECXDataTreeNodeCollectionOwner asks for it.</summary>
		public string DgnFileName
		{
			get { return null != ParentDgnFile ? ParentDgnFile.FileName : string.Empty; }
		}
	}
}
