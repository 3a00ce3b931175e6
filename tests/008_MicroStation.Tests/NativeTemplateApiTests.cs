using System.Linq;
using System.Runtime.InteropServices;
using Bentley;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;
using TemplateThunks = Bentley.MicroStation.Templates.Support.Module1;

// Job 10: the native template API (the Module1 thunks native MicroStation calls), as "host mdlcustomize load" and
// "host mdltemplate ..." join it: the file is loaded as the active one; a template made through the API, given its
// parameters as value descriptors and saved, is loaded by path and applied to an element.
public class NativeTemplateApiTests
{
    // As the start: the host's customize extenders handed to the template manager, then the design file loaded as the
    // active one into every tree ("host mdlcustomize load").
    internal static unsafe void LoadFile(string text, string path = "untitled.dgn")
    {
        // Each extender is added only when none of its class is registered yet. Every test calls
        // this against the same template manager, so this registers each extender once.
        Session.ActiveFile = DesignFile.Parse(text, path);
        if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseElementParamsExtender.BaseClassName))
            TemplateExtensionManager.Instance.AddTemplateExtender(new BaseElementParamsExtender());
        if (null == TemplateExtensionManager.GetCustomizeExtenderByClassName(BaseUIExtender.BaseClassName))
            TemplateExtensionManager.Instance.AddTemplateExtender(new BaseUIExtender());
        if (null == DetailSymbolExtender.Instance)
            TemplateExtensionManager.Instance.AddStyleTemplateExtender(new DetailSymbolExtender());
        // The LOADED_DGN event comes after the extenders are in place, so every tree is built from
        // the new active file with all of them present.
        global::Module1.mdlCustomize_processFileEvents(CustomizationCondition.LOADED_DGN, DgnFile.For(Session.ActiveFile), null);
    }

    /// <summary>
    /// Loads the file, then creates and saves a template at path "Wall". The pointer is returned so
    /// a caller can add parameters and save again.
    /// </summary>
    static unsafe ElementTemplate* NewTemplate(string text)
    {
        LoadFile(text);
        ElementTemplate* created = null;
        fixed (char* path = "Wall")
            Assert.Equal(0, TemplateThunks.mdlElementTemplate_create(&created, path));
        Assert.Equal(0, global::Module1.mdlElementTemplate_save(created));
        return created;
    }

    [Fact]
    public unsafe void TemplateMadeThroughTheApiIsLoadedByPathAndAppliedToAnElement()
    {
        var created = NewTemplate("element Line id=7 0,0 1,1");
        // The type tag says which member of data is set. Here that is a pointer to a native
        // Unicode string for the level and int4 for the colour.
        var level = new valuedescr { type = 2 };
        level.data.pointer = Marshal.StringToHGlobalUni("Walls");
        var color = new valuedescr { type = 3 };
        color.data.int4 = 3;
        // index is written by the call; the first entry added gets 0.
        int index = -1;
        Assert.Equal(0, TemplateThunks.mdlElementTemplate_addElementParam(created, &index, ElementParameterType.Levels, &level));
        Assert.Equal(0, index);   // the index of the entry added
        Assert.Equal(0, TemplateThunks.mdlElementTemplate_addElementParam(created, &index, ElementParameterType.Colors, &color));
        // The template is saved again, so the added parameters are part of what loadByPath reads
        // back.
        Assert.Equal(0, global::Module1.mdlElementTemplate_save(created));

        ElementTemplate* loaded = null;
        ulong id = 0;
        fixed (char* path = "Wall")
        {
            Assert.Equal(0, TemplateThunks.mdlElementTemplate_loadByPath(&loaded, path));
            Assert.Equal(0, global::Module1.mdlElementTemplate_getTemplateIDFromPath(&id, path));
        }
        // The ID found by path equals the element ID of the created template's node, so loading by
        // path reaches the same template.
        Assert.Equal(TemplateThunks.ECOM_nodeP(created).ElementID, id);
        var readBack = new valuedescr();
        Assert.Equal(0, TemplateThunks.mdlElementTemplate_getElementParam(loaded, &readBack, ElementParameterType.Colors, 0));
        // The Colors entry at index 0 comes back with the tag and value it was added with: 3 and
        // 3.
        Assert.Equal((3, 3), (readBack.type, readBack.data.int4));

        var element = Session.ActiveModel.Find(7);
        // With the last argument 0 the element need not already refer to the template. The same
        // call with 1 is refused below.
        Assert.Equal(0, TemplateThunks.mdlElementTemplate_applyElementParams(loaded, (IElementRef*)IElementRef.For(element), Mdl.ModelRefOf(element.Model), 0));
        Assert.Equal(("Walls", 3), (element.Level, element.Color));
    }

    // A template whose path names a group that exists and one that does not: the missing group is made under the
    // existing one, and the template under it.
    [Fact]
    public unsafe void TemplateIsCreatedUnderTheGroupsOfItsPath()
    {
        // "Walls\Outer" makes the group Walls. "Walls\Inner\Door" then reuses Walls, makes Inner
        // under it, and puts Door under Inner, so the full path comes back unchanged.
        LoadFile("");
        ElementTemplate* outer = null, door = null;
        fixed (char* path = @"Walls\Outer")
            Assert.Equal(0, TemplateThunks.mdlElementTemplate_create(&outer, path));
        fixed (char* path = @"Walls\Inner\Door")
            Assert.Equal(0, TemplateThunks.mdlElementTemplate_create(&door, path));
        Assert.Equal(@"Walls\Inner\Door", TemplateThunks.ECOM_nodeP(door).FullPath);
    }

    // The apply thunk's rules: no template or element, an element of another model, an element that must but does not
    // refer to the template; and an unknown path.
    [Fact]
    public unsafe void ApplyRefusesBadArgumentsOtherModelsAndUnreferencedElements()
    {
        // The second model, Sheet, holds element 8, which lies outside the model the template is
        // applied in.
        var template = NewTemplate("element Line id=7 0,0 1,1\nmodel Sheet\nelement Line id=8 0,0 1,1");
        var element = Session.ActiveModel.Find(7);
        var elemRef = (IElementRef*)IElementRef.For(element);
        var modelRef = Mdl.ModelRefOf(element.Model);
        // A null template or null element gives -126, a code distinct from the 32768 of the rule
        // failures below.
        Assert.Equal(-126, TemplateThunks.mdlElementTemplate_applyElementParams(null, elemRef, modelRef, 0));
        Assert.Equal(-126, TemplateThunks.mdlElementTemplate_applyElementParams(template, null, modelRef, 0));
        var sheet = Session.ActiveFile.Models[1];
        // Element 8 is refused even though its own model ref is passed with it.
        Assert.Equal(32768, TemplateThunks.mdlElementTemplate_applyElementParams(template, (IElementRef*)IElementRef.For(sheet.Find(8)), Mdl.ModelRefOf(sheet), 0));
        // With the last argument 1 the element must refer to the template, and element 7 does not.
        Assert.Equal(32768, TemplateThunks.mdlElementTemplate_applyElementParams(template, elemRef, modelRef, 1));

        ElementTemplate* unknown = null;
        // Only "Wall" exists, so loading "Door" by path is refused.
        fixed (char* path = "Door")
            Assert.Equal(32768, TemplateThunks.mdlElementTemplate_loadByPath(&unknown, path));
    }

    // "host mdltemplate copyfrom/copyto": a data node copied with the elements that refer to it
    // (AddTemplateXAttrsToElementsInModel): into the active model the copied references are re-pointed to the node's
    // copy, which the active file's templates hold once the caches are reloaded (UpdateTemplateRefPropertiesInECInstance);
    // into another file's model the node is copied once (found by its path the second time); no tree, no copy.
    [Fact]
    public unsafe void DataNodeIsCopiedWithTheElementsThatReferToIt()
    {
        // The source file is parsed but never made active. Its data node 7 is named Door, sits at
        // the root, and uses handler 22832/1.
        var source = DesignFile.Parse("element ECXDataNode id=7 ecx:major=22832 ecx:minor=1 ecx:name=Door ecx:sort=1 ecx:parent=0", "src.dgn");
        // Only the second line element carries an XAttribute of handler 22832:1, so only it refers
        // to a data node.
        LoadFile("element Line id=1 0,0 1,1\nelement Line xattr:22832:1:0=BwAAAAAAAAA= 0,0 1,1");
        var (dna, handlerId) = (new DataNodeAccessor { elementId = 7 }, new XAttributeHandlerId { majorId = 22832, minorId = 1 });
        // The target is the active model, so the referring element is re-pointed to the node's
        // copy.
        Assert.Equal(0, TemplateThunks.AddTemplateXAttrsToElementsInModel(&dna, handlerId, Mdl.ModelRefOf(source.Models[0]), Mdl.ModelRefOf(Session.ActiveModel)));
        var copy = Session.ActiveModel.Elements.Single(e => e.Type == "ECXDataNode");
        Assert.Equal((ulong)copy.Id, TemplateReferenceAttributes.GetTemplateReference(IElementRef.For(Session.ActiveModel.Elements[1])));
        // The template tree reads the copy only after this reload.
        TemplateThunks.UpdateTemplateRefPropertiesInECInstance(1);
        Assert.Equal(copy.Id, (long)TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath("Door", null).ElementID);

        var other = DesignFile.Parse("", "other.dgn");
        // The node is copied twice into the same model of another file. The second call finds it
        // by path, so a single element results.
        for (int i = 0; i < 2; i++)
            Assert.Equal(0, TemplateThunks.AddTemplateXAttrsToElementsInModel(&dna, handlerId, Mdl.ModelRefOf(source.Models[0]), Mdl.ModelRefOf(other.Models[0])));
        Assert.Equal("Door", other.Models[0].Elements.Single().Properties["ecx:name"]);
        // Minor id 2 names no tree, so there is nothing to copy and the call returns 32768.
        handlerId.minorId = 2;
        Assert.Equal(32768, TemplateThunks.AddTemplateXAttrsToElementsInModel(&dna, handlerId, Mdl.ModelRefOf(source.Models[0]), Mdl.ModelRefOf(other.Models[0])));
    }

    // "host mdltemplate persist": a detailing-symbol style externalized (mdlDetailSymbolTemplate_persistToFile) holds its
    // element and EC instances, and is read back as its ETDL data; an unknown style or a too small buffer is refused.
    [Fact]
    public unsafe void StyleIsExternalizedAndReadBackAsEtdlData()
    {
        LoadFile("");
        var activeFile = DgnFile.For(Session.ActiveFile);
        var style = new ECXDataTreeNode(DetailSymbolExtender.DataTree, "Callout", DetailSymbolExtender.DataTree.CurrentFile, -1, false);
        foreach (var instance in DetailSymbolExtender.Instance.CreateNewStyleInstanceList())
            style.ECInstanceList.Add(instance);
        // The style has to be written to the design file before it can be externalized by name.
        Assert.Equal(0, style.WriteToDesignFile(false));

        var sink = (ExpandingDataExternalizer*)Marshal.AllocHGlobal(1);
        fixed (char* name = "Callout")
            Assert.Equal(BentleyStatus.SUCCESS, global::Module1.mdlDetailSymbolTemplate_persistToFile(sink, name, activeFile));
        // The externalized data is read back as UTF-8 text.
        var text = System.Text.Encoding.UTF8.GetString(Mdl.ExpandingDataExternalizer_getData(sink));
        Assert.Contains("ecx:name=Callout", text);
        Assert.Contains("<DetailSymbolExtender", text);
        // A 4096-byte buffer holds the data, while a 10-byte one makes getETDLFile return ERROR.
        byte* data = stackalloc byte[4096];
        fixed (char* chars = "Callout")
        {
            // WString points at the pinned characters, so it is only usable inside this fixed
            // block.
            var name = new WString { chars = chars };
            Assert.Equal(BentleyStatus.SUCCESS, global::Module1.mdlDetailSymbolTemplate_getETDLFile(&name, data, 4096, activeFile));
            Assert.Equal(text, new string((sbyte*)data, 0, text.Length));
            Assert.Equal(BentleyStatus.ERROR, global::Module1.mdlDetailSymbolTemplate_getETDLFile(&name, data, 10, activeFile));
        }
        fixed (char* name = "Unknown")
            Assert.Equal(BentleyStatus.ERROR, global::Module1.mdlDetailSymbolTemplate_persistToFile(sink, name, activeFile));
    }
}
