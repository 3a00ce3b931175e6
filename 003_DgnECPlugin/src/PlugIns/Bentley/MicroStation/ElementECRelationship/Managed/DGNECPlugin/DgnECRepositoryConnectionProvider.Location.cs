namespace Bentley.DGNECPlugin
{
    using System;
    using System.IO;
    using Bentley.EC.Plugin;
    using Bentley.ECPlugin.Common;
    using Bentley.ECSystem.Repository;
    using Bentley.Exceptions;

    // The location helpers of DgnECRepositoryConnectionProvider.
    public partial class DgnECRepositoryConnectionProvider
    {
        /// <summary>
        /// Splits a location ("file|model"; empty, "|", "ActiveModel" or "::" for the active model; a model of
        /// "DgnCacheP_as_IntPtr" or "DgnModelRefP_as_IntPtr" for a cache or model handed in the extended parameters) into its file and model, and
        /// checks that a file it names exists.
        /// </summary>
        private static void ParseAndPartiallyValidateLocation (string location, out string filePath, out string modelName)
        {
            filePath = null;
            modelName = null;
            // Active-model locations leave both outputs null and skip parsing and the file check.
            if (LocationExistsInActiveModel (location))
                return;

            ECRepositoryConnectionHelper.ParseLocation (location, out filePath, out modelName);
            // Only a named file is checked, so a location naming only a model passes.
            if (!string.IsNullOrEmpty (filePath) && !File.Exists (filePath))
                throw ThrowingPolicy.Apply (new FailedToOpenException (CreateRepositoryIdentifier (location), Resources.GetLocalizedString (LocalizedStrings.CannotOpenDesignFile) + " " + filePath));
        }

        /// <summary>
        /// The identifier of the DGN EC repository at the location (labelled with the location's file name).
        /// </summary>
        private static RepositoryIdentifier CreateRepositoryIdentifier (string location)
        {
            string filePath = null, modelName = null;
            if (!LocationExistsInActiveModel (location))
                ECRepositoryConnectionHelper.ParseLocation (location, out filePath, out modelName);
            // For example, a file path ending in plan.dgn with model Default gives the label
            // "plan.dgn, Default". With no file, the location itself is the label.
            string label = string.IsNullOrEmpty (filePath) ? location : Path.GetFileName (filePath) + (string.IsNullOrEmpty (modelName) ? "" : ", " + modelName);
            return new RepositoryIdentifier (DgnECPersistence.PluginID, location, label, Resources.GetLocalizedString (LocalizedStrings.TreeDefinitionRepositoryToolTip), null);
        }
    }
}
