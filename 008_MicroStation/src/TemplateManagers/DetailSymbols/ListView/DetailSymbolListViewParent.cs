namespace Bentley.MicroStation.Templates.Support
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using Bentley.ECObjects;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.UI;
	using Bentley.Internal.MicroStation;
	using MicroStation = Bentley.Internal.MicroStation;


	//********************************************************************
	public partial class DetailSymbolStylesListView : ListView, IPropertyGridParent
	{
		private StyleTemplateDataGrid m_PropertyGrid = null;
		private DetailSymbolToolBar m_ToolBar = null;

		private	Panel m_PropertiesPanel = null;
		private	bool  m_newNodeAdded = false;

		// *************************************
		public DetailSymbolStylesListView(Panel propertiesPanel)
			{
			Name = "DetailSymbolStylesList";
			LabelEdit = true;
			ShowGroups = false;
			TabIndex = 0;
			UseCompatibleStateImageBehavior = false;
			View = View.Details;
			Dock = DockStyle.Fill;
			ShowItemToolTips = true;
			Sorting = SortOrder.Ascending;


			m_PropertiesPanel = propertiesPanel;
			m_PropertyGrid = null;
			m_ToolBar = null;
			m_newNodeAdded = false;


			ColumnHeader header = new ColumnHeader();
			header.Text = GetString ("LABEL_Styles");
			header.Width = 200;

			Columns.Add (header);
			}

		// *************************************
		public bool AreAllItemsSaved ()
			{
			// An empty list counts as saved.
			foreach (StyleListViewItem item in Items)
				{
				if (item.IsDirty)
					{
					return false;
					}
				}

			return true;
			}


		// *************************************
		public void RefreshPropertyGridDisplay ()
			{
			// Make sure that the correct tools are displayed.
			ToolBar.EnableTools ();

			if (this.Visible)
				{
				ECInstanceListSet list = CollectInstancesToEdit ();

				try
					{
					// The grid is created when it is first needed, and only while the list is
					// visible. Errors while building or filling it are only written to debug
					// output.
					if (null == m_PropertyGrid)
						{
						m_PropertyGrid = new StyleTemplateDataGrid (
							null,
							TemplateExtensionManager.MenuProviders, 
							"DetailSymbolParams_Editor", 
							"detailSymbolGridState", 
							this);

						m_PropertyGrid.DataGridDataChanged +=new TemplateDataGridDataChangedEventHandler(PropertyGridValueChanged);

						m_PropertyGrid.Dock = DockStyle.Fill;
						m_PropertiesPanel.Controls.Add (m_PropertyGrid);
						}

					m_PropertyGrid.SetDataToEdit(list);
					}

				catch (Exception exc)
					{
					System.Diagnostics.Debug.WriteLine (exc.ToString());
					}
				}
			}

		// *************************************
		internal bool GetEnableValue (string toolTypeName)
			{
			// Check for readonly file first.
			if (! MicroStation.SessionSymbols.IsActiveFileV8Dgn ())
				{
				return false;
				}

			// Check for style needing editing
			if (toolTypeName.Equals ("New"))
				{
				return ! MicroStation.SessionSymbols.IsActiveModelReadOnly ();
				}

			// Stuff that requires a selection.
			else if (toolTypeName.Equals ("Delete"))
				{
				// Delete needs a selection in which no style is read-only or library-only and no
				// local style is in use.
				if (0 == SelectedItems.Count)			// Nothing given to edit.
					{
					return false;
					}

				// Can't delete if any library items in use.
				return (!AnySelectedItemReadOnly () && !AnySelectedItemInUse ());
				}
			else if (toolTypeName.Equals ("Copy"))
				{
				// Copy works on exactly one style.
				if (1 != SelectedItems.Count)				// Only one at time.
					{
					return false;
					}

				return ! MicroStation.SessionSymbols.IsActiveModelReadOnly ();
				}
			else if (toolTypeName.Equals ("Save"))
				{
				if (0 == SelectedItems.Count)			// Nothing given to edit.
					{
					return false;
					}

				// A single clean style that exists only in a library may be saved, which copies it
				// into a writable active model. Otherwise Save needs every selected item to be
				// dirty.
				if (1 == SelectedItems.Count)
					{
					StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
					if (null != item)
						{
						if ((!item.IsDirty) && (null == item.LocalDataTreeNode) && (null != item.LibraryDataTreeNode) && (! MicroStation.SessionSymbols.IsActiveModelReadOnly ()))
							{
							return true;
							}
						}
					}
				return AllSelectedItemsAreDirty ();
				}
			else if (toolTypeName.Equals ("SaveOnClose"))
				{
				if (0 == SelectedItems.Count)			// Nothing given to edit.
					{
					return false;
					}

				if (1 == SelectedItems.Count)
					{
					StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
					if (null != item)
						{
						if (item.IsDirty && (null != item.LocalDataTreeNode) && (null != ModelReference.Active)  && (! MicroStation.SessionSymbols.IsActiveModelReadOnly ()))
							{
							return true;
							}
						}
					}
				return AllSelectedItemsAreDirty ();
				}
			else if (toolTypeName.Equals ("Difference"))
				{
				// One item enables Difference only when its edits differ from its library copy.
				// Any two items can always be compared.
				if (1 == SelectedItems.Count)
					{
					StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
					if ((null != item.LibraryDataTreeNode) && ContainsDifferences (item.EditInstanceList,item.LibraryDataTreeNode.ECInstanceList))
						{
						return true;
						}
					}

				return 2 == SelectedItems.Count;
				}
			else if (toolTypeName.Equals ("Rename"))
				{
				if (MicroStation.SessionSymbols.IsActiveModelReadOnly ())		// No renaming if writeonly.
					{
					return false;
					}

				// Only styles with no library counterpart may be renamed.
				if (1 == SelectedItems.Count)
					{
					StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
					return null == item.LibraryDataTreeNode;
					}
				else
					{
					return false;
					}
				}
			else if (toolTypeName.Equals ("UpdateFromLib"))
				{
				if (MicroStation.SessionSymbols.IsActiveModelReadOnly ())		// No updating if writeonly.
					{
					return false;
					}

				if (1 == SelectedItems.Count)
					{
					StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
					if ((null != item.LibraryDataTreeNode) && ContainsDifferences (item.EditInstanceList, item.LibraryDataTreeNode.ECInstanceList))
						{
						return true;
						}
					}
				return false;
				}
			else if (toolTypeName.Equals ("Activate"))
				{
				// Activate is disabled when any selected style, taken from its local node or else
				// its library node, is already the active template. It stays enabled when there is
				// no active template or nothing is selected.
				ECXDataTreeNode activeOne = DetailSymbolExtender.GetActiveTemplate ((DetailSymbolStyleTypes) SymbolType.detailSymbol);
				if (null != activeOne)
					{
					foreach (StyleListViewItem item in SelectedItems)
						{
						ECXDataTreeNode node = item.LocalDataTreeNode;
						if (null == node)
							{
							node = item.LibraryDataTreeNode;
							if (null == node)
								{
								continue;
								}
							}

						if (activeOne.FullPath == node.FullPath)
							{
							return false;
							}
						}
					}

				return true;
				}

			return false;
			}

		// *************************************
		// Tells if there are any library nodes in the current selection.
		//	Used to tell if menu option "Delete" should be displayed.
		internal bool AnySelectedItemReadOnly ()
			{
			foreach (StyleListViewItem item in SelectedItems)
				{
				if ((null != item.LocalDataTreeNode) && item.LocalDataTreeNode.IsReadOnly)
					{
					return true;
					}
				// A library-only style counts as read-only because it has no node in the active
				// file to delete.
				if ((null == item.LocalDataTreeNode) && (null != item.LibraryDataTreeNode))
					{
					return true;
					}
				}

			return false;
			}

		// *************************************
		// Tells if any of the items attached to a library item.
		//	Used to tell if menu option "Delete" should be displayed.
		internal bool AnySelectedItemInUse ()
			{
			foreach (StyleListViewItem item in SelectedItems)
				{
				if ((null != item.LocalDataTreeNode) && DetailSymbolExtender.IsStyleTemplateInUse (item.LocalDataTreeNode))
					{
					return true;
					}
				}

			return false;
			}

		// *************************************
		internal void BeginSelectedItemRename ()
			{
			if (1 == SelectedItems.Count)
				{
				StyleListViewItem item = (StyleListViewItem)SelectedItems[0];
				if (null != item)
					{
					item.BeginEdit ();
					}
				}
			}

		// *************************************
		internal void SaveSelectedItems ()
			{
			int elemtsProcessed = 0;
			UndoMark mark = new UndoMark (GetString ("UNDO_DetailingSymbolStyleChanges"), false);

			foreach (StyleListViewItem item in SelectedItems)
				{
				// If the style is selected, but not dirty, then double the one in the library.
				if ((! item.IsDirty) && (null == item.LocalDataTreeNode) && (null != item.LibraryDataTreeNode) && (!MicroStation.SessionSymbols.IsReadOnlyFile ()))
					{
					if (! ResetEditInstanceListFromLibrary (item))
						{
						continue;
						}
					}

				ECXDataTreeNode	localNode = item.LocalDataTreeNode;

				ECInstanceList originalInstanceList = null;
				// A new local node has no original instance list, so no existing elements are
				// updated for it. A node that already exists keeps its previous list so that
				// elements using it can be updated.
				if (null == localNode)
					{
					// Give unique name if duplicate
					item.Text = GetNextAvailableName (item.Text, item);

					// Want to write it into the file.
					localNode = new ECXDataTreeNode (DetailSymbolExtender.DataTree, item.Text, DetailSymbolExtender.DataTree.CurrentFile, (int) SymbolType.detailSymbol, false);
					item.LocalDataTreeNode = localNode;
					}
				else
					{
					originalInstanceList = localNode.OriginalECInstanceList;
					localNode.Name = item.Text;
					}

				if (null != localNode)
					{
					// Clear the list before copying the one from here.
					localNode.ClearECInstanceList ();

					foreach (IECInstance instance in item.EditInstanceList)
						{
						// The clone for this type of instance is currently readonly.
						// Save the current state and set it to be editable.
						bool wasReadOnly = instance.IsReadOnly;
						instance.IsReadOnly = false;

						IECInstance newOne = instance.Clone () as IECInstance;

						// Turn readonly property back on if it needs to be on.
						instance.IsReadOnly = wasReadOnly;

						localNode.RawECInstanceList.Add (newOne);
						}

					if (! global::Module1.validateStyle (localNode, originalInstanceList))
						{
						// Validate the style.  Let the style do any validations that it wants to do.
						return;
						}

					localNode.WriteToDesignFile (false);
					mark.Modified = true;

					// Check if new version needs to be propagated.
					if (null != originalInstanceList)
						{
						elemtsProcessed += DetailSymbolExtender.UpdateElementsAssociatedWithTemplate (localNode, originalInstanceList);
						}

					// Clear the dirty flag.
					item.IsDirty = false;
					}
				}

			mark.Clear ();	// Make undo clean if no changes were made.

			// If the template was actually updated, then process
			//	any dependencies.
			if (elemtsProcessed > 0)
				{
				MicroStation.Session.Instance.ProcessDependencies ();
				MicroStation.Session.Instance.RestartCurrentCommand ();
				}

			RefreshPropertyGridDisplay ();
			Select ();
		}

		// *************************************
		// Do a silent save of any and all items in the EditInstance list.
		internal void SaveAllItems ()
			{
			int elemtsProcessed = 0;
			UndoMark mark = new UndoMark (GetString ("UNDO_DetailingSymbolStyleChanges"), false);

			foreach (StyleListViewItem item in Items)
				{
				if (null == item.LocalDataTreeNode)
					{
					continue;
					}

				// If the style is selected, but not dirty, then double the one in the library.
				if ((! item.IsDirty) && (null == item.LocalDataTreeNode) && (null != item.LibraryDataTreeNode) && (!MicroStation.SessionSymbols.IsReadOnlyFile ()))
					{
					if (! ResetEditInstanceListFromLibrary (item))
						{
						continue;
						}
					}

				if (! item.IsDirty)
					{
					continue;
					}

				ECXDataTreeNode	localNode = item.LocalDataTreeNode;

				ECInstanceList originalInstanceList = null;
				if (null == localNode)
					{
					// Give unique name if duplicate
					item.Text = GetNextAvailableName (item.Text, item);

					// Want to write it into the file.
					localNode = new ECXDataTreeNode (DetailSymbolExtender.DataTree, item.Text, DetailSymbolExtender.DataTree.CurrentFile, (int) SymbolType.detailSymbol, false);
					item.LocalDataTreeNode = localNode;
					}
				else
					{
					originalInstanceList = localNode.OriginalECInstanceList;
					localNode.Name = item.Text;
					}

				if (null != localNode)
					{
					// Clear the list before copying the one from here.
					localNode.ClearECInstanceList ();

					foreach (IECInstance instance in item.EditInstanceList)
						{
						// The clone for this type of instance is currently readonly.
						// Save the current state and set to to be editable.
						bool wasReadOnly = instance.IsReadOnly;
						instance.IsReadOnly = false;

						IECInstance newOne = instance.Clone () as IECInstance;

						// Turn readonly property back on if it needs to be on.
						instance.IsReadOnly = wasReadOnly;

						localNode.RawECInstanceList.Add(newOne);
						}

					if (! global::Module1.validateStyle (localNode, originalInstanceList))
						{
						// Validate the style.  Let the style do any validations that it wants to do.
						return;
						}

					localNode.WriteToDesignFile (false);
					mark.Modified = true;

					// Check if new version needs to be propagated.
					if (null != originalInstanceList)
						{
						elemtsProcessed += DetailSymbolExtender.UpdateElementsAssociatedWithTemplate (localNode, originalInstanceList);
						}

					// Clear the dirty flag.
					item.IsDirty = false;
					}
				}

			mark.Clear ();	// Make undo clean if no changes were made.

			// If the template was actually updated, then process
			//	any dependencies.
			if (elemtsProcessed > 0)
				{
				MicroStation.Session.Instance.ProcessDependencies ();
				MicroStation.Session.Instance.RestartCurrentCommand ();
				}

			RefreshPropertyGridDisplay ();
			Select ();
		}

		// *************************************
		internal void DeleteSelectedItems ()
			{
			UndoMark mark = new UndoMark (GetString ("UNDO_DeleteDetailingSymbolStyles"), true);

			int displayIndex = -1;
			if (SelectedIndices.Count > 0)
				{
				// The row to select afterwards is the one above the first selected row. If the
				// first row was selected, -1 becomes 0 below, and the value is clamped to the last
				// row once rows are removed.
				displayIndex = SelectedIndices[0] - 1;
				}

			foreach (StyleListViewItem item in SelectedItems)
				{
				ECXDataTreeNode	localNode = item.LocalDataTreeNode;

				if ((null != localNode) && (! localNode.IsReadOnly))
					{
					localNode.DeleteFromDesignFile (false);
					mark.Modified = true;

					// A style that also exists in a library is not removed from the list. It goes
					// back to its library-only state, with no edit list and not dirty.
					if (null == item.LibraryDataTreeNode)
						{
						Items.Remove (item);
						}
					else
						{
						item.LocalDataTreeNode = null;
						item.ImageKey = "LibraryAvailable";
						item.IsDirty = false;
						item.EditInstanceList = null;
						item.ToolTipText = string.Format ("{0}-{1}\n{2}", item.LibraryDataTreeNode.Name, GetString("LABEL_LibraryStyle"), item.LibraryDataTreeNode.DgnFileName); 
						}
					}
				else
					{
					// Delete row from grid.
					Items.Remove (item);
					}
				}

			mark.Clear ();	// Make undo clean if no deletes were made.


			// Now figure out which to select after the deletes.
			if (Items.Count > 0)
				{
				if (-1 == displayIndex)
					{
					displayIndex = 0;
					}

				if (displayIndex >= Items.Count)
					{
					displayIndex = Items.Count - 1;
					}

				StyleListViewItem item = (StyleListViewItem)Items[displayIndex];
				if (null != item)
					{
					item.Selected = true;
					}
				} 
			else
				{
				RefreshPropertyGridDisplay ();
				}
			}

		// *************************************
		internal void ShowDifference ()
			{
			StyleListViewItem item1 = null;
			StyleListViewItem item2 = null;

			ECInstanceList list1 = null;
			ECInstanceList list2 = null;
			string description1 = null;
			String description2 = null;

			// One item is compared as local edits against its library copy. Two items are compared
			// by their edit lists, labelled with their names.
			if (1 == SelectedItems.Count)
				{
				item1 = (StyleListViewItem)SelectedItems[0];
				description1 = "Local";
				list1 = item1.EditInstanceList;
				list2 = item1.LibraryDataTreeNode.ECInstanceList;
				description2 = "Library";
				}
			if (2 == SelectedItems.Count)
				{
				item1 = (StyleListViewItem)SelectedItems[0];
				description1 = item1.Text;
				list1 = item1.EditInstanceList;
				item2 = (StyleListViewItem)SelectedItems[1];
				description2 = item2.Text;
				list2 = item2.EditInstanceList;
				}

			ECInstanceDifferences.GetDifferences(list1,list2);

			Bentley.MicroStation.WinForms.Adapter adapter = new Bentley.MicroStation.WinForms.Adapter ();
			adapter.Modal = true;

			Form frm = adapter;

			ECInstanceListSet lists1 = new ECInstanceListSet();
			lists1.Add(list1);
			ECInstanceListSet lists2 = new ECInstanceListSet();
			lists2.Add(list2);
			ECFilterList filter = null;
        
			ECPropertyPane m_DifferencesPropertyGrid = new ECPropertyPane(lists1,lists2,filter,null,"style-diffs", false, false, false, true, true,"detailingStyleDiffs", 200);

			m_DifferencesPropertyGrid.SetDescriptions (description1, description2);
        
			frm.Name = "Differences";
			frm.Text = GetString ("TITLE_StyleDifferences");
			m_DifferencesPropertyGrid.Dock = DockStyle.Fill;
			frm.Controls.Add (m_DifferencesPropertyGrid);
        
			Panel gridButtonPanel = new Panel ();
			gridButtonPanel.Size = new Size (300, 36);
			gridButtonPanel.Dock = DockStyle.Bottom;

			Button gridOkButton = new Button ();
			gridOkButton.Bounds = new Rectangle (210, 8, 80, gridOkButton.Height);
			gridOkButton.Dock = DockStyle.None;
			gridOkButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			gridOkButton.DialogResult = DialogResult.OK;
			gridOkButton.Text = GetString ("LABEL_Close");	// OK
			gridButtonPanel.Controls.Add (gridOkButton);

			frm.Controls.Add (gridButtonPanel);
			DetailSymbolDialog detailSymbolDialog = Parent as DetailSymbolDialog;
			// The form is attached to the add-in only when hosted in a DetailSymbolDialog.
			// Otherwise it is shown as a plain modal form.
			if (null != detailSymbolDialog)
				adapter.AttachAsTopLevelForm (detailSymbolDialog.Addin, true, frm.Name);

			frm.ShowDialog ();

			// The adapter is disposed only after the modal form has closed.
			adapter?.Dispose ();

			return;
			}

		// *************************************
		internal void UpdateFromLibrary ()
			{
			foreach (StyleListViewItem item in SelectedItems)
				{
				ResetEditInstanceListFromLibrary (item);
				}

			RefreshPropertyGridDisplay ();
			Select ();
			}

		// *************************************
		internal void CopySelectedItem ()
			{
			if (SelectedItems.Count == 1)
				{
				StyleListViewItem firstItem = (StyleListViewItem) SelectedItems[0];

				if (null != firstItem)
					{
					// The copy has no local or library node and is dirty, so Save writes it as a
					// new local style under its unique name.
					StyleListViewItem newItem = new StyleListViewItem (GetNextAvailableName (firstItem.Text, null));
					ECInstanceList newInstanceList = new ECInstanceList ();

					foreach (IECInstance editInstance in firstItem.EditInstanceList)
						{
						// The clone for this type of instance is currently readonly.
						// Save the current state and set to to be editable.
						bool wasReadOnly = editInstance.IsReadOnly;
						editInstance.IsReadOnly = false;

						IECInstance newInstance = editInstance.Clone () as IECInstance;

						// Turn readonly property back on if it needs to be on.
						editInstance.IsReadOnly = wasReadOnly;

						// Property grid edits find their list item through ReferenceObject.
						// Without it, PropertyGridValueChanged cannot mark the copy dirty or
						// update its icon.
						newInstance.ReferenceObject = newItem;

						newInstanceList.Add (newInstance);
						}

					newItem.EditInstanceList = newInstanceList;
					newItem.ImageKey = "Library";
					newItem.IsDirty = true;
					Items.Add (newItem);
					newItem.EnsureVisible ();
					newItem.BeginEdit ();
					}
				}
			}

		// *************************************
		private void PopulateListViewFromDataTree (ECXDataTreeNodeCollection nodesList, List<StyleListViewItem> itemList)
			{
			// For every node in the list, if it is a leaf, display it.
			// If it has children, add any leaves recursively.
			foreach (ECXDataTreeNode node in nodesList)
				{
				if (! node.AllowChildren)
					{
					// If it matches something already found, add the pointer to this one.
					// Otherwise add it.
					StyleListViewItem matchingItem = GetMatchingStyleListViewItem (node.Name, itemList);

					// A library node whose name matches an item already collected becomes that
					// item's library side and is not listed again. Because the active file is
					// loaded first, a style stored in both the file and a library shows as one
					// row.
					if ((null != matchingItem) && (! node.ParentDgnFile.IsActiveFile))
						{
						// Don't handle multiples in the library.
						if (null != matchingItem.LibraryDataTreeNode)
							{
							// Only the first library that holds a given name is linked. Later
							// libraries with the same name are ignored, so the order of the
							// library list decides which library copy is compared and copied.
							continue;
							}

						matchingItem.LibraryDataTreeNode = node;
						if ((null != matchingItem.LocalDataTreeNode) && ContainsDifferences (node.ECInstanceList, matchingItem.LocalDataTreeNode.ECInstanceList))
							{
							matchingItem.ImageKey = "LibraryDifferent";
							}
						else
							{
							matchingItem.ImageKey = "LibraryMatch";
							}
						}
					else
						{
						StyleListViewItem item = new StyleListViewItem (node.FullPath);

						item.Text = node.Name;
						if (node.ParentDgnFile.IsActiveFile)
							{
							item.LocalDataTreeNode = node;
							item.ToolTipText = string.Format("{0}-{1}\n{2}", node.Name, GetString("LABEL_LocalStyle"), node.DgnFileName); 
							item.ImageKey="Library";		// Update this one.
							//make this bold so it comes out at the top.
							item.Font = new Font(item.Font,FontStyle.Bold);
							}
						else
							{
							item.LibraryDataTreeNode = node;
							item.ToolTipText = string.Format("{0}-{1}\n{2}", node.Name, GetString("LABEL_LibraryStyle"), node.DgnFileName); 
							item.ImageKey="LibraryAvailable";	// Update this one.
							// make this regular to allow local to bubble to the top.
							item.Font = new Font(item.Font,FontStyle.Regular);
							}

						itemList.Add (item);
						}

					}
				else if (node.GetNodeCount (false) > 0)
					{
					// Node may have leaves under it.
					PopulateListViewFromDataTree (node.Nodes, itemList);
					}
				}
			}

		// *************************************
		private StyleListViewItem GetMatchingStyleListViewItem (string name, List<StyleListViewItem> itemList)
			{
			foreach (StyleListViewItem item in itemList)
				{
				if (0 == string.Compare (item.Text, name, StringComparison.CurrentCultureIgnoreCase))
					{
					return item;
					}
				}

			return null;	// Not found
			}

		// *************************************
		private bool ResetEditInstanceListFromLibrary (StyleListViewItem item)
			{
			// Returns false only when there is no library node. An empty library list still
			// returns true but leaves the item's edit list and dirty flag unchanged.
			if (null == item.LibraryDataTreeNode)
				{
				return false;
				}

			ECInstanceList newInstanceList = new ECInstanceList ();

			foreach (IECInstance editInstance in item.LibraryDataTreeNode.ECInstanceList)
				{
				// The clone for this type of instance is currently readonly.
				// Save the current state and set to to be editable.
				bool wasReadOnly = editInstance.IsReadOnly;
				editInstance.IsReadOnly = false;

				IECInstance newInstance = editInstance.Clone () as IECInstance;

				// Turn readonly property back on if it needs to be on.
				editInstance.IsReadOnly = wasReadOnly;

				// Instances that do not clone to IECInstance are skipped.
				if (null != newInstance)
					{
					newInstance.ReferenceObject = item;

					newInstanceList.Add (newInstance);
					}
				}

			if (newInstanceList.Count > 0)
				{
				item.EditInstanceList = newInstanceList;
				item.IsDirty = true;
				item.ImageKey = "LibraryMatch";
				}

			return true;
			}

		// *************************************
		private bool ContainsDifferences (ECInstanceList editList, ECInstanceList originalInstanceList)
			{
			List<IECPropertyValue> newValueList = new List<IECPropertyValue> ();
			List<IECPropertyValue> originalValueList = new List<IECPropertyValue> ();

			foreach (IECInstance instance in editList)
				{
				Bentley.ECObjects.Instance.ECInstanceHelper.GetPrimitiveValues (instance, newValueList);
				}

			foreach (IECInstance instance in originalInstanceList)
				{
				Bentley.ECObjects.Instance.ECInstanceHelper.GetPrimitiveValues (instance, originalValueList);
				}

			// Primitive values from all instances are flattened into one list per side. A
			// different count counts as a difference right away, for example 12 values against 13.
			if (newValueList.Count != originalValueList.Count)
				{
				return true;
				}

			foreach (IECPropertyValue item in newValueList)
				{
				// Values are paired by AccessString, taking the first match, and compared by their
				// string form with case-sensitive string.Compare. A value with no counterpart
				// counts as a difference.
				IECPropertyValue matchingValue = GetCompareValueFromList (item.AccessString, originalValueList);

				if (null == matchingValue)
					{
					return true;
					}

				if (0 != string.Compare (matchingValue.StringValue, item.StringValue))
					{
					return true;
					}
				}

			return false;
			}

		// *************************************
		private IECPropertyValue  GetCompareValueFromList (string accessString, List<IECPropertyValue> originalList)
			{
			foreach (IECPropertyValue item in originalList)
				{
				if (accessString.Equals (item.AccessString))
					{
					return item;
					}
				}

			return null;
			}

		// *************************************
		private void HandleMultiSelectChange (object senderIn, ListViewItemSelectionChangedEventArgs eventArgsIn)
			{
			RefreshPropertyGridDisplay ();
			}

		// *************************************
		private void HandleAfterLabelEdit (object sender, LabelEditEventArgs e)
			{
			// Stop editing without any result.
			if (! e.CancelEdit)
				{
				// A null label means the edit ended with no new text, so the item keeps its name.
				if (null == e.Label)
					{
					// Stop editing without any result.
					e.CancelEdit = true;
					}
				else
					{
					StyleListViewItem item = (StyleListViewItem) Items [e.Item];

					// Check for same (includes just trimming label with blanks).
					if (0 == string.Compare (e.Label, item.Text))
						{
						e.CancelEdit = true;
						}
					// reject double names.
					else if (NameAlreadyExist(e.Label, null))
						{
						e.CancelEdit = true;
						}
					else
						{
						System.Text.RegularExpressions.Regex matchSymbols = new System.Text.RegularExpressions.Regex (@"[\\<>/.""?*|,='&]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
						System.Text.RegularExpressions.Match findSymbols = matchSymbols.Match (e.Label);

						// We will not accept '&',',','=' ,' " (DQUOTE), ' ' (APOS), '<', and '>' in a detailing symbol style name
						if((e.Label.Trim().Length > 0) && ! string.IsNullOrEmpty(e.Label) && !findSymbols.Success)
							{
							item.IsDirty = true;
							ToolBar.EnableTools ();
							}
						else
							{
							e.CancelEdit = true;
							}
						}
					}
				}
			}

		// *************************************
		private void HandleBeforeLabelEdit (object sender, LabelEditEventArgs e)
			{
			StyleListViewItem item = (StyleListViewItem) Items [e.Item];

			// A clean item can be renamed only when it has a writable local node. Any item linked
			// to a library is never renamed, even when dirty.
			if (! item.IsDirty)
				{
				if ((null == item.LocalDataTreeNode) || item.LocalDataTreeNode.IsReadOnly)
					{
					e.CancelEdit = true;
					return;
					}
				}

			if (null != item.LibraryDataTreeNode)
				{
				e.CancelEdit = true;
				}
			}

		// *************************************
		private void HandleKeyDown (object sender, KeyEventArgs e)
			{
			// The delete command can get to this level because it is 
			//	part of the menu - if we don't handle it here, try
			//	to pass it on further.
			e.Handled = false;

			// Only Delete keys forwarded from another control are handled here. Keys pressed in
			// the list itself stay unhandled so they are processed as usual.
			if ((this != sender) && (e.KeyCode == Keys.Delete))
				{
				e.Handled = true;

				if ((SelectedItems.Count > 0) && GetEnableValue ("Delete"))
					{
					DeleteSelectedItems ();
					}
				}
			}

		// *************************************
		void HandleDoubleClick (object sender, System.EventArgs e)
			{
			// Save the item first if needed.
			if (GetEnableValue ("Save"))
				{
				SaveSelectedItems ();
				}

			// If it gets to here, then it is ok to double click.
			ActivateStyle ();
			}

		// *************************************
		private void PropertyGridValueChanged(object sender, ECPropertyValueChangedEventArgs args)
			{
			if ((null != args) && (null != args.PropertyValue) && (null != args.PropertyValue.Instance))
				{
				// Because this is not a drop down of items to pick from.  We need
				//	to worry about what the user scrolls through while to choose values.
				StyleListViewItem listViewItem = args.PropertyValue.Instance.ReferenceObject as StyleListViewItem;
				if (null != listViewItem)
					{
					if (null != listViewItem.LibraryDataTreeNode)
						{
						if (ContainsDifferences (listViewItem.EditInstanceList, listViewItem.LibraryDataTreeNode.ECInstanceList))
							{
							listViewItem.ImageKey = "LibraryDifferent";
							}
						else
							{
							listViewItem.ImageKey = "LibraryMatch";
							}
						}

					// With no local node, any change leaves the item dirty. With a local node, the
					// item is dirty only while it differs from the stored list, so editing a value
					// back to its original clears the flag.
					if (null == listViewItem.LocalDataTreeNode)
						{
						listViewItem.IsDirty = true;
						}
					else
						{
						listViewItem.IsDirty = ContainsDifferences (listViewItem.EditInstanceList, listViewItem.LocalDataTreeNode.ECInstanceList);
						}

					ToolBar.EnableTools ();
					}
				}
			}

		// *************************************
		private string GetString(string key)
			{
			return TemplateExtensionManager.GetLocalizedString(key);
			}

		// *************************************
		private ECInstanceListSet CollectInstancesToEdit ()
			{
			// With nothing selected this returns null, and the grid is given null to edit.
			if (0 == SelectedItems.Count)
				{
				return null;
				}

			ECInstanceListSet editInstanceSet = new ECInstanceListSet ();

			foreach (StyleListViewItem viewItem in SelectedItems)
				{
				ECInstanceList list = viewItem.EditInstanceList;
				// Items with no edit list are left out, such as a library style reverted by a
				// delete.
				if (null != list)
					{
					list.TrimExcess ();
					editInstanceSet.Add (list);
					}
				}

			return editInstanceSet;
			}

		// *************************************
		private bool AllSelectedItemsAreDirty ()
			{
			foreach (StyleListViewItem item in SelectedItems)
				{
				if (! item.IsDirty)
					{
					return false;
					}
				}

			return true;
			}

		// ********************************************************************
		internal StyleListViewItem CreateStyleListViewItem ()
			{
			string newName = GetNextAvailableName (GetString ("LABEL_NewDetailSymbol"), null);
			ECInstanceList	newInstanceList = new ECInstanceList ();

			// A new style is cloned from the first library-linked item if there is one, otherwise
			// from the first row. Only with an empty list is a default instance list created, and
			// a null from that call means no item is added.
			foreach (StyleListViewItem itemInList in Items)
				{
				if (null != itemInList.LibraryDataTreeNode)
					{
					StyleListViewItem newItem = new StyleListViewItem (newName);

					foreach (IECInstance editInstance in itemInList.EditInstanceList)
						{
						// The clone for this type of instance is currently readonly.
						// Save the current state and set to to be editable.
						bool wasReadOnly = editInstance.IsReadOnly;
						editInstance.IsReadOnly = false;

						IECInstance newInstance = editInstance.Clone () as IECInstance;

						// Turn readonly property back on if it needs to be on.
						editInstance.IsReadOnly = wasReadOnly;

						newInstance.ReferenceObject = newItem;

						newInstanceList.Add (newInstance);
						}

					newItem.EditInstanceList = newInstanceList;
					newItem.ImageKey = "Library";
					newItem.IsDirty = true;
					Items.Add (newItem);
					newItem.EnsureVisible ();
					newItem.BeginEdit ();
					return newItem;
					}
				}

			// If it didn't get to here, there was nothing in the library, but there might be something
			//	in the file.
			StyleListViewItem newListItem = null;
			if (Items.Count > 0)
				{
				StyleListViewItem firstItem = (StyleListViewItem) Items[0];

				newListItem = new StyleListViewItem (newName);

				foreach (IECInstance editInstance in firstItem.EditInstanceList)
					{
					// The clone for this type of instance is currently readonly.
					// Save the current state and set to to be editable.
					bool wasReadOnly = editInstance.IsReadOnly;
					editInstance.IsReadOnly = false;

					IECInstance newInstance = editInstance.Clone () as IECInstance;

					// Turn readonly property back on if it needs to be on.
					editInstance.IsReadOnly = wasReadOnly;

					newInstance.ReferenceObject = newListItem;

					newInstanceList.Add (newInstance);
					}

				newListItem.EditInstanceList = newInstanceList;
				newListItem.IsDirty = true;
				}
			else
				{
				// Really create a brand new one.
				newInstanceList = DetailSymbolExtender.Instance.CreateNewStyleInstanceList ();
				if (null == newInstanceList)
					{
					return null;
					}

				newListItem = new StyleListViewItem (newInstanceList, newName);
				}

			if (null != newListItem)
				{
				newListItem.ImageKey = "Library";
				Items.Add (newListItem);
				newListItem.EnsureVisible ();
				newListItem.BeginEdit ();
				}

			return newListItem;
			}

		// *************************************
		public StyleTemplateDataGrid PropertyGrid
			{
			get
				{
				return m_PropertyGrid;
				}

			set
				{
				// Clearing the property only detaches change processing. The old grid is not
				// disposed here, unlike in ClearPropertyGrid.
				if (null == value)
					{
					StyleTemplateDataGrid propertyGrid = m_PropertyGrid;
					if (null != propertyGrid)
						{
						propertyGrid.ClearECInstanceChangeProcessing ();
						}
					}

				m_PropertyGrid = value;
				}
			}

		// *************************************
		public DetailSymbolToolBar ToolBar
			{
			get
				{
				return m_ToolBar;
				}
			}

		// *************************************
		// Critical routine.
		public void Initialize (DetailSymbolToolBar toolbar)
			{
			// Make sure the image sizes are setup correctly.
			Size iconSize = new Size (16, 16);	

			SmallImageList = IconUtils.CreateStylesImageList (iconSize);
			HideSelection = false;
			ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler (this.HandleMultiSelectChange);
			AfterLabelEdit += new LabelEditEventHandler (HandleAfterLabelEdit);
			BeforeLabelEdit += new LabelEditEventHandler (HandleBeforeLabelEdit);
			KeyDown += new KeyEventHandler (HandleKeyDown);
			DoubleClick += HandleDoubleClick;

			DetailSymbolContextMenu contextMenu = new DetailSymbolContextMenu (this);
			this.ContextMenuStrip = contextMenu;	// do after fill.
			contextMenu.Initialize ();

			// ToolBar is null until this runs. Refreshing the grid, showing the controls and
			// finishing a label edit all call into it.
			m_ToolBar = toolbar;
			toolbar.Initialize ();
			}

		// *************************************
		// Critical routine.
		public void Load(bool clearFirst)
			{
			BeginUpdate();

			if (clearFirst)
				{
				Empty ();
				}

			// The order sets which node wins a name match: the active file first, then
			// MS_DGNLIBLIST, then the system list.
			FileNameList  dgnLibList = new FileNameList ();
			dgnLibList.Add(new Bentley.Internal.MicroStation.FileName (Bentley.Internal.MicroStation.Session.Instance.GetActiveFileName()));

			dgnLibList.LoadUsingCfgVariable("MS_DGNLIBLIST", false);
			dgnLibList.LoadUsingCfgVariable("_USTN_SYSTEMDGNLIBLIST", true);

			List<StyleListViewItem> itemList = new List<StyleListViewItem> ();

			foreach (FileName fullFileName in dgnLibList)
				{
				DgnFileEntry	fileEntry = DetailSymbolExtender.DataTree.FileList.GetEntryByName(fullFileName.StoredName);
				if ((null != fileEntry) && fileEntry.DisplayInCustomizeDialog)
					{
					PopulateListViewFromDataTree (fileEntry.Nodes, itemList);
					}
				}

			// Items are added only after every file has been scanned, because the name matching
			// needs the complete list. BeginUpdate and EndUpdate keep the control from redrawing
			// for each item.
			Items.AddRange (itemList.ToArray ());

			EndUpdate();
			}

		// *************************************
		public void Empty ()
			{
			Items.Clear ();
			ClearPropertyGrid ();
			}

		// *************************************
		public void ShowAssociatedControls ()
			{
			Show ();
			ToolBar.Show ();
			ToolBar.EnableTools ();

			Select ();

			SyncyPropertyGridData ();
			}

		// *************************************
		public void HideAssociatedControls ()
			{
			Hide ();
			ToolBar.Hide ();
			ClearPropertyGrid ();
			}

		// *************************************
		public void CancelLabelEdits ()
			{
			// The cancel message is sent only when exactly one item is selected, through the base
			// WndProc with both parameters zero.
			if (SelectedItems.Count == 1)
				{
				const Int32 LVM_CANCELEDITLABEL = 4275; // Not exported from ListViewNative.
				IntPtr hWnd = this.Handle;
				IntPtr wParam = IntPtr.Zero;
				IntPtr lParam = IntPtr.Zero;

				Message m = Message.Create (hWnd, (LVM_CANCELEDITLABEL), wParam, lParam);
				base.WndProc(ref m);
				}
			}

		// *************************************
		private bool NameAlreadyExist (string name, StyleListViewItem item)
			{
			foreach (StyleListViewItem listItem in Items)
				{
				if (item == listItem)
					{
					continue;
					}

				if (0 == string.Compare (name, listItem.Text, true/*ignore case*/))
					{
					return true;
					}
				}

			return false;
			}

		// *************************************
		public string GetNextAvailableName (string baseName, StyleListViewItem item)
			{
			// With an empty list the base name is returned as it is.
			if (0 == Items.Count)
				{
				return baseName;
				}

			// Only this first check skips the item itself, so an item can keep its own name. The
			// suffixed names are checked against every item.
			if (!NameAlreadyExist (baseName, item))
				{
				return baseName;
				}

			// Suffixes are tried from 1 upward. If "Arrow" and "Arrow(1)" already exist, the
			// result is "Arrow(2)". After 9999 failed tries the base name comes back unchanged.
			int suffix = 1;
			string newName;

			do
				{
				// Get rid of CS3003 warning.
				int shortSuffix = suffix;
				newName = string.Format (@"{0}({1})", baseName, shortSuffix.ToString ());
				if (!NameAlreadyExist (newName, null))
					{
					return newName;
					}
				suffix++;
				}
			while (suffix < 10000);

			return baseName;
			}

		// *************************************
		public virtual void ClearPropertyGrid ()
			{
			StyleTemplateDataGrid propertyGrid = m_PropertyGrid;

			if (null != propertyGrid)
				{
				propertyGrid.ClearECInstanceChangeProcessing ();

				propertyGrid.Dispose ();
				m_PropertyGrid = null;
				// Every control in the properties panel is removed, not only the grid.
				m_PropertiesPanel.Controls.Clear ();
				}
			}

		// *************************************
		public virtual void SyncyPropertyGridData ()
			{
			// Empty out the list (the user might have been editing it 
			// when they switched to a different list). 
			// 
			// As long as we aren't switching to a new manager, we need
			// to make sure the grid is blow away, too, to make sure 
			// that the ECInstanceFile caches are cleared.
			foreach (StyleListViewItem item in Items)
				{
				// Cached instance lists on writable nodes are emptied. Read-only nodes keep
				// theirs.
				if ((null != item.LocalDataTreeNode) && (!item.LocalDataTreeNode.IsReadOnly))
					{
					item.LocalDataTreeNode.ECInstanceList.Clear ();
					}

				if ((null != item.LibraryDataTreeNode) && (!item.LibraryDataTreeNode.IsReadOnly))
					{
					item.LibraryDataTreeNode.ECInstanceList.Clear ();
					}
				}
			}

		}	// DetailSymbolStylesListView.
}	// Namespace.
