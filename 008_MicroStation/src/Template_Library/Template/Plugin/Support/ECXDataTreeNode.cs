using System ;
using System.Xml ;
using System.Collections ;
using System.Collections.Generic ;

using System.Windows.Forms ;
using System.Runtime.InteropServices ;

using Bentley.Ustn ;
using Bentley.MicroStation ;

using Bentley.ECObjects ;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.Collections;

namespace Bentley.MicroStation.Templates.Support
{
	///
	/// <summary>
	/// ECXDataTreeNode class to encapsulate all tree node information
	/// 
	/// </summary>
	public partial class ECXDataTreeNode : IECXDataTreeNodeCollectionOwner
	{
		/// <summary>
		/// Nonzero status returned on failure; callers compare results with 0.
		/// </summary>
		private const int StatusError = 32768;

		private string m_Name;
        /// <summary>
        /// Instances whose class the tree does not know; rebuilt by ResetNonStandardClassList
        /// whenever the list is reloaded or cleared.
        /// </summary>
        private Dictionary<IECInstance, string> m_nonStandardItemsOnTemplate ;
		/// <summary>
		/// 0 means the node has no element in the design file.
		/// </summary>
		private ulong m_ElementID;
		private IECXDataTreeNodeCollectionOwner m_Parent;
		private int m_PathHashValue;
		private int m_SortValue;
		private object m_Tag;
		private Bentley.ECObjects.Instance.ECInstanceList m_ECInstanceList;

		private ECXDataTree m_DataTree;
		private bool m_AllowChildren;
		private bool m_Processed;
		private ECXDataTreeNodeCollection m_Nodes;
		private unsafe DgnFile* m_DgnFileP;

		///
		/// <summary>
		/// Raised when the storage of a node in the design file changes.
		/// </summary>
		public event ECXDataTreeNodeStorageChanged OnECXDataTreeNodeStorageChanged;

		///
		/// <summary>
		/// Constructor for a new tree node to be added to an existing tree node
		/// </summary>
		/// <param name="dataTree"></param>
		/// <param name="name"></param>
		/// <param name="parent"></param>
		/// <param name="sortValue"></param>
		/// <param name = "allowChildren"></param>
		public unsafe ECXDataTreeNode(ECXDataTree dataTree, string name, 
            IECXDataTreeNodeCollectionOwner parent, int sortValue, bool allowChildren)
		{
			this.m_DataTree	= dataTree;
			this.m_Name = name;
			this.m_ElementID = 0;
			this.m_Parent = parent;
			this.m_Tag = null;
			this.m_Processed = false;
			this.m_Nodes = null;

			this.m_ECInstanceList = new Bentley.ECObjects.Instance.ECInstanceList();
			this.m_SortValue = sortValue;
			this.m_PathHashValue = 0;
			this.m_AllowChildren = allowChildren;
            m_nonStandardItemsOnTemplate = new Dictionary<IECInstance, string>();
			this.m_DgnFileP = null;

			if (null != parent)
			{
				//
				//	Calculate the sort value if our sort value is -1. -1 will be set if we do
				//	not care about the sort order of the tree.
				//
				if ((-1 == m_SortValue) && !parent.IsReadOnly)
				{
					// A sort value of -1 means append. The parent's children are sorted first so
					// the last one holds the largest value, and this node takes that value plus
					// one. With children at 1, 4 and 7 the new node gets 8; with no children it
					// gets 1.
					int nodes = parent.GetNodeCount (false);
					
					if (nodes > 0)
					{
						parent.Nodes.SortDataNodes();
						ECXDataTreeNode node = parent.Nodes[nodes-1];
						m_SortValue = node.m_SortValue + 1;
					}
					else
					{
						m_SortValue = 1;
					}
					// The constructor registers the node in the parent's collection itself.
					// Callers must not add it again, and Clone relies on this when it discards the
					// child copies it creates.
					parent.Nodes.Add (this);
				}
				else
				{
					//
					//	Otherwise, insert the node into the proper position in parent's list
					//	of nodes.
					//
					int index = 0;
					// Finds the first sibling whose sort value is not less than ours, so a node
					// with a tied value goes in front of the existing ones. With siblings at 1, 4
					// and 7 and a value of 4, index ends at 1. A -1 under a read-only parent also
					// lands here and goes before the first sibling whose value is -1 or more.
					foreach(ECXDataTreeNode node in parent.Nodes)
					{
						if (node.m_SortValue < m_SortValue)
							index++;
						else
							break;
					}
					parent.Nodes.Insert (index, this);
				}
				// The file pointer is taken from the parent only after insertion. A node built
				// with a null parent keeps a null pointer and so reports itself read-only.
				this.m_DgnFileP = parent.DgnFileP;
			}
		}
		///
		/// <summary>
		/// Constructor for a new tree node
		/// </summary>
		/// <param name="dataTree"></param>
		/// <param name="name"></param>
		/// <param name="elementID"></param>
		/// <param name="fileObjP"></param>
		/// <param name = "sortValue"></param>
		/// <param name = "allowChildren"></param>
		public unsafe ECXDataTreeNode(ECXDataTree dataTree, string name, 
			ulong elementID, DgnFile* fileObjP, int sortValue, bool allowChildren)
		{
			// This node is not added to any collection; the caller places it. It gets its file
			// pointer and element id directly rather than from a parent.
			this.m_DataTree	= dataTree;
			this.m_Name = name;
			this.m_ElementID = elementID;
			this.m_DgnFileP = fileObjP;
			this.m_Parent = null;
			this.m_Tag = null;
			this.m_Processed = false;
			this.m_Nodes = null;

			this.m_ECInstanceList = new Bentley.ECObjects.Instance.ECInstanceList();
			this.m_SortValue = sortValue;
			this.m_PathHashValue = 0;
			this.m_AllowChildren = allowChildren;
            m_nonStandardItemsOnTemplate = new Dictionary<IECInstance, string>();
		}
		///
		/// <summary>
		/// Writes an ECX Instance to file
		/// </summary>
		/// <returns>MdlError</returns>
		private int WriteElement()
		{
            return WriteElementToFile(null);
		}
		///
		/// <summary>
		/// Deletes an ECX Instance from file
		/// </summary>
		/// <returns></returns>
		private unsafe int DeleteElement ()
		{	
			// The status stays StatusError when there is no element id, the file is read-only or
			// the element is not found, so callers see failure in each of those cases.
			int	status = StatusError;
			IElementRef* elemRef;

			if (0 != m_ElementID && (! IsReadOnly))
			{
				elemRef = DgnFile.FindElementByID (DgnFileP,	m_ElementID, 1);
				if (null != elemRef)
				{
                    // The event fires before the element is removed, so handlers can still reach
                    // it by id.
                    RaiseECXDataTreeNodeStorageChanged(this, StorageChangeType.Delete);

					Bentley.Ustn.DgnModelRef* modelRefP = DgnFile.GetFirstModelRef (DgnFileP);
					status = ElementDescriptor.DeleteByModelRef (0, ElementRef.GetFilePos (elemRef), modelRefP, 0);
				}
				// The id is cleared even when the lookup found nothing, so a later call does not
				// search for the same element again.
				m_ElementID = 0;
			}

			// The in-memory instances are dropped in every case, including failure. With the list
			// empty and the id zero, ECInstanceList will not reload them.
			m_ECInstanceList.Clear();
            ResetNonStandardClassList();
			return status;
		}
        /// <summary>
        /// Adds this ECX Instance to the current file if it does not exist
        /// </summary>
        /// <returns></returns>
        private ECXDataTreeNode AddNodeToCurrentFile(IECXDataTreeNodeCollectionOwner parent)
        {
            if (this.IsInActiveFile)
            {
                return this;
            }
            ECXDataTreeNode newNode = null;
            // A node with the same full path in the current file is reused, so repeated calls do
            // not create duplicates.
            ECXDataTreeNode existingNode = ParentTree.FindNodeByPath(FullPath, ParentTree.CurrentFile);
            if (null != existingNode)
            {
                return existingNode;
            }
            // Clone with this parent attaches the copy there with a name unique among the parent's
            // children. Only this node and its instances are copied and written, not its children.
            newNode = Clone(false, parent);
            if (null != newNode)
            {
                TemplateExtensionManager.CopyTemplateToFile(newNode, this);
                newNode.WriteToDesignFile(false);
                return newNode;
            }
            return null;
        }
        /// <summary>
        /// Adds this ECX Instance to the file specified, if it does not exist
        /// </summary>
        /// <returns></returns>
        private ECXDataTreeNode AddNodeToFile(IECXDataTreeNodeCollectionOwner parent, DgnFileEntry destinationFileEntry)
        {
            if (ParentDgnFile == destinationFileEntry)
            {
                return this;
            }
            ECXDataTreeNode newNode = null;
            ECXDataTreeNode existingNode = ParentTree.FindNodeByPath(FullPath, destinationFileEntry);
            if (null != existingNode)
            {
                return existingNode;
            }
            newNode = Clone(false, parent);
            if (null != newNode)
            {
                TemplateExtensionManager.CopyTemplateToFile(newNode, this);
                newNode.WriteToDesignFile(false, destinationFileEntry);
                return newNode;
            }
            return null;
        }
        /// <summary>
        /// Used for loading EC instances from DGN file.
        /// </summary>
        /// <param name="ecXmlInstance"></param>
        /// <param name="xAttrHandle"></param>
        /// <param name="userObj"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool ECInstanceListDelegate(IECInstance ecXmlInstance,
            IntPtr xAttrHandle,
            Object userObj)
        {
            string className = ecXmlInstance.ClassDefinition.Name;

            // userObj is expected to be the target list. Any other object leaves the instance
            // unrecorded, though it is still categorized.
            Bentley.ECObjects.Instance.ECInstanceList ecInstanceList = userObj as Bentley.ECObjects.Instance.ECInstanceList;
            if (null != ecInstanceList)
            {
                ecInstanceList.Add(ecXmlInstance);
            }
            // Only TemplateItem instances whose class the tree does not know get a category.
            if (null != ecXmlInstance.ClassDefinition &&
                ecXmlInstance.InstanceId == "TemplateItem" &&
                null == ECXDataTree.GetSchemaByClassName(className))
            {
                SetInstanceCategory(ecXmlInstance, false);
            }
            return false;
        }

        /// <summary>
        /// Resets the list in m_nonStandardItemsOntemplate 
        /// </summary>
        private void ResetNonStandardClassList()
        {
            IECInstance ecInstance;

            if (null != m_nonStandardItemsOnTemplate)
            {
                m_nonStandardItemsOnTemplate.Clear();
            }
            else
            {
                m_nonStandardItemsOnTemplate = new Dictionary<IECInstance, string>();
            }

            if (m_ECInstanceList.Count > 0)
            {
                string className;
                foreach (Bentley.ECObjects.Instance.IECInstance currentECXmlInstance in m_ECInstanceList)
                {
                    ecInstance = currentECXmlInstance;
                    className = ecInstance.ClassDefinition.Name;
                    // Any instance whose class name the tree cannot resolve to a schema goes into
                    // the map.
                    if (null == ECXDataTree.GetSchemaByClassName(className))
                    {
                        SetCategoryAndAddToNonStandardClassList(ecInstance);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the property instance specified from the template item.
        /// </summary>
        /// <param name="instance"></param>
        public void RemoveInstance(IECInstance instance)
        {
            // Instances that are null, lack a class or are not on this node are ignored without a
            // message.
            if (null != instance &&
                null != instance.ClassDefinition &&
                this.ECInstanceList.Contains(instance))
            {
                int status = RemoveInstance(instance, null);
                // The list and map change only when the file removal returned 0. Otherwise they
                // stay as they were and an error box is shown.
                if (0 == status)
                {
                    this.ECInstanceList.Remove(instance);
                    m_nonStandardItemsOnTemplate.Remove(instance);
                }
                else
                {
                    MessageBox.Show("Remove Operation Failed.",
                        "Remove", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Searches the schema provided to this call and all its references schemas using recursive search
        /// to find any schemas in the storedschemas list that has a conflicting version number.
        /// </summary>
        /// <param name="schema">the schema for which to check stored schemas for version conflicts</param>
        /// <param name="storedSchemas">a list of schemas stored in the template library</param>
        /// <returns>a list of schemas stored in the template library that has the same name and display label but 
        /// different version.</returns>
        private static List<IECSchema> GetClashingSchemas(IECSchema schema, IList<IECSchema> storedSchemas)
        {
            List<IECSchema> clashingSchemaList = new List<IECSchema>();
            
            if (null != schema && null != storedSchemas)
            {
                // A standard schema ends the search for its whole branch, so its references are
                // not checked either.
                if (StandardSchemas.IsStandardSchema(schema.Name)) return clashingSchemaList;
             
                if (storedSchemas.Count > 0)
                {
                    foreach (IECSchema stored in storedSchemas)
                    {
                        // A clash is the same name and display label with a different major or
                        // minor version. Stored 1.0 against 1.2 clashes; 1.0 against 1.0 does not.
                        if (stored.Name == schema.Name &&
                            stored.DisplayLabel == schema.DisplayLabel)
                        {
                            if (stored.VersionMajor != schema.VersionMajor ||
                                stored.VersionMinor != schema.VersionMinor)
                            {
                                clashingSchemaList.Add(stored);
                            }
                        }
                    }
                }

                IECSchema[] referencedSchemas = schema.GetReferencedSchemas();
                if(null != referencedSchemas)
                {
                    for (int i=0; i < referencedSchemas.Length; ++i)
                    {
                        // References are checked recursively, so a stored schema reached through
                        // several paths can appear in the result more than once.
                        List<IECSchema> list = GetClashingSchemas(referencedSchemas[i], storedSchemas);
                        if (null != list && list.Count > 0)
                        {
                            clashingSchemaList.AddRange(list);
                        }
                    }
                }
                return clashingSchemaList;
            }
            return clashingSchemaList;
        }
        
        /// <summary>
        /// Imports schema into the provided dgn cache 
        /// </summary>
        /// <param name="dgnFileP">pointer to the design file</param>
        /// <param name="schema">schema to import</param>
        /// <param name="storedSchemas">provide a list to avoid reading schemas again. 
        /// Please make sure that this list is in sync with cache.</param>
        private unsafe static void ImportSchema(DgnFile* dgnFileP, IECSchema schema, IList<IECSchema> storedSchemas)
        {
            if (null != schema && null != dgnFileP && !StandardSchemas.IsStandardSchema(schema.Name))
            {
                // The stored list is read at most once, at the top call, and passed down to the
                // recursive calls.
                if (null == storedSchemas)
                {
                    storedSchemas = GetStoredSchemas(dgnFileP);
                }

                if(null != storedSchemas && storedSchemas.Count > 0)
                {
                    bool foundSchema = false;
                    foreach (IECSchema stored in storedSchemas)
                    {
                        // If an equal schema is already stored, the call returns without visiting
                        // its references.
                        if (ECSchemaHelper.AreEqual(schema, stored))
                        {
                            foundSchema = true;
                            break;
                        }
                    }

                    if (foundSchema)
                    {
                        return;
                    }
                }

                // Nothing is imported when the file has no cache.
                Bentley.DgnCache* dgnCacheP = DgnFile.GetCache(DgnFile.GetFirstModelRef(dgnFileP));

                if (null != dgnCacheP)
                {
                    IntPtr intPtr = new IntPtr(dgnCacheP);
                    // The schema is imported before its references are.
                    Bentley.ECXAttributes.ECXAttributes.ImportSchema(intPtr, schema, true);

                    IECSchema[] referencedSchemas = schema.GetReferencedSchemas();
                    if (null != referencedSchemas)
                    {
                        for (int i = 0; i < referencedSchemas.Length; ++i)
                        {
                            ImportSchema(dgnFileP, referencedSchemas[i], storedSchemas);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Loads the EC instances held in the ECXAttrData element of the xml text provided.
        /// </summary>
        /// <param name="xmlText">xml text holding an ECXAttrData element</param>
        /// <param name="fromImport">whether the instances come from an import</param>
        /// <returns>0 if successful, non-zero otherwise</returns>
        public int LoadECInstancesFromXML(string xmlText, bool fromImport)
        {
            // LoadXml throws on malformed text; the exception is not caught here.
            XmlDocument document = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities
            // referenced by the text.
            document.XmlResolver = null;
            document.LoadXml(xmlText);
            // The path is relative to the document, so only a root element named ECXAttrData
            // matches. Anything else returns StatusError.
            XmlNode ecxDataNode = document.SelectSingleNode("ECXAttrData");
            if (null != ecxDataNode)
            {
                return LoadECInstancesFromXMLNode(ecxDataNode, fromImport);
            }
            return StatusError;
        }

        /// <summary>
        /// Clears the list of EC instances of the current node.
        /// </summary>
        public void ClearECInstanceList()
        {
            Bentley.ECObjects.Instance.ECInstanceList instanceList = m_ECInstanceList;
            if (null != instanceList && instanceList.Count > 0)
            {
                m_ECInstanceList.Clear();
            }
            ResetNonStandardClassList();
        }

        /// <summary>
        /// Loads the EC instances held by the child elements of the xml node provided.
        /// Schemas that are not known are imported into the design file.
        /// </summary>
        /// <param name="ecxDataNode">the ECXAttrData xml node</param>
        /// <param name="fromImport">whether the instances come from an import</param>
        /// <returns>0</returns>
        public unsafe int LoadECInstancesFromXMLNode(XmlNode ecxDataNode, bool fromImport)
        {
            IECSchema schema = null;
            foreach (XmlNode instanceNode in ecxDataNode.SelectNodes("*"))
            {
                string className = instanceNode.Name;
                schema = ECXDataTree.GetSchemaByClassName(className);
                // Classes known to the tree are read with that schema outside the try block, so a
                // deserialization error here propagates to the caller.
                if (null != schema)
                {
                    IECInstance knownInstance = new ECInstanceXmlStringReader(schema, instanceNode.OuterXml).Deserialize();
                    m_ECInstanceList.Add(knownInstance);
                }
                else
                {
                    bool failed = false;
                    try
                    {
                        // For other classes the XML namespace is used to look for the schema in
                        // the cache. Failing that, the reader works from the XML alone.
                        string schemaNamespace = instanceNode.NamespaceURI;
                        if (null != schemaNamespace)
                        {
                            Bentley.ECXAttributes.ECXAttributes.DoesSchemaExistsInCache(schemaNamespace, out schema);
                        }

                        ECInstanceXmlStringReader reader;
                        if (null != schema)
                        {
                            reader = new ECInstanceXmlStringReader(schema, instanceNode.OuterXml);
                        }
                        else
                        {
                            reader = new ECInstanceXmlStringReader(instanceNode.OuterXml);
                        }

                        IECInstance instance = reader.Deserialize();
                        if (null != instance &&
                            null != instance.ClassDefinition &&
                            null != instance.ClassDefinition.Schema)
                        {
                            IECSchema instanceSchema = instance.ClassDefinition.Schema;
                            // The instance is kept only when its schema is already in the file or
                            // was imported; a declined version conflict drops it.
                            if (CheckAndImportSchema(DgnFileP, instanceSchema))
                            {
                                SetCategoryAndAddToNonStandardClassList(instance);
                                m_ECInstanceList.Add(instance);
                            }
                            else
                            {
                                failed = true;
                            }
                        }
                        else
                        {
                            failed = true;
                        }
                    }
                    catch
                    {
                        failed = true;
                    }

                    // Failures are reported per class and do not stop the loop.
                    if (failed)
                    {
                        string message = String.Format(TemplateExtensionManager.GetLocalizedString("ERROR_Unable_To_Import_ECClass"), className);
                        Bentley.MicroStation.Application.MessageCenter.ShowErrorMessage(message, message, false);
                    }
                }
            }
            // Always 0; individual failures show only as messages.
            return 0;
        }

        #region IECXDataTreeNodeCollectionOwner Members

        /// <summary>
        /// Write current node and its children to design file.
        /// individual element flags will be used to determine if individual nodes need to be written.
        /// </summary>
        /// <param name="writeChildNodes">whether or not to write children</param>
        /// <param name="destinationFileEntry">the file to write it to. set to null to write to current file</param>
        /// <returns>
        /// 0 if successful, non-zero otherwise
        /// </returns>
        public int WriteToDesignFile(bool writeChildNodes, DgnFileEntry destinationFileEntry)
        {
            // Nothing is written without a file pointer; StatusError is returned.
            if (IntPtr.Zero == DgnFilePtr)
            {
                return StatusError;
            }

            int status = WriteElementToFile(destinationFileEntry);
            if (0 != status)
            {
                // If this node fails, its children are not written.
                return StatusError;
            }

            //recursive call into children
            if (writeChildNodes && GetNodeCount(false) > 0)
            {
                foreach (IECXDataTreeNodeCollectionOwner iECXDataTreeNodeCollectionOwner in Nodes)
                {
                    ECXDataTreeNode node = iECXDataTreeNodeCollectionOwner as ECXDataTreeNode;
                    if (null != node)
                    {
                        // Child results are not checked; the return value reflects only this node.
                        node.WriteToDesignFile(writeChildNodes, destinationFileEntry);
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// Write current node and its children to current active design file.
        /// individual element flags will be used to determine if individual nodes need to be written.
        /// </summary>
        /// <param name="writeChildNodes">whether or not to write children</param>
        /// <returns>
        /// 0 if successful, non-zero otherwise
        /// </returns>
        public int WriteToDesignFile(bool writeChildNodes)        
        {
            return this.WriteToDesignFile(writeChildNodes, null);
        }

        /// <summary>
        /// Delete current node and its children from the design file.
        /// </summary>
        /// <param name="deleteChildNodes">whether or not to delete children</param>
        /// <returns></returns>
        public int DeleteFromDesignFile(bool deleteChildNodes)
        {
            if (deleteChildNodes)
            {
                int nodes = GetNodeCount(false);
                if (nodes > 0)
                {
                    // Children are deleted from the last index down. Each successful delete
                    // removes the child from Nodes, which would shift the indices still to visit
                    // if the loop ran forward.
                    for (int i = nodes - 1; i >= 0; i--)
                    {
                        Nodes[i].DeleteFromDesignFile (true);
                    }
                    // Clear also drops children whose own delete failed and so were not removed
                    // above.
                    Nodes.Clear ();
                }
            }

            int status = DeleteElement();
            // The node leaves its parent's collection, or the file entry's top-level collection,
            // only when its element was actually deleted.
            if (0 == status)
            {
                ECXDataTreeNode node = ParentNode;
                if (null != node)
                {
                    node.Nodes.Remove(this);
                }
                else
                {
                    DgnFileEntry fileEntry = ParentDgnFile;
                    if (null != fileEntry)
                    {
                        fileEntry.Nodes.Remove(this);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Generates an XML document fragment from current node and its children.
        /// </summary>
        /// <returns></returns>
        public void GenerateExportXML(XmlTextWriter xwriter, bool forReport, bool forDragDrop)
        {
            // Each node becomes a NodeData element holding name, allowChildren and optionally
            // path, then one ECXAttrData element, then a nested NodeData for each child.
            xwriter.WriteStartElement("NodeData");
            xwriter.WriteAttributeString("name", m_Name);

            string allowChildrenAttributeText;
            if (m_AllowChildren)
                allowChildrenAttributeText = "true";
            else
                allowChildrenAttributeText = "false";

            xwriter.WriteAttributeString("allowChildren", allowChildrenAttributeText);
            if (forDragDrop)
            {
                xwriter.WriteAttributeString("path", FullPath);
            }

            ECInstanceXmlStringWriter instanceWriter = new ECInstanceXmlStringWriter();

            if (forReport)
            {
                instanceWriter.UseReportFormat = true;
            }

            // ECInstanceList may load instances from the file here.
            if (ECInstanceList.Count > 0)
            {
                xwriter.WriteStartElement("ECXAttrData");
                foreach (IECInstance ecXmlInstance in ECInstanceList)
                {
                    // WriteRaw inserts the serialized instance unescaped, so it must already be
                    // well-formed XML.
                    xwriter.WriteRaw(instanceWriter.Serialize(ecXmlInstance));
                }
                xwriter.WriteEndElement();
            }

            if (GetNodeCount(false) > 0)
            {
                foreach (IECXDataTreeNodeCollectionOwner iECXDataTreeNodeCollectionOwner in Nodes)
                {
                    ECXDataTreeNode node = iECXDataTreeNodeCollectionOwner as ECXDataTreeNode;
                    if (null != node)
                    {
                        node.GenerateExportXML(xwriter, forReport, forDragDrop);
                    }
                }
            }

            xwriter.WriteEndElement();
            // Flush is called at every level, so nested calls flush repeatedly.
            xwriter.Flush();
        }

        /// <summary>
        /// Returns a deep copy of the current node with its parent and children.
        /// </summary>
        /// <returns></returns>
        public ECXDataTreeNode Clone(bool cloneChildNodes, IECXDataTreeNodeCollectionOwner parent)
        {
            string target;
            if (null != parent)
            {
                // With a parent, the name is made unique among that parent's children. Without one
                // the name is kept and the copy is not attached anywhere.
                target = TemplateExtensionManager.GetNextAvailableName(this.m_Name, parent);
            }
            else
            {
                target = this.m_Name;
            }

            // Sort value -1 appends the copy after the existing children of a writable parent. The
            // element id is not copied, so the copy has no element until it is written.
            ECXDataTreeNode node = new ECXDataTreeNode(this.m_DataTree, target, parent, -1, this.m_AllowChildren);
            
            bool origState;
            IECInstance clone;
            foreach (IECInstance ecXmlInstance in this.ECInstanceList)
            {
                // The source's read-only flag is lifted only for the Clone call and then restored.
                origState = ecXmlInstance.IsReadOnly;
                ecXmlInstance.IsReadOnly = false;
                clone = ecXmlInstance.Clone() as IECInstance;
                ecXmlInstance.IsReadOnly = origState;
                if (null != clone)
                {
                    node.ECInstanceList.Add(clone);
                    SetInstanceCategory(clone, false);
                }
                
            }
            //	Recurse into child nodes if requested
            if (cloneChildNodes && (GetNodeCount (false) > 0))
            {
                foreach (IECXDataTreeNodeCollectionOwner iECXDataTreeNodeCollectionOwner in Nodes)
                {
                    ECXDataTreeNode tNode = iECXDataTreeNodeCollectionOwner as ECXDataTreeNode;
                    if (null != tNode)
                    {
                        // The returned copy is not needed because the constructor has already
                        // attached it to node.
                        tNode.Clone(true, node);
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Adds this node and its parent nodes to the current file, if they do not exist there.
        /// </summary>
        /// <returns>the node in the current file, or null if there is no current file</returns>
        public ECXDataTreeNode AddToCurrentFile()
        {
            // Without a current file there is nothing to add to, so null is returned before any
            // lookup.
            if (null == ParentTree.CurrentFile)
            {
                return null;
            }
            if (this.IsInActiveFile)
            {
                return this;
            }
            ECXDataTreeNode existingNode = ParentTree.FindNodeByPath(FullPath, ParentTree.CurrentFile);
            if (null != existingNode)
            {
                return existingNode;
            }

            // Ancestors are collected from the immediate parent upward and then reversed, so each
            // one is ensured in the target before its children. For a node at A/B/C the list
            // becomes A, B: A is added under the file, B under that copy of A, and finally C under
            // that copy of B.
            ArrayList parentNodes = new ArrayList();
            ECXDataTreeNode parentNode = ParentNode;
            while (null != parentNode)
            {
                parentNodes.Add(parentNode);
                parentNode = parentNode.ParentNode;
            }
            parentNodes.Reverse();

            IECXDataTreeNodeCollectionOwner owner = ParentTree.CurrentFile;
            foreach (ECXDataTreeNode node in parentNodes)
            {
                owner = node.AddNodeToCurrentFile(owner);
            }
            return AddNodeToCurrentFile(owner);
        }

        /// <summary>
        /// Adds this node and its parent nodes to the file specified, if they do not exist there.
        /// </summary>
        /// <returns>the node in the file specified</returns>
        public ECXDataTreeNode AddToFile(DgnFileEntry destinationFileEntry)
        {
            if (ParentDgnFile == destinationFileEntry)
            {
                return this;
            }
            ECXDataTreeNode existingNode = ParentTree.FindNodeByPath(FullPath, destinationFileEntry);
            if (null != existingNode)
            {
                return existingNode;
            }

            ArrayList parentNodes = new ArrayList();
            ECXDataTreeNode parentNode = ParentNode;
            while (null != parentNode)
            {
                parentNodes.Add(parentNode);
                parentNode = parentNode.ParentNode;
            }
            parentNodes.Reverse();

            IECXDataTreeNodeCollectionOwner owner = destinationFileEntry;
            foreach (ECXDataTreeNode node in parentNodes)
            {
                owner = node.AddNodeToFile(owner, destinationFileEntry);
            }
            return AddNodeToFile(owner, destinationFileEntry);
        }

        /// <summary>
        /// Raises the storage changed event.
        /// </summary>
        protected void RaiseECXDataTreeNodeStorageChanged(ECXDataTreeNode node, StorageChangeType changeType)
        {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            ECXDataTreeNodeStorageChanged handler = OnECXDataTreeNodeStorageChanged;
            if (handler != null)
            {
                handler(node, changeType);
            }
        }

        /// <summary>
        /// Raises the storage changed event for the current node.
        /// </summary>
        public void TriggerECXDataTreeNodeStorageChangedEvent(StorageChangeType changeType)
        {
            RaiseECXDataTreeNodeStorageChanged(this, changeType);
        }

        /// <summary>
        /// Gets the number of child nodes, optionally including all sub trees.
        /// </summary>
        public virtual int GetNodeCount(bool includeSubTrees)
        {
            // m_Nodes is read directly rather than through Nodes so counting never creates an
            // empty collection. Callers check GetNodeCount(false) before touching Nodes for the
            // same reason.
            ECXDataTreeNodeCollection nodes = m_Nodes;
            if (null == nodes)
            {
                return 0;
            }
            if (!includeSubTrees)
            {
                return nodes.Count;
            }

            int count = 0;
            foreach (ECXDataTreeNode node in nodes)
            {
                // Each child counts once plus its own descendants. A node with two children, the
                // first of which has three children, gives 3 + 1 + 0 + 1 = 5.
                count = node.GetNodeCount(includeSubTrees) + count + 1;
            }
            return count;
        }

        #endregion
        #region IECXDataTreeNodeCollectionOwner Members

        public IECXDataTreeNodeCollectionOwner Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        public unsafe bool AllowsExports
        {
            get
            {
                DgnFileEntry fileEntry = ParentDgnFile;
                if (null != fileEntry && null != fileEntry.DgnFileP)
                {
                    // Exports are allowed when the rights check returns 0, and by default when
                    // there is no file entry or file pointer.
                    return (0 == DgnFile.CheckRights(fileEntry.DgnFileP, 2, MessageDestination.MESSAGE_DEST_None));
                }
                return true;
            }
        }

        public bool AllowChildren
        {
            get
            {
                return m_AllowChildren;
            }
            set
            {
                m_AllowChildren = value;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the parent element id.
        /// </summary>
        public ulong ParentID
		{
			get
			{
				ECXDataTreeNode parent = this.ParentNode;
				// 0 when the parent is not a node, as for a top-level node under a file entry.
				return (null != parent ? parent.m_ElementID : 0);
			}
		}
        /// <summary>
        /// Gets and sets the element id.
        /// </summary>
		public ulong ElementID
		{
			get { return m_ElementID; }
			set { m_ElementID = value; }
		}
        /// <summary>
        /// Gets and sets the sort order of the node.
        /// </summary>
		public int SortValue
		{
			get { return m_SortValue; }
			set { m_SortValue = value; }
		}

        /// <summary>
        /// Gets the indext of the current node withing the list of parent nodes.
        /// </summary>
		public int Index
		{
			get
			{
				IECXDataTreeNodeCollectionOwner parent = m_Parent; 
				int index = 0;
				if (null != parent && parent.GetNodeCount (false) > 0)
				{
					// Returns 0 both for the first child and when there is no parent. IndexOf
					// gives -1 if the node is not in the parent's collection.
					index = m_Parent.Nodes.IndexOf(this);
				}
				return index;
			}
		}

        /// <summary>
        /// Gets the child nodes, creating the collection when first needed.
        /// </summary>
        public virtual ECXDataTreeNodeCollection Nodes
        {
            get
            {
                // The collection is created on first access with this node as its owner, so
                // reading Nodes on a leaf allocates one.
                if (null == m_Nodes)
                {
                    m_Nodes = new ECXDataTreeNodeCollection(this);
                }
                return m_Nodes;
            }
        }

        public string FullPath
		{
			get
			{
				ECXDataTreeNode parent;
				// Names are joined from the topmost node down with the tree's separator; the file
				// entry is not part of the path. With separator "/", nodes A, B and C give
				// "A/B/C".
				string path = this.m_Name;
				parent = this.ParentNode;
				if (null != parent)
				{
					do
					{
						string node = parent.m_Name;
						path = String.Format ("{0}{1}{2}", 
							node, m_DataTree.PathSeparator, path);
						parent = parent.ParentNode;
					}
					while(null != parent);
				}
				return path;
			}
		}
        /// <summary>
        /// Gets and sets the name of the node
        /// </summary>
		public string Name
		{
			get 
			{ 
				return m_Name; 
			}
			set
			{ 
				m_Name = value; 
			}
		}
        /// <summary>
        /// Gets and sets a user object
        /// </summary>
		public object Tag
		{
			get 
			{ 
				return m_Tag; 
			}
			set
			{ 
				m_Tag = value; 
			}
		}

        /// <summary>
        /// Returns the instance of iecInstanceList in the currentNode. 
        /// This list will not extract instances from file if count is greater than zero.
        /// Therefore use it only for save and export operations.
        /// </summary>
        /// <returns></returns>
        public Bentley.ECObjects.Instance.ECInstanceList RawECInstanceList
        {
            // Returns the field without the lazy load done by ECInstanceList, so it may be empty
            // for a node whose instances are still only in the file.
            get
            {
                return m_ECInstanceList;
            }
        }

		/// <summary>
		/// Gets the list of associated ECXAttributes instances.
		/// </summary>
		public unsafe Bentley.ECObjects.Instance.ECInstanceList ECInstanceList
		{
			get
			{
				// A non-empty list is treated as loaded and returned as is. Only an empty list
				// triggers a read from the element, so a node whose element holds no instances
				// goes back to the file on every read.
				if (m_ECInstanceList.Count != 0)
				{
					return m_ECInstanceList;
				}
				ulong elementID = this.m_ElementID;
				if (0 != elementID)
				{
					Bentley.Ustn.DgnModelRef* dgnModelRef;
					IElementRef* elementRef =
						DgnFile.FindElementByID(this.DgnFileP, elementID, 1);
					
					dgnModelRef = DgnFile.GetFirstModelRef(this.DgnFileP);
					GetECInstanceList(ref m_ECInstanceList, elementRef, dgnModelRef);
				}
                // The non-standard map is rebuilt from the list on every path past the early
                // return, including when there is no element id.
                ResetNonStandardClassList();
				return m_ECInstanceList;
			}
		}

        public unsafe Bentley.ECObjects.Instance.ECInstanceList OriginalECInstanceList
        {
            get
            {
                // For a writable file the instances are read into a new list straight from the
                // element, so unsaved changes to the in-memory list are not in the result. For a
                // file that is not writable the in-memory list is returned, loaded first if empty.
                if (0 != m_ElementID && null != DgnFileP)
                {
                    try
                    {
                        if(DgnFile.IsWriteable(DgnFileP) == 0)
                        {
                            return ECInstanceList;
                        }
                    }
                    catch
                    { 
                        // An exception while testing writability yields null rather than a list.
                        return null;
                    }

                    Bentley.ECObjects.Instance.ECInstanceList ecInstanceList = new Bentley.ECObjects.Instance.ECInstanceList();
                    IElementRef* elementRef = DgnFile.FindElementByID(this.DgnFileP, m_ElementID, 1);

                    Bentley.Ustn.DgnModelRef* dgnModelRef = DgnFile.GetFirstModelRef(DgnFileP);
                    GetECInstanceList(ref ecInstanceList, elementRef, dgnModelRef);
                    return ecInstanceList;
                }
                // Without an element id or a file pointer the in-memory list is returned.
                return m_ECInstanceList;
            }
        }

        /// <summary>
        /// Returns the ECInstance by Class Name in the current node. 
        /// If the instance is not found, null is returned.
        /// </summary>
        /// <returns></returns>
        public static IECInstance GetECInstanceByClassName(Bentley.ECObjects.Instance.ECInstanceList instanceList, string className)
        {
            if (null != instanceList && 0 != instanceList.Count)
            {
                foreach (IECInstance instance in instanceList)
                {
                    // The first instance whose class name matches exactly, case included, is
                    // returned.
                    if (instance.ClassDefinition.Name.Equals(className))
                    {
                        return instance;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the ECInstance by Class Name in the current node. 
        /// If the instance is not found, null is returned.
        /// </summary>
        /// <returns></returns>
        public IECInstance GetECInstanceByClassName(string className)
        {
            // Goes through ECInstanceList, so this may load instances from the file.
            return ECXDataTreeNode.GetECInstanceByClassName(this.ECInstanceList, className);
        }

		/// <summary>
		/// Gets the parent node
		/// </summary>
		public ECXDataTreeNode ParentNode
		{
			get
			{
				return (m_Parent as ECXDataTreeNode);
			}
		}
		/// <summary>
		/// Gets the parent tree
		/// </summary>
		public virtual ECXDataTree ParentTree
		{
			get
			{
				return m_DataTree;
			}
		}
		/// <summary>
		/// Gets the IElmeentRefPtr pointer of the element.
		/// </summary>
		public unsafe IntPtr ElementRefPtr
		{
			get
			{
				ulong elementID = m_ElementID;
				if (0 != elementID)
				{
					IElementRef* elementRef = DgnFile.FindElementByID (DgnFileP, elementID, 1);
					if (null != elementRef)
					{
						return new IntPtr (elementRef);
					}
				}
				return IntPtr.Zero;
			}
		}
        
		/// <summary>
		/// Get or sets the DgnFile.m_data pointer.
		/// </summary>
		public unsafe IntPtr DgnFilePtr
		{
			get
			{
				return new IntPtr (m_DgnFileP);
			}
			set
			{
				// Assigning IntPtr.Zero leaves a null pointer, which makes the node read-only and
				// stops WriteToDesignFile.
				m_DgnFileP = (DgnFile*) value.ToPointer ();
			}
		}

        /// <summary>
        /// Returns whether the dgn cache (DgnFile.m_dgnCache or modelRef.m_dgnCache) of the dgn file is read only.
        /// Writes to dgn file may still set dirty bit, becareful with repeated file writes.
        /// </summary>
        /// <param name="dgnFileP"></param>
        /// <returns></returns>
        public static unsafe bool IsDgnFileReadOnly(DgnFile* dgnFileP)
        {
            // microstation has marked dgnfile or modelref as read only
            if (DgnFile.IsWriteable(dgnFileP) == 0)
                return true;

            // not a supported target format
            int targetFormat = DgnFile.GetTargetFormat(dgnFileP);
            // The file counts as writable only when it is writeable, has target format 2 or 3 and
            // the rights check returns 0.
            if (targetFormat != 2 &&
                targetFormat != 3)
            {
                return true;
            }

            // design file is read-only or password protected
            if (0 == DgnFile.CheckRights(dgnFileP, 4, MessageDestination.MESSAGE_DEST_None))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets whether our DgnFile pointer is not null and we are allowed to modify the file if we wish.
        /// </summary>
        public virtual unsafe bool IsReadOnly
        {
            get
            {
                // Without a file pointer or a parent file entry the node is read-only. Otherwise
                // the flag comes from the file's non-model cache.
                if (null == DgnFileP)
                {
                    return true;
                }

                DgnFileEntry fileEntry = ParentDgnFile;
                if (null != fileEntry)
                {
                    bool isReadOnly = (1 == DgnCache.IsReadOnly(DgnFile.GetNonModelCache(DgnFileP)));
                    return isReadOnly;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns true if the current file has bee opened in a view
        /// </summary>
        public virtual unsafe bool IsInActiveFile
        {
            get
            {
                if (null == DgnFileP)
                {
                    return false;
                }
                return TemplateExtensionManager.Instance.IsActiveDgnFile(DgnFileP);  
            }
        }

        /// <summary>
        /// Gets a pointer to the current file structure
        /// </summary>
        public virtual unsafe DgnFile* DgnFileP
		{
			get
			{
                return m_DgnFileP;
            }
        }

        #endregion

        #region extra things

        /// <summary>
        /// Applies only to TemplateItem instances whose class the tree does not know. Returns the
        /// category name, or null otherwise.
        /// </summary>
        public static string SetInstanceCategory(IECInstance instanceToSet,
            bool useSchemaNamePrefix)
        {
            if (null != instanceToSet &&
                null != instanceToSet.ClassDefinition &&
                instanceToSet.InstanceId == "TemplateItem")
            {
                if (null != ECXDataTree.GetSchemaByClassName(instanceToSet.ClassDefinition.Name))
                {
                    return null;
                }
                // ShowNullProperties is added only if absent, so an existing value is kept.
                if (!instanceToSet.ExtendedData.ContainsKey("ShowNullProperties"))
                {
                    instanceToSet.ExtendedDataValueSetter.Add("ShowNullProperties",
                        "true");
                }
                
                // Any previous category is removed first so the new one replaces it.
                if (instanceToSet.ExtendedData.ContainsKey("InstanceCategory"))
                {
                    instanceToSet.ExtendedData.Remove("InstanceCategory");
                }

                string categoryName;
                string categoryNameDisplayLabel ;

                if (useSchemaNamePrefix && null != instanceToSet.ClassDefinition.Schema)
                {
                    // With the prefix, class Door becomes the schema's full name followed by
                    // "::Door".
                    categoryName = instanceToSet.ClassDefinition.Schema.FullName + "::"
                        + instanceToSet.ClassDefinition.Name;
                    categoryNameDisplayLabel = instanceToSet.ClassDefinition.Schema.FullName + "::"
                        + instanceToSet.ClassDefinition.DisplayLabel;
                }
                else
                {
                    categoryName = instanceToSet.ClassDefinition.Name;
                    categoryNameDisplayLabel = instanceToSet.ClassDefinition.DisplayLabel;
                }

                
                IECInstance categoryInstance =
                    ECPropertyPane.CreateCategory(
                         categoryName,
                         categoryNameDisplayLabel,
                            instanceToSet.ClassDefinition.Description, 10, true);

                if (null != categoryInstance)
                {
                    instanceToSet.ExtendedDataValueSetter.Add("InstanceCategory", categoryInstance);
                }
                return categoryName;
            }
            return null;
        }

        /// <summary>
        /// Imports the schema into the provided design file.
        /// </summary>
        /// <param name="dgnFileP">cache of the design file</param>
        /// <param name="schema">schema to import</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe static bool CheckAndImportSchema(DgnFile* dgnFileP, IECSchema schema)
        {
            // cache can be read without a view.
            if (null != schema && null != dgnFileP) 
            {
                // Standard schemas count as present and are never imported.
                if (StandardSchemas.IsStandardSchema(schema.Name))
                {
                    return true;
                }

                IList<IECSchema> storedSchemas = GetStoredSchemas(dgnFileP);
                List<IECSchema> clashingSchemaList = GetClashingSchemas(schema, storedSchemas);
                if (null != clashingSchemaList && clashingSchemaList.Count > 0)
                {
                    string nl = "\n";
                    string clashList = TemplateExtensionManager.GetLocalizedString("WARNING_VersionConflict_SchemaImport") + nl + nl;
                    foreach (IECSchema clash in clashingSchemaList)
                    {
                        clashList = clashList + clash.FullName + "\n";
                    }
                    // Any answer other than Yes leaves the file unchanged and returns false.
                    if (DialogResult.Yes != MessageBox.Show(clashList,
                        TemplateExtensionManager.GetLocalizedString("WARNING_LoadItemTypesFromFile_Title"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question))
                    {
                        return false;
                    }
                }
                
                // The stored list read above is reused, so the import does not read it again.
                ImportSchema(dgnFileP, schema, storedSchemas);
                return true;
            }
            // False when the schema or the file pointer is null.
            return false;
        }

        /// <summary>
        /// Creates a copy of ECInstance provided.
        /// </summary>
        /// <param name="instance">instance to be clonned</param>
        /// <returns>null if clone operation fails</returns>
        public static IECInstance CreateCopyOfInstance(IECInstance instance)
        {
            IECInstance clone = null;
            // Returns null for null input or if cloning throws.
            if (null == instance) 
                return clone;

            try
            {
                bool origState = instance.IsReadOnly;
                instance.IsReadOnly = false;
                clone = instance.Clone() as IECInstance;
                instance.IsReadOnly = origState;
                return clone;
            }
            catch (Exception)
            {
                
            }
            return clone;
        }


        #endregion
    }
}
