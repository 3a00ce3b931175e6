// Joins 008_MicroStation to the host: the element's template and detail-symbol style references are XAttributes
// that the native template code and the property pane (010) read and write through TemplateReferenceAttributes and
// DetailSymbolRefXAttrUtils. "host templateref ID" prints element ID's template reference, "host templateref ID
// TEMPLATEID" sets it, "host templateref ID remove" removes it; "host styleref ..." does the same for the style.
using System;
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
    // "host template check ID PATH" says whether the element differs from it.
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

        static System.Collections.Generic.IEnumerable<string> Paths(ECXDataTreeNodeCollection nodes)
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
            string noReport = null;   // the report's header names the library file through native code
            bool fixable = false;
            bool differs = TemplateExtensionManager.Instance.CompareElementData(&handle, template, ref noReport, null, ref fixable);
            Session.Out.WriteLine("element " + element.Id + (differs ? " differs from" : " matches") + " template " + template.FullPath);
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
        static ECXDataTree Start()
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
    // (mdlCustomize_deleteUnusedElementTemplates). The thunks that go through native code (renderer, fonts, detailing-
    // symbol style handlers, and NEW_ACTIVE_DGN, whose template-selector refresh reads library file names through
    // ustation.dll) are not reached here.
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
