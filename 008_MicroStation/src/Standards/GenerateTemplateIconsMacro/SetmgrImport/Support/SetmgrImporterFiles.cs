using System;
using System.IO;
using System.Runtime.InteropServices;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    // The settings-manager (.stg) file to import: picked by the user, read by the native settings manager, which hands
    // each settings group back to the importer.
    public partial class SetmgrImporter
    {
        [DllImport ("ustation.dll", EntryPoint = "mdlSetmgr_importSettingsFile", CharSet = CharSet.Unicode)]
        private static extern int mdlSetmgr_importSettingsFile (string fileName);

        private ReturnStatus ProcessSettings (string title, ref string stgFile)
            {
            using (MSDocumentOpenDialogParams dialogParams = new MSDocumentOpenDialogParams ())
                {
                dialogParams.SetDialogTitle (title);
                dialogParams.SetFilterInfoString ("*.stg");
                dialogParams.SetSuggestedFileName (stgFile);
                MSDocument document = MSDocumentManager.GetInstance ().OpenDocumentDialog (dialogParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null == document)
                    return ReturnStatus.Cancel;
                stgFile = document.GetFileName ();
                }
            return ProcessSettingsFromFile (stgFile);
            }

        private ReturnStatus ProcessSettingsFromFile (string fileName)
            {
            if (string.IsNullOrEmpty (fileName) || !File.Exists (fileName))
                return ReturnStatus.Error;
            m_fileName = fileName;
            return 0 == mdlSetmgr_importSettingsFile (fileName) ? ReturnStatus.Success : ReturnStatus.Error;
            }
    }
}
