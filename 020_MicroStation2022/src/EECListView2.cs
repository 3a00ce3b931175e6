/*
 * Shows EC instances in a virtual, owner-drawn fast object list whose columns are built from the
 * properties of one EC class and, optionally, of a related class. The constructors store the
 * classes and apply display defaults. The first LoadECInstances call builds the columns, either
 * from the column list saved in workspace settings or from the business key plus properties
 * flagged for display, and then loads the rows. Each column keeps an ECPropertyData in its Tag,
 * and one shared aspect getter reads values through it, either directly or joined from related
 * instances. On disposal the visible column order and widths are written back to workspace
 * settings before the handlers are detached. The file also holds subitem event-argument types and
 * a column-text comparer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using BrightIdeasSoftware;
using System.ComponentModel;
using System.Collections;
using System.Text;
using System.Reflection;
using System.IO;
using System.Drawing;
namespace Bentley.Plant.Utilities
{
	/// <summary>
	/// Event data naming a list item and one of its subitem columns; the index stays -1 only if a
	/// subclass never passes one through the constructor.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		ListViewItem _item;
		int _subItemIndex = -1;

		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			_subItemIndex = subItem;
			_item = item;
		}
		
		public int SubItem { get { return _subItemIndex; } }
		public ListViewItem Item { get { return _item; } }
}

	/// <summary>
	/// Adds the text to display after editing and a Cancel flag; both have setters, so a handler
	/// can change them before the raiser reads them back.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		string _text = string.Empty;
		bool _cancel = true;
		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string display, bool cancel) :
		base(item, subItem)
		{
			_text = display;
			_cancel = cancel;
		}

		public string DisplayText { get { return _text; } set { _text = value; } }
		public bool Cancel { get { return _cancel; } set { _cancel = value; } }
	}

	/// <summary>
	/// IComparer for ListViewItem objects that compares the text of the subitem at ByColumn as
	/// plain strings.
	/// </summary>
	public class ListViewSorter : System.Collections.IComparer
	{
		private int Column;
		private int LastColumn;
		
		public int Compare(Object o1, Object o2)
		{
			// If either argument is not a ListViewItem, the pair compares as equal.
			if (!(o1 is ListViewItem))
				return (0);
			if (!(o2 is ListViewItem))
				return (0);

			ListViewItem lvi2 =  ((ListViewItem) o2);
			// ByColumn must be a valid subitem index for both items, otherwise the SubItems
			// indexer throws.
			string str2 = lvi2.SubItems[ByColumn].Text;
			ListViewItem lvi1 =  ((ListViewItem) o1);
			string str1 = lvi1.SubItems[ByColumn].Text;

			int iCompareResult;

			// The Sorting value of the second item's ListView sets the operand order: under
			// Ascending, "A" against "B" is compared as ("B","A") and gives a positive result; in
			// every other mode the result is String.Compare(str1, str2).
			if(lvi2.ListView.Sorting == SortOrder.Ascending)
			{
				iCompareResult = String.Compare(str2,str1); 
			}
			else
			{
				iCompareResult = String.Compare(str1, str2);
			}
			// Records the column used by the latest comparison.
			LastSort = ByColumn;
			return iCompareResult;
		}

		public int ByColumn
		{
			get {return Column;}
			set {Column = value;}
		}
		
		public int LastSort
		{
			get {return LastColumn;}
			set {LastColumn = value;}
		}
	}

	/// <summary>
	/// Rows are IECInstance objects and every column carries an ECPropertyData in Tag; _ECClass is
	/// the main class, and _ECRelatedClass, when set, adds prefixed columns whose values are read
	/// through relationships.
	/// </summary>
	public class EnhancedECListView2 : BrightIdeasSoftware.FastObjectListView
	{
		private IECClass _ECClass = null;
		private IECClass _ECRelatedClass = null;

		/// <summary>
		/// Write-only; it just forwards to SelectedIndex.
		/// </summary>
		public int ItemSelected
		{
			set
			{ 
				this.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Property name that ColumnInitialization adds as a visible column even when the saved
		/// settings omit it, and that GetCurrentDisplayedProperties skips using a case-insensitive
		/// match.
		/// </summary>
		public string ExtraProperty = "";
		/// <summary>
		/// Read when columns are created and when LoadECInstances first runs, so it must be set
		/// before the first load to have any effect.
		/// </summary>
		public bool AllowGrouping = false;
		public bool MergeRelatedData = false;
		/// <summary>
		/// Filled from the class business key only when no saved settings exist;
		/// ColumnInitialization compares property names with it to record BusinessKeyColumn.
		/// </summary>
		private string BusinessKeyPropertyName = "";
		/// <summary>
		/// Column index that FilterObjects uses to hand the current filter to that column's
		/// highlight renderer.
		/// </summary>
		private int BusinessKeyColumn;
		
		/// <summary>
		/// Column name; when it is non-empty, LoadECInstances and RefreshGrid turn groups on and
		/// lock grouping to it, and showSelectedGroup sorts by it.
		/// </summary>
		public string GroupBy = "";
		/// <summary>
		/// Set when a column from the MRU list has width 0, meaning no saved width; it drives
		/// header-size resizing after the columns are built and content resizing after every load.
		/// </summary>
		private bool _ResizeColumns = false;
		/// <summary>
		/// Copied into PrimarySortOrder by LoadECInstances and RefreshGrid.
		/// </summary>
		public SortOrder SortOrder = SortOrder.Ascending;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Both constructors call this only after the class fields are set. The FilterMenuBuilder
		/// labels are static fields, so assigning them affects every list in the process.
		/// </summary>
		void CommonIntialization()
		{
			Cursor = Cursors.Default;
			FullRowSelect = true;
			GridLines = true;
			HideSelection = false;
			OwnerDraw = true;
			AlternateRowBackColor = Color.White;
			RightToLeft = RightToLeft.No;
			SelectColumnsOnRightClickBehaviour = ObjectListView.ColumnSelectBehaviour.ModalDialog;
			ShowCommandMenuOnRightClick = true;
			ShowImagesOnSubItems = false;
			ShowItemToolTips = true;
			SpaceBetweenGroups = 1;
			TintSortColumn = true;
			UseAlternatingBackColors = true;
			UseCompatibleStateImageBehavior = false;
			UseFiltering = true;
			View = System.Windows.Forms.View.Details;
			VirtualMode = true;
			this.Scrollable = true;
			this.MenuLabelSortAscending=LocalizableStrings.SortAscendingBy;
			this.MenuLabelSortDescending = LocalizableStrings.SortDescendingBy;
			this.MenuLabelGroupBy = LocalizableStrings.GroupBy;
			this.MenuLabelUnsort = LocalizableStrings.Unsort;
			this.MenuLabelSelectColumns = LocalizableStrings.SelectColumns;
			this.MenuLabelTurnOffGroups = LocalizableStrings.TurnOffGroups;
			FilterMenuBuilder.FILTERING_LABEL = LocalizableStrings.Filtering;
			FilterMenuBuilder.CLEAR_ALL_FILTERS_LABEL = LocalizableStrings.ClearAllFilter;
			FilterMenuBuilder.APPLY_LABEL = LocalizableStrings.Apply;
			FilterMenuBuilder.SELECT_ALL_LABEL = LocalizableStrings.SelectAll;

			// These three handlers are removed again in EnhancedECListView2_Disposed, which uses
			// the same methods, so the -= calls match.
			this.Disposed +=new EventHandler(EnhancedECListView2_Disposed);
			this.KeyDown +=new KeyEventHandler(EnhancedECListView_KeyDown);
			this.FormatRow +=new EventHandler<FormatRowEventArgs>(EnhancedECListView2_FormatRow);
			
			
			IECProperty ecBusinessKeyProperty = SchemaUtilities.GetBusinessKeyForClass(_ECClass);
			string propName = ecBusinessKeyProperty != null ? ecBusinessKeyProperty.Name : "";
		}

		/// <summary>
		/// Rows whose instance is referenced out or comes from a reference file are drawn dim grey
		/// on ghost white, and all other instance rows black on white. Exceptions from the checks
		/// are swallowed, leaving that row's colours as they were.
		/// </summary>
		private void EnhancedECListView2_FormatRow(object sender, FormatRowEventArgs e)
		{
			DgnUtilities dgnUtilities = DgnUtilities.GetInstance();
			IECInstance ecInstance = e.Item.RowObject as IECInstance;
			if (ecInstance == null)
				return;

			try
			{
				if(dgnUtilities.IsECInstanceReferencedOut(ecInstance) || dgnUtilities.IsECInstanceFromReferenceFile(ecInstance))
				{
                    e.Item.ForeColor = System.Drawing.Color.DimGray;
                    e.Item.BackColor = System.Drawing.Color.GhostWhite;
               }
				else
				{
                    e.Item.ForeColor = System.Drawing.Color.Black;
                    e.Item.BackColor = System.Drawing.Color.White;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Settings are saved first because SaveSettings reads the ECPropertyData in each column
		/// Tag, which the loop below then clears along with the column delegates.
		/// </summary>
		private void EnhancedECListView2_Disposed(object sender, EventArgs e)
		{
			//Save all the user preferences.
			SaveSettings(_ECClass);
			if (_ECRelatedClass != null)
				SaveSettings(_ECRelatedClass);

			_ECClass = null;
			_ECRelatedClass = null;
			this.ShowGroups = false;
			this.ClearObjects();
			
			// Removing with new delegate instances works because delegate equality compares the
			// target and the method, not the instance.
			for(int i=0;i<this.AllColumns.Count;i++)
			{
				OLVColumn col = this.AllColumns[i];
				col.Tag = null;
				col.AspectGetter -= new AspectGetterDelegate(GetPropertyValueFromECInstance);
				col.GroupKeyGetter -= new GroupKeyGetterDelegate(GetGroupName);
				col.GroupKeyToTitleConverter -= new GroupKeyToTitleConverterDelegate(GetGroupTitle);
			}

			this.AllColumns.Clear();
			
			this.Disposed-=new EventHandler(EnhancedECListView2_Disposed);
			this.KeyDown -=new KeyEventHandler(EnhancedECListView_KeyDown);
			this.FormatRow -=new EventHandler<FormatRowEventArgs>(EnhancedECListView2_FormatRow);
		}

		void EnhancedECListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Capture the key combination CTRL+SHIFT+P
			// and call the ObjectsToHtml method
			if (e.Shift && e.Control && e.KeyCode == Keys.P)
			{
				// The dialog result is not checked; a cancelled dialog leaves FileName empty,
				// which the next test catches.
				SaveFileDialog  saveFileDialog1 = new System.Windows.Forms.SaveFileDialog(); 
				saveFileDialog1.Filter = "HTML Files|*.html" ;
				saveFileDialog1.ShowDialog();

				if (saveFileDialog1.FileName == "")
					return;

				ArrayList fullListOfRows = new ArrayList(); 
							
				// Get all of the objects which the table is using to build its list. 
				for (int i = 0; i < Items.Count; i++){
					// Gathers the row objects of the items the list currently holds, in index
					// order, and passes them to ObjectsToHtml.
					OLVListItem lvItem = GetItem(i);
					fullListOfRows.Add(lvItem.RowObject);
				}

				// Create an HTML table that is displaying all of the data without any 
				// filtering separators or any other artifacts from the ObjectListView. 
				string html = ObjectsToHtml(fullListOfRows); 

				//Write to an HTML file. 
				TextWriter tWriter = new StreamWriter(saveFileDialog1.FileName, false); 
				// The writer was opened with append false, so an existing file is overwritten.
				tWriter.Write(html); 
				tWriter.Close(); 
				
				MessageBox.Show("File written");	
			}
						
		}

		/// <summary>
		/// This function will save the users current column order and column width to the workspace settings.
		/// </summary>
		/// <param name="ecClass"></param>
		void SaveSettings(IECClass ecClass)
		{
			if (ecClass == null)
				return;

			// Keys are property names, so if one property shows in two visible columns, only the
			// first one enumerated is saved.
			Hashtable alreadyDone = new Hashtable();

			ArrayList DisplayOrder = new ArrayList();
			IEnumerator iEnumCols = GetFilteredColumns(View.Details).GetEnumerator();
			while (iEnumCols.MoveNext())
			{
				OLVColumn col = iEnumCols.Current as OLVColumn;

				if (col.IsVisible == true)
				{
					ECPropertyData data = col.Tag as ECPropertyData;
					// Only columns whose data belongs to ecClass are saved, so the main and
					// related classes each keep a separate list under their own key.
					if (data._ECClass.Name == ecClass.Name && !alreadyDone.ContainsKey(data._ECProperty.Name))
					{
						alreadyDone.Add(data._ECProperty.Name,data._ECProperty.Name);
						DisplayOrder.Add(new PropertyDisplayData(data._ECProperty.Name, col.DisplayIndex, col.Width));
					}
				}
			}


			// The list is sorted with PropertyDisplayOrderSorter before writing;
			// GetLastUsedSettings rebuilds the columns in this stored order.
			DisplayOrder.Sort(new PropertyDisplayOrderSorter());

			ArrayList propNames = new ArrayList();

			for (int i = 0; i < DisplayOrder.Count; i++ )
			{
				PropertyDisplayData data = DisplayOrder[i] as PropertyDisplayData;

				// Each entry has the form "Name|Width", for example "LENGTH|120", which
				// GetLastUsedSettings splits on '|'.
				propNames.Add(data.Name + "|" + data.ColumnWidth);
			}
			
			// The key is "EECListView2." plus the lower-cased class name, the same key
			// GetLastUsedSettings reads.
			WorkspaceUtilities.SaveSettings("EECListView2." + ecClass.Name.ToLower(),propNames);
		}
		
		/// collapses all of the grouped rows
		public void CollapseAllGroups()
		{
			//Check to see if we have any groups.
			if (OLVGroups == null)
				return;

			//Loop through the groups and collapse them all.
			for (int i = 0; i < OLVGroups.Count; i++)
			{
				// Sets the flag on each OLVGroup in OLVGroups.
				OLVGroup group = OLVGroups[i];
				group.Collapsed = true;
			}
		}
		/// Get the selected items in a grid as list
		public IList selectedItems()
		{
			// The value returned is the list's SelectedObjects collection.
			IList f = new List<IECInstance>();
			f = this.SelectedObjects;
			return f;
		}

		///shows grouping for selected column 
		public void showSelectedGroup()
		{
			// Turns grouping on for the GroupBy column, sorts ascending by that column and
			// rebuilds the list so the groups appear.
			this.ShowGroups = true;
			this.CanShowGroups = true;
			OLVColumn col = this.GetColumn(this.GroupBy);
			this.PrimarySortColumn = col;
			this.PrimarySortOrder = SortOrder.Ascending;
			this.BuildList();
		}

		/// <summary>
		/// Every column gets the same aspect getter, and gets the grouping delegates only when
		/// AllowGrouping is set. The column is returned without being added to the list.
		/// </summary>
		OLVColumn CreateColumn(string name, string text)
		{
			OLVColumn newColumn = new OLVColumn();
			newColumn.Name = name;
			newColumn.Text = text;
			if (name == BusinessKeyPropertyName)
				newColumn.Hideable = false;
		
			newColumn.AspectGetter += new AspectGetterDelegate(GetPropertyValueFromECInstance);

			if (AllowGrouping)
			{
				newColumn.GroupKeyGetter += new GroupKeyGetterDelegate(GetGroupName);
				newColumn.GroupKeyToTitleConverter +=new GroupKeyToTitleConverterDelegate(GetGroupTitle);
				MenuLabelGroupBy = LocalizableStrings.GroupbyComponentType;
				MenuLabelLockGroupingOn = LocalizableStrings.LockGroupingOnComponentType;
				MenuLabelUnlockGroupingOn = LocalizableStrings.UnlockGroupingFromComponentType;
				newColumn.Groupable = true;
				this.ShowGroups = false;//Must use the button to group.
				this.ShowItemCountOnGroups = true;
			}
			else
			{
				newColumn.Groupable = false;
			}
			return newColumn;
		}

		/// <summary>
		/// Builds a column for one property and attaches its data, without setting visibility or
		/// width.
		/// </summary>
		private void ShowProperty(ECPropertyData property)
		{
			ColumnHeader newColumn;
			OLVColumn newOLVColumn = CreateColumn(property._ECClass.Name  + "." + property._ECProperty.Name, property._ECProperty.DisplayLabel);
			
			newColumn = newOLVColumn as ColumnHeader;
			newColumn.Tag = property;
			this.AllColumns.Add(newOLVColumn);
		}

		/// <summary>
		/// Walks only the columns currently displayed, skipping ExtraProperty and any repeat of a
		/// class and property pair, for example a second "PIPE,LENGTH".
		/// </summary>
		ArrayList GetCurrentDisplayedProperties()
		{
			ArrayList LastDisplayedProperties = new ArrayList();

			Hashtable displayed = new Hashtable();

			for (int i = 0; i < Columns.Count; i++)
			{
				ECPropertyData data = Columns[i].Tag as ECPropertyData;

				if (ExtraProperty != "" && ExtraProperty.ToUpper() == data._ECProperty.Name.ToString().ToUpper())
					continue;

				string index = data._ECClass.Name + "," + data._ECProperty.Name;
				if (displayed.ContainsKey(index))
					continue;

				LastDisplayedProperties.Add(data);
				displayed.Add(index, data);
			}
			return LastDisplayedProperties;
		}


		/// <summary>
		/// The key is a class name from GetGroupName. The title is that class's display label from
		/// PlantSchema, and the raw key is shown when the lookup throws.
		/// </summary>
		private string GetGroupTitle(object key)
		{
			string value = key as string;
			try
			{
				IECClass d = SchemaUtilities.PlantSchema[value];
				return d.DisplayLabel;
			}
			catch(Exception e)
			{
				e.Message.ToString();
				return value;

			}
		}

		/// This is the function called by the ObjectListView when
		/// it needs a group key for a row
		private object GetGroupName(object rowObject)
		{
			// The group key is the instance's class name, so rows group by class whichever
			// groupable column is used.
			IECInstance i = rowObject as IECInstance;
			return ((IECNamedValueContainer)i).ClassDefinition.Name;
		}

		/// This is the function called by the ObjectListView when
		/// it needs an aspect for a column
	
		public object GetPropertyValueFromECInstance(object rowObject, OLVColumn column)
		{
			// Rows that are not IECInstance objects show as blank.
			IECInstance i = rowObject as IECInstance;
			if (i == null) return "";
			ECPropertyData data = column.Tag as ECPropertyData;
			
			// Columns of the main class read the instance directly; any other column goes through
			// GetRelatedData.
			if (data._ECClass.Name == _ECClass.Name)
			{

                IECPropertyValue vv = i.GetPropertyValue(data._ECProperty.Name);
				
				if (vv == null || vv.IsNull || string.IsNullOrEmpty(vv.StringValue))
					return "";
	
				// When the property has a value map with an entry keyed by the stored string, that
				// entry's value is displayed; otherwise the stored string is shown.
				Hashtable mapValues = SchemaUtilities.GetMapValues(data._ECProperty.Name, data._ECClass);
				if (mapValues.Count != 0 && mapValues.Contains(vv.StringValue))
					return mapValues[ vv.StringValue ];

                return vv.StringValue;
            }
			else
			{
				return GetRelatedData(i,data._ECProperty.Name);
			}
		}

		/// <summary>
		/// Joins the values from the relationship targets of _ECRelatedClass type, separated by ",
		/// ". A null value adds empty text, so targets with "A" and then null give "A, ".
		/// </summary>
		private string GetRelatedData(IECInstance ecInstance, string propertyName)
		{
			StringBuilder builder = new StringBuilder();
			IECRelationshipInstanceCollection relatedInstances = ecInstance.GetRelationshipInstances();

			if (relatedInstances == null)
				return "";


			IEnumerator<IECRelationshipInstance> relatedInst = relatedInstances.GetEnumerator();

			while (relatedInst.MoveNext())
			{
				IECRelationshipInstance relInst = relatedInst.Current;
				// Needs _ECRelatedClass to be set; this path is only reached by columns built for
				// the related class.
				if (SchemaUtilities.IsComponentOfType(relInst.Target, _ECRelatedClass.Name))
				{
					IECPropertyValue v = relInst.Target.GetPropertyValue(propertyName);
					if (builder.Length != 0)
						builder.Append(", ");

					if (v == null)
						builder.Append("");
					else if (v.IsNull)
						builder.Append("");
				    else
						builder.Append(v.StringValue);
				}
			}


			if (builder.ToString() == "")
			{
				return "";
			}

			return builder.ToString();

		}//End GetRelatedData

		/// <summary>
		/// Matches on the property name only, ignoring the class, with a linear search.
		/// </summary>
		bool IsPropertyLastUsed(ArrayList LastDisplayedProperties, string PropertyName)
		{
				bool found = false;
				for (int i = 0; i < LastDisplayedProperties.Count; i++)
				{
					ECPropertyData data = LastDisplayedProperties[i] as ECPropertyData;
					if (data._ECProperty.Name == PropertyName)
					{
						found = true;
						break;
					}
				}

				return found;
		}
		/// <summary>
		/// First adds visible columns from the MRU list, in stored order and at stored widths. Then
		/// it adds every remaining property of the class as a hidden column, so users can reveal it
		/// through column selection. A non-empty prefix marks related-class columns with a blue
		/// italic header.
		/// </summary>
		private void ColumnInitialization(IECClass ecClass, string prefix)
		{
			ArrayList MRUOptions = GetLastUsedSettings(ecClass);

			// ExtraProperty is added only when the class actually has it and the MRU list does not
			// already contain it.
			if (ExtraProperty != "" && IsPropertyLastUsed(MRUOptions, ExtraProperty) == false && ecClass[ExtraProperty] != null)
			{
				MRUOptions.Add(new ECPropertyData(ecClass, ecClass[ExtraProperty]));
			}
			
			for (int i = 0; i < MRUOptions.Count;i++)
			{
				ECPropertyData data = MRUOptions[i] as ECPropertyData;
				ColumnHeader colHdr;
				OLVColumn newColumn = CreateColumn(data._ECClass.Name + "." + data._ECProperty.Name, prefix + data._ECProperty.DisplayLabel); 
				colHdr = newColumn as ColumnHeader;
				colHdr.Tag = data;
				newColumn.IsVisible = true;
				newColumn.Width = data._ColumnWidth;
				
				if (newColumn.Width == 0)
				{
					_ResizeColumns = true;
				}
				
				if (prefix != "")
				{
					newColumn.HeaderForeColor = System.Drawing.Color.CornflowerBlue;
					newColumn.HeaderFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8F, System.Drawing.FontStyle.Italic);
				}
				this.AllColumns.Add(newColumn);
				if (data._ECProperty.Name== BusinessKeyPropertyName)
				{
					BusinessKeyColumn = colHdr.Index;
				}
			}

			// Second pass: each property not already placed becomes a hidden column.
			IEnumerator<IECProperty> allProps1 = ecClass.GetEnumerator();

			while (allProps1.MoveNext())
			{
				IECProperty prop = allProps1.Current;
				if (IsPropertyLastUsed(MRUOptions, prop.Name) == false)
				{
					ColumnHeader colHdr;
					OLVColumn newColumn = CreateColumn(prop.ClassDefinition.Name + "." + prop.Name, prefix + prop.DisplayLabel);
					colHdr = newColumn as ColumnHeader;
					colHdr.Tag = new ECPropertyData(ecClass, prop);
					newColumn.IsVisible = false;
					if (prefix != "")
					{
						newColumn.HeaderForeColor = System.Drawing.Color.CornflowerBlue;
						newColumn.HeaderFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8F, System.Drawing.FontStyle.Italic);
					}
					this.AllColumns.Add(newColumn);
					if (prop.Name== BusinessKeyPropertyName)
					{
						BusinessKeyColumn = colHdr.Index;
					}
				}
			}

			// RebuildColumns brings the displayed Columns in line with AllColumns and their
			// IsVisible flags.
			this.RebuildColumns();

		
			if (_ResizeColumns)
				this.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
		}

		private void MainColumnInitialization()
		{
			ColumnInitialization(_ECClass, "");
		}

		private void RelatedColumnInitialization()
		{
			ColumnInitialization(_ECRelatedClass, _ECRelatedClass.DisplayLabel + ": ");
		}
		/// <summary>
		/// InitializeComponent runs first so that components exists, and _ECClass is set before
		/// CommonIntialization reads it.
		/// </summary>
		public EnhancedECListView2(IECClass ecClass)
		{
			InitializeComponent();
			_ECClass = ecClass;
			CommonIntialization();
		}
		
		public EnhancedECListView2(IECClass ecClass, IECClass ecRelatedClass)
		{
			InitializeComponent();
			_ECClass = ecClass;
			_ECRelatedClass = ecRelatedClass;
			CommonIntialization();
		}

		public void RefreshECInstance(IECInstance ecInst)
		{
			this.RefreshObject(ecInst);
		}
		
		/// <summary>
		/// Checks each list object whose GUID value matches the GUID of any given instance,
		/// comparing every list object with every given instance. List objects with an empty GUID
		/// are skipped.
		/// </summary>
		public void CheckECInstances(IList ecInstances)
		{
			if (ecInstances == null)
				return;

			if (ecInstances.Count == 0)
				return;

			IEnumerator iEnum = this.Objects.GetEnumerator();

			while (iEnum.MoveNext())
			{
				IECInstance chkInst = iEnum.Current as IECInstance;
				// StringValue is read straight from the lookup result, so each list object is
				// expected to have a GUID value.
				string guid1 = chkInst.FindPropertyValue("GUID", true, false, false).StringValue;

				if (string.IsNullOrEmpty(guid1) == false)
				{
					for (int i = 0; i < ecInstances.Count; i++)
					{
						IECInstance append = ecInstances[i] as IECInstance;
						string guid2 = append.FindPropertyValue("GUID", true, false, false).StringValue;

						if (guid1 == guid2)
						{
							this.CheckObject(chkInst);
							break;
						}
					}
				}

			}
		}

		/// <summary>
		/// Columns are built only while AllColumns is empty, so AllowGrouping, GroupBy,
		/// ExtraProperty and SortOrder must be set before the first call. Rows replace an empty
		/// list and are appended otherwise.
		/// </summary>
		public void LoadECInstances(ArrayList ecInstances)
		{
			if (this.AllColumns.Count == 0)
			{
				this.CanShowGroups = AllowGrouping;
				MainColumnInitialization();

				if (_ECRelatedClass != null)
				{
					RelatedColumnInitialization();
				}

				this.PrimarySortOrder = SortOrder;

				if (GroupBy != "")
				{
					this.ShowGroups = true;
					this.AlwaysGroupByColumn = this.GetColumn(GroupBy);
				}
			}
			//Load up our list view
			if (this.Items.Count == 0)
				this.SetObjects(ecInstances);
			else
				this.AddObjects(ecInstances);

			this.BuildList();
			if (_ResizeColumns)
			{
				// For example, a column 150 wide whose content needs only 80 is first resized to
				// 80; since 150 > 80, it is then resized to fit its header instead.
				foreach (OLVColumn col in this.Columns)
				{
					int currentsize = col.Width;

					col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

					//if currentsize is greater than the auto-resize size, set this size again.
					if (currentsize > col.Width)
					{
						col.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
					}
				}
			}
		}

		/// <summary>
		/// Reapplies the sort order and grouping and rebuilds the rows without recreating the
		/// columns.
		/// </summary>
		public void RefreshGrid()
		{
			this.PrimarySortOrder = SortOrder;

			if (GroupBy != "")
			{
				this.ShowGroups = true;
				this.AlwaysGroupByColumn = this.GetColumn(GroupBy);
			}
			this.BuildList();
		}

		public void RemoveECInstances(ArrayList ecInstances)
		{
			this.RemoveObjects(ecInstances);
		}

		ArrayList GetLastUsedSettings(IECClass ecClass)
		{
			ArrayList MRUOptions = new ArrayList();
			// Reads the saved "Name|Width" list written by SaveSettings for this class.
			ArrayList names = WorkspaceUtilities.GetSettings("EECListView2." + ecClass.Name.ToLower());
			//If "column properties" are not available in the settings, add business key and display properties only.
			if (names.Count == 0)
			{
				IECProperty ecBusinessKeyProperty = SchemaUtilities.GetBusinessKeyForClass(ecClass);
				if (ecBusinessKeyProperty != null)
				{
					BusinessKeyPropertyName = ecBusinessKeyProperty.Name;
					MRUOptions.Add(new ECPropertyData(ecClass, ecBusinessKeyProperty));
				}

				//Add the PROPERTY_DISPLAY_STATUS properties.
				IECProperty ecProperty;
				IECInstance attribute;
				IEnumerator props = ecClass.GetEnumerator();

				while(props.MoveNext())
				{
					ecProperty = props.Current as IECProperty;
					if (ecProperty.Name == BusinessKeyPropertyName)
						continue;
					
					//get the custom attribute.
					attribute = ecProperty.GetCustomAttributes("PROPERTY_DISPLAY_STATUS");
					if (attribute == null)
						continue;
				
					// A property becomes a default column when its PROPERTY_DISPLAY_STATUS
					// attribute has a non-null, non-zero SPECGRID_POISTION; the list is then
					// ordered with ECPropertyDataComparer.
					if (!attribute["SPECGRID_POISTION"].IsNull && attribute["SPECGRID_POISTION"].IntValue != 0)
					{
						MRUOptions.Add(new ECPropertyData(ecClass, ecProperty));
					}
				}

				ECPropertyDataComparer comparer = new ECPropertyDataComparer();
				MRUOptions.Sort(comparer);

			}
			else
			{
				for (int i = 0; i < names.Count; i++)
				{
					int width = 0; 
					string name = names[i] as string;
					// Entries without '|' keep width 0, which later triggers auto-resizing; a
					// non-numeric width makes Convert.ToInt32 throw.
					if (name.Contains("|"))
					{
						string[] columns =  name.Split('|');
						name = columns[0];
						width = Convert.ToInt32(columns[1]);
					}
					
					// Saved names that the class no longer has are skipped.
					IECProperty prop =  ecClass[ name ];

					if (prop == null)
						continue;

					ECPropertyData newData = new ECPropertyData(ecClass, prop);
					newData._ColumnWidth = width;
					MRUOptions.Add(newData);
				}
			}
			return MRUOptions;
		}

		/// <summary>
		/// Null or empty text removes the model filter and the highlight renderer. Any other text
		/// sets a contains-match filter whose matches are drawn with a light sky blue fill.
		/// </summary>
		public void FilterObjects(string text)
		{
			TextMatchFilter filter=null;
			if (!String.IsNullOrEmpty(text))
				filter = TextMatchFilter.Contains(this, text);

			// Setup a default renderer to draw the filter matches
			HighlightTextRenderer tr1 = new HighlightTextRenderer(filter);
			
			tr1.FramePen = Pens.White;
			tr1.FillBrush = Brushes.LightSkyBlue;

			if (filter == null)
			{
				this.DefaultRenderer = null;
			}
			else
			{
				this.DefaultRenderer = tr1;
			}

			//Highlight all searched text in the Business Key
            if (BusinessKeyColumn != -1)
            {
				
                // Gives the business-key column's own highlight renderer the same filter when that
                // column exists and uses one.
                if(this.GetColumn(BusinessKeyColumn)!=null)
                {
                    tr1 = this.GetColumn(BusinessKeyColumn).Renderer as HighlightTextRenderer;
                }
				
                if (tr1 != null)
                    tr1.Filter = filter;
            }

			// Setting ModelFilter makes the list apply the filter to its rows.
			this.ModelFilter = filter;
		}

		/// <summary>
		/// Returns true as soon as any checked instance is referenced out or comes from a reference
		/// file. checked_items reports whether anything was checked at all. A checked row that is
		/// not an IECInstance makes the cast throw.
		/// </summary>
		public bool AreRefrencedOut(ref bool checked_items)
		{
            bool value = false;
			checked_items = false;
			DgnUtilities du = DgnUtilities.GetInstance();
			IList checkedItems = this.CheckedObjects;
			if(checkedItems.Count>0)
				checked_items = true;
			for (int i=0; i < checkedItems.Count; i++)
			{
				IECInstance ecInstance = (IECInstance)checkedItems[i];
				if(du.IsECInstanceReferencedOut(ecInstance)||du.IsECInstanceFromReferenceFile(ecInstance))
				{
					value = true;
					break;
				}
                value = false;
			}
			return value;
		}

		/// <summary>
		/// Collects list rows that are referenced out; rows only coming from a reference file are
		/// not included here.
		/// </summary>
		public IList GetRefrencedoutObjects()
		{
			DgnUtilities du = DgnUtilities.GetInstance();
			IList ecinstances = new ArrayList();
			for (int i=0; i < this.Items.Count; i++)
			{
				IECInstance ecInstance = (IECInstance)this.GetItem(i).RowObject;
				if(du.IsECInstanceReferencedOut(ecInstance))
					ecinstances.Add(ecInstance);
			}

			return ecinstances;
		}
		
		/// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on the explicit disposal path, never from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
	/// <summary>
	/// Pairs a class with one of its properties for a column Tag. _ColumnWidth carries a saved
	/// width from settings, and 0 means none.
	/// </summary>
	public class ECPropertyData
	{
		//Data Needed for Sorting
		public IECClass _ECClass = null;
		public IECProperty _ECProperty = null;
		public string _Name = "";
		public bool _Visible;
		public int _ColumnWidth = 0;
		
		public ECPropertyData(IECClass ecClass, IECProperty ecProeprty)
		{
			_ECClass = ecClass;
			_ECProperty = ecProeprty;			
		}

		/// <summary>
		/// The copy keeps the class, property and _Name, but _Visible and _ColumnWidth return to
		/// their defaults.
		/// </summary>
		public ECPropertyData Clone()
		{
			ECPropertyData data = new ECPropertyData(_ECClass, _ECProperty);
			data._Name = _Name;
			return data;
		}
	}
}
