/*
 * Keeps a list of design-file entries, each tying a file to a lazily built collection of tree
 * nodes under an owning ECXDataTree. An entry is either virtual, known only by a stored name, or
 * backed by a native DgnFile pointer whose name and read-only state are read through native calls.
 * DgnFileList accepts only DgnFileEntry objects. When entries are removed or the list is cleared,
 * it empties their node collections and releases native files marked as reference counted. Lookups
 * search the list by full name, short name or pointer and return the first match in list order.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.Templates.Support
    {
    internal static unsafe class NativeMethods
        {
        // ustation.dll's functions, forwarded to the host stand-in
        internal static char* dgnFileObj_wGetName (Bentley.DgnFile* dgnFileP) { return Mdl.dgnFileObj_wGetName (dgnFileP); }

        internal static void msDgnFile_release (Bentley.DgnFile* dgnFileP) { Mdl.msDgnFile_release (dgnFileP); }
        }

    public unsafe partial class DgnFileEntry :  IECXDataTreeNodeCollectionOwner
    {
        /// <summary>
        /// Null for a virtual entry; IsVirtualFile, FileName, IsReadOnly and IsActiveFile all
        /// branch on it.
        /// </summary>
        Bentley.DgnFile* m_DgnFileP;
        string m_FileName;
        string m_RootNodeName;
        bool m_IsApplicationData;
        bool m_IsDgnLib;
        bool m_ReadOnly;
        bool m_DisplayInCustomizeDialog;
        bool m_UnloadVirtualOnDgnClose;
        bool m_UseDuringStdsChecking;
        bool m_IsForInternalProcessing;
        /// <summary>
        /// When true, DgnFileList calls msDgnFile_release for this file on Remove or Clear, then
        /// resets the flag so the release happens once.
        /// </summary>
        bool m_IsRefCounted;
        /// <summary>
        /// Created on the first read of Nodes and null until then, which GetNodeCount treats as
        /// zero nodes.
        /// </summary>
        ECXDataTreeNodeCollection m_Nodes;
        ECXDataTree m_Owner;

        /// <summary>
        /// Builds a virtual entry: with no native pointer, the given name and readOnly flag are
        /// what FileName and IsReadOnly report.
        /// </summary>
        public DgnFileEntry (string virtualFileName, string rootNodeName, bool isApplicationData, bool readOnly, bool unloadOnDgnClose, ECXDataTree owner)
            {
            m_DisplayInCustomizeDialog = true;
            m_UnloadVirtualOnDgnClose = unloadOnDgnClose;
            m_IsApplicationData = isApplicationData;
            m_RootNodeName = rootNodeName;
            m_FileName = virtualFileName;
            m_ReadOnly = readOnly;
            m_Nodes = null;
            m_Owner = owner;
            m_DgnFileP = null;
            m_UseDuringStdsChecking = false;
            m_IsForInternalProcessing = false;
            m_IsDgnLib = false; 
            m_IsRefCounted = false;
            }
        /// <summary>
        /// Builds an entry over a native file. Both names are left empty so FileName and
        /// RootNodeName fall back to the native file's name, and the stored read-only flag goes
        /// unused while the pointer is non-null.
        /// </summary>
        public DgnFileEntry (Bentley.DgnFile* libFileP, bool isApplicationData, bool isDgnLib, bool isRefCounted, ECXDataTree owner)
            {
            m_DisplayInCustomizeDialog = true;
            m_UnloadVirtualOnDgnClose = false;
            m_IsApplicationData = isApplicationData;
            m_DgnFileP = libFileP;
            m_FileName = string.Empty;
            m_RootNodeName = string.Empty;
            m_ReadOnly = true;
            m_Nodes = null;
            m_Owner = owner;
            m_UseDuringStdsChecking = false;
            m_IsDgnLib = isDgnLib;
            m_IsRefCounted = isRefCounted;
            }
        public bool IsDgnLib
            {
            get  { return m_IsDgnLib; }
            set  { m_IsDgnLib = value; }
            }
        public bool IsActiveFile
            {
            get
                {
                Bentley.DgnFile* thisFile = m_DgnFileP;

                if (null == thisFile)
                    return false;

                // A virtual entry never counts as active; otherwise the extension manager decides.
                return TemplateExtensionManager.Instance.IsActiveDgnFile (thisFile);
                }
            }
        public bool IsRefCounted
            {
            get { return m_IsRefCounted; }
            set {m_IsRefCounted = value; }
            }
       public bool IsVirtualFile
            {
            get
                {
                bool testForVirtual = (null == m_DgnFileP);
                return testForVirtual; 
                }
            }
        public bool IsApplicationData
            {
            get { return m_IsApplicationData; }
            set { m_IsApplicationData = value; }
            }
        public bool UnloadVirtualOnDgnClose
            { get { return m_UnloadVirtualOnDgnClose; } }
        public bool IsForInternalProcessing
            {
            get { return m_IsForInternalProcessing; }
            set { m_IsForInternalProcessing = value; }
            }
        public bool DisplayInCustomizeDialog
            {
            get { return m_DisplayInCustomizeDialog; }
            set { m_DisplayInCustomizeDialog = value; }
            }
        public bool UseDuringStandardsChecking
            {
            get { return m_UseDuringStdsChecking; }
            set { m_UseDuringStdsChecking = value; }
            }
        public string RootNodeName
            {
            get
                { 
                // With no stored root name, the file part of FileName is used, e.g.
                // C:\lib\cells.dgnlib gives cells.dgnlib, and an entry with no name at all gives
                // an empty string.
                if (string.IsNullOrEmpty (m_RootNodeName))
                    {
                    string fileName = this.FileName;
                    if (!string.IsNullOrEmpty (fileName))
                        return Path.GetFileName (fileName);
                    return string.Empty;
                    }

                return m_RootNodeName;
                }
            }
        public string FileName
            {
            get 
                {
                string inFileName = m_FileName;

                // A stored name wins. A pointer-backed entry reads its name from the native file
                // on every call, building a new string from the returned character pointer.
                if (string.IsNullOrEmpty (inFileName))
                    {
                    Bentley.DgnFile* musFileP = m_DgnFileP;
                 
                    if (null != musFileP)
                        return new string (NativeMethods.dgnFileObj_wGetName (musFileP));

                    return string.Empty;
                    }

                return inFileName;
                }
            }
 
        public ECXDataTree OwnerDataTree
            { get{return m_Owner;} }
        public virtual bool IsInActiveFile
            { get{return this.IsActiveFile;} }
        public virtual bool IsReadOnly
            {
            get
                {
                Bentley.DgnFile* musFileP = m_DgnFileP;

                // Virtual entries report the flag given at construction; pointer-backed entries
                // ask about the native file itself.
                if (null == musFileP)
                    return m_ReadOnly; 

                return ECXDataTreeNode.IsDgnFileReadOnly (musFileP); 
                }
            } 
        public virtual Bentley.DgnFile* DgnFileP
            { get { return m_DgnFileP; } }
        public virtual ECXDataTree ParentTree
            {get { return m_Owner; }}
        public virtual ECXDataTreeNodeCollection Nodes
            {
            get
                {
                // Lazy creation, with this entry as the owner of the new collection.
                if (null == m_Nodes)
                    m_Nodes = new ECXDataTreeNodeCollection (this);

                return m_Nodes;
                }
            }
        public virtual int GetNodeCount (bool includeSubTrees)
            {
            // Reads the field rather than Nodes so that counting never creates an empty
            // collection.
            ECXDataTreeNodeCollection nodes = m_Nodes;
            if (null == nodes)
                return 0;

            // if no subbranches, return this count
            if (false == includeSubTrees)
                return nodes.Count;

            // count the child nodes (including all of their child nodes)
            int nodeCount = 0;
            // Each child adds itself plus its own descendants: two children, one with three
            // descendants, give (3+1)+(0+1) = 5.
            foreach (ECXDataTreeNode child in nodes)
                nodeCount += child.GetNodeCount (includeSubTrees) + 1;

            return nodeCount;
            }
        }

    /// <summary>
    /// An ArrayList that holds only DgnFileEntry objects and ties removal to clearing node trees
    /// and releasing reference-counted native files.
    /// </summary>
    [DefaultMember ("Item")]
    public unsafe class DgnFileList : System.Collections.ArrayList
        {
        public override void Remove (object obj)
            {
            // The exact type check ignores subclasses of DgnFileEntry, and a null argument throws
            // on GetType.
            if (obj.GetType() == typeof (DgnFileEntry))
                {
                base.Remove (obj);
                DgnFileEntry entry = (DgnFileEntry) obj;
                if (entry.GetNodeCount (false) > 0)
                    entry.Nodes.Clear();
                // The flag is cleared before the release so a later Clear or Remove on the same
                // entry does not release the file again.
                if (null != entry.DgnFileP && entry.IsRefCounted)
                    {
                    entry.IsRefCounted = false;
                    NativeMethods.msDgnFile_release (entry.DgnFileP);
                    }
                }
            }
        public override int Add (object obj)
            {
            if (obj.GetType() == typeof (DgnFileEntry))
                return base.Add (obj);
            
            // Rejected objects are not stored, and -1 is returned instead of an index.
            return -1;
            }
        public override void Insert (int index, object value)
            {
            // Objects of any other type are dropped without an error.
            if (value.GetType() == typeof (DgnFileEntry))
                base.Insert (index, value);
            }
        public override void Clear()
            {
            // release referenced files and delete the node entries for each child
            foreach (DgnFileEntry entry in this)
                {
                if (entry.GetNodeCount (false) > 0)
                    entry.Nodes.Clear();
                if (null != entry.DgnFileP && entry.IsRefCounted)
                    {
                    entry.IsRefCounted = false;
                    NativeMethods.msDgnFile_release (entry.DgnFileP);
                    }
                }           
            base.Clear();
            }
        public bool IsFileInList (string fileName)
            {
            foreach (DgnFileEntry entry in this)
                {
                // Case-insensitive match on the full name; for pointer-backed entries FileName
                // comes from the native file.
                if (0 == string.Compare (entry.FileName, fileName, true))
                    return true;
                }
            return false;
            }
        public DgnFileEntry GetEntryByName (string fileName)
            {
            foreach (DgnFileEntry entry in this)
                {
                // Returns the first entry whose IsSameFile accepts the name, or null when none
                // does.
                if (true == entry.IsSameFile (fileName))
                    return entry;
                }
            return null;
            }
        public DgnFileEntry GetEntryByShortName (string shortFileName)
            {
            foreach (DgnFileEntry entry in this)
                {
                // Only the file part is compared, ignoring case, so entries in different folders
                // with the same file name resolve to the first one in list order.
                string dgnFileName = Path.GetFileName (entry.FileName);
                if (0 == string.Compare (dgnFileName, shortFileName, true))
                    return entry;
                }
            return null;
            }
         public DgnFileEntry GetEntryByDgnFileP (IntPtr dgnFileP)
            {
            // Returning early on a zero pointer keeps virtual entries, whose pointer is null, from
            // matching.
            if (IntPtr.Zero == dgnFileP)
                return null;

            Bentley.DgnFile* musFileP = (Bentley.DgnFile*) dgnFileP.ToPointer();
            foreach (DgnFileEntry entry in this)
                {
                if (entry.DgnFileP == musFileP)
                    return entry;
                }
            return null;
            }
        }
    }
