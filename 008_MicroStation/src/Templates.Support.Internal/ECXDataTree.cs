/*
 * Builds and maintains, per tracked DGN file, a tree of ECXDataTreeNode nodes gathered from the
 * elements whose handler id matches this tree's major/minor pair. DgnFileEntry objects live in
 * m_fileList; CollectDataFromFile creates an entry, fills it through LoadFileData and
 * ArrangeNodesInTree, and puts the active file at the front, so the searches that walk the list in
 * order check it first. The Clear methods remove entries by different rules: all of them, outdated
 * ones, the active one, one matched by native pointer, or one matched by file name. Path lookups
 * split a separator-delimited string and match node names level by level without regard to case;
 * CreateByPath fills in any missing levels and writes each new element to the file. XML import
 * adds NodeData elements recursively under any collection owner, and a static table shared by
 * every instance maps class names to ECSchemas.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;

namespace Bentley.MicroStation.Templates.Support
    {
    // -----------------------------------------------------------------------------------------
    // ECXDataTree
    // -----------------------------------------------------------------------------------------
	public partial class ECXDataTree
		{
        /// <summary>
        /// Shared by every ECXDataTree instance and keyed by class name. AddSchema only adds
        /// entries and never replaces one, and GetSchemaByClassName only reads them.
        /// </summary>
        private static Hashtable            s_IECSchemaHashTable = new Hashtable();

        #region Data Members...
        // Data Members...
        private UInt16 m_handlerIdMajor;
        /// <summary>
        /// The major/minor pair is passed to GenerateListOfNodesFromCacheIterator, so only elements
        /// carrying this handler id become nodes of this tree.
        /// </summary>
        private UInt16 m_handlerIdMinor;
        /// <summary>
        /// Used as the name of the wrapping element that ExportDataToXml writes.
        /// </summary>
        private string m_TreeName;
        /// <summary>
        /// Every character of this string counts as a separator, because callers split on
        /// ToCharArray(). A value of "\/" would split "A/B\C" into three levels.
        /// </summary>
        private string m_PathSeparator;
        /// <summary>
        /// Narrowed from the UInt32 constructor argument, so any bits above 16 are dropped.
        /// </summary>
        private UInt16 m_SortType;
        /// <summary>
        /// Order matters: the lookups return the first match while walking this list, and
        /// CollectDataFromFile inserts the active file at index 0.
        /// </summary>
        private DgnFileList m_fileList;
        /// <summary>
        /// Names of configuration variables, not file lists. FileInDgnLibList and
        /// FileInSystemDgnLibList expand them again on every call, and a null or empty value means
        /// no file matches.
        /// </summary>
        private string m_DgnlibListVar;
        private string m_SystemlibListVar;        
        private string m_HashValuePrefix;
        /// <summary>
        /// Set only by the constructor; the RefreshOnActiveFileChange property reads it.
        /// </summary>
        private Boolean m_RefreshOnActiveFileChange;
        /// <summary>
        /// Always starts false; only the CollectDataOnlyFromDgnlib property changes it.
        /// </summary>
        private Boolean m_CollectDataOnlyFromDgnlib;
        #endregion Data Members...

        #region [Private Methods]...
        // Private Methods...
        // ---------------------------------------------------------------------------
        // ArrangeNodesInTree()
        // ---------------------------------------------------------------------------
        private void ArrangeNodesInTree( ECXDataTreeNodeCollection nodeCollection, ArrayList tempNodeArray, UInt64 parentIdToProcess )
            {           
            // The count is kept by hand because matching items are removed from tempNodeArray
            // while the loop runs.
            int count = tempNodeArray.Count;            
            int n;            

            // n advances only when nothing was removed, because Remove shifts the next item into
            // slot n. With [A(parent 0), B(parent 5), C(parent 0)] and parent 0: A is taken and
            // the array becomes [B, C]; B is skipped, so n becomes 1; C is taken; the loop ends
            // with [B].
            for (n = 0; n < count; )
                {                
                ScanDataTreeNode nextScanDataTreeNode = (ScanDataTreeNode) tempNodeArray[n];

                if (nextScanDataTreeNode.ParentID == parentIdToProcess)
                    {
                    nodeCollection.Add( nextScanDataTreeNode.DataTreeNode );
                    // Each flat item is consumed at most once, so later recursive calls scan a
                    // shrinking array. Items whose ParentID never matches an attached node stay in
                    // the array and are never added to the tree.
                    tempNodeArray.Remove( nextScanDataTreeNode );
                    count--;                    
                    }
                else
                    n++;
                }

            // Siblings are trimmed and sorted before recursion, so their children get attached in
            // sorted order. Each level rescans the remaining array, so the cost grows with the
            // square of the item count.
            nodeCollection.TrimToSize();
            nodeCollection.SortDataNodes();
            
            foreach (ECXDataTreeNode child in nodeCollection)
                {
                // Each child's ElementID becomes the parent id for the next level, so nesting in
                // the flat list comes only from ParentID/ElementID links.
                ArrangeNodesInTree( child.Nodes, tempNodeArray, child.ElementID ); 
                }
            }

        // ---------------------------------------------------------------------------
        // FindNodeInCollectionByPathHash
        // ---------------------------------------------------------------------------
        private ECXDataTreeNode FindNodeInCollectionByPathHash( ECXDataTreeNodeCollection nodes, int hashValue )
            {
            // Depth-first, pre-order search: a node is tested before its subtree, and the first
            // match found is returned, even if a later sibling has the same hash.
            foreach (ECXDataTreeNode child in nodes)
                {
                if (child.PathHash == hashValue)
                    return child;

                // Descends only into children that report at least one node, which skips recursion
                // on leaves.
                if (1 <= child.GetNodeCount (false))
                    {
                    ECXDataTreeNode node = FindNodeInCollectionByPathHash (child.Nodes, hashValue);

                    if (null != node)
                        return node;
                    }
               }
            return null;
            }
                

        // ---------------------------------------------------------------------------
        // FindNodeInCollectionByElementID
        // ---------------------------------------------------------------------------
        private ECXDataTreeNode FindNodeInCollectionByElementID (ECXDataTreeNodeCollection nodes, UInt64 elementID)
            {
            // Same depth-first, first-match walk as the path-hash search, comparing ElementID
            // instead.
            foreach (ECXDataTreeNode child in nodes)
                {
                if (child.ElementID == elementID)
                    return child;

                if (1 <= child.GetNodeCount (false))
                    {
                    ECXDataTreeNode node = FindNodeInCollectionByElementID (child.Nodes, elementID);

                    if (null != node)
                        return node;
                    }
                }
            return null;
            }

        #endregion [Private Methods]


        #region [Constructor]...
        // Constructor...
        // ---------------------------------------------------------------------------
        // ECXDataTree()
        // ---------------------------------------------------------------------------
        public ECXDataTree( string  treeName,
                            UInt16 handlerIdMajor,
                            UInt16 handlerIdMinor,
                            UInt32 sortType,
                            string dgnlibListVar,          //  Cfg variable for Dgnlibs to be included for searching temlates                            
                            string systemlibListVar,
                            bool   refreshOnActiveFileChange
                           )
            {
            m_TreeName              = treeName;
            m_handlerIdMajor        = handlerIdMajor;
            m_handlerIdMinor        = handlerIdMinor;
            // A sortType above 65535 wraps here; for example, 65537 becomes 1.
            m_SortType              = (UInt16)sortType;
            // The default separator is a single backslash; the PathSeparator property can change
            // it later.
            m_PathSeparator         = @"\";
            // Each tree owns its own empty file list; entries are added only through
            // CollectDataFromFile.
            m_fileList              = new DgnFileList();
            m_DgnlibListVar         = dgnlibListVar;
            m_SystemlibListVar      = systemlibListVar;
            m_HashValuePrefix       = string.Empty;
            m_RefreshOnActiveFileChange = refreshOnActiveFileChange;
            m_CollectDataOnlyFromDgnlib = false;
            }
        #endregion [Constructor]

        
        // Public Methods...
        // ---------------------------------------------------------------------------
        // ClearDataForAllFiles()
        // ---------------------------------------------------------------------------
        public void ClearDataForAllFiles( Boolean emptySystemDgnlibData )
            {
            // Walks from the end because ClearFileData removes entries from m_fileList; going
            // forward would skip the item after each removal.
            if (1 <= m_fileList.Count)
                {
                DgnFileEntry tempFile;

                for (int n = m_fileList.Count-1; 0 <= n ; n--)
                    {
                    tempFile = (DgnFileEntry) m_fileList[n];

                    // When emptySystemDgnlibData is false, entries that are both application data
                    // and dgnlibs are kept. When it is true, both this test and the inner one
                    // pass, so every entry is removed.
                    if (!(true == tempFile.IsApplicationData && true == tempFile.IsDgnLib) || true == emptySystemDgnlibData)
                        {
                        // Without the flag, a virtual file is removed only if it is marked
                        // UnloadVirtualOnDgnClose; non-virtual files are always removed.
                        if (tempFile.UnloadVirtualOnDgnClose ||
                            false == tempFile.IsVirtualFile ||
                            true == emptySystemDgnlibData
                           )
                            ClearFileData( tempFile );
                        }
                    }
                }
            }


        // ---------------------------------------------------------------------------
        // ClearOutdatedFiles()
        // ---------------------------------------------------------------------------
        unsafe public void ClearOutdatedFiles()
            {
            // Walks backward for the same reason as ClearDataForAllFiles: entries are removed
            // during the loop.
            for (int n = m_fileList.Count-1; 0 <= n; n--)
                {
                unsafe
                    {
                    DgnFileEntry tempFile = (DgnFileEntry) m_fileList[n];

                    // Virtual files not marked UnloadVirtualOnDgnClose are never touched here.
                    if (tempFile.UnloadVirtualOnDgnClose || false == tempFile.IsVirtualFile)
                        {
                        // Virtual files that reach this test are always removed; a real file is
                        // removed only when dgnFileObj_isOutdated returns nonzero for its native
                        // pointer.
                        if (tempFile.IsVirtualFile || 0 != global::Module1.dgnFileObj_isOutdated( tempFile.DgnFileP ))
                            ClearFileData( tempFile );
                        }
                    }
                }
            }


        // ---------------------------------------------------------------------------
        // ClearActiveFileData()
        // ---------------------------------------------------------------------------
        public void ClearActiveFileData()
            {
            for (int n = m_fileList.Count-1; 0 <= n ; n--)
                {
                DgnFileEntry tempFile = (DgnFileEntry) m_fileList[n];

                // Clearing the active file's data also drops internal-processing entries and
                // virtual entries marked to unload on close.
                if (true == tempFile.IsForInternalProcessing || 
                    true == tempFile.IsActiveFile || 
                    (true == tempFile.IsVirtualFile && true == tempFile.UnloadVirtualOnDgnClose)
                   )
                    ClearFileData( tempFile );
                }
            }


        // ---------------------------------------------------------------------------
        // ClearFileObj()
        // ---------------------------------------------------------------------------
        unsafe public void ClearFileObj( Bentley.DgnFile* fileObj )
            {
            // Matches on the native file pointer, so at most one entry is acted on.
            for (int n = 0; n < m_fileList.Count ; n++)
                {
                DgnFileEntry tempFile = (DgnFileEntry) m_fileList[n];

                if (tempFile.DgnFileP == fileObj)
                    {
                    // If the match is the active file, the wider ClearActiveFileData sweep runs
                    // instead of a single removal.
                    if (tempFile.IsActiveFile)
                        ClearActiveFileData();
                    else
                        ClearFileData( tempFile );

                    // The list was just changed, so the loop stops instead of continuing with
                    // shifted indices.
                    break;
                    }
                }
            }

        
        // ---------------------------------------------------------------------------
        // ClearFileData()
        // ---------------------------------------------------------------------------
        public void ClearFileData(DgnFileEntry dgnFile)
            {
            // A null entry is ignored; otherwise the entry and its node tree leave the list.
            if (null != dgnFile)
                m_fileList.Remove( dgnFile );
            }


        // ---------------------------------------------------------------------------
        //  ProcessImportDataFromXMLNode()
        // ---------------------------------------------------------------------------
        public void ProcessImportDataFromXmlNode ( IECXDataTreeNodeCollectionOwner   collectionContainer,
                                                   XmlNode parentXmlNode, 
                                                   Boolean enforceUniqueNames, 
                                                   int initialSortValue, 
                                                   int sortValueIncrement // Default should be 1
                                                 )
            {
            if (null == collectionContainer || null == parentXmlNode)
                return;
            
            // The relative XPath "NodeData" selects only direct children of parentXmlNode; deeper
            // levels are reached through the recursive call below.
            XmlNodeList nodeDataList = parentXmlNode.SelectNodes ("NodeData");

            if (null != nodeDataList && 0 < nodeDataList.Count)
                {
                // Choosing the first sort value: a negative initialSortValue appends after the
                // last existing node and forces a step of 1. If the last node's SortValue is 7,
                // new nodes get 8, 9, and so on; an empty container starts at 1. Otherwise
                // numbering starts at initialSortValue and moves by sortValueIncrement; for
                // example, 10 with a step of 5 gives 10, 15, 20.
                int currentSortValue = 1;

                if (initialSortValue < 0)
                    {
                    sortValueIncrement = 1;

                    if (0 < collectionContainer.GetNodeCount ( false ) )
                        currentSortValue = collectionContainer.Nodes[collectionContainer.Nodes.Count - 1].SortValue + 1;
                    }
                else
                    currentSortValue = initialSortValue;
                      
                foreach (XmlNode nodeDataXmlNode in nodeDataList)
                    {
                    XmlNode attributeNameXmlNode;
                    Boolean allowChildren;
                    XmlNode allowChildrenXmlNode;
                
                    //.. Ignore those without an attributes attribute...          
                    if (null == nodeDataXmlNode.Attributes)
                        continue;

                    //.. Ignore those without a name attribute (must have a name) ...
                    attributeNameXmlNode = nodeDataXmlNode.Attributes.GetNamedItem ( "name" );
                    if (null == attributeNameXmlNode)
                        continue;

                    // Any node that reaches here has a name; the value is used as given unless
                    // uniqueness is enforced below.
                    string name = attributeNameXmlNode.Value;

                    //.. Look for bool allowchildren in nodeData, otherwise look for nested nodedata...
                    allowChildrenXmlNode = nodeDataXmlNode.Attributes.GetNamedItem ( "allowChildren" );

                    // A non-empty allowChildren attribute wins: it must equal "true" (compared
                    // without case) to allow children, and any other text means false. A missing
                    // or empty attribute allows children only if a nested NodeData element exists.
                    if (null != allowChildrenXmlNode && 0 < allowChildrenXmlNode.Value.Length )
                        allowChildren = (0 == string.Compare ( allowChildrenXmlNode.Value, "true", true ));
                    else
                        {
                        XmlNode childXmlNode = nodeDataXmlNode.SelectSingleNode ( "NodeData" );
                        allowChildren = (null != childXmlNode);
                        }
                        
                    //.. Enforce uniqueness of the name if requested, otherwise accept dupe name...
                    string newElementName;
                    
                    // Only the outermost call can ask for unique names, because the recursive call
                    // below always passes false. GetNextAvailableName checks against the siblings
                    // already in collectionContainer.
                    if (null != collectionContainer && true == enforceUniqueNames)
                        newElementName = TemplateExtensionManager.GetNextAvailableName ( name, collectionContainer );
                    else
                        newElementName = name;

                    //.. Create the node and set the sort order...
                    ECXDataTreeNode  newNode = new ECXDataTreeNode ( this, newElementName, collectionContainer, currentSortValue, allowChildren );

                    // The sort value advances once for each accepted NodeData, so skipped entries
                    // leave no gaps.
                    currentSortValue += sortValueIncrement;

                    // The first ECXAttrData child, if any, supplies the node's EC instances.
                    XmlNode eCInstanceArray = nodeDataXmlNode.SelectSingleNode ( "ECXAttrData" );

                    if (null != eCInstanceArray)
                        newNode.LoadECInstancesFromXMLNode (eCInstanceArray, true);
                                                
                    // The node is written to the design file only when its container belongs to
                    // the active file; imports into other files stay in memory.
                    if (true == collectionContainer.IsInActiveFile)
                        newNode.WriteToDesignFile ( false );
                    
                    //.. Check this node for any child nodedata and starts addding recursively...
                    ProcessImportDataFromXmlNode ( newNode,  nodeDataXmlNode, false, -1, 1 );
                    }                    
                
                // Trimming runs once, after every sibling at this level has been added.
                if (0 < collectionContainer.GetNodeCount ( false ))
                    collectionContainer.Nodes.TrimToSize ();
                }

            return;
            }
        

        // ---------------------------------------------------------------------------
        //  ProcessImportDataFromXMLNode()
        // ---------------------------------------------------------------------------
        public void ProcessImportDataFromXmlNode ( IECXDataTreeNodeCollectionOwner   collectionContainer, 
                                                   XmlNode parentXmlNode, 
                                                   Boolean  enforceUniqueNames, 
                                                   int      initialSortValue)
            {
            // Convenience overload that steps sort values by 1.
            ProcessImportDataFromXmlNode (collectionContainer, parentXmlNode, enforceUniqueNames, initialSortValue, 1);
            }   

        
        // ---------------------------------------------------------------------------
        // ExportDataToXml()
        // ---------------------------------------------------------------------------
        public void ExportDataToXml (System.Xml.XmlTextWriter xwriter, Boolean forReport)
            {
            // The tree name becomes the wrapping element, so the output always has exactly one
            // element per call, even if it is empty.
            xwriter.WriteStartElement( m_TreeName );

            // Only the active file's nodes are exported; with no active entry, the element is
            // written with no content.
            if (null != CurrentFile && CurrentFile.GetNodeCount ( false ) > 0)
                {
                foreach (ECXDataTreeNode node in CurrentFile.Nodes)
                    node.GenerateExportXML ( xwriter, forReport, false );
                }

            xwriter.WriteEndElement ();
            }


		// ---------------------------------------------------------------------------
		// ClearFileByName()
		// ---------------------------------------------------------------------------
        unsafe public Boolean ClearFileByName( char* fileName )
			{
			// Returns after the first removal, so the changed list is never iterated further.
			for (int n = 0; n < m_fileList.Count; n++)
				{
				DgnFileEntry tempFile = (DgnFileEntry) m_fileList[n];
                Bentley.DgnFile* file_p = tempFile.DgnFileP;

                // Entries without a native pointer are skipped. Names are compared against the
                // file's native wide-character name without regard to case.
                if (null != file_p && 0 == global::Module1.wcsicmp( fileName, global::Module1.dgnFileObj_wGetName(file_p)))
					{
					if (tempFile.IsActiveFile)
						ClearActiveFileData();
					else
						ClearFileData( tempFile );

					return true;
					}
				}

			return false;
			}


        // ---------------------------------------------------------------------------
        // FilenameIsInDgnlibList()
        // ---------------------------------------------------------------------------
        unsafe public Boolean FileNameIsInDgnlibList(char* fileName)
            {
            // A null pointer returns false before any conversion.
            if (null == fileName)
                return false;

            // Reads the wide characters up to the terminating null into a managed string.
            string cName = new string (fileName);
            
            // The system dgnlib list is checked first; either list matching is enough.
            if (FileInSystemDgnLibList(cName))
                return true;

            return FileInDgnLibList(cName);
            }


		// ---------------------------------------------------------------------------
		// ClearFileByFileEntry()
		// ---------------------------------------------------------------------------
        unsafe public Boolean ClearFileByFileEntry( DgnFileEntry dgnFile )
			{
			if (null == dgnFile)
				return false;

            // An entry without a native pointer stays in the list, and false is returned.
            if (null != dgnFile.DgnFileP)
				{
				if (dgnFile.IsActiveFile)
					ClearActiveFileData();
				else
					ClearFileData( dgnFile );

				return true;
				}
	
			return false;
			}


		// ---------------------------------------------------------------------------
		// FileInSystemDgnLibList()
		// ---------------------------------------------------------------------------
        public Boolean FileInSystemDgnLibList (string fileName)
			{
			// With no configuration variable set there is nothing to expand, so no file matches.
			if (string.IsNullOrEmpty(m_SystemlibListVar))
				return false;

			FileNameList fList = new FileNameList();
			
			string   cfgName =  m_SystemlibListVar;
			
			// The list is rebuilt from the configuration variable on every call, so changes to the
			// variable take effect on the next check.
			fList.LoadUsingCfgVariable ( cfgName, true );

			if (0 < fList.Count)
				{
				foreach (FileName tempName in fList)
					{
                    // A match needs the whole path to be equal (ignoring case under the current
                    // culture), not only the file name.
                    if (string.Equals (fileName, tempName.FullName, StringComparison.CurrentCultureIgnoreCase))
                        return true;
					}
				}

			return false;
	        }

        // ---------------------------------------------------------------------------
        // FileInDgnLibList()
        // ---------------------------------------------------------------------------
        public Boolean FileInDgnLibList (string fileName)
			{
			// Same check as FileInSystemDgnLibList, but against the dgnlib list variable.
			if (string.IsNullOrEmpty(m_DgnlibListVar))
				return false;

			FileNameList fList = new FileNameList();
			
			string   cfgName =  m_DgnlibListVar;
			fList.LoadUsingCfgVariable ( cfgName, true );

			if (0 < fList.Count)
				{
				foreach (FileName tempName in fList)
					{
                    // The full path must match, ignoring case under the current culture.
                    if (string.Equals (fileName, tempName.FullName, StringComparison.CurrentCultureIgnoreCase))
                        return true;
					}
				}

			return false;
	        }

        // ---------------------------------------------------------------------------
        // LoadFileData()
        // ---------------------------------------------------------------------------
        unsafe public int LoadFileData( DgnFileEntry dgnEntry )
            {
            // Existing nodes of the entry are not cleared here, so calling this twice on the same
            // entry would add the nodes again; ReLoadFileData clears them first.
            ArrayList dataNodeList = new ArrayList(64);
            // Fills a flat list of ScanDataTreeNode items for elements with this tree's handler
            // id. The returned count, not the number of nodes attached, is what the caller gets
            // back.
            int count = GenerateListOfNodesFromCacheIterator ( dgnEntry.DgnFileP, dataNodeList, m_handlerIdMajor, m_handlerIdMinor );
			
			// Parent id 0 marks root-level items; ArrangeNodesInTree hangs everything else under
			// them.
			if (0 < dataNodeList.Count)
                ArrangeNodesInTree( dgnEntry.Nodes, dataNodeList, 0 );

            return count;
            }

        // ---------------------------------------------------------------------------
        // ReLoadFileData()
        // ---------------------------------------------------------------------------
        unsafe public int ReLoadFileData (DgnFileEntry dgnEntry)
            {
            ArrayList dataNodeList = new ArrayList (64);

            // Clearing first keeps a reload from duplicating nodes that are already in the tree.
            if (0 < dgnEntry.GetNodeCount (false))
                dgnEntry.Nodes.Clear ();

            int count = GenerateListOfNodesFromCacheIterator (dgnEntry.DgnFileP, dataNodeList, m_handlerIdMajor, m_handlerIdMinor);

            if (0 < dataNodeList.Count)
                ArrangeNodesInTree (dgnEntry.Nodes, dataNodeList, 0);

            return count;
            }


        // ---------------------------------------------------------------------------
        // CollectDataFromFile()
        // ---------------------------------------------------------------------------
        unsafe public int  CollectDataFromFile( Bentley.DgnFile* libFileObj, Boolean IsApplicationData, Boolean isForInternalProcessing, Boolean isDgnLibFile, Boolean isRefCounted )
            {
            // A file already tracked is not added twice; 0 is returned as if nothing was loaded.
            if (null != m_fileList.GetEntryByDgnFileP ((System.IntPtr) (void *) libFileObj))
                return 0;

            int TargetFormat = global::Module1.dgnFileObj_getTargetFormat ( libFileObj );

            // Only the target format values 2 and 3 are accepted; any other value returns 0 and
            // the file is not tracked.
            if (TargetFormat != 2 && TargetFormat != 3)
                return 0;
            
            //.. Add node with vital file for data...
            DgnFileEntry newFile = new DgnFileEntry( libFileObj, IsApplicationData, isDgnLibFile, isRefCounted, this );

            if (null == newFile)
                return 0;
                        
            Boolean isActiveFile = false;
            
            // Internal-processing entries are hidden from the customize dialog and never treated
            // as the active file, so only the active-file check in the else branch can mark a file
            // active.
            if (isForInternalProcessing)
                {
                newFile.DisplayInCustomizeDialog = false;
                newFile.IsForInternalProcessing = true;
                }
            else
                isActiveFile = TemplateExtensionManager.Instance.IsActiveDgnFile( libFileObj );

            // Nodes are loaded before deciding whether to keep the entry, because that decision
            // depends on the count.
            int itemsAdded = LoadFileData ( newFile );

            if (false == isActiveFile)
                {
                if (false == isForInternalProcessing)
                    {
                    // A file that is neither active nor internal is dropped when it yields no
                    // items and is either not application data or read-only. For example, a
                    // read-only dgnlib with zero matching elements returns 0 and is never added to
                    // the list.
                    if ((false == IsApplicationData || newFile.IsReadOnly) && 0 >= itemsAdded)
                        return itemsAdded;
                    }
                }

            // Putting the active file at index 0 makes the in-order lookups (FindNodeByPath,
            // CurrentFile and the others) meet it before any library file.
            if (isActiveFile)
                m_fileList.Insert ( 0, newFile );
            else
                m_fileList.Add( newFile );

            return itemsAdded;
            }
        
        // ---------------------------------------------------------------------------
        // CollectDataFromActiveFile()
        // ---------------------------------------------------------------------------
        unsafe public int CollectDataFromActiveFile(Boolean isApplicationData, Boolean isForInternalProcessing, Boolean isDgnLib)
            {
            // The active file is collected without reference counting.
            return CollectDataFromFile ( TemplateExtensionManager.Instance.GetActiveDgnFile (), isApplicationData, isForInternalProcessing, isDgnLib, false );
            }


        #region [Search for Names]...
        // -----------------------------------------------------------------------------------------
        // Search for Names...
        // -----------------------------------------------------------------------------------------
        // ---------------------------------------------------------------------------
        // FindNodeByPath()
        // ---------------------------------------------------------------------------
        unsafe public ECXDataTreeNode FindNodeByPath( string templatePath, DgnFileEntry dgnFile )
            {
            // A null or empty path finds nothing.
            if (null == templatePath || 0 == templatePath.Length)
                return null;

			foreach (DgnFileEntry tempFile in m_fileList)
				{
				// A null dgnFile searches every entry in list order; otherwise only entries with
				// the same native pointer are searched.
				if (null == dgnFile || dgnFile.DgnFileP == tempFile.DgnFileP)
					{
					if (0 == tempFile.GetNodeCount (false))
						continue;

					ECXDataTreeNode node = FindNodeInCollectionByPath( tempFile.Nodes, templatePath );
				
					if (null != node)
						return node;
					}
				}
			
			return null;
			}


        // ---------------------------------------------------------------------------
        // CreateByPath()
        // ---------------------------------------------------------------------------
        unsafe public ECXDataTreeNode CreateByPath( string templatePath, DgnFileEntry dgnFile )
            {
            // A null result is ambiguous: it can mean the path already exists or that creation
            // failed.
            ECXDataTreeNode node = FindNodeByPath ( templatePath, dgnFile );
            
            if (null != node)
                return null;    // Already exist...

            //.. Get the first collection...
            DgnFileEntry     workingFile    = dgnFile;
            ECXDataTreeNodeCollection       nodes   = null;

            // With no file given, the active entry is the target and becomes workingFile. With a
            // file given, workingFile stays the argument and only its node collection is looked
            // up.
            foreach (DgnFileEntry tempFile in m_fileList)
                {
                if (null == dgnFile)
                    {
                    if (true == tempFile.IsActiveFile)
                        {
                        workingFile = tempFile;
                        nodes = tempFile.Nodes;
                        break;
                        }
                    }
                else if (dgnFile.DgnFileP == tempFile.DgnFileP)
                    {
                    nodes = tempFile.Nodes;
                    break;
                    }
                }

            // No matching tracked entry means there is nowhere to create the node.
            if (null == nodes)
                return null;
            
            //.. Gets all levels of the path...
            string[] pathLevels = templatePath.Split ( m_PathSeparator.ToCharArray(), 20, StringSplitOptions.RemoveEmptyEntries );
            int      totalLevels = pathLevels.Length;

            if (totalLevels <= 0)
                return null;// Empty path specified...

            // The last level will not be checked, must be the item to be created...
            int lastLevelIndex = totalLevels - 1;
            string itemToCreateName = pathLevels[lastLevelIndex];
            node = null;
            ECXDataTreeNode lastFoundNode = null;
            
            int index;

            // Walks down the existing levels, matching names without regard to case, and stops at
            // the first missing level. For "Walls\Interior\Type1" where only Walls exists, the
            // loop ends with index 1 and lastFoundNode set to Walls.
            for (index = 0; index < lastLevelIndex; index++)
                {
                string levelName = pathLevels[index];
                node = null; // reset node

                foreach (ECXDataTreeNode child in nodes)
                    {
                    if (0 == string.Compare ( child.Name, levelName, true ))
                        {
                        node = child;
                        break;
                        }
                    }
                
                if (null == node) // if we did not get a node reference, don't continue, last parent reference is stull needed...
                    break;

                nodes = node.Nodes;
                lastFoundNode = node;
                }

            //.. Create levels not found, starting from the point it failed...
            IECXDataTreeNodeCollectionOwner parent;

            // If no level matched, new nodes go at the root of the target file.
            if (null != lastFoundNode)
                parent = lastFoundNode;
            else
                parent = workingFile;

            // Continuing the example, this creates Interior under Walls as a node that allows
            // children; Type1 is created after the loop as a leaf.
            for (; index < lastLevelIndex ; index++)
                {
                string levelName = pathLevels[index];

                ECXDataTreeNode levelNode = new ECXDataTreeNode( this, levelName, parent,-1, true );
                parent = levelNode;

                // A nonzero write status returns null at once; levels already written by earlier
                // passes are not removed here.
                if (0 != levelNode.WriteElementToFile ( workingFile ))
                        return null;
                }
            
            //.. Write has the reference to the write file...   
            ECXDataTreeNode newNode = new ECXDataTreeNode ( this, itemToCreateName, parent, -1, false );

            // The final node is created with allowChildren false, marking it as the item itself
            // rather than a folder level.
            if (0 != newNode.WriteElementToFile ( workingFile ))
                    return null;

            return newNode;
            }


        // ---------------------------------------------------------------------------
        // FindNodeByPathHash()
        // ---------------------------------------------------------------------------
        unsafe public ECXDataTreeNode FindNodeByPathHash ( int hashValue, DgnFileEntry dgnFile )
            {
            // Same file filtering as FindNodeByPath; within each entry the search is depth-first
            // and the first match wins.
            foreach (DgnFileEntry tempFile in m_fileList)
                {
                if (null == dgnFile || dgnFile.DgnFileP == tempFile.DgnFileP)
                    {
                    if (0 < tempFile.GetNodeCount (false))
                        {
                        ECXDataTreeNode node = FindNodeInCollectionByPathHash ( tempFile.Nodes, hashValue );

                        if (null != node)
                            return node;
                        }
                    }
                }
            
            return null;
            }


        // ---------------------------------------------------------------------------
        // FindNodeByElementID()
        // ---------------------------------------------------------------------------
        unsafe public ECXDataTreeNode FindNodeByElementID ( UInt64 ElementID, DgnFileEntry dgnFile )
            {
            // Same file filtering as FindNodeByPath, matching on element id.
            foreach (DgnFileEntry tempFile in m_fileList)
                {
                if (null == dgnFile || dgnFile.DgnFileP == tempFile.DgnFileP)
                    {
                    if (0 < tempFile.GetNodeCount (false))
                        {
                        ECXDataTreeNode node = FindNodeInCollectionByElementID ( tempFile.Nodes, ElementID );

                        if (null != node)
                            return node;
                        }
                    }
                }
            
            return null;
            }


		// ---------------------------------------------------------------------------
		// FindDgnLibNodeByPath()
		// ---------------------------------------------------------------------------
        public ECXDataTreeNode FindDgnLibNodeByPath( string templatePath, Boolean useStandardCheckerDgnlibs )
			{
			if (null == templatePath || 0 == templatePath.Length)
				return null;

			foreach (DgnFileEntry tempFile in m_fileList)
				{
				// The active file and internal-processing entries are excluded, so only library
				// entries are searched.
				if (false == tempFile.IsForInternalProcessing && false == tempFile.IsActiveFile)
					{
					// When useStandardCheckerDgnlibs is true, only entries flagged
					// UseDuringStandardsChecking count; when it is false, every remaining entry is
					// searched.
					if (false == useStandardCheckerDgnlibs || (true == useStandardCheckerDgnlibs && tempFile.UseDuringStandardsChecking ))
						{
						if (0 == tempFile.GetNodeCount (false))
							continue;

						ECXDataTreeNode node = FindNodeInCollectionByPath( tempFile.Nodes, templatePath );
				
						if (null != node)
							return node;
						}
					}
				}
			
			return null;
			}


		// ---------------------------------------------------------------------------
		// FindLocalFileNodeByPath()
		// ---------------------------------------------------------------------------
        public ECXDataTreeNode FindLocalFileNodeByPath( string templatePath )
            {
			// Searches only the active file's entry; it returns null if there is none.
			DgnFileEntry localDgnFile = CurrentFile;

			if (null == localDgnFile)
				return null;
			
			if (0 < localDgnFile.GetNodeCount (false))
				return FindNodeInCollectionByPath( localDgnFile.Nodes, templatePath );
		
			return null;
			}


        // ---------------------------------------------------------------------------
        // FindNodeInCollectionByPath()
        // ---------------------------------------------------------------------------
        public ECXDataTreeNode FindNodeInCollectionByPath( ECXDataTreeNodeCollection nodes, string templatePath )
            {
            // nodes must not be null, since Count is read before anything else.
            if (nodes.Count < 1 || (null == templatePath) || templatePath.Length < 1)
                return null;

            // Empty segments are kept here, unlike in CreateByPath, so "\A" gives ["", "A"] and
            // the first level must match a node whose name is empty.
            string[] pathLevels = templatePath.Split ( m_PathSeparator.ToCharArray(), 20 );

            if (pathLevels.Length < 1)
                return null;

            ECXDataTreeNode node = null;

            // Each level must match a child of the node found one level up, ignoring case. The
            // node for the last level is returned.
            foreach (string levelName in pathLevels)
                {
                node = null;

                foreach (ECXDataTreeNode child in nodes)
                    {
                    if (0 == string.Compare (child.Name, levelName, true))
                        {
                        node = child;
                        break;
                        }
                    }

                if (null == node)
                    return null;    // If we returned to the top and still don't have node, return null...

                nodes = node.Nodes;
                }
                
            return node;            
            }

        #endregion

        #region [Find named object]...
        // -----------------------------------------------------------------------------------------
        // Find named object...
        // -----------------------------------------------------------------------------------------
        // ---------------------------------------------------------------------------
        // GetFileEntryByName()
        // ---------------------------------------------------------------------------
        public DgnFileEntry GetFileEntryByName (string filename)
            {
            // Lookup is done by DgnFileList.GetEntryByName.
            return m_fileList.GetEntryByName (filename);
            }

        // ---------------------------------------------------------------------------
        // GetFileEntryByDgnFileP()
        // ---------------------------------------------------------------------------
        public DgnFileEntry GetFileEntryByDgnFileP (System.IntPtr dgnFilePtr)
            {
            // Lookup is done by DgnFileList.GetEntryByDgnFileP with the native pointer.
            return m_fileList.GetEntryByDgnFileP (dgnFilePtr);
            }            

        #endregion [Find named object]


        // ---------------------------------------------------------------------------
        //  ECXDataTreeUndoRedoEvent()
        //  This triggers the update of cached data. 
        // ---------------------------------------------------------------------------
        public void TriggerECXDataTreeUndoRedoEvent ()
            {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            ECXDataTreeECXDataTreeUndoRedoEvent handler = OnECXDataTreeUndoRedo;

            if (null != handler)
                handler( this );
            }

        // ---------------------------------------------------------------------------
        // ECXDataTreeECXDataTreeUndoRedoEvent  
        // ---------------------------------------------------------------------------
        public delegate void ECXDataTreeECXDataTreeUndoRedoEvent (Bentley.MicroStation.Templates.Support.ECXDataTree sender);
        /// <summary>
        /// Raised only by TriggerECXDataTreeUndoRedoEvent, with this tree as the sender.
        /// </summary>
        public event ECXDataTreeECXDataTreeUndoRedoEvent OnECXDataTreeUndoRedo;

        #region [Public Properties]...
        // Public Properties
        // ---------------------------------------------------------------------------
        // CollectDataOnlyfromDgnlib
        // ---------------------------------------------------------------------------       
        public Boolean CollectDataOnlyFromDgnlib
            {
            get { return m_CollectDataOnlyFromDgnlib; }
            set { m_CollectDataOnlyFromDgnlib = value; }            
            }

        public Boolean RefreshOnActiveFileChange
            {
            get { return m_RefreshOnActiveFileChange; }
            }
		
		/// <summary>
		/// A new value affects only later splits; nodes already created keep their names.
		/// </summary>
		public string PathSeparator
			{
			get { return m_PathSeparator; }
			set { m_PathSeparator = value; }
			}

		public string DgnlibListVar
			{
			get { return m_DgnlibListVar; }
			}

		public string SystemDgnlibListVar
			{
			get { return m_SystemlibListVar; }
			}
		
		public string TreeName
			{
			get { return m_TreeName; }
			}

		public string HashValuePrefix
			{
			get { return m_HashValuePrefix; }
            set { m_HashValuePrefix = value; }
			}

		public UInt16 HandlerIdMajor
			{
			get { return m_handlerIdMajor; }
			}

		public UInt16 HandlerIdMinor
			{
			get { return m_handlerIdMinor; }
			}
		
		public UInt16 SortType
			{
			get { return m_SortType; }
			}

		public DgnFileList FileList
			{
			get { return m_fileList; }
			}

        /// <summary>
        /// Returns the first entry flagged IsActiveFile, or null if none is flagged.
        /// </summary>
        public DgnFileEntry CurrentFile
            {
            get 
                {
                if (m_fileList.Count < 0)
                    return null;

                // enumerate to find file...
                foreach (DgnFileEntry tempFile in m_fileList)
                    {
                    if (tempFile.IsActiveFile)
                        return tempFile;
                    }

                return null;
                }
            }
        #endregion Public Properties

        // -----------------------------------------------------------------------------------------
        // Static Methods...
        // -----------------------------------------------------------------------------------------
        static public IECSchema GetSchemaByClassName (string className)
            {
            // Keys are compared exactly (case-sensitive); an unregistered class name returns null.
            if (true == s_IECSchemaHashTable.ContainsKey ( className ))
                return (IECSchema) s_IECSchemaHashTable[className];
            
            return null;
            }

        static public int AddSchema ( IECSchema schema, string className )
            {
            // The first schema registered for a class name wins. A repeat returns 32768 and leaves
            // the table unchanged; a successful add returns 0.
            if (true == s_IECSchemaHashTable.ContainsKey (className))
                return 32768;
            
            s_IECSchemaHashTable.Add ( className, schema );
            
            return 0;
            }

        // ---------------------------------------------------------------------------
        //  ImportDataFromXmlNode()
        // ---------------------------------------------------------------------------
        static public void ImportDataFromXmlNode ( XmlNode parentNode, string parentXMLNodeName, ECXDataTree dataTree, IECXDataTreeNodeCollectionOwner collectionContainer )
            {
            // parentXMLNodeName is used as an XPath relative to parentNode, and only the first
            // matching node is imported.
            XmlNode templateChildXMLNode = parentNode.SelectSingleNode (parentXMLNodeName);

            // The top-level import enforces unique names and appends after the container's
            // existing nodes, numbering in steps of 1.
            if (null != templateChildXMLNode)
                dataTree.ProcessImportDataFromXmlNode( collectionContainer, templateChildXMLNode, true, -1, 1);

            return;
            }
		}
    }
