using System;

namespace Bentley.MicroStation.Templates.Support
{
	public partial class DetailSymbolStylesListView
	{
		/// <summary>Makes the selected style (the file's own copy, else the library's) the active one.</summary>
		public void ActivateStyle ()
		{
			foreach (StyleListViewItem item in SelectedItems)
			{
				ECXDataTreeNode node = item.LocalDataTreeNode ?? item.LibraryDataTreeNode;
				if (null == node)
					continue;
				DetailSymbolExtender.Instance.OnSetActive (node);
				return;
			}
		}
	}
}
