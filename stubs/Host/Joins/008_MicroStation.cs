// Joins 008_MicroStation to the host: the element's template and detail-symbol style references are XAttributes
// that the native template code and the property pane (010) read and write through TemplateReferenceAttributes and
// DetailSymbolRefXAttrUtils. "host templateref ID" prints element ID's template reference, "host templateref ID
// TEMPLATEID" sets it, "host templateref ID remove" removes it; "host styleref ..." does the same for the style.
using System;
using System.Linq;
using Bentley;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;

namespace Host.Joins
{
    public static class TemplateReferenceJoin
    {
        static void Run(string unparsed, string what, Func<IntPtr, ulong> get, Func<IntPtr, ulong, int> set, Func<IntPtr, int> remove)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var element = Session.ActiveModel.Find(long.Parse(words[0])) ?? throw new ArgumentException("no element " + words[0]);
            var elemRef = IElementRef.For(element);
            if (words.Length > 1)
            {
                var status = words[1] == "remove" ? remove(elemRef) : set(elemRef, ulong.Parse(words[1]));
                if (status != 0) Session.Out.WriteLine($"no {what} reference changed (status {status})");
            }
            Session.Out.WriteLine($"element {element.Id} {what} reference: {get(elemRef)}");
        }

        [HostKeyin("host templateref")]
        public static void TemplateReference(string unparsed) =>
            Run(unparsed, "template", TemplateReferenceAttributes.GetTemplateReference, TemplateReferenceAttributes.Set, TemplateReferenceAttributes.Remove);

        [HostKeyin("host styleref")]
        public static void StyleReference(string unparsed) =>
            Run(unparsed, "style", DetailSymbolRefXAttrUtils.GetTemplateReference, DetailSymbolRefXAttrUtils.Set, DetailSymbolRefXAttrUtils.Remove);
    }
}

namespace Host.Joins
{
    // Joins the element templates (008) to the host: the host creates the element-parameters extender and hands it to
    // the template manager, then loads the element templates of the active file (the native customize start-up and
    // file events do this in MicroStation). "host templates" lists the templates; "host template new PATH" makes one
    // from the active settings; "host template apply ID PATH" applies it to element ID (and refers the element to it);
    // "host template check ID PATH" says whether the element differs from it and prints the standards report.
    public static class ElementTemplateJoin
    {
        static ECXDataTree Start()
        {
            if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseElementParamsExtender.BaseClassName))
                TemplateExtensionManager.Instance.AddTemplateExtender(new BaseElementParamsExtender());
            var tree = TemplateExtensionManager.ElementTemplateDataTree;
            unsafe
            {
                var activeFile = DgnFile.For(Session.ActiveFile);
                TemplateExtensionManager.Instance.SetActiveDgnFile(activeFile);
                TemplateExtensionManager.LoadDataTree(tree, activeFile, false, false);
            }
            return tree;
        }

        static ECXDataTreeNode Find(string path) =>
            Start().FindNodeByPath(path, null) ?? throw new ArgumentException("no element template " + path);

        [HostKeyin("host templates")]
        public static void List(string unparsed)
        {
            var tree = Start();
            foreach (DgnFileEntry file in tree.FileList)
                foreach (var path in Paths(file.Nodes))
                    Session.Out.WriteLine("template " + path);
        }

        internal static System.Collections.Generic.IEnumerable<string> Paths(ECXDataTreeNodeCollection nodes)
        {
            if (null == nodes) yield break;
            foreach (IECXDataTreeNodeCollectionOwner owner in nodes)
                if (owner is ECXDataTreeNode node)
                {
                    yield return node.FullPath;
                    if (node.GetNodeCount(false) > 0)
                        foreach (var child in Paths(node.Nodes)) yield return child;
                }
        }

        [HostKeyin("host template new")]
        public static void New(string unparsed)
        {
            var tree = Start();
            var node = new ECXDataTreeNode(tree, unparsed.Trim(), tree.CurrentFile, -1, false);
            TemplateExtensionManager.CreateDefaultTemplateData(node);
            if (0 != node.WriteToDesignFile(false)) throw new InvalidOperationException("template " + node.FullPath + " not written");
            Session.Out.WriteLine("template " + node.FullPath + " element " + node.ElementID);
        }

        static (ElementRecord element, ECXDataTreeNode template) Arguments(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var element = Session.ActiveModel.Find(long.Parse(words[0])) ?? throw new ArgumentException("no element " + words[0]);
            return (element, Find(words[1].Trim()));
        }

        [HostKeyin("host template apply")]
        public static unsafe void Apply(string unparsed)
        {
            var (element, template) = Arguments(unparsed);
            var handle = new Bentley.Ustn.Element.EditElemHandle((IElementRef*)IElementRef.For(element), Mdl.ModelRefOf(element.Model));
            TemplateExtensionManager.ApplySymbologyToElement(&handle, template);
            TemplateReferenceAttributes.Set(IElementRef.For(element), template.ElementID);
            Session.Out.WriteLine(element.ToString());
        }

        [HostKeyin("host template check")]
        public static unsafe void Check(string unparsed)
        {
            var (element, template) = Arguments(unparsed);
            var handle = new Bentley.Ustn.Element.ElemHandle((IElementRef*)IElementRef.For(element), Mdl.ModelRefOf(element.Model));
            string report = string.Empty;   // asks for the standards report
            bool fixable = false;
            bool differs = TemplateExtensionManager.Instance.CompareElementData(&handle, template, ref report, null, ref fixable);
            Session.Out.WriteLine("element " + element.Id + (differs ? " differs from" : " matches") + " template " + template.FullPath + (fixable ? " (fixable)" : ""));
            if (differs) Session.Out.WriteLine(report);
        }
    }
}

namespace Host.Joins
{
    // Joins the detailing-symbol styles (008) to the host: the host hands the style extender to the template manager
    // and loads the styles of the active file. "host symbolstyle new NAME" saves a style made from the defaults;
    // "host symbolstyle update NAME" writes it into the detailing symbols that refer to it ("host styleref ID STYLEID"
    // refers a symbol to it) and prints how many changed.
    public static class DetailSymbolStyleJoin
    {
        internal static ECXDataTree Start()
        {
            if (null == DetailSymbolExtender.Instance)
                TemplateExtensionManager.Instance.AddStyleTemplateExtender(new DetailSymbolExtender());
            var tree = DetailSymbolExtender.DataTree;
            unsafe
            {
                var activeFile = DgnFile.For(Session.ActiveFile);
                TemplateExtensionManager.Instance.SetActiveDgnFile(activeFile);
                TemplateExtensionManager.LoadDataTree(tree, activeFile, false, false);
            }
            return tree;
        }

        [HostKeyin("host symbolstyle new")]
        public static void New(string unparsed)
        {
            var tree = Start();
            var style = new ECXDataTreeNode(tree, unparsed.Trim(), tree.CurrentFile, -1, false);
            foreach (var instance in DetailSymbolExtender.Instance.CreateNewStyleInstanceList())
                style.ECInstanceList.Add(instance);
            if (0 != style.WriteToDesignFile(false)) throw new InvalidOperationException("style " + style.FullPath + " not written");
            Session.Out.WriteLine("style " + style.FullPath + " element " + style.ElementID);
        }

        [HostKeyin("host symbolstyle update")]
        public static void Update(string unparsed)
        {
            var style = Start().FindNodeByPath(unparsed.Trim(), null) ?? throw new ArgumentException("no style " + unparsed.Trim());
            Session.Out.WriteLine(DetailSymbolExtender.UpdateElementsAssociatedWithTemplate(style, null) + " detailing symbols updated with style " + style.FullPath);
        }
    }
}

namespace Host.Joins
{
    // Joins the Customize tools (008) to the host: the host hands the UI extender to the template manager and loads
    // the tool boxes of the active file. "host namedtool new NAME COMMAND" makes a tool running the key-in COMMAND with the
    // default tool data; "host namedtool activate NAME" activates it (its settings and locks, then its command).
    public static class CustomizeToolJoin
    {
        static ECXDataTree Start()
        {
            if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseUIExtender.BaseClassName))
                TemplateExtensionManager.Instance.AddTemplateExtender(new BaseUIExtender());
            var tree = TemplateExtensionManager.ToolBoxDataTree;
            unsafe
            {
                var activeFile = DgnFile.For(Session.ActiveFile);
                TemplateExtensionManager.Instance.SetActiveDgnFile(activeFile);
                TemplateExtensionManager.LoadDataTree(tree, activeFile, false, false);
            }
            return tree;
        }

        [HostKeyin("host namedtool new")]
        public static void New(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var tree = Start();
            var tool = new ECXDataTreeNode(tree, words[0], tree.CurrentFile, -1, false);
            TemplateExtensionManager.CreateDefaultToolData(tool);
            if (words.Length > 1)
                tool.GetECInstanceByClassName(BaseUIExtender.BaseClassName)["NamedTool.ProcessingData.CmdString"].StringValue = words[1];
            if (0 != tool.WriteToDesignFile(false)) throw new InvalidOperationException("tool " + tool.FullPath + " not written");
            Session.Out.WriteLine("tool " + tool.FullPath + " element " + tool.ElementID);
        }

        [HostKeyin("host namedtool activate")]
        public static void Activate(string unparsed)
        {
            var tool = Start().FindNodeByPath(unparsed.Trim(), null) ?? throw new ArgumentException("no tool " + unparsed.Trim());
            Session.Out.WriteLine(0 == TemplateExtensionManager.ActivateToolInstance(tool) ? "tool " + tool.FullPath + " activated" : "tool " + tool.FullPath + " not activated");
        }
    }
}

namespace Host.Joins
{
    // Joins the native template API of 008 (its Module1 thunks, which native MicroStation calls) where the host calls
    // it: "host mdlcustomize load" tells the customize code that the design file was loaded as the active one
    // (mdlCustomize_processFileEvents LOADED_DGN: every tree loads the file and its libraries); "host mdltemplate
    // apply ID PATH" loads the template by path and applies it to element ID (mdlElementTemplate_loadByPath,
    // _applyElementParams, _getPath); "host mdltemplate purge" deletes the templates no element refers to
    // (mdlCustomize_deleteUnusedElementTemplates); the data-node copy, flush and style externalizing below.
    public static class NativeTemplateApiJoin
    {
        [HostKeyin("host mdlcustomize load")]
        public static unsafe void LoadActiveFile(string unparsed)
        {
            // the customize extenders were handed to the template manager at start (CustomizeExtendersStart below)
            global::Module1.mdlCustomize_processFileEvents(CustomizationCondition.LOADED_DGN, DgnFile.For(Session.ActiveFile), null);
            var entry = TemplateExtensionManager.ElementTemplateDataTree.CurrentFile;
            Session.Out.WriteLine("customize data loaded: " + (null == entry ? 0 : entry.GetNodeCount(false)) + " element templates");
        }

        [HostKeyin("host mdltemplate apply")]
        public static unsafe void Apply(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var element = Session.ActiveModel.Find(long.Parse(words[0])) ?? throw new ArgumentException("no element " + words[0]);
            ElementTemplate* template = null;
            fixed (char* path = words[1].Trim())
                if (0 != Bentley.MicroStation.Templates.Support.Module1.mdlElementTemplate_loadByPath(&template, path))
                    throw new ArgumentException("no element template " + words[1].Trim());
            char* pathBuf = stackalloc char[256];
            Bentley.MicroStation.Templates.Support.Module1.mdlElementTemplate_getPath(template, pathBuf, 256);
            int status = Bentley.MicroStation.Templates.Support.Module1.mdlElementTemplate_applyElementParams(template, (IElementRef*)IElementRef.For(element), Mdl.ModelRefOf(element.Model), 0);
            Session.Out.WriteLine("template " + new string(pathBuf) + " applied (status " + status + "): " + element);
        }

        [HostKeyin("host mdltemplate purge")]
        public static unsafe void Purge(string unparsed)
        {
            int deleted = 0;
            int status = global::Module1.mdlCustomize_deleteUnusedElementTemplates(&deleted, DgnFile.For(Session.ActiveFile), 0);
            Session.Out.WriteLine(deleted + " unused element templates deleted (status " + status + ")");
        }

        // The data node of the element template PATH of the design file, named by an accessor.
        static unsafe DataNodeAccessor TemplateNode(DesignFile file, string path)
        {
            var tree = TemplateExtensionManager.ElementTemplateDataTree;
            var node = file.Models.SelectMany(m => m.Elements).FirstOrDefault(e => e.Type == "ECXDataNode" && path == TemplateExtensionManager.GetPathUsingElementRef(
                (IntPtr)Mdl.dgnFileObj_findElemByID(DgnFile.For(file), (ulong)e.Id), tree.PathSeparator, tree.HandlerIdMajor, tree.HandlerIdMinor));
            return new DataNodeAccessor { elementId = (ulong)(node ?? throw new ArgumentException("no element template " + path)).Id };
        }

        // "host mdltemplate copyfrom FILE PATH": the elements of FILE that refer to its template PATH are copied into the
        // active model, and the template with them (AddTemplateXAttrsToElementsInModel, then UpdateTemplateRefPropertiesInECInstance,
        // as MicroStation's copy does);
        // "host mdltemplate copyto FILE PATH" copies the active file's template PATH into FILE's first model.
        [HostKeyin("host mdltemplate copyfrom")]
        public static unsafe void CopyFrom(string unparsed) => Copy(unparsed, true);

        [HostKeyin("host mdltemplate copyto")]
        public static unsafe void CopyTo(string unparsed) => Copy(unparsed, false);

        static unsafe void Copy(string unparsed, bool intoActive)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var other = DgnFile.FileOf(Mdl.mdlDgnFileObj_open(words[0])) ?? throw new ArgumentException("no design file " + words[0]);
            var (source, destination) = intoActive ? (other.Models[0], Session.ActiveModel) : (Session.ActiveModel, other.Models[0]);
            var dna = TemplateNode(source.File, words[1].Trim());
            var handlerId = new XAttributeHandlerId { majorId = TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor, minorId = TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor };
            var reference = Convert.ToBase64String(BitConverter.GetBytes(dna.elementId));
            if (intoActive)
                foreach (var element in source.Elements.Where(e => e.Properties.TryGetValue("xattr:22832:1:0", out var id) && id == reference).ToList())
                    destination.Add(Program.Copy(element));
            int before = destination.Elements.Count;
            int status = Bentley.MicroStation.Templates.Support.Module1.AddTemplateXAttrsToElementsInModel(&dna, handlerId, Mdl.ModelRefOf(source), Mdl.ModelRefOf(destination));
            Session.Out.WriteLine("template " + words[1].Trim() + " copied to " + destination.File.Path + " (status " + status + ")");
            if (intoActive && status == 0) // as MicroStation after the copy: the active file's caches of that tree reloaded
                Bentley.MicroStation.Templates.Support.Module1.UpdateTemplateRefPropertiesInECInstance(handlerId.minorId);
            if (!intoActive)
                foreach (var element in destination.Elements.Skip(before)) Session.Out.WriteLine("added " + element);
        }

        // "host mdltemplate flush PATH": the host flushes the active file's template root PATH (FlushTemplateRoot).
        [HostKeyin("host mdltemplate flush")]
        public static unsafe void Flush(string unparsed)
        {
            var root = new Managed.dn { elementId = TemplateNode(Session.ActiveFile, unparsed.Trim()).elementId };
            Bentley.MicroStation.Templates.Support.Module1.FlushTemplateRoot(&root);
        }

        // "host mdltemplate persist STYLE": the detailing-symbol style is externalized (mdlDetailSymbolTemplate_persistToFile)
        // and read back as its ETDL data (_getETDLFile); prints the data.
        [HostKeyin("host mdltemplate persist")]
        public static unsafe void Persist(string unparsed)
        {
            DetailSymbolStyleJoin.Start();
            var activeFile = DgnFile.For(Session.ActiveFile);
            var sink = (ExpandingDataExternalizer*)System.Runtime.InteropServices.Marshal.AllocHGlobal(1);
            BentleyStatus status;
            fixed (char* name = unparsed.Trim())
                status = global::Module1.mdlDetailSymbolTemplate_persistToFile(sink, name, activeFile);
            Session.Out.WriteLine("style " + unparsed.Trim() + " persisted (" + status + "): " + System.Text.Encoding.UTF8.GetString(Mdl.ExpandingDataExternalizer_getData(sink)));
            byte* data = stackalloc byte[4096];
            fixed (char* chars = unparsed.Trim())
            {
                var styleName = new WString { chars = chars };
                status = global::Module1.mdlDetailSymbolTemplate_getETDLFile(&styleName, data, 4096, activeFile);
            }
            Session.Out.WriteLine("ETDL data of " + unparsed.Trim() + " (" + status + "): " + (status == BentleyStatus.SUCCESS ? new string((sbyte*)data).Split('\n')[0] : ""));
        }
    }
}

namespace Host.Joins
{
    // MicroStation creates the customize extenders at start-up (by configuration) and hands them to the template
    // manager, so that what reads their trees (010's property pane: an element's template and detail-symbol style)
    // finds them before any of the key-ins above.
    [InstanceOnLoad]
    public sealed class CustomizeExtendersStart
    {
        public CustomizeExtendersStart()
        {
            if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseElementParamsExtender.BaseClassName))
                TemplateExtensionManager.Instance.AddTemplateExtender(new BaseElementParamsExtender());
            if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseUIExtender.BaseClassName))
                TemplateExtensionManager.Instance.AddTemplateExtender(new BaseUIExtender());
            if (null == DetailSymbolExtender.Instance)
                TemplateExtensionManager.Instance.AddStyleTemplateExtender(new DetailSymbolExtender());
        }
    }
}

namespace Host.Joins
{
    // MicroStation's "active color|weight|style N" and "active level NAME" key-ins: they set the active settings that
    // new elements and element templates ("host template new") take. A value out of MicroStation's range (colour
    // 0-255, weight 0-31, style 0-7) or a level the file does not have is refused.
    public static class ActiveSettingsJoin
    {
        static int Value(string unparsed, string what, int max)
        {
            if (!int.TryParse(unparsed, out var value) || value < 0 || value > max)
                throw new ArgumentException($"invalid {what} '{unparsed}' (0-{max})");
            Session.Out.WriteLine($"active {what} {value}");
            return value;
        }

        [HostKeyin("active color")]
        public static void Color(string unparsed) => Bentley.Internal.MicroStation.Settings.ActiveColor = Value(unparsed, "color", 255);

        [HostKeyin("active weight")]
        public static void Weight(string unparsed) => Bentley.Internal.MicroStation.Settings.LineWeight = Value(unparsed, "weight", 31);

        [HostKeyin("active style")]
        public static void Style(string unparsed) => Bentley.Internal.MicroStation.Settings.LineStyleName = Value(unparsed, "style", 7).ToString();

        [HostKeyin("active level")]
        public static void Level(string unparsed)
        {
            if (0 == Bentley.Internal.MicroStation.Settings.GetLevelIdFromName(unparsed)) throw new ArgumentException($"level '{unparsed}' not found");
            Bentley.Internal.MicroStation.Settings.LevelName = unparsed;
            Session.Out.WriteLine("active level " + unparsed);
        }
    }
}

namespace Host.Joins
{
    using System.Linq;
    using System.Windows.Forms;
    using Bentley.ECObjects.Instance;
    using Bentley.MicroStation.WinForms.ECPropertyPane;

    // Joins the jobs of 008 that MicroStation runs from its Customize dialog, menus and native code; each key-in first
    // loads the active file into every customize tree (as the native customize events do).
    public static class CustomizeJoin
    {
        static unsafe void LoadActiveFile()
        {
            var activeFile = DgnFile.For(Session.ActiveFile);
            TemplateExtensionManager.Instance.SetActiveDgnFile(activeFile);
            TemplateExtensionManager.LoadFileBasedCaches(activeFile, false, false);
        }

        static int Count(IECXDataTreeNodeCollectionOwner owner) => ElementTemplateJoin.Paths(owner.Nodes).Count();

        // "host customize export|import": the XmlProcessingDialog offers one data type per customize tree; answered OK
        // with its file ("host answer OK FileName=PATH"), the picked trees of the active file are written to the XML
        // file (ExportDataToXml), or the file's are read into the active file (ImportDataFromXmlNode).
        static void Xml(bool importing)
        {
            LoadActiveFile();
            using (var dialog = new XmlProcessingDialog { IsImporting = importing, CheckFileExists = importing, Title = importing ? "Import Customize Data" : "Export Customize Data" })
            {
                dialog.DataListToProcess = TemplateExtensionManager.DataTrees.Values.Select(t => new XmlProcessingData(t.TreeName, t.TreeName, true)).ToList();
                // the dialog's OK stays disabled for a file to import that does not exist
                if (DialogResult.OK != dialog.ShowDialog() || (importing && !System.IO.File.Exists(dialog.FileName)))
                {
                    Session.Out.WriteLine("nothing " + (importing ? "imported" : "exported"));
                    return;
                }
                var trees = dialog.DataListToProcess.Select(d => TemplateExtensionManager.DataTrees.Values.First(t => t.TreeName == d.Name)).ToList();
                var xml = new System.Xml.XmlDocument();
                if (importing) xml.Load(dialog.FileName);
                using (var writer = importing ? null : new System.Xml.XmlTextWriter(dialog.FileName, System.Text.Encoding.UTF8) { Formatting = System.Xml.Formatting.Indented })
                {
                    writer?.WriteStartElement("CustomizeData");
                    foreach (var tree in trees)
                    {
                        int before = Count(tree.CurrentFile);
                        if (importing) ECXDataTree.ImportDataFromXmlNode(xml.DocumentElement, tree.TreeName, tree, tree.CurrentFile);
                        else tree.ExportDataToXml(writer, false);
                        Session.Out.WriteLine($"{tree.TreeName}: {(importing ? Count(tree.CurrentFile) - before + " imported" : before + " exported")}");
                    }
                    writer?.WriteEndElement();
                }
            }
        }

        [HostKeyin("host customize export")]
        public static void Export(string unparsed) => Xml(false);

        [HostKeyin("host customize import")]
        public static void Import(string unparsed) => Xml(true);

        // "host customize state [PROPERTY=VALUE ...]": the Customize dialog's state (CustomizeState, kept by ApplicationState
        // as Customize.xml in the user's application data folder): the values given are set and saved, then the state is
        // read back and printed.
        [HostKeyin("host customize state")]
        public static void State(string unparsed)
        {
            System.IO.Directory.CreateDirectory(Bentley.General.Switchboard.StandardFileLocations.LocalUserApplicationDataPath);
            var state = new CustomizeState();
            foreach (var pair in unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Split(new[] { '=' }, 2)))
            {
                var property = System.ComponentModel.TypeDescriptor.GetProperties(state).Find(pair[0], true);
                if (property == null || property.IsReadOnly || pair.Length < 2) throw new ArgumentException("no state property " + pair[0]);
                property.SetValue(state, property.Converter.ConvertFromInvariantString(pair[1]));
            }
            state.Save();
            var read = new CustomizeState();
            foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(read))
                if (!property.IsReadOnly) Session.Out.WriteLine($"{property.Name} = {property.GetValue(read)}");
        }

        // "host toolbox open PATH [VIEW]": MicroStation opens a tool box (or task) by the hash of its path
        // (ToolBoxManager.LoadToolBoxTreeModelByPathHash); the host computes the hash as the nodes do.
        [HostKeyin("host toolbox open")]
        public static void OpenToolBox(string unparsed)
        {
            LoadActiveFile();
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int view = words.Length > 1 ? int.Parse(words[1]) : 1;
            if (0 != ToolBoxManager.LoadToolBoxTreeModelByPathHash(words[0].ToUpperInvariant().GetHashCode(), view, false))
                Session.Out.WriteLine("no tool box " + words[0]);
        }

        // "host menu new NAME [AFTER]": a menu of the active file added to MicroStation's menu bar (after the menu AFTER,
        // else at its end); "host menus": the menu bar merged from MicroStation's menus and the file's
        // (TemplateExtensionManager.ConstructMenuDataTree, MenuBarHelper), then redrawn (RefreshMicroStationMenu).
        [HostKeyin("host menu new")]
        public static void NewMenu(string unparsed)
        {
            LoadActiveFile();
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var tree = TemplateExtensionManager.MenuDataTree;
            var menu = new ECXDataTreeNode(tree, words[0], tree.CurrentFile, -1, true);
            var instance = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass(BaseUIExtender.BaseClassName).CreateInstance();
            instance["UIType"].StringValue = "AppMenu";
            instance["AppMenu.ModificationData.RelativeItem"].StringValue = words.Length > 1 ? words[1] : "";
            menu.ECInstanceList.Add(instance);
            if (0 != menu.WriteToDesignFile(false)) throw new InvalidOperationException("menu " + words[0] + " not written");
            Session.Out.WriteLine("menu " + menu.FullPath + " element " + menu.ElementID);
        }

        [HostKeyin("host menus")]
        public static void Menus(string unparsed)
        {
            LoadActiveFile();
            TemplateExtensionManager.ConstructMenuDataTree();
            var menuBar = TemplateExtensionManager.MenuDataTree.GetFileEntryByName("__MicroStation__");
            Session.Out.WriteLine("menu bar: " + string.Join(", ", menuBar.Nodes.Cast<ECXDataTreeNode>().Select(n => n.Name)));
            TemplateExtensionManager.RefreshMicroStationMenu();
        }

        // "host symbolstyle dialog": the detailing-symbol styles dialog (DetailSymbolExtender.OpenDetailStylesDialog), which
        // lists the styles of the active file and its libraries.
        [HostKeyin("host symbolstyle dialog")]
        public static void SymbolStyleDialog(string unparsed)
        {
            LoadActiveFile();
            DetailSymbolExtender.OpenDetailStylesDialog(null);
            foreach (ListViewItem item in DetailSymbolExtender.Instance.Dialog.m_ImageListBox.Items)
                Session.Out.WriteLine("style " + item.Text);
        }

        static ECXDataTreeNode Tool(string path)
        {
            LoadActiveFile();
            return TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(path, null) ?? throw new ArgumentException("no tool " + path);
        }

        // "host namedtool show PATH": the tool's properties as the Customize dialog's property pane shows them (through the
        // type converters the UI extender registers); "host namedtool edit PATH PROPERTY": the pane's editor of the
        // property (e.g. TemplateRefEditor, its drop-down answered by "host answer OK Value=..."), the tool written back.
        [HostKeyin("host namedtool show")]
        public static void ShowTool(string unparsed)
        {
            foreach (IECPropertyValue value in Values(Tool(unparsed.Trim()).GetECInstanceByClassName(BaseUIExtender.BaseClassName)).Where(v => !v.IsNull))
                Session.Out.WriteLine($"{value.AccessString} = {ElementPropertyPane.DisplayText(value)}");
        }

        static System.Collections.Generic.IEnumerable<IECPropertyValue> Values(IECValueContainer container) =>
            container.Cast<IECPropertyValue>().SelectMany(v => v is IECStructValue s ? Values(s) : v is IECArrayValue ? Enumerable.Empty<IECPropertyValue>() : new[] { v });

        [HostKeyin("host namedtool edit")]
        public static void EditTool(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var tool = Tool(words[0]);
            var value = tool.GetECInstanceByClassName(BaseUIExtender.BaseClassName)[words[1]] ?? throw new ArgumentException("no property " + words[1]);
            if (!ElementPropertyPane.EditValue(value)) { Session.Out.WriteLine("no editor for " + words[1]); return; }
            tool.WriteToDesignFile(false);
            foreach (var shown in value is IECStructValue members ? Values(members).Where(v => !v.IsNull) : new[] { value }) // a struct: its members
                Session.Out.WriteLine($"{(shown == value ? words[1] : shown.AccessString)} = {ElementPropertyPane.DisplayText(shown)}");
        }

        // "host icon editor": the icon editor (IconEditorControl) lists the active file's icons; "host icon new [ITEM [FILE]]":
        // its menu item ITEM, "create vector icon" by default (the name asked by CreateIconModelForm: "host answer OK
        // iconNameTextBox=NAME"; FromBitMapsToolStripMenuItem: ImportBMP, FromDGNFileToolStripMenuItem FILE: ImportIcon);
        // "host icon export [FOLDER]": the icons drawn into PNG files (ToolBoxManager.ExportIconsFromCurrentFile).
        static IconEditorControl IconEditor()
        {
            LoadActiveFile();
            var editor = new IconEditorControl(null);
            editor.RefreshListView();
            return editor;
        }

        static void PrintIcons(IconEditorControl editor)
        {
            var icons = ((ListView)editor.Controls.Find("IconListView", true)[0]).Items;
            Session.Out.WriteLine(icons.Count + " icons: " + string.Join(", ", icons.Cast<ListViewItem>().Select(i => i.Text)));
        }

        [HostKeyin("host icon editor")]
        public static void ListIcons(string unparsed) => PrintIcons(IconEditor());

        [HostKeyin("host icon new")]
        public static void NewIcon(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            Bentley.Internal.MicroStation.MSDocumentManager.NextDialogFile = words.Length > 1 ? words[1] : null; // the file the item's file dialog picks
            var editor = IconEditor();
            var item = editor.Controls.Find("IconToolStrip", true).OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripDropDownItem>())
                .SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).FirstOrDefault(i => i.Name == (words.Length > 0 ? words[0] : "CreateVectorIconToolStripMenuItem"));
            if (item == null) { Session.Out.WriteLine("no menu item " + words[0]); return; }
            item.PerformClick();
            PrintIcons(editor);
        }

        [HostKeyin("host icon export")]
        public static void ExportIcons(string unparsed)
        {
            LoadActiveFile();
            Session.Out.WriteLine(ToolBoxManager.ExportIconsFromCurrentFile(unparsed.Trim()) + " icons exported");
        }

        // "host setmgr import FILE": the Settings Manager import (SetmgrImporter): the settings file's groups become tool
        // boxes and template groups of the active file, their components element templates and tools.
        [HostKeyin("host setmgr import")]
        public static void ImportSettings(string unparsed)
        {
            LoadActiveFile();
            Session.Out.WriteLine("import " + new SetmgrImporter().ImportSettingsFromFile(unparsed.Trim()));
            foreach (var tree in new[] { TemplateExtensionManager.ElementTemplateDataTree, TemplateExtensionManager.ToolBoxDataTree })
                Session.Out.WriteLine(tree.TreeName + ": " + string.Join(", ", ElementTemplateJoin.Paths(tree.CurrentFile.Nodes)));
        }
    }
}
