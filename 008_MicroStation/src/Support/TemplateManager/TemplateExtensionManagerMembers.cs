/*
 * Helpers of TemplateExtensionManager for element templates and related trees. NodeIsReferenced
 * and UpdateElementsAssociatedWithTemplate both scan the elements of the active model's file and
 * compare each element's stored template reference with a node's ElementID, the value
 * AttachElementTemplateRef writes. GetStringPairArray walks the detailing-symbol tree for list
 * boxes. ActivateTaskInstance and ApplyElementParams fan out over TemplateSchemaExtenders. Cache
 * reloads work on DataTrees for Instance.m_activeDgnFileP, and CompilePathNameForElementRef
 * rebuilds a node's path by following parent ids between elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager
    {
        /// <summary>Shows the template as the active one in the template selector.</summary>
        public static void SynchTemplateSelector (string templatePath)
            {
            // Only the static field changes here; nothing is redrawn by this method.
            s_activeTemplatePath = templatePath;
            }

        /// <summary>Whether an element of the active file refers to the template.</summary>
        public static unsafe bool NodeIsReferenced (ECXDataTreeNode node)
            {
            // A template node with ElementID 0 is reported as unreferenced without scanning any
            // element.
            if (null == node || 0 == node.ElementID)
                return false;
            // Every element of the file is checked until the first match, so the cost grows with
            // the element count.
            foreach (IntPtr element in Mdl.dgnFileObj_getElementRefs (Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ())))
                if (node.ElementID == TemplateReferenceAttributes.GetTemplateReference (element))
                    return true;
            return false;
            }

        /// <summary>The detailing-symbol styles that hold an instance of the class, shown by name and kept by path.</summary>
        public static List<StandardStringPairMember> GetStringPairArray (string className)
            {
            // An empty list, never null, comes back when the tree or its file list is missing.
            List<StandardStringPairMember> pairs = new List<StandardStringPairMember> ();
            ECXDataTree dataTree = DetailSymbolExtender.DataTree;
            if (null != dataTree && null != dataTree.FileList)
                foreach (DgnFileEntry file in dataTree.FileList)
                    AddStringPairs (pairs, file.Nodes, className);
            return pairs;
            }

        /// <summary>
        /// Depth-first, parent before children; a node without an instance of the class is skipped
        /// but its children are still searched, so under a plain group "A" only a child holding the
        /// class yields a pair.
        /// </summary>
        private static void AddStringPairs (List<StandardStringPairMember> pairs, ECXDataTreeNodeCollection nodes, string className)
            {
            if (null == nodes)
                return;
            foreach (IECXDataTreeNodeCollectionOwner owner in nodes)
                {
                ECXDataTreeNode node = owner as ECXDataTreeNode;
                if (null == node)
                    continue;
                if (null != node.GetECInstanceByClassName (className))
                    pairs.Add (new StandardStringPairMember (node.Name, node.FullPath));
                if (node.GetNodeCount (false) > 0)
                    AddStringPairs (pairs, node.Nodes, className);
                }
            }

        /// <summary>Fills the list with "None" and the styles GetStringPairArray gives.</summary>
        public static void LoadStringPairListBox (ListBox listBox, string className)
            {
            // The "None" entry carries an empty path. Items are appended without clearing, so a
            // second call on the same list box duplicates every entry.
            listBox.Items.Add (new StandardStringPairMember (GetLocalizedString ("LABEL_None"), string.Empty));
            foreach (StandardStringPairMember pair in GetStringPairArray (className))
                listBox.Items.Add (pair);
            }

        /// <summary>Lets every UI extender activate the task, the base extender last.</summary>
        public static void ActivateTaskInstance (ECXDataTreeNode taskToActivate)
            {
            if (null == taskToActivate)
                return;
            // The base extender is held back so it runs after all others; if several extenders
            // carry the base class name, only the last one found is called.
            IUIExtender baseUiExtender = null;
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IUIExtender uiExtender = templateExtender as IUIExtender;
                if (null == uiExtender)
                    continue;
                if (uiExtender.ClassName.Equals (BaseUIExtender.BaseClassName))
                    baseUiExtender = uiExtender;
                else
                    uiExtender.ActivateTask (taskToActivate);
                }
            if (null != baseUiExtender)
                baseUiExtender.ActivateTask (taskToActivate);
            }

        /// <summary>Closes the standards report that GenerateErrorHeader opened, naming the element checked.</summary>
        private static unsafe string GenerateErrorFooter (IntPtr elemRefPtr)
            {
            // Writes only the closing fragment: an Element tag, with an id attribute when the
            // pointer is non-zero, then the raw closing tags of the report.
            MemoryStream stream = new MemoryStream ();
            XmlTextWriter writer = new XmlTextWriter (stream, System.Text.Encoding.Unicode);
            // No indentation, so nothing is inserted between the Element tag and the raw closing
            // tags.
            writer.Formatting = Formatting.None;
            writer.WriteStartElement ("Element");
            if (IntPtr.Zero != elemRefPtr)
                writer.WriteAttributeString ("id", ((Bentley.IElementRef*)elemRefPtr.ToPointer ())->ElementId.ToString ());
            writer.WriteEndElement ();
            // WriteRaw is needed because this writer never opened Errors or StandardsError; the
            // text goes out unescaped.
            writer.WriteRaw ("</Errors></StandardsError>");
            writer.Flush ();
            // The writer leaves the stream at its end; without rewinding, ReadToEnd would return
            // an empty string.
            stream.Seek (0, SeekOrigin.Begin);
            return new StreamReader (stream).ReadToEnd ();
            }

        /// <summary>Drops what every tree holds of the active file.</summary>
        public static void EmptyActiveFileCaches ()
            {
            foreach (ECXDataTree dataTree in DataTrees.Values)
                dataTree.ClearActiveFileData ();
            }

        /// <summary>Reloads every tree's data of the active file (and its libraries when asked).</summary>
        public static unsafe int ReLoadActiveFileCaches (bool loadLibraries)
            {
            // Active-file data is dropped first, so each tree is reloaded from empty; the return
            // value is always 0.
            EmptyActiveFileCaches ();
            foreach (ECXDataTree dataTree in DataTrees.Values)
                LoadDataTree (dataTree, Instance.m_activeDgnFileP, loadLibraries, loadLibraries);
            return 0;
            }

        /// <summary>Loads the customize data of the library file into the tree.</summary>
        private static unsafe void ProcessLoadDgnLib (ECXDataTree dataTree, string fileName, bool isApplicationData, bool readOnly)
            {
            // If the file cannot be opened, nothing is loaded and no error is reported.
            Bentley.DgnFile* dgnFile = Mdl.mdlDgnFileObj_open (fileName);
            if (null != dgnFile)
                LoadCustomizeDataFromForeignFile (dgnFile, dataTree);
            }

        /// <summary>Puts the reference to the template on the element.</summary>
        unsafe public static int AttachElementTemplateRef (Bentley.IElementRef* elemRef, ECXDataTreeNode templateDataNode)
            {
            // Null arguments or a template with no element id give Error; otherwise the status
            // comes from TemplateReferenceAttributes.Set.
            if (null == elemRef || null == templateDataNode || 0 == templateDataNode.ElementID)
                return (int)BentleyStatus.Error;
            return TemplateReferenceAttributes.Set ((IntPtr)elemRef, templateDataNode.ElementID);
            }
    }
}

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager
    {
        /// <summary>The node path of a data-node element of the handler: its parents' names and its own, separated;
        /// appended to the path given.</summary>
        private static unsafe string CompilePathNameForElementRef (string path, string pathSeparator, IntPtr elemRefPtr, ushort handlerIdMajor, ushort handlerIdMinor)
            {
            // The path grows from the leaf upward: for "Line" under "Walls" under "Arch" with
            // separator "\", the calls give "Line", then "Walls\Line", then "Arch\Walls\Line".
            string name = null;
            // A failed extraction returns null; in a recursive call, the caller's ?? then keeps
            // its own partial path.
            if (0 != FragmentAttributes.Extract (ref name, 0, 0, 0, handlerIdMajor, handlerIdMinor, elemRefPtr))
                return null;
            Bentley.IElementRef* element = (Bentley.IElementRef*)elemRefPtr.ToPointer ();
            string fullPath = string.IsNullOrEmpty (path) ? name : name + pathSeparator + path;
            // A missing "ecx:parent" or a value of "0" ends the climb; a value that is not a
            // number makes ulong.Parse throw.
            if (Mdl.elementRef_getProperties (element).TryGetValue ("ecx:parent", out string parentId) && "0" != parentId)
                {
                Bentley.IElementRef* parent = Mdl.dgnFileObj_findElemByID (Mdl.elementRef_getDgnFileObj (element), ulong.Parse (parentId));
                // A parent id with no element in the file also ends the path at the current level.
                if (null != parent)
                    return CompilePathNameForElementRef (fullPath, pathSeparator, (IntPtr)parent, handlerIdMajor, handlerIdMinor) ?? fullPath;
                }
            return fullPath;
            }
    }
}

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager
    {
        /// <summary>Lets every extender apply the template to the element (the element's components too when asked).</summary>
        unsafe private static bool ApplyElementParams (Bentley.Ustn.Element.EditElemHandle* graphicElemHandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate, bool processChildren)
            {
            // Every extender runs even after one reports a change; the result is true if any of
            // them changed the element.
            bool elementChanged = false;
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IApplyElementParamsToHandle elementExtender = templateExtender as IApplyElementParamsToHandle;
                if (null == elementExtender)
                    continue;
                // processChildren chooses full processing with the original instances; otherwise
                // only symbology is applied, and the original list and the matching flag go
                // unused.
                bool changed = processChildren
                    ? elementExtender.ProcessApplyElementParamsToHandle (graphicElemHandle, templateToApply, originalECInstanceList, mustReferenceMatchingTemplate)
                    : elementExtender.ApplySymbologyToElement (graphicElemHandle, templateToApply);
                if (changed)
                    elementChanged = true;
                }
            return elementChanged;
            }

        /// <summary>Applies the changed template to every element of the active file that refers to it; the number changed.</summary>
        public static unsafe int UpdateElementsAssociatedWithTemplate (ECXDataTreeNode templateNode, ECInstanceList originalInstanceList)
            {
            int updated = 0;
            // A node with no element id updates nothing and skips the scan.
            if (null == templateNode || 0 == templateNode.ElementID)
                return updated;
            foreach (IntPtr elemRef in Mdl.dgnFileObj_getElementRefs (Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ())))
                {
                if (templateNode.ElementID != TemplateReferenceAttributes.GetTemplateReference (elemRef))
                    continue;
                // Each element gets its own handle built with that element's model ref.
                Bentley.Ustn.Element.EditElemHandle handle = new Bentley.Ustn.Element.EditElemHandle ((Bentley.IElementRef*)elemRef, Mdl.elementRef_getModelRef ((Bentley.IElementRef*)elemRef));
                // Only elements that some extender reports as changed are counted.
                if (ApplyElementParams (&handle, templateNode, originalInstanceList, true, true))
                    updated++;
                }
            return updated;
            }

        // The icon data an MDL application's resources give; the host loads no MDL application resources.
        private static MdlIconData GetMdlIconData (int rscType, int rscId, string iconTask)
            {
            // Returns null for every resource type, id and task.
            return null;
            }
    }
}
