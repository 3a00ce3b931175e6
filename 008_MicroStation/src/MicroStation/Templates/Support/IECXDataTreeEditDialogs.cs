/*
 * Declares what a Template edit dialog must provide: notices when a design file opens or closes
 * and when the dialog closes, refreshes of tree and property-grid data, selection of a node to
 * edit, and clearing or toggling property-grid instance-change processing for an ECXDataTree.
 */
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class providing methods for updating Template
	//!		edit dialogs.
	//! @bsiclass
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IECXDataTreeEditDialogs
	{
		void DesignFileOpened();
		void DesignFileClosing();
		void DialogClosing();
		void ClearPropertyGridInstanceChangeProcessing
		(
		ECXDataTree	dataTree
		);

		void RefreshTreeData
		(
		ECXDataTree dataTree
		);

		void SelectNodeToEdit
		(
		ECXDataTreeNode dataNode
		);
		
		void RefreshPropertyGridData
		(
		ECXDataTree dataTree
		);

		/// <summary>
		/// Besides the tree, takes an enable flag and the IECPropertyValue that changed.
		/// </summary>
		void EnablePropertyGridInstanceChangeProcessing
		(
		ECXDataTree	dataTree,
		bool		enable,
		IECPropertyValue changedProperty
		);
	}

}	//	end namespace Bentley.MicroStation.Templates.Support
