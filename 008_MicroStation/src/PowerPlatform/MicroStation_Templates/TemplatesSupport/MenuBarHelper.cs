using System;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;

/// <summary>
/// Merges customization menu entries into a baseline menu tree.
/// </summary>
public class MenuBarHelper
	{
	/// <summary>
	/// Returns null when UIType is absent. Values other than the two resource names pass through
	/// unchanged.
	/// </summary>
	public static string GetMenuUiType(IECInstance instance)
		{
		string menuUiType = ECInstanceHelper.GetInstanceStringValue(instance, "UIType", null);
		if (null == menuUiType)
			{
			return null;
			}

		// NOTE: Template in ECSchemaLib contains "RscMenu" and "RscMenuItem" instead of "AppMenu" and "AppMenuItem", therefore we must trap on both
		if (menuUiType.Equals("RscMenu"))
			{
			menuUiType = "AppMenu";
			}

		if (menuUiType.Equals("RscMenuItem"))
			{
			menuUiType = "AppMenuItem";
			}

		return menuUiType;
		}

	/// <summary>
	/// Recursively searches for the AppMenu whose MenuId equals menuId. With searchId 0 the menu
	/// itself is returned along with its parent. Otherwise the menu's direct children are scanned
	/// for a matching SearchId. menuId 0, which is also the default when no id is stored, always
	/// fails.
	/// </summary>
	private static bool FindMenuNodeByIds(ref ECXDataTreeNode lookUpNode, ref ECXDataTreeNode lookupParentNode, ECXDataTreeNodeCollection baselineDataNodes, int menuId, int searchId)
		{
		if (0 == menuId)
			{
			return false;
			}
		else
			{
			foreach (ECXDataTreeNode node in baselineDataNodes)
				{
				IECInstance componentUIInstance = node.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
				if (null == componentUIInstance)
					continue;

				string testUiType = ECInstanceHelper.GetInstanceStringValue(componentUIInstance, "UIType", null);
				if (String.IsNullOrEmpty(testUiType))
					continue;

				if (testUiType.Equals("AppMenu") || testUiType.Equals("RscMenu"))
					{
					// A menu without MenuId reads as -1 and is skipped together with its children,
					// since the recursion below is never reached.
					int testMenuId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, "AppMenu.MenuId", -1);
					if (-1 == testMenuId)
						continue;

					if (menuId == testMenuId)
						{
						if (0 == searchId)
							{
							lookUpNode = node;
							lookupParentNode = node.ParentNode;
							return true;
							}

						// check each child item
						int testSearchId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, "AppMenu.SearchId", 0);
						// The parent is set before the children are scanned, so it remains set
						// even when the method returns false.
						lookupParentNode = node;
						foreach (ECXDataTreeNode childNode in node.Nodes)
							{
							IECInstance componentUIInstance2 = childNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
							if (null == componentUIInstance2)
								continue;

							string uiType = ECInstanceHelper.GetInstanceStringValue(componentUIInstance2, "UIType", String.Empty);
							if (uiType.Equals("AppMenu") || uiType.Equals("RscMenu"))
								{
								// it's a sub-menu
								testSearchId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance2, "AppMenu.SearchId", -1);
								}
							else if (uiType.Equals("AppMenuItem") || uiType.Equals("RscMenuItem"))
								{
								// it's a menu item
								testSearchId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance2, "AppMenuItem.SearchId", -1);
								}

							if (-1 == testSearchId)
								continue;

							if (searchId == testSearchId)
								{
								lookUpNode = childNode;
								return true;
								}
							}

						return false;// return from for each node loop - menu specified by menuId not found in baseline tree
						}
					else
						{
						// Only menus with a different id are descended into; once a menu matches,
						// the search ends whether or not the child was found.
						if (FindMenuNodeByIds(ref lookUpNode, ref lookupParentNode, node.Nodes, menuId, searchId))
							{
							return true;
							}
						}
					}
				}
			}

		return false;
		}


	/// <summary>
	/// Resolves menuPath. If that node is a UserDeleteMenuEntry, returns the first later sibling
	/// with the same name whose UIType is something else. Only siblings after the deleted node are
	/// considered. Returns null if the path, its UI instance or its UIType is missing, or if no
	/// such sibling exists.
	/// </summary>
	public static ECXDataTreeNode GetFirstActiveMenuNode(string menuPath, ECXDataTreeNodeCollection baselineDataNodes)
		{
		// find the root menu node
		ECXDataTreeNode rootMenuNode = baselineDataNodes.FindNodeByPath(menuPath);
		if (null == rootMenuNode)
			{
			return null;
			}

		// verify the value of "UI Type" property is not "UserDeleteMenuEntry"
		IECInstance rootNodeECInstance = rootMenuNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
		if (null == rootNodeECInstance)
			{
			return null;
			}

		string stringValue = ECInstanceHelper.GetInstanceStringValue(rootNodeECInstance, "UIType", null);
		if (null == stringValue)
			{
			return null;
			}


		// Replace User deleted menu nodes with base action nodes.
		if (!stringValue.Equals("UserDeleteMenuEntry"))
			{
			return rootMenuNode;
			}


		// get reference to the parent node
		IECXDataTreeNodeCollectionOwner parentOfRootNode = rootMenuNode.Parent;
		if (null == parentOfRootNode)
			{
			return null;
			}

		// ensure that the rootMenuNode is actually a child of the parent node
		int indexOfRootNode = parentOfRootNode.Nodes.IndexOf(rootMenuNode);
		// IndexOf gives -1 when the node is not among the parent's direct children.
		if (indexOfRootNode < 0 || indexOfRootNode >= parentOfRootNode.GetNodeCount(false))
			{
			return null;
			}


		// search for a sibling with the same name that is not "UserDeleteMenuEntry"
		int index = indexOfRootNode + 1;
		// Needed because the do-while below reads Nodes[index] before it checks the bound; a
		// deleted node that is the last child has nothing to substitute.
		if (index >= parentOfRootNode.GetNodeCount(false))
			{
			return null;
			}

		do
			{
			ECXDataTreeNode aSibling = parentOfRootNode.Nodes[index];
			// same menu name?
			if (aSibling.Name.Equals(rootMenuNode.Name))
				{
				// check our interesting property type - looking for something other than "UserDeleteMenuEntry"
				IECInstance siblingNodeECInstance = aSibling.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
				stringValue = ECInstanceHelper.GetInstanceStringValue(siblingNodeECInstance, "UIType", null);
				if (null != stringValue && !stringValue.Equals("UserDeleteMenuEntry"))
					return aSibling;
				}

			++index;
			}
		while (index < parentOfRootNode.GetNodeCount(false));

		// no valid nativeData node left that contains the delete menu path element
		return null;
		}


	/// <summary>
	/// Finds where a menuType entry goes, using its ModificationData paths. Without MenuPath,
	/// RelativeItem is used as an absolute path; failing that, the last top-level baseline node is
	/// used and lookupParentNode is left untouched. With MenuPath, the parent becomes the active
	/// menu at that path and RelativeItem picks one of its children. Returns true only when
	/// lookUpNode was found.
	/// </summary>
	private static bool FindMenuNodeByModificationDataPaths(ref ECXDataTreeNode lookUpNode, ref ECXDataTreeNode lookupParentNode, ECXDataTreeNodeCollection baselineDataNodes, IECInstance menuDataInstance, string menuType)
		{
		string menuPathStr = ECInstanceHelper.GetInstanceStringValue(menuDataInstance, menuType + ".ModificationData.MenuPath", String.Empty);

		// check for the required read-only property - //  .MenuPath
		if (String.IsNullOrEmpty(menuPathStr))
			{
			// check for the optional readonly-property which references a relative menu item node  .RelativeItem
			string relativeItemStr = ECInstanceHelper.GetInstanceStringValue(menuDataInstance, menuType + ".ModificationData.RelativeItem", String.Empty);
			if (!String.IsNullOrEmpty(relativeItemStr))
				{
				// look for the relative item node
				ECXDataTreeNode relativeItemNode = baselineDataNodes.FindNodeByPath(relativeItemStr);
				// Assigned even when null, so a failed lookup clears any earlier result.
				lookUpNode = relativeItemNode;
				if (null != relativeItemNode)
					{
					return true;
					}
				}

			// attach the menu at the end of the level unless some alternate location can be found later that adjusts the insertion index
			int maxIndex = baselineDataNodes.Count;
			if (maxIndex <= 0)
				{
				// baseline tree doesn't contain  any nodes
				return false;
				}

			ECXDataTreeNode lastDataNode = baselineDataNodes[maxIndex - 1];
			lookUpNode = lastDataNode;
			// adding parent menu placeholder
			return ((null != lastDataNode) ? true : false);
			}

		// .MenuPath length is greater than 0 - find the base lookUpNode
		ECXDataTreeNode lookupParentNode_0 = GetFirstActiveMenuNode(menuPathStr, baselineDataNodes);
		// Assigned before the null check, so a failed lookup also clears a parent left by
		// FindMenuNodeByIds.
		lookupParentNode = lookupParentNode_0;
		if (null == lookupParentNode_0)
			{
			return false;
			}

		// look for the node property that allows an override to the relative node location
		string relativeItemStr0 = ECInstanceHelper.GetInstanceStringValue(menuDataInstance, menuType + ".ModificationData.RelativeItem", null);
		if (!String.IsNullOrEmpty(relativeItemStr0))
			{
			ECXDataTreeNode lookupParentNode1 = lookupParentNode;
			// RelativeItem is consulted only when the parent has children; otherwise the method
			// returns false with the parent still set.
			if (null != lookupParentNode1 && lookupParentNode1.GetNodeCount(false) > 0)
				{
				// "-#N" selects the Nth separator child (named "-"), counting from 1; for example
				// "-#2" is the second separator.
				if (relativeItemStr0.StartsWith("-#"))
					{
					int hyphenIndex = 0;
					int hyphenNumber = int.Parse(relativeItemStr0.Substring(2));
					foreach (ECXDataTreeNode treeNode in lookupParentNode.Nodes)
						{
						if (treeNode.Name.Equals("-"))
							{
							++hyphenIndex;
							if (hyphenIndex == hyphenNumber)
								{
								lookUpNode = treeNode;
								return true;
								}
							}
						}
					}
				else if (relativeItemStr0.EndsWith("_##"))
					{
					// looking for the node index - need to get the full string for the index
					int hashTagEndIndex = relativeItemStr0.LastIndexOf("_##");
					int lastHyphen = relativeItemStr0.LastIndexOf("^");
					if (hashTagEndIndex > 0 && lastHyphen > 0)
						{
						try
							{
							int nodeIndex = int.Parse(relativeItemStr0.Substring(lastHyphen + 1, hashTagEndIndex - lastHyphen - 1));
							if (lookupParentNode.GetNodeCount(false) > nodeIndex)
								{
								lookUpNode = lookupParentNode.Nodes[nodeIndex];
								return true;
								}
							}
						catch (System.FormatException)
							{
							return false;
							}
						}
					}
				else
					{
					// Any other form is a path relative to the parent menu's children.
					ECXDataTreeNode relativeItemNode = lookupParentNode.Nodes.FindNodeByRelativePath(relativeItemStr0);
					lookUpNode = relativeItemNode;
					if (null != relativeItemNode)
						{
						return true;
						}
					}
				}
			}

		return false;
		}


	/// <summary>
	/// Applies one customization node. A UserDeleteMenuEntry is not inserted; it is stored as the
	/// Tag of the baseline node it deletes, located first by ids and then by MenuPath. Any other
	/// type is inserted next to the node it locates.
	/// </summary>
	private static void ProccessAddMenuEntryToBaselineTree(ECXDataTreeNode dataNode, ECXDataTreeNodeCollection baselineDataNodes)
		{
		IECInstance componentUIInstance = dataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
		if (null != componentUIInstance)
			{
			string uiType = GetMenuUiType(componentUIInstance);
			if (!String.IsNullOrEmpty(uiType))
				{
				if (uiType.Equals("UserDeleteMenuEntry"))
					{
					ECXDataTreeNode lookUpNode = null;
					ECXDataTreeNode lookupParentNode = null;

					int menuId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, "UserDeleteMenuEntry.MenuId", 0);
					int itemSearchId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, "UserDeleteMenuEntry.ItemSearchId", 0);

					// look for node by menuId & itemSearchId specified in DeleteMenuEntry 
					if (FindMenuNodeByIds(ref lookUpNode, ref lookupParentNode, baselineDataNodes, menuId, itemSearchId) && null != lookUpNode && null == lookUpNode.Tag)
						{
						lookUpNode.Tag = dataNode;
						}
					else
						{
						string menuPathStr = ECInstanceHelper.GetInstanceStringValue(componentUIInstance, "UserDeleteMenuEntry.MenuPath", null);
						if (!String.IsNullOrEmpty(menuPathStr))
							{
							lookUpNode = baselineDataNodes.FindNodeByPath(menuPathStr);
							if (null != lookUpNode && null == lookUpNode.Tag)
								{
								lookUpNode.Tag = dataNode;
								}
							}
						}

					return;
					}
				else
					{
					int menuId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, uiType + ".ModificationData.MenuId", 0);
					int searchId = ECInstanceHelper.GetInstanceIntValue(componentUIInstance, uiType + ".ModificationData.ItemSearchId", 0);
					ECXDataTreeNode lookUpNode = null;
					ECXDataTreeNode lookupParentNode = null;
					if (!FindMenuNodeByIds(ref lookUpNode, ref lookupParentNode, baselineDataNodes, menuId, searchId))
						{
						FindMenuNodeByModificationDataPaths(ref lookUpNode, ref lookupParentNode, baselineDataNodes, componentUIInstance, uiType);
						// Both null means no placement was found, and the entry is dropped.
						if (null == lookUpNode && null == lookupParentNode)
							{
							return;
							}
						}

					// adding or inserting
					bool useRelativeLocation = ((1 == ECInstanceHelper.GetInstanceIntValue(componentUIInstance, uiType + ".ModificationData.RelativeLocation", 1)) ? true : false);
					// With no parent, the entry goes to the top level of the "__MicroStation__"
					// file entry in TemplateExtensionManager.MenuDataTree, not into
					// baselineDataNodes.
					if (null == lookupParentNode)
						{
						// add to the root from tree
						DgnFileEntry fileEntry = TemplateExtensionManager.MenuDataTree.GetFileEntryByName("__MicroStation__");

						int insertIndex = fileEntry.GetNodeCount(false);
						if (null != lookUpNode)
							{
							insertIndex = fileEntry.Nodes.IndexOf(lookUpNode);
							}

						insertIndex += ((useRelativeLocation) ? 1 : 0);
						// If lookUpNode is not a top-level child, IndexOf gives -1. With
						// RelativeLocation 1 that becomes 0 and the entry is inserted first;
						// otherwise -1 is clamped to the end.
						if (insertIndex < 0 || insertIndex > fileEntry.GetNodeCount(false))
							{
							insertIndex = fileEntry.GetNodeCount(false);
							}
						fileEntry.Nodes.Insert(insertIndex, dataNode);
						}
					else
						{
						if (null == lookUpNode)
							{
							// Parent found but no relative item: insert as the first child.
							lookupParentNode.Nodes.Insert(0, dataNode);
							}
						else
							{
							int insertIndex = lookupParentNode.GetNodeCount(false);
							if (null != lookUpNode)
								{
								insertIndex = lookupParentNode.Nodes.IndexOf(lookUpNode);
								}

							insertIndex += (useRelativeLocation) ? 1 : 0;
							if (insertIndex < 0 || insertIndex > lookupParentNode.GetNodeCount(false))
								{
								insertIndex = lookupParentNode.GetNodeCount(false);
								}

							lookupParentNode.Nodes.Insert(insertIndex, dataNode);
							}
						}

					return;
					}
				}
			}
		}

	/// <summary>   Adds the entries from dataNodes to baselineDataNodes, where extension data "CustomMenu" can  
	///				attach new nodes to the  baseline tree.
	///			</summary>
	///	<param name="dataNodes">The nodes to be added to the baseline tree</param>
	///	<param name="baselineDataNodes">The baseline tree to be modified</param>
	///	<param name="processInReverseOrder">True - iterate dataNodes collection in reverse </param>
	public static void AddMenuEntryToBaselineTree(ECXDataTreeNodeCollection dataNodes, ECXDataTreeNodeCollection baselineDataNodes, bool processInReverseOrder)
		{
		// Reversing matters when several entries target the same anchor. For example, A and B both
		// placed after X give X, B, A going forward, and X, A, B in reverse.
		if (processInReverseOrder)
			{
			// For iterating the list in reverse with i instead of removing elements, we don't check for case that Count = 0
			for (int i = dataNodes.Count - 1; i >= 0; --i)
				{
				ECXDataTreeNode dataNode = dataNodes[i];
				if (null != dataNode)
					{
					ProccessAddMenuEntryToBaselineTree(dataNode, baselineDataNodes);
					}
				}
			}
		else
			{
			foreach (ECXDataTreeNode dataNode in dataNodes)
				{
				ProccessAddMenuEntryToBaselineTree(dataNode, baselineDataNodes);
				}
			}
		}
	}
