// Stand-in for the native functions of MicroStation (ustation.dll) that the element-template and customize code (008)
// reaches: design files (opened by name as libraries, their names, models and elements), an element's named values
// and symbology, models made, renamed and deleted (a DGN file's icons are its models named after them; exported, each
// is drawn into NAME.png), the settings manager's import of a settings file, MicroStation's own menu bar. An element
// ref handed out for an element of a file other than the active one keeps naming that element. Also the renderer
// settings the host keeps, a file's font map, data nodes copied between models (their header values, XAttributes and
// EC instances) with the template references re-pointed, a template root flushed, data externalizers (kept by pointer)
// and the input manager's key strokes.
// A settings file (.stg) stand-in is a text file: "group NAME" starts a group of components, "component NAME
// [level=L] [color=N] [weight=N] [style=S] [scale=X] [command=KEY-IN]" is one (a value with blanks in "quotes").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using HostStandIn;

public static unsafe partial class Mdl
{
    static readonly Dictionary<IntPtr, IntPtr> dgnFileNames = new Dictionary<IntPtr, IntPtr>();
    static readonly Dictionary<string, DesignFile> openedFiles = new Dictionary<string, DesignFile>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<IntPtr, ElementRecord> handedElements = new Dictionary<IntPtr, ElementRecord>();

    internal static ElementRecord RecordOf(IElementRef* elemRef) =>
        elemRef != null && handedElements.TryGetValue((IntPtr)elemRef, out var element) ? element : IElementRef.Element(elemRef);

    static IElementRef* RefOf(ElementRecord element)
    {
        var elemRef = IElementRef.For(element);
        handedElements[elemRef] = element;
        return (IElementRef*)elemRef;
    }

    /// <summary>The file's name (its path); the text stays the file's.</summary>
    public static char* dgnFileObj_wGetName(DgnFile* dgnFile)
    {
        if (!dgnFileNames.TryGetValue((IntPtr)dgnFile, out var name))
            dgnFileNames[(IntPtr)dgnFile] = name = Marshal.StringToHGlobalUni(DgnFile.FileOf(dgnFile)?.Path ?? string.Empty);
        return (char*)name;
    }

    /// <summary>Releases a file a library entry held: the stand-in keeps the files it opened.</summary>
    public static void msDgnFile_release(DgnFile* dgnFile) { }

    /// <summary>The design file of that name (the active one, or read from disk once); null when there is none.</summary>
    public static DgnFile* mdlDgnFileObj_open(string fileName)
    {
        if (string.IsNullOrEmpty(fileName)) return null;
        var path = Path.GetFullPath(fileName);
        if (string.Equals(path, Session.ActiveFile.Path, StringComparison.OrdinalIgnoreCase)) return DgnFile.For(Session.ActiveFile);
        if (!openedFiles.TryGetValue(path, out var file))
        {
            if (!File.Exists(path)) return null;
            openedFiles[path] = file = DesignFile.Open(path);
        }
        return DgnFile.For(file);
    }

    /// <summary>An empty file that lives in memory only (a virtual library).</summary>
    public static DgnFile* mdlDgnFileObj_createVirtual(string name) => DgnFile.For(DesignFile.Parse("", name));

    public static DgnFile* mdlModelRef_getDgnFile(DgnModelRef* modelRef)
    {
        var model = ModelOf(modelRef);
        return model == null ? null : DgnFile.For(model.File);
    }

    public static DgnFile* elementRef_getDgnFileObj(IElementRef* elemRef)
    {
        var element = RecordOf(elemRef);
        return element?.Model == null ? null : DgnFile.For(element.Model.File);
    }

    public static DgnModelRef* elementRef_getModelRef(IElementRef* elemRef)
    {
        var element = RecordOf(elemRef);
        return element?.Model == null ? null : ModelRefOf(element.Model);
    }

    /// <summary>The elements of the file's models, in order (each an IElementRef*).</summary>
    public static List<IntPtr> dgnFileObj_getElementRefs(DgnFile* dgnFile)
    {
        var file = DgnFile.FileOf(dgnFile);
        return file == null ? new List<IntPtr>() : file.Models.SelectMany(m => m.Elements.ToArray()).Select(e => (IntPtr)RefOf(e)).ToList();
    }

    /// <summary>The element of the file with that id (any model), or null.</summary>
    public static IElementRef* dgnFileObj_findElemByID(DgnFile* dgnFile, ulong elementId)
    {
        var element = DgnFile.FileOf(dgnFile)?.Models.Select(m => m.Find((long)elementId)).FirstOrDefault(e => e != null);
        return element == null ? null : RefOf(element);
    }

    /// <summary>The named values of the element as it holds them (changing them changes the element); null without one.</summary>
    public static IDictionary<string, string> elementRef_getProperties(IElementRef* elemRef) => RecordOf(elemRef)?.Properties;

    /// <summary>The element's type number (see NativeMethods.ElementType), 0 without one.</summary>
    public static int elementRef_getElemType(IElementRef* elemRef)
    {
        var element = RecordOf(elemRef);
        return element == null ? 0 : NativeMethods.ElementType(element.Type);
    }

    public static void elementRef_getSymbology(IElementRef* elemRef, out string level, out int color, out int weight, out int style)
    {
        var element = RecordOf(elemRef);
        level = element?.Level; color = element?.Color ?? 0; weight = element?.Weight ?? 0; style = element?.Style ?? 0;
    }

    /// <summary>Units of resolution per master unit of the model (the active one when none is given).</summary>
    public static double mdlModelRef_getUorPerMaster(DgnModelRef* modelRef) =>
        new Bentley.Internal.MicroStation.ModelReference(ModelOf(modelRef) ?? Session.ActiveModel).UORsPerMasterUnit;

    public static List<string> dgnFileObj_getModelNames(DgnFile* dgnFile) =>
        DgnFile.FileOf(dgnFile)?.Models.Select(m => m.Name).ToList() ?? new List<string>();

    /// <summary>The file's model of that name (case ignored), or null.</summary>
    public static DgnModelRef* dgnFileObj_findModelByName(DgnFile* dgnFile, string name)
    {
        var model = DgnFile.FileOf(dgnFile)?.Models.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
        return model == null ? null : ModelRefOf(model);
    }

    /// <summary>Adds a model of that name to the file, holding copies of the seed model's elements when one is given.</summary>
    public static DgnModelRef* mdlModel_create(DgnFile* dgnFile, string name, DgnModelRef* seedModelRef)
    {
        var model = DgnFile.FileOf(dgnFile).AddModel(name);
        foreach (var element in ModelOf(seedModelRef)?.Elements ?? new List<ElementRecord>())
            model.Add(new ElementRecord { Type = element.Type, Level = element.Level, Color = element.Color, Weight = element.Weight, Style = element.Style,
                Points = element.Points.Select(p => (double[])p.Clone()).ToList(), Properties = new Dictionary<string, string>(element.Properties, StringComparer.OrdinalIgnoreCase) });
        return ModelRefOf(model);
    }

    /// <summary>Removes the model from its file; 0 when done.</summary>
    public static int mdlModel_delete(DgnModelRef* modelRef)
    {
        var model = ModelOf(modelRef);
        return model != null && model.File.Models.Remove(model) ? 0 : 1;
    }

    public static int mdlModel_setName(DgnModelRef* modelRef, string name)
    {
        var model = ModelOf(modelRef);
        if (model == null || string.IsNullOrEmpty(name)) return 1;
        model.Name = name;
        return 0;
    }

    public static string mdlModelRef_getModelName(DgnModelRef* modelRef) => ModelOf(modelRef)?.Name;

    /// <summary>The number of elements the model holds.</summary>
    public static int mdlModelRef_getElementCount(DgnModelRef* modelRef) => ModelOf(modelRef)?.Elements.Count ?? 0;

    /// <summary>Adds an element of that type through the points (x, y, z each) to the model.</summary>
    public static IElementRef* mdlModel_addElement(DgnModelRef* modelRef, string type, IEnumerable<double[]> points)
    {
        var element = new ElementRecord { Type = type };
        element.Points.AddRange(points);
        return RefOf(ModelOf(modelRef).Add(element));
    }

    static readonly List<KeyValuePair<string, List<KeyValuePair<string, Dictionary<string, string>>>>> settingsGroups =
        new List<KeyValuePair<string, List<KeyValuePair<string, Dictionary<string, string>>>>>();

    /// <summary>Reads the settings file into the settings manager (its groups replace those read before); 0 when
    /// read, else 1 (the message says what is wrong).</summary>
    public static int mdlSetmgr_importSettingsFile(string fileName)
    {
        settingsGroups.Clear();
        int lineNumber = 0;
        foreach (var line in File.ReadAllLines(fileName).Select(l => l.Split('#')[0].Trim()))
        {
            lineNumber++;
            var words = Regex.Matches(line, "[^\\s=\"]+=\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
            if (words.Count == 0) continue;
            if (words.Count >= 2 && words[0] == "group")
                settingsGroups.Add(new KeyValuePair<string, List<KeyValuePair<string, Dictionary<string, string>>>>(words[1], new List<KeyValuePair<string, Dictionary<string, string>>>()));
            else if (words.Count >= 2 && words[0] == "component" && settingsGroups.Count > 0)
                settingsGroups.Last().Value.Add(new KeyValuePair<string, Dictionary<string, string>>(words[1],
                    words.Skip(2).Where(w => w.Contains('=')).ToDictionary(w => w.Substring(0, w.IndexOf('=')).ToLowerInvariant(), w => w.Substring(w.IndexOf('=') + 1))));
            else
            {
                Session.Message($"{fileName}:{lineNumber}: expected \"group NAME\" or \"component NAME key=value ...\"");
                settingsGroups.Clear();
                return 1;
            }
        }
        return 0;
    }

    public static List<string> mdlSetmgr_getGroupNames() => settingsGroups.Select(g => g.Key).ToList();

    public static List<string> mdlSetmgr_getComponentNames(string group) =>
        settingsGroups.Where(g => g.Key == group).SelectMany(g => g.Value).Select(c => c.Key).ToList();

    /// <summary>Fills the general settings and the level name of the group's component (validMask says which it holds).</summary>
    public static void mdlSetmgr_getComponentSettings(string group, string component, SettingsHeader* header, levelNameSetting* levelName)
    {
        var values = settingsGroups.Where(g => g.Key == group).SelectMany(g => g.Value).First(c => c.Key == component).Value;
        *header = new SettingsHeader();
        *levelName = new levelNameSetting();
        if (values.TryGetValue("level", out var level))
        {
            header->validMask |= (uint)GENERAL_VALID.LEVEL;
            for (int i = 0; i < Math.Min(level.Length, 511); i++) levelName->levelName[i] = level[i];
        }
        if (values.TryGetValue("color", out var color)) { header->validMask |= (uint)GENERAL_VALID.COLOR; header->color = int.Parse(color); }
        if (values.TryGetValue("weight", out var weight)) { header->validMask |= (uint)GENERAL_VALID.WEIGHT; header->weight = int.Parse(weight); }
        if (values.TryGetValue("scale", out var scale)) { header->validMask |= (uint)GENERAL_VALID.LINE_SCALE; header->lineScale = double.Parse(scale, System.Globalization.CultureInfo.InvariantCulture); }
        if (values.TryGetValue("style", out var style)) { header->validMask |= (uint)GENERAL_VALID.STYLE; Copy(style, header->styleName); }
        if (values.TryGetValue("command", out var command)) { header->validMask |= (uint)GENERAL_VALID.TOOL_COMMAND; Copy(command, header->toolCommand); }
    }

    static void Copy(string text, sbyte* buffer)
    {
        for (int i = 0; i < Math.Min(text.Length, 511); i++) buffer[i] = (sbyte)text[i];
    }

    /// <summary>The menus of MicroStation's own menu bar (its resources), in order.</summary>
    public static List<string> mdlMenuBar_getMenuNames() =>
        new List<string> { "File", "Edit", "Element", "Settings", "Tools", "Utilities", "Workspace", "Window", "Help" };

    /// <summary>Draws each icon model of the cache's file (every model but the first) into NAME.png (32 by 32) in
    /// the folder (the active file's folder when none is given); the number written.</summary>
    public static int mdlVectorIcon_exportIcons(Bentley.DgnCache* cache, char* destinationDirectory)
    {
        var file = Bentley.DgnCache.ModelOf(cache)?.File;
        if (file == null) return 0;
        var folder = destinationDirectory == null ? Path.GetDirectoryName(file.Path) : new string(destinationDirectory);
        Directory.CreateDirectory(folder);
        foreach (var model in file.Models.Skip(1))
            using (var bitmap = new System.Drawing.Bitmap(32, 32))
            {
                var points = model.Elements.SelectMany(e => e.Points).ToList();
                double minX = points.Select(p => p[0]).DefaultIfEmpty().Min(), minY = points.Select(p => p[1]).DefaultIfEmpty().Min();
                double size = Math.Max(1e-9, Math.Max(points.Select(p => p[0] - minX).DefaultIfEmpty().Max(), points.Select(p => p[1] - minY).DefaultIfEmpty().Max()));
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    foreach (var element in model.Elements.Where(e => e.Points.Count > 1))
                        graphics.DrawLines(System.Drawing.Pens.Black, element.Points.Select(p => new System.Drawing.PointF((float)(1 + 29 * (p[0] - minX) / size), (float)(30 - 29 * (p[1] - minY) / size))).ToArray());
                bitmap.Save(Path.Combine(folder, model.Name + ".png"), System.Drawing.Imaging.ImageFormat.Png);
            }
        return file.Models.Count - 1;
    }

    /// <summary>Lists the icons of an MDL resource file: the host reads no MDL resource files, so it says so and lists
    /// none (1).</summary>
    public static int mdlResource_loadIconsIntoList(string fileName, IntPtr listViewHandle, IntPtr imageListHandle, int mdlApplication)
    {
        Session.Message("MDL resource file " + fileName + ": the host reads no MDL resources, no icons listed");
        return 1;
    }

    /// <summary>Lets the detailing-symbol style handlers check a changed style (the native detailing-symbol manager):
    /// the host registers no style handler, so none refuses it.</summary>
    public static bool detailingSymbol_validateStyle(object styleNode, object originalInstanceList) => true;

    static _displayWindowInfo* renderSettings;

    /// <summary>The renderer's display-window settings, kept by the host (zeroed at first).</summary>
    public static _displayWindowInfo* render_getSettingsP()
    {
        if (renderSettings == null) { renderSettings = (_displayWindowInfo*)Marshal.AllocHGlobal(sizeof(_displayWindowInfo)); *renderSettings = new _displayWindowInfo(); }
        return renderSettings;
    }

    /// <summary>Sets the renderer's maximum vector percentage: the stand-in renders nothing, so it keeps none.</summary>
    public static void render_setMaxVectorPercentage(double maxVectorPct) { }

    static readonly Dictionary<IntPtr, IntPtr> fontMaps = new Dictionary<IntPtr, IntPtr>();

    /// <summary>The font-number map of the model's file: the host's font table, made once per file; null without a model.</summary>
    public static FontNumMap* GetFontNumMap(DgnModelRef* modelRef)
    {
        var file = ModelOf(modelRef)?.File;
        if (file == null) return null;
        var dgnFile = (IntPtr)DgnFile.For(file);
        if (!fontMaps.TryGetValue(dgnFile, out var map))
        {
            var fonts = new List<Bentley.Internal.MicroStation.MstnFont>();
            Bentley.Internal.MicroStation.MstnFonts.GetFontList(fonts, dgnFile);
            var fontMap = (FontNumMap*)Marshal.AllocHGlobal(sizeof(FontNumMap));
            // Only each entry's number is set; unlike a MicroStation font map, the other Font
            // fields are not filled and keep whatever the unzeroed AllocHGlobal block held.
            fontMap->count = fonts.Count;
            fontMap->fonts = (Font*)Marshal.AllocHGlobal(Math.Max(1, fonts.Count) * sizeof(Font));
            for (int i = 0; i < fonts.Count; i++) fontMap->fonts[i].number = fonts[i].Number;
            fontMaps[dgnFile] = map = (IntPtr)fontMap;
        }
        return (FontNumMap*)map;
    }

    /// <summary>The font of that number in the model's font map, or null.</summary>
    public static Font* GetFont(ushort fontNum, DgnModelRef* modelRef)
    {
        var map = GetFontNumMap(modelRef);
        for (int i = 0; map != null && i < map->count; i++)
            if (map->fonts[i].number == fontNum) return &map->fonts[i];
        return null;
    }

    /// <summary>The data node's element (the accessor names it by id) in the cache's file, or null.</summary>
    public static IElementRef* DataNodeAccessor_getElementRef(DataNodeAccessor* dna, DgnCache* cache) =>
        dna == null || DgnCache.ModelOf(cache) == null ? null : dgnFileObj_findElemByID(DgnFile.For(DgnCache.ModelOf(cache).File), dna->elementId);

    static bool IsDataNode(ElementRecord e) =>
        e != null && e.Properties.ContainsKey("ecx:name") && e.Properties.ContainsKey("ecx:major") && e.Properties.ContainsKey("ecx:minor");

    static string NodePath(ElementRecord node) =>
        node.Properties.TryGetValue("ecx:parent", out var parent) && parent != "0" && node.Model.File.Models.Select(m => m.Find(long.Parse(parent))).FirstOrDefault(e => e != null) is ElementRecord p && IsDataNode(p)
            ? NodePath(p) + "\\" + node.Properties["ecx:name"] : node.Properties["ecx:name"];

    /// <summary>The data node of the destination's file with the node's tree and path, else a copy of it (and of its
    /// parents) in the destination model: its header values, XAttributes and EC instances.</summary>
    static ElementRecord CopyDataNode(ElementRecord node, ModelRecord destination)
    {
        var same = destination.File.Models.SelectMany(m => m.Elements).FirstOrDefault(e => IsDataNode(e)
            && e.Properties["ecx:major"] == node.Properties["ecx:major"] && e.Properties["ecx:minor"] == node.Properties["ecx:minor"] && NodePath(e) == NodePath(node));
        if (same != null) return same;
        var copy = new ElementRecord { Type = node.Type, Level = node.Level, Properties = new Dictionary<string, string>(node.Properties, StringComparer.OrdinalIgnoreCase) };
        if (node.Properties.TryGetValue("ecx:parent", out var parent) && parent != "0")
        {
            var parentNode = node.Model.File.Models.Select(m => m.Find(long.Parse(parent))).FirstOrDefault(e => e != null);
            copy.Properties["ecx:parent"] = !IsDataNode(parentNode) ? "0" : CopyDataNode(parentNode, destination).Id.ToString();
        }
        destination.Add(copy);
        foreach (var instance in ECXAttributesManager.ReadInstances(RefOf(node), null))
            ECXAttributesManager.AppendInstance(RefOf(copy), instance.Value, true);
        return copy;
    }

    /// <summary>Copies the accessor's data node from the source model's file into the destination model (one element,
    /// the node found there by its path is kept); 0 when done, 1 without the node or a destination.</summary>
    public static int AddTemplateXAttrAndHeaderToSingleElement(DataNodeAccessor* dna, DgnModelRef* sourceModelRef, DgnModelRef* destinationModelRef)
    {
        var node = RecordOf(DataNodeAccessor_getElementRef(dna, mdlModelRef_getCache(sourceModelRef)));
        if (!IsDataNode(node) || ModelOf(destinationModelRef) == null) return 1;
        CopyDataNode(node, ModelOf(destinationModelRef));
        return 0;
    }

    const string TemplateReferenceKey = "xattr:22832:1:0";   // MicroStation's template reference (handler 22832:1, id 0)

    /// <summary>Copies the data node into the destination model (as AddTemplateXAttrAndHeaderToSingleElement) and
    /// re-points to the copy the template references of the destination's elements that name the source node by an id
    /// that is no data node of their own file (references copied with their elements); 0 when done.</summary>
    public static int AddTemplateRefRelatedXAttrsToUpdateElements(DataNodeAccessor* dna, DgnModelRef* sourceModelRef, DgnModelRef* destinationModelRef)
    {
        var node = RecordOf(DataNodeAccessor_getElementRef(dna, mdlModelRef_getCache(sourceModelRef)));
        var destination = ModelOf(destinationModelRef);
        if (!IsDataNode(node) || destination == null) return 1;
        var copy = CopyDataNode(node, destination);
        var oldId = Convert.ToBase64String(BitConverter.GetBytes((ulong)node.Id));
        foreach (var element in destination.Elements)
            if (element.Properties.TryGetValue(TemplateReferenceKey, out var id) && id == oldId
                && !destination.File.Models.Any(m => IsDataNode(m.Find(node.Id))))
                element.Properties[TemplateReferenceKey] = Convert.ToBase64String(BitConverter.GetBytes((ulong)copy.Id));
        return 0;
    }

    /// <summary>Flushes the data nodes under the template root (the node the dn names in the active file) to the
    /// file: the host keeps its files in memory, so it says how many it flushed.</summary>
    public static void FlushTemplateRootAttachment(Managed.dn* dnp)
    {
        var root = dnp == null ? null : Session.ActiveFile.Models.Select(m => m.Find((long)dnp->elementId)).FirstOrDefault(e => e != null);
        if (!IsDataNode(root)) return;
        var nodes = Session.ActiveFile.Models.SelectMany(m => m.Elements).Count(e => IsDataNode(e) && (NodePath(e) + "\\").StartsWith(NodePath(root) + "\\"));
        Session.Message($"template root {NodePath(root)}: {nodes} data nodes flushed to {Session.ActiveFile.Path}");
    }

    static readonly Dictionary<IntPtr, List<byte>> externalized = new Dictionary<IntPtr, List<byte>>();

    /// <summary>Appends the bytes to the externalizer (the host keeps its buffer by the externalizer).</summary>
    public static void ExpandingDataExternalizer_put(ExpandingDataExternalizer* sink, byte[] data)
    {
        if (!externalized.TryGetValue((IntPtr)sink, out var buffer)) externalized[(IntPtr)sink] = buffer = new List<byte>();
        buffer.AddRange(data);
    }

    /// <summary>What was written to the externalizer (nothing for a new one).</summary>
    public static byte[] ExpandingDataExternalizer_getData(ExpandingDataExternalizer* sink) =>
        externalized.TryGetValue((IntPtr)sink, out var buffer) ? buffer.ToArray() : new byte[0];

    /// <summary>The element's text as its design file holds it ("element TYPE ..."), or null.</summary>
    public static string elementRef_getText(IElementRef* elemRef) => RecordOf(elemRef)?.ToString();

    /// <summary>The detailing-symbol style handler of the type: the host registers none (null).</summary>
    public static Bentley.Ustn.IDetailingSymbolStyleHandler* detailingSymbol_getStyleHandler(int styleType) => null;

    /// <summary>The key stroke at the index of the input queue: the console host queues none, so 0.</summary>
    public static ushort mdlInputManager_getKeyStroke(int index) => 0;
}
