// Stand-in for the print manager's CAD print definition (MicroStation print manager): the print of one model of a
// design file in a print set, holding its name, source file, model, number in the set and the values set on it in
// memory. Print styles, output file names, workspaces and source look-ups are not in the stand-in.
using System.IO;
using Bentley.Print;

namespace Bentley.MicroStation.Print
{
    public class PrintDefinition : PrintSetItem, IPrintDefinition
    {
        readonly PrintSet printSet;

        /// <summary>Named as the standard name expression Design_Model names it: file base name, '-', model name.</summary>
        public PrintDefinition(PrintSet printSet, FileSpec sourceFspec, string modelName, int number)
        {
            this.printSet = printSet;
            SourceFspec = sourceFspec;
            SetPropertyValue(CadPrintDefinitionPropertyName.MasterModelName, modelName);
            SetPropertyValue(PrintDefinitionPropertyName.SetPrintDefNumber, number);
            Name = Path.GetFileNameWithoutExtension(sourceFspec.FullPath) + "-" + modelName;
            IsModified = false;
        }

        public PrintDefinitionType PrintDefinitionType => PrintDefinitionType.CadPrintDefinition;
        public PrintSetItemType ItemType => PrintSetItemType.PrintDefinition;
        public IFolder ParentFolder => printSet;
        public IPrintSet PrintSet => printSet;
        public string UserWorkspace { get; set; }
        public string ProjectWorkspace { get; set; }

        public FileSpec SourceFspec
        {
            get { return (FileSpec)GetPropertyValue(PrintDefinitionPropertyName.SourceFspec); }
            set
            {
                SetPropertyValue(PrintDefinitionPropertyName.SourceFspec, value);
                SetPropertyValue(PrintDefinitionPropertyName.SourceFile, value?.FullPath);
            }
        }

        public string GetFullName(string separator) => Name;
        public void Close() { }

        public string GetSourceFileSearchPath() => throw NotInStandIn("GetSourceFileSearchPath");
        public bool IsValidSourceFile(FileSpec sourceFspec) => throw NotInStandIn("IsValidSourceFile");
        public bool ApplyPrintStyle(IPrintStyle printStyle) => throw NotInStandIn("ApplyPrintStyle");
        public void UpdateName() => throw NotInStandIn("UpdateName");
        public void UpdateFromSource(UpdateFromSourceParams updateParams) => throw NotInStandIn("UpdateFromSource");
        public string GetOutputFileName() => throw NotInStandIn("GetOutputFileName");
        public FileSpec GetOutputFspec(IPrinter printer, bool outputInSourceDirectory, string outputDirectory) => throw NotInStandIn("GetOutputFspec");
        public int ReplaceStringInAllFspecs(string oldValue, string newValue) => throw NotInStandIn("ReplaceStringInAllFspecs");
        public int ReplaceFspecDrivesWithUnc() => throw NotInStandIn("ReplaceFspecDrivesWithUnc");
        public bool FindSourceHfs(FileSpec sourceFspec) => throw NotInStandIn("FindSourceHfs");
        public bool SourceFileExists(string ufs) => throw NotInStandIn("SourceFileExists");
    }
}
