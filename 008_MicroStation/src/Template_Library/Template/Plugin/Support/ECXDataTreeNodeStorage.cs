using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
{
	// The node's element: a data-node element of the file's first model ("ECXDataNode"), naming its tree (handler ids),
	// its name, sort value and parent node's element; the node's instances are kept on it as EC XAttributes.
	public partial class ECXDataTreeNode
	{
		/// <summary>The file entry the node belongs to (the first DgnFileEntry up its parents).</summary>
		public DgnFileEntry ParentDgnFile
		{
			get
			{
				IECXDataTreeNodeCollectionOwner owner = m_Parent;
				while (null != owner && !(owner is DgnFileEntry))
					owner = (owner as ECXDataTreeNode)?.Parent;
				return owner as DgnFileEntry;
			}
		}

		/// <summary>The hash of the node's full path, the key tool boxes are found by.</summary>
		public int PathHash
		{
			get
			{
				if (0 == m_PathHashValue)
					m_PathHashValue = FullPath.ToUpperInvariant ().GetHashCode ();
				return m_PathHashValue;
			}
		}

		/// <summary>Adds the instances stored on the element to the list.</summary>
		public static unsafe void GetECInstanceList (ref ECInstanceList ecInstanceList, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
		{
			if (null == ecInstanceList)
				ecInstanceList = new ECInstanceList ();
			foreach (KeyValuePair<string, IECInstance> stored in Bentley.ECXAttributesManager.ReadInstances (elementRef, null))
				ecInstanceList.Add (stored.Value);
		}

		/// <summary>The schemas imported into the file.</summary>
		public static unsafe IList<IECSchema> GetStoredSchemas (Bentley.DgnFile* dgnFileP)
		{
			return Bentley.ECXAttributes.ECXAttributes.GetImportedSchemas ((IntPtr)dgnFileP);
		}

		/// <summary>Gives an instance of a class no extender knows its own category and lists it under it.</summary>
		public void SetCategoryAndAddToNonStandardClassList (IECInstance instance)
		{
			bool sameNameListed = null != instance && m_nonStandardItemsOnTemplate.ContainsValue (instance.ClassDefinition.Name);
			string category = SetInstanceCategory (instance, sameNameListed);
			if (null != category)
				m_nonStandardItemsOnTemplate[instance] = category;
		}

		/// <summary>The instance listed under the category, or null.</summary>
		public IECInstance GetItemByCategoryName (string category)
		{
			foreach (KeyValuePair<IECInstance, string> item in m_nonStandardItemsOnTemplate)
				if (item.Value == category)
					return item.Key;
			return null;
		}

		/// <summary>Writes the node's element without the instance; 0 when done.</summary>
		private unsafe int RemoveInstance (IECInstance instance, DgnFileEntry destinationFileEntry)
		{
			if (0 == m_ElementID)
				return 0;
			Bentley.IElementRef* elementRef = Bentley.DgnFile.FindElementByID (DgnFileP, m_ElementID, 1);
			if (null == elementRef || IsReadOnly)
				return StatusError;
			Bentley.ECXAttributesManager.Clear (elementRef);
			foreach (IECInstance kept in m_ECInstanceList)
				if (kept != instance)
					Bentley.ECXAttributesManager.AppendInstance (elementRef, kept, true);
			return 0;
		}

		/// <summary>Writes the node's element, with its instances, to the destination file (null: its own file); 0 when done.</summary>
		public unsafe int WriteElementToFile (DgnFileEntry destinationFileEntry)
		{
			Bentley.DgnFile* dgnFileP = null != destinationFileEntry ? destinationFileEntry.DgnFileP : DgnFileP;
			if (null == dgnFileP || 0 == Bentley.DgnFile.IsWriteable (dgnFileP))
				return StatusError;

			Bentley.IElementRef* elementRef = (null == destinationFileEntry && 0 != m_ElementID) ? Mdl.dgnFileObj_findElemByID (dgnFileP, m_ElementID) : null;
			if (null == elementRef)
				elementRef = Mdl.mdlModel_addElement (Bentley.DgnFile.GetFirstModelRef (dgnFileP), "ECXDataNode", new double[0][]);

			IDictionary<string, string> values = Mdl.elementRef_getProperties (elementRef);
			values["ecx:major"] = ParentTree?.HandlerIdMajor.ToString () ?? "0";
			values["ecx:minor"] = ParentTree?.HandlerIdMinor.ToString () ?? "0";
			values["ecx:name"] = m_Name;
			values["ecx:sort"] = m_SortValue.ToString ();
			values["ecx:allowChildren"] = m_AllowChildren ? "true" : "false";
			ECXDataTreeNode parentNode = m_Parent as ECXDataTreeNode;
			values["ecx:parent"] = null != parentNode ? parentNode.ElementID.ToString () : "0";

			Bentley.ECXAttributesManager.Clear (elementRef);
			foreach (IECInstance instance in m_ECInstanceList)
				Bentley.ECXAttributesManager.AppendInstance (elementRef, instance, true);

			if (null == destinationFileEntry)
				m_ElementID = (ulong)elementRef->ElementId;
			return 0;
		}
	}
}
