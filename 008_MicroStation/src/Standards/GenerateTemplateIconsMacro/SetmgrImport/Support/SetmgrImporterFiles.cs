/*
 * Imports a settings-manager (.stg) file into the active file as element templates and tool boxes.
 * ProcessSettings asks the user for the file in an open dialog and passes the chosen path to
 * ProcessSettingsFromFile. ProcessSettingsFromFile checks the path, records it in m_fileName and
 * has the native settings manager import it. It then hands each group name to
 * ProcessSettingsGroup, which builds one template group and one tool box per group, and one
 * template and its tools per component.
 */
using System;
using System.IO;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    // The settings-manager (.stg) file to import: picked by the user and read by the settings manager; each of its
    // groups becomes a tool box and a template group of the active file, each component of the group an element
    // template holding its settings and a tool of the tool box that places it.
    public partial class SetmgrImporter
    {
        /// <summary>
        /// Thin wrapper over the native import; any non-zero return is treated as failure by
        /// ProcessSettingsFromFile.
        /// </summary>
        private static int mdlSetmgr_importSettingsFile (string fileName)
            {
            return Mdl.mdlSetmgr_importSettingsFile (fileName);
            }

        private ReturnStatus ProcessSettings (string title, ref string stgFile)
            {
            using (MSDocumentOpenDialogParams dialogParams = new MSDocumentOpenDialogParams ())
                {
                dialogParams.SetDialogTitle (title);
                dialogParams.SetFilterInfoString ("*.stg");
                // The incoming stgFile is only a suggestion; because it is passed by ref, the
                // caller sees the path actually chosen.
                dialogParams.SetSuggestedFileName (stgFile);
                MSDocument document = MSDocumentManager.GetInstance ().OpenDocumentDialog (dialogParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                // A dismissed dialog yields Cancel, and stgFile keeps its old value.
                if (null == document)
                    return ReturnStatus.Cancel;
                stgFile = document.GetFileName ();
                }
            return ProcessSettingsFromFile (stgFile);
            }

        private ReturnStatus ProcessSettingsFromFile (string fileName)
            {
            // A null, empty or missing path fails before m_fileName or the native import are
            // touched.
            if (string.IsNullOrEmpty (fileName) || !File.Exists (fileName))
                return ReturnStatus.Error;
            m_fileName = fileName;
            if (0 != mdlSetmgr_importSettingsFile (fileName))
                return ReturnStatus.Error;
            // Group names are read only after a successful import, so they come from the file just
            // loaded.
            foreach (string group in Mdl.mdlSetmgr_getGroupNames ())
                ProcessSettingsGroup (group);
            return ReturnStatus.Success;
            }

        private unsafe void ProcessSettingsGroup (string group)
            {
            DgnFileEntry templateFile = TemplateExtensionManager.ElementTemplateDataTree.CurrentFile;
            DgnFileEntry toolBoxFile = TemplateExtensionManager.ToolBoxDataTree.CurrentFile;
            // GetNextAvailableName keeps an existing template group of the same name from being
            // reused.
            ECXDataTreeNode templateGroup = new ECXDataTreeNode (TemplateExtensionManager.ElementTemplateDataTree,
                TemplateExtensionManager.GetNextAvailableName (group, templateFile), templateFile, -1, true);
            templateGroup.WriteToDesignFile (false);
            // The new tool box's sort value is one past the current node count of the tool-box
            // file, e.g. 4 when three nodes exist.
            ECXDataTreeNode toolBox = GenerateToolBoxNode (TemplateExtensionManager.GetNextAvailableName (group, toolBoxFile), toolBoxFile, toolBoxFile.GetNodeCount (false) + 1);

            // One header and one level-name struct are filled again by native code for each
            // component, so their contents from the previous component are overwritten.
            SettingsHeader header;
            levelNameSetting levelName;
            foreach (string component in Mdl.mdlSetmgr_getComponentNames (group))
                {
                Mdl.mdlSetmgr_getComponentSettings (group, component, &header, &levelName);
                ECXDataTreeNode template = GenerateComponentDataNode (component, templateGroup, out IECInstance elementParams, out IECInstance toolSettings);
                SetCommonSettings (&header, &levelName, elementParams, toolSettings);
                template.ECInstanceList.Add (elementParams);
                // Each template is written before its tools are added, so AddToolsToToolBox
                // receives a template already stored in the file.
                template.WriteToDesignFile (false);
                AddToolsToToolBox (&header, "Settings", template, toolBox, toolSettings, true);
                }
            // The tool box is written once, after all of the group's tools have been added.
            toolBox.WriteToDesignFile (true);
            }
    }
}
