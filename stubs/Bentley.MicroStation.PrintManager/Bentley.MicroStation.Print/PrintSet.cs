// Stand-in for the print manager's print set (MicroStation print manager): a named print set holding its items,
// custom properties and property values in memory. Reading/writing .pset files, print definitions, publishing and
// preview are not in the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Print;

namespace Bentley.MicroStation.Print
{
    public class PrintSet : IPrintSet
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static Exception NotInStandIn(string what) => new NotSupportedException(what + " is not in the print set stand-in");

        public event UserMessageDelegate OnUserMessage;
        public event PreInitializePrintDefinitionDelegate OnPreInitializePrintDefinition;
        public event OperationStatusDelegate OnStatus;
        public event SelectFileDelegate OnSelectPltcfgFile;
        public event PropertyValueChangedDelegate OnPropertyValueChanged;

        public bool EnableUserMessageEvent { get; set; }
        public bool UseWorkerMicroStation { get; set; }
        public MicroStationEngineOptions WorkerMicroStationRequiredOptions => default(MicroStationEngineOptions);
        public bool IsInitialized { get; private set; }
        public OutputFileNameExpression OutputFileNameExpression { get; set; }
        public PrintDefNameExpression PrintDefNameExpression { get; set; }
        public IPrinter Printer { get; set; }
        public IPrintStyle DefaultPrintStyle { get; set; }

        public bool InitializeFromPrinter(IPrinter printer)
        {
            Printer = printer;
            IsInitialized = printer != null;
            return IsInitialized;
        }

        public bool ReadPrintSetFile(FileSpec psetFspec) => throw NotInStandIn("ReadPrintSetFile");
        public bool ReadBatchPrintJobFile(FileSpec jobFspec) => throw NotInStandIn("ReadBatchPrintJobFile");
        public bool WritePrintSetFile(FileSpec psetFspec, bool incremental) => throw NotInStandIn("WritePrintSetFile");
        public IPrintDefinition[] CreatePrintDefinitions(FileSpec sourceFspec, IPrintStyle printStyle) => throw NotInStandIn("CreatePrintDefinitions");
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
        public int ArrayPropertyCount(string accessString) => throw NotInStandIn("ArrayPropertyCount");
        public int ArrayPropertyIsFixedSize(string accessString) => throw NotInStandIn("ArrayPropertyIsFixedSize");
        public bool ArrayPropertyRemoveAt(string accessString, int arrayIndex) => throw NotInStandIn("ArrayPropertyRemoveAt");
        public bool ArrayPropertyClear(string accessString) => throw NotInStandIn("ArrayPropertyClear");
        public IPrintSetItem Copy(bool generateUniqueKey) => throw NotInStandIn("Copy");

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
        public string Name
        {
            get { return (string)GetPropertyValue(PrintSetItemPropertyName.Name); }
            set { SetPropertyValue(PrintSetItemPropertyName.Name, value); }
        }

        public Guid Key { get; } = Guid.NewGuid();
        public PrintSetItemType ItemType => PrintSetItemType.PrintSet;
        public bool IsModified { get; set; }
        public IFolder ParentFolder => null;
        IPrintSet IPrintSetItem.PrintSet => this;
        public IDictionary<string, string> CustomProperties { get; } = new Dictionary<string, string>();
        public bool EnablePropertyChangedEvent { get; set; } = true;
        public IDictionary<string, FileSpec> AssociatedFileSpecs { get; } = new Dictionary<string, FileSpec>();

        public void SetCustomPropertiesModified() => IsModified = true;

        public string GetFullName(string separator) => Name;

        public object GetPropertyValue(string accessString)
        {
            if (accessString == PrintSetItemPropertyName.Key) return Key;
            return values.TryGetValue(accessString, out var value) ? value : null;
        }

        public bool SetPropertyValue(string accessString, object propertyValue)
        {
            if (accessString == PrintSetItemPropertyName.Key) return false;
            values[accessString] = propertyValue;
            IsModified = true;
            if (EnablePropertyChangedEvent) OnPropertyValueChanged?.Invoke(this, accessString);
            return true;
        }
    }
}
