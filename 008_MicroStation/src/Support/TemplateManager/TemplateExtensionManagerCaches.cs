using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.Templates.Support
{
    // The cache upkeep native MicroStation asks for through the customize thunks (Module1.mdlCustomize_*,
    // mdlElementTemplate_*, mdlNamedTool_*): a tree's data of one file read again, the trees of the file opened, closed or
    // found outdated, and every cache emptied or reloaded.
    public partial class TemplateExtensionManager
    {
        /// <summary>Reads the tree's data of the file again and lets the user interface show it.</summary>
        public static unsafe void ReLoadCache (Bentley.DgnFile* dgnFileObj, ECXDataTree dataTree)
            {
            if (null == dgnFileObj || null == dataTree)
                return;
            dataTree.ClearFileObj (dgnFileObj);
            dataTree.CollectDataFromFile (dgnFileObj, false, false, false, false);
            RefreshExternalData (dataTree);
            }

        /// <summary>Reloads the element templates of the active file and its libraries (the library list may have changed).</summary>
        public static unsafe void ReLoadActiveFileTemplateCaches ()
            {
            ElementTemplateDataTree.ClearDataForAllFiles (false);
            LoadDataTree (ElementTemplateDataTree, Instance.m_activeDgnFileP, true, true);
            RefreshExternalData (ElementTemplateDataTree);
            }

        /// <summary>Reloads the active file's data of the trees whose handler minor ids are given.</summary>
        public unsafe int ReLoadActiveFileCaches (Dictionary<int, bool> handlerIds)
            {
            List<ECXDataTree> reloaded = new List<ECXDataTree> ();
            foreach (ECXDataTree dataTree in DataTrees.Values)
                {
                if (!handlerIds.ContainsKey (dataTree.HandlerIdMinor))
                    continue;
                dataTree.ClearActiveFileData ();
                LoadDataTree (dataTree, m_activeDgnFileP, false, false);
                reloaded.Add (dataTree);
                }
            RefreshExternalData (reloaded);
            return 0;
            }

        public static ECXDataTree GetAssociatedDataTree (XAttributeHandlerId handlerId)
            {
            return GetAssociatedDataTree (handlerId.minorId);
            }

        /// <summary>Loads every tree's data of the session's libraries and the active file.</summary>
        public static void RefreshAllSessionBasedData ()
            {
            ReloadUICaches (false, true);
            ReLoadActiveFileTemplateCaches ();
            }

        /// <summary>Loads every tree's data of the file (a file loaded, or the new active file), with or without its libraries;
        /// the caller refreshes the user interface.</summary>
        public static unsafe void LoadFileBasedCaches (Bentley.DgnFile* dgnFileObj, bool loadSystemLibraries, bool loadUserLibraries)
            {
            if (null == dgnFileObj)
                return;
            foreach (ECXDataTree dataTree in DataTrees.Values)
                LoadDataTree (dataTree, dgnFileObj, loadSystemLibraries, loadUserLibraries);
            }

        /// <summary>Lets every edit dialog show the trees again (after a file change).</summary>
        public static void RefreshEditDialogs (bool refreshPropertyGrids)
            {
            foreach (IECXDataTreeEditDialogs dialogs in ECXDataTreeEditDialogs)
                foreach (ECXDataTree dataTree in DataTrees.Values)
                    {
                    dialogs.ClearPropertyGridInstanceChangeProcessing (dataTree);
                    dialogs.RefreshTreeData (dataTree);
                    if (refreshPropertyGrids)
                        dialogs.RefreshPropertyGridData (dataTree);
                    }
            }

        /// <summary>Drops what every tree holds (the system libraries' data too when asked), and the active template.</summary>
        public static void EmptyAllCaches (bool emptySystemDgnlibData)
            {
            foreach (ECXDataTree dataTree in DataTrees.Values)
                dataTree.ClearDataForAllFiles (emptySystemDgnlibData);
            ActiveElementTemplate = null;
            ClearCachedMenuData ();
            }

        /// <summary>Drops the data of files changed on disk since they were read.</summary>
        public static void ClearOutdatedFiles ()
            {
            foreach (ECXDataTree dataTree in DataTrees.Values)
                dataTree.ClearOutdatedFiles ();
            }

        /// <summary>Drops every tree's data of the file being closed.</summary>
        public static unsafe void ClearFileObj (Bentley.DgnFile* dgnFileObj)
            {
            foreach (ECXDataTree dataTree in DataTrees.Values)
                dataTree.ClearFileObj (dgnFileObj);
            }

        /// <summary>Drops every tree's data of the file, named.</summary>
        public static unsafe void ClearFileByName (char* fileName)
            {
            if (null == fileName)
                return;
            foreach (ECXDataTree dataTree in DataTrees.Values)
                dataTree.ClearFileByName (fileName);
            }

        /// <summary>Stops the pending redraw of the elements whose templates changed (AddElementRefToQVRefreshList): the
        /// file they are in is changing.</summary>
        public static void CancelQvTimer ()
            {
            wrapper_tmr_cancelQVRefresh ();
            }

        /// <summary>Deletes the active file's element templates that no element refers to (keeping groups that still
        /// hold templates); the number deleted.</summary>
        public static unsafe int RemoveUnusedTemplateData ()
            {
            int deleteCount = 0;
            DgnFileEntry entry = ElementTemplateDataTree.GetFileEntryByDgnFileP ((IntPtr)Instance.m_activeDgnFileP);
            if (null == entry)
                return 0;

            for (int jj = entry.GetNodeCount (false) - 1; jj >= 0; jj -= 1)
                {
                ECXDataTreeNode node = entry.Nodes[jj];
                if (0 < node.GetNodeCount (false))
                    RemoveUnusedNodes (node, &deleteCount);

                if (0 == node.GetNodeCount (false) && !NodeIsReferenced (node))
                    {
                    node.DeleteFromDesignFile (false);
                    entry.Nodes.Remove (node);
                    deleteCount += 1;
                    }
                }

            // the edit dialogs show the tree again (the template selector is refreshed by the caller's file events)
            if (0 < deleteCount)
                foreach (IECXDataTreeEditDialogs dialogs in ECXDataTreeEditDialogs)
                    dialogs.RefreshTreeData (ElementTemplateDataTree);
            return deleteCount;
            }
    }
}
