// Stand-in for the host's Bentley.MicroStation.PrintManager assembly (MicroStation print manager): the print manager
// that 011's PrintManagerProxy reaches by name through the static Singleton property. The file checks and the
// configured folders are real (the folders from the host stand-in's configuration variables); printers, print styles
// and preferences are not in the stand-in. On load it registers the print organizer's property enabler.
using System;
using System.Collections.Generic;
using System.IO;
using Bentley.Internal.MicroStation;
using Bentley.Print;

namespace Bentley.MicroStation.Print
{
    public class PrintManager : IPrintManager
    {
        static readonly PrintManager singleton = new PrintManager();

        public static IPrintManager Singleton => singleton;

        static PrintManager() => Bentley.Properties.PropertyManager.Instance.AddObjectPropertyEnabler(new PrintSetItemPropertyEnabler());

        static Exception NotInStandIn(string what) => new NotSupportedException(what + " is not in the print manager stand-in");

        public IPrintSet CreatePrintSet() => new PrintSet();

        public IPrinter CreatePrinter() => throw NotInStandIn("CreatePrinter");
        public IFoundationPreferences GetFoundationPreferences() => throw NotInStandIn("GetFoundationPreferences");
        public IPrinter CreateAndInitializeDefaultPrinter(FileSpec preferredPrncfgFspec, SelectFileDelegate selectFileDelegate, object appData) => throw NotInStandIn("CreateAndInitializeDefaultPrinter");
        public IPrintStyle CreatePrintStyle() => throw NotInStandIn("CreatePrintStyle");
        public IPrintStyleManager CreatePrintStyleManager() => throw NotInStandIn("CreatePrintStyleManager");
        public IPrintStyleManager CreatePrintStyleManager(string dgnlibVar) => throw NotInStandIn("CreatePrintStyleManager");
        public bool IsSystemPrinterPltcfgFile(FileSpec fileHfs) => throw NotInStandIn("IsSystemPrinterPltcfgFile");
        public IList<string> GetLevelFilterNamesFromActiveDgn() => throw NotInStandIn("GetLevelFilterNamesFromActiveDgn");

        /// <summary>The first folder of the printer configuration path that holds a file of that name, else null.</summary>
        public FileSpec FindPrinterConfigurationFile(FileSpec prncfgLfs)
        {
            var name = Path.GetFileName(prncfgLfs.FullPath);
            foreach (var folder in Folders("MS_PLTCFG_PATH"))
            {
                var candidate = Path.Combine(folder, name);
                if (File.Exists(candidate)) return new FileSpec(candidate);
            }
            return null;
        }

        public bool IsPltcfgFile(FileSpec fileHfs) => HasExtension(fileHfs, ".pltcfg");
        public bool IsPsetFile(FileSpec fileHfs) => HasExtension(fileHfs, ".pset");
        public bool IsJobFile(FileSpec fileHfs) => HasExtension(fileHfs, ".job");

        public string GetMsPltcfgPathFirstDir() => FirstFolder("MS_PLTCFG_PATH");
        public string GetMsPrintDefPathFirstDir() => FirstFolder("MS_PRINTDEF_PATH");
        public string GetMsPentableFirstDir() => FirstFolder("MS_PENTABLE");
        public string GetMsDesignScriptPathFirstDir() => FirstFolder("MS_DESIGNSCRIPT");
        public string GetMsDefFirstDir() => FirstFolder("MS_DEF");

        static bool HasExtension(FileSpec file, string extension) =>
            file != null && string.Equals(Path.GetExtension(file.FullPath), extension, StringComparison.OrdinalIgnoreCase);

        /// <summary>The folders of a path-list configuration variable (';'-separated).</summary>
        static string[] Folders(string variable) =>
            (ConfigurationManager.GetVariable(variable) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        static string FirstFolder(string variable)
        {
            var folders = Folders(variable);
            return folders.Length == 0 ? null : folders[0];
        }
    }
}
