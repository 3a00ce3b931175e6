// Stand-in for the print manager's print set (MicroStation print manager): a named print set holding its items,
// custom properties and property values in memory, and the print definitions of a design file's models. Reading and
// writing .pset files, publishing and preview are not in the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Print;
using HostStandIn;

namespace Bentley.MicroStation.Print
{
    public class PrintSet : PrintSetItem, IPrintSet
    {
        public event UserMessageDelegate OnUserMessage;
        public event PreInitializePrintDefinitionDelegate OnPreInitializePrintDefinition;
        public event OperationStatusDelegate OnStatus;
        public event SelectFileDelegate OnSelectPltcfgFile;

        public bool EnableUserMessageEvent { get; set; }
        public bool UseWorkerMicroStation { get; set; }
        public MicroStationEngineOptions WorkerMicroStationRequiredOptions => default(MicroStationEngineOptions);
        public bool IsInitialized { get; private set; }
        public OutputFileNameExpression OutputFileNameExpression { get; set; }
        public PrintDefNameExpression PrintDefNameExpression { get; set; }
        public IPrinter Printer { get; set; }
        public IPrintStyle DefaultPrintStyle { get; set; }

        /// <summary>
        /// Only keeps the printer. Nothing is read from it, and a null printer leaves the set
        /// uninitialized and returns false.
        /// </summary>
        public bool InitializeFromPrinter(IPrinter printer)
        {
            Printer = printer;
            IsInitialized = printer != null;
            return IsInitialized;
        }

        public bool ReadPrintSetFile(FileSpec psetFspec) => throw NotInStandIn("ReadPrintSetFile");
        public bool ReadBatchPrintJobFile(FileSpec jobFspec) => throw NotInStandIn("ReadBatchPrintJobFile");
        public bool WritePrintSetFile(FileSpec psetFspec, bool incremental) => throw NotInStandIn("WritePrintSetFile");

        /// <summary>A print definition for each model of the design file (the active one, else the file read).</summary>
        public IPrintDefinition[] CreatePrintDefinitions(FileSpec sourceFspec, IPrintStyle printStyle)
        {
            var file = sourceFspec.FullPath == Session.ActiveFile.Path ? Session.ActiveFile : DesignFile.Open(sourceFspec.FullPath);
            return file.Models.Select((model, i) => (IPrintDefinition)new PrintDefinition(this, sourceFspec, model.Name, i + 1)).ToArray();
        }

        public IList<IPrintDefinition> CreateCadDefinitionsFromQueryDefinition(IQueryPrintDefinition queryDefinition, IList<IPrintStyle> printStyles) => throw NotInStandIn("CreateCadDefinitionsFromQueryDefinition");
        public IPrintDefinition CreatePrintDefinition(IPrintDefinition sourcePrintDefinition) => throw NotInStandIn("CreatePrintDefinition");
        public IFolder CreateFolder(string folderName) => throw NotInStandIn("CreateFolder");
        public Dictionary<string, IPrintDefinition> FindPrintDefinitionsByName(IFolder searchFolder, string searchPattern, bool useFullName, string fullNameSeparator) => throw NotInStandIn("FindPrintDefinitionsByName");
        public bool Publish(PublishingParams publishingParams) => throw NotInStandIn("Publish");
        public bool Preview(PreviewGraphicsDelegate previewGraphicsDelegate, IPrintDefinition printDefinition, DPoint2d scaleRatio, DPoint2d offset, int timeoutSec, FileSpec printSetFspec) => throw NotInStandIn("Preview");
        public void Cancel() => throw NotInStandIn("Cancel");
        public void ApplyPrintStyle(IPrintStyle printStyle) => throw NotInStandIn("ApplyPrintStyle");
        public IFileManager FileManager => throw NotInStandIn("FileManager");
        public IPrintDefinitionFactory[] PrintDefinitionFactories => throw NotInStandIn("PrintDefinitionFactories");
        public FileSpec GetCurrentWorkerDesignFile() => throw NotInStandIn("GetCurrentWorkerDesignFile");
        public void TerminateWorkerMicroStation() => throw NotInStandIn("TerminateWorkerMicroStation");

        public void Clear()
        {
            Items.Clear();
            IsModified = true;
        }

        public void Close() => Clear();

        // IFolder
        public IPrintSetItems Items { get; } = new PrintSetItems();

        public int GetPrintDefinitionCount(bool recurseFolders) => GetPrintDefinitionList(null, recurseFolders).Count;

        public IList<IPrintDefinition> GetPrintDefinitionList(IList<IPrintDefinition> seedList, bool recurseFolders)
        {
            var list = seedList ?? new List<IPrintDefinition>();
            foreach (var item in Items)
                if (item is IPrintDefinition definition) list.Add(definition);
                else if (recurseFolders && item is IFolder folder) folder.GetPrintDefinitionList(list, true);
            return list;
        }

        public void MoveWithinFolder(int sourceIndex, int destinationInsertIndex)
        {
            var item = Items[sourceIndex];
            Items.RemoveAt(sourceIndex);
            Items.Insert(destinationInsertIndex > sourceIndex ? destinationInsertIndex - 1 : destinationInsertIndex, item);
            IsModified = true;
        }

        public void MoveFromFolder(IFolder sourceFolder, int destinationInsertIndex, IPrintSetItem item)
        {
            sourceFolder.Items.Remove(item);
            Items.Insert(destinationInsertIndex, item);
            IsModified = true;
        }

        // IPrintSetItem
        public PrintSetItemType ItemType => PrintSetItemType.PrintSet;
        public IFolder ParentFolder => null;
        IPrintSet IPrintSetItem.PrintSet => this;

        public string GetFullName(string separator) => Name;
    }
}
