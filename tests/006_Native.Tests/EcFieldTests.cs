/*
 * Tests for ECField evaluation and editing. They cover element property fields, file save dates
 * under metadata evaluation, print set and definition fields, link and placeholder fields, the
 * property editor with DWG filtering, persistence, AutoCAD field conversion and MemoryBlock round
 * trips. TestEnabler supplies the properties: an Element class with Level and Note read from an
 * element, and a PrintSurrogate class with Name. ElementField resets the session, parses a design
 * and registers the enabler once per process through a static flag. It returns a field on a
 * Test::Element property bound to element 7, so each test gets a fresh design but the same
 * registered enablers.
 */
using System;
using System.IO;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.General;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Fields;
using Bentley.MicroStation;
using Bentley.Properties;
using HostStandIn;
using ObneVik;
using Xunit;

// Element properties for the fields: class "Element" with Level (AutoCAD "Layer"), Note (no AutoCAD name); the print
// surrogates' Name. They stand for the property enablers MicroStation registers with the property manager.
class TestEnabler : IElementPropertyEnabler, IObjectPropertyEnabler
{
    /// <summary>
    /// Both classes are shared statics; the static constructor adds their properties once and gives
    /// Level the AutoCAD name Layer, which Note lacks.
    /// </summary>
    static readonly ECClass elementClass = new ECClass("Element"), printClass = new ECClass("PrintSurrogate");

    static TestEnabler()
    {
        var level = new ECProperty("Level", ECObjects.StringType);
        elementClass.Add(level);
        elementClass.Add(new ECProperty("Note", ECObjects.StringType));
        ECPropertyPane.SetDWGPropertyName(level, "Layer");
        printClass.Add(new ECProperty("Name", ECObjects.StringType));
    }

    public string Name { get; set; } = "Test";
    public string DisplayLabel { get; set; }
    public IECSchema Schema => null;

    /// <summary>
    /// Ignores the mask and always adds one Element instance. Level comes from the element record,
    /// and Note is built from the element id, e.g. "note 7".
    /// </summary>
    public PropertyStatus GetProperties(ECInstanceList list, Element element, ECPropertyPane.PropertyCategory mask)
    {
        var instance = elementClass.CreateInstance();
        instance["Level"].StringValue = element.Record.Level;
        instance["Note"].StringValue = "note " + element.ElementID;
        list.Add(instance);
        return PropertyStatus.Success;
    }

    /// <summary>
    /// Only PrintSurrogate sources have properties. Name comes from the surrogate's Name entry,
    /// else it is the kind plus " (empty)", e.g. "PrintSet (empty)".
    /// </summary>
    public PropertyStatus GetProperties(ECInstanceList list, object source)
    {
        if (!(source is PrintSurrogate surrogate)) return PropertyStatus.NoProperties;
        var instance = printClass.CreateInstance();
        instance["Name"].StringValue = surrogate.Properties.TryGetValue("Name", out var name) ? name : surrogate.Kind + " (empty)";
        list.Add(instance);
        return PropertyStatus.Success;
    }

    public IECInstance GetInstance(string className, Element element) => null;
    public IECPropertyValue GetPropertyValue(string className, string accessString, Element element) => null;
    public object EvaluateProperty(string className, string accessString, Element element) => null;
    public IECInstance GetInstance(string className, object source) => null;
    public IECPropertyValue GetPropertyValue(string className, string accessString, object source) => null;
    public object EvaluateProperty(string className, string accessString, object source) => null;
}

public class EcFieldTests
{
    /// <summary>
    /// Enablers stay registered with the property manager across tests, so registration happens
    /// only once.
    /// </summary>
    static bool registered;

    static ECField ElementField(string evaluator, string access, string design = "element Line id=7 level=Walls 0,0,0 10,0,0", string target = null)
    {
        Session.Reset();
        Session.ActiveFile = DesignFile.Parse(design);
        if (!registered)
        {
            var enabler = new TestEnabler();
            PropertyManager.Instance.AddElementPropertyEnabler(enabler);
            PropertyManager.Instance.AddObjectPropertyEnabler(enabler);
            new Bentley.Properties.GenericFileObject.GenericFilePropertyEnabler();
            registered = true;
        }
        // The access string is "Test::Element::" plus the property name. The target goes to the
        // dependent element; the link test uses "b" to pick link b.
        var field = ECFieldManager.Instance.CreateField(evaluator, "Test::Element::" + access, null, IntPtr.Zero);
        field.AddDependentElement(new ECFieldElement(field, ModelReference.Active.FindElementByID(7), target));
        return field;
    }

    [Fact]
    public void ElementFieldShowsThePropertyOfItsElement()
    {
        var field = ElementField("ElemProp", "Level");
        Assert.Equal("Walls", field.GetValueDisplayString(EvaluationReason.Unconditional));
        // An unknown evaluator gives no field, and an unknown property gives a null display
        // string.
        Assert.Null(ECFieldManager.Instance.CreateField("NoSuchEvaluator", "Test::Element::Level", null, IntPtr.Zero));
        Assert.Null(ElementField("ElemProp", "NoSuchProperty").GetValueDisplayString(EvaluationReason.Unconditional));
    }

    [Fact]
    public void FileSaveDateIsNotShownInMetadataEvaluation()
    {
        var field = ElementField("ElemProp", "Level");
        // Switching the field to DgnFileProperties SaveDate makes full metadata evaluation show
        // "####" instead of a date.
        field.SetData("Class", "DgnFileProperties");
        field.SetData("Access", "SaveDate");
        Assert.Equal("####", field.GetValueDisplayString(EvaluationReason.FullMetadataEvaluation));
    }

    [Fact]
    public void PrintFieldsTakeThePrintingSurrogateElseThePrintDialogsDefinitionElseAnEmptyOne()
    {
        var setField = ElementField("ECPrintSetProp", "Name");
        setField.SetData("Class", "PrintSurrogate");
        var surrogate = new PrintSurrogate("PrintSet");
        surrogate.Properties["Name"] = "Sheets";
        // While a print set surrogate is active, the field reads its Name; after it is cleared,
        // the field falls back to an empty PrintSet surrogate.
        MicroStationManaged.ActivePrintSetSurrogate = surrogate;
        try
        {
            Assert.Equal("Sheets", setField.GetValueDisplayString(EvaluationReason.Unconditional));
        }
        finally { MicroStationManaged.ActivePrintSetSurrogate = null; }
        Assert.Equal("PrintSet (empty)", setField.GetValueDisplayString(EvaluationReason.Unconditional));

        // With two models in tower.dgn, the print dialog's set gives a definition count of 2 and a
        // definition named "tower-Plan".
        Session.ActiveFile = DesignFile.Parse("model Plan\nmodel Sheet", "/data/tower.dgn");
        Bentley.MicroStation.Print.PrintManagerProxy.GetPrintDialogPrintSet();
        try
        {
            var count = ECFieldManager.Instance.CreateField("ECPrintSetProp", "PrintOrganizer::PrintSet::PrintDefCount", null, IntPtr.Zero);
            Assert.Equal("2", count.GetValueDisplayString(EvaluationReason.Unconditional));
            var name = ECFieldManager.Instance.CreateField("ECPrintDefProp", "PrintOrganizer::PrintDefinition::Name", null, IntPtr.Zero);
            Assert.Equal("tower-Plan", name.GetValueDisplayString(EvaluationReason.Unconditional));
        }
        finally { MicroStationManaged.ActivePrintDefinition = null; }

        // With no active definition, the definition handler's target is a new surrogate of kind
        // PrintDefinition.
        var definition = (ECPrintDefinitionPropertiesHandler)ECFieldManager.Instance.GetFieldHandler("ECPrintDefProp");
        Assert.Equal("PrintDefinition", ((PrintSurrogate)definition.GetTarget(setField, EvaluationReason.Unconditional)).Kind);
    }

    [Fact]
    public void LinkFieldsFindTheirLinkTarget()
    {
        var first = Path.GetTempFileName();
        var second = Path.GetTempFileName();
        // The element links a and b point at the two temp files, and target "b" makes the field
        // read the second file's name.
        var field = ElementField("LinkProp", "Level", $"element Line id=7 link.a={first}|File|k1 link.b={second}|File|k2", "b");
        field.SetData("Enabler", "GenericFilePropertyEnabler");
        field.SetData("Class", "GenericFileProperties");
        field.SetData("Access", "FileName");
        Assert.Equal(second, field.GetValueDisplayString(EvaluationReason.Unconditional));

        var handler = (LinkPropertiesHandler)ECFieldManager.Instance.GetFieldHandler("LinkProp");
        // ViewIndexLinkKey selects the link with that key: k1 gives the first file, and the
        // unknown k3 gives no target.
        field.SetData("ViewIndexLinkKey", "k1");
        Assert.Equal(first, ((FileSummaryInformation)handler.GetTarget(field, EvaluationReason.Unconditional)).FileName);
        field.SetData("ViewIndexLinkKey", "k3");
        Assert.Null(handler.GetTarget(field, EvaluationReason.Unconditional));

        // A placeholder link field takes its link from the field data and records the file as
        // DemoTargetLinkAncestorKey.
        var placeholder = ElementField("PlaceHolderLinkProp", "Level", "element Line id=7");
        var link = new Bentley.DesignLinks.FileLink("c", first, "File", null);
        placeholder.SetData("PlaceHolderLinkObject", link);
        Assert.Equal(first, ((FileSummaryInformation)ECFieldManager.Instance.GetFieldEvaluator(placeholder).GetTarget(placeholder, EvaluationReason.Unconditional)).FileName);
        Assert.Equal(first, placeholder.GetData("DemoTargetLinkAncestorKey"));
    }

    [Fact]
    public void PlaceholderCellFieldsTakeTheCellHandedIn()
    {
        foreach (var evaluator in new[] { "PlaceHolderCellProp", "PlaceholderDgnSignatureCellProp" })
        {
            // Until a cell is handed in, the field reads element 7's level, Walls; once the cell
            // object is set in the field data, it reads the cell's level, Title.
            var field = ElementField(evaluator, "Level", "element Line id=7 level=Walls\nelement Cell id=8 level=Title");
            Assert.True(ECFieldManager.Instance.GetFieldHandler(evaluator).IsPlaceHolderType);
            Assert.Equal("Walls", field.GetValueDisplayString(EvaluationReason.Unconditional));
            field.SetData(evaluator == "PlaceHolderCellProp" ? "PlaceHolderCellObject" : "PlaceholderDgnSignatureCellObject", ModelReference.Active.FindElementByID(8));
            Assert.Equal("Title", field.GetValueDisplayString(EvaluationReason.Unconditional));
        }
    }

    [Fact]
    public void EditorPicksTheFieldPropertyAndHidesNonDwgPropertiesInDwgMode()
    {
        var field = ElementField("ElemProp", "Level");
        var handler = (ECPropertyFieldHandler)ECFieldManager.Instance.GetFieldHandler("ElemProp");
        using (var form = new ECFieldForm())
        {
            // The handler is driven through one edit session; the field being edited keeps the
            // Level access and value.
            Assert.Equal(0, handler.PreEdit(field));
            var control = (ECPropertyFieldControl)handler.CreateEditorControl(null, form, field);
            form.Controls.Add(control);
            Assert.Equal(0, handler.Activating(field));
            var edited = handler.GetCurrentEditorField();
            Assert.Equal("Level", edited.GetData("Access"));
            Assert.Equal("Walls", edited.GetValueDisplayString(EvaluationReason.Unknown));
            handler.OnClosingEditor();
            handler.PostEdit(field, true);

            var instances = handler.GetInstanceList(ModelReference.Active.FindElementByID(7));
            Assert.Equal(PresentationFilterReturnValue.NoOpinion, control.FilterProperty(null, null, null, null, null, instances[0]["Note"], null));
            // In DWG work mode, Note, which has no AutoCAD name, is hidden, while Level, mapped to
            // Layer, stays.
            Session.ActiveFile.ConfigVariables["_USTN_WORKMODE"] = "DWG";
            Assert.Equal(PresentationFilterReturnValue.Hide, control.FilterProperty(null, null, null, null, null, instances[0]["Note"], null));
            Assert.Equal(PresentationFilterReturnValue.NoOpinion, control.FilterProperty(null, null, null, null, null, instances[0]["Level"], null));
        }
    }

    [Fact]
    public void SavedFieldReadsBackWithItsPropertyAndElement()
    {
        var field = ElementField("ElemProp", "Level");
        // A non-ASCII note checks that strings survive the persistent format.
        field.SetData("Note", "kept ü");
        byte[] saved = field.SaveToPersistentFormat();
        // The bytes are pinned so the address given to LoadFromPersistentFormat stays valid, and
        // the handle is freed in finally.
        var pinned = System.Runtime.InteropServices.GCHandle.Alloc(saved, System.Runtime.InteropServices.GCHandleType.Pinned);
        try
        {
            var read = ECFieldManager.Instance.LoadFromPersistentFormat(pinned.AddrOfPinnedObject(), saved.Length, IntPtr.Zero);
            Assert.Equal("ElemProp", read.EvaluatorID);
            Assert.Equal("kept ü", read.GetData("Note"));
            Assert.Equal(7, read.GetDependentElement(0).ElementID);
            Assert.Equal("Walls", read.GetValueDisplayString(EvaluationReason.Unconditional));
        }
        finally { pinned.Free(); }
    }

    [Fact]
    public void FieldsConvertToAndFromAutoCadFields()
    {
        var field = ElementField("ElemProp", "Level");
        var handler = (IDWGFieldConverter)ECFieldManager.Instance.GetFieldHandler("ElemProp");
        // ConvertToDWG maps Level to AcObjProp with access Layer and returns 0; Note, with no
        // AutoCAD name, gives a nonzero result.
        Assert.Equal(0, handler.ConvertToDWG(field));
        Assert.Equal("AcObjProp", field.GetData("AC_Evaluator"));
        Assert.Equal("Layer", field.GetData("AC_Access"));
        Assert.NotEqual(0, handler.ConvertToDWG(ElementField("ElemProp", "Note")));

        var fromDwg = ElementField("ElemProp", "Note");
        // A versioned AcObjProp evaluator is accepted and Object.Layer maps back to Level; another
        // evaluator or an unmapped property gives a nonzero result.
        Assert.Equal(0, handler.ConvertFromDWG(fromDwg, "AcObjProp.16.2", "Object.Layer"));
        Assert.Equal("Level", fromDwg.GetData("Access"));
        Assert.Equal("Walls", fromDwg.GetValueDisplayString(EvaluationReason.Unconditional));
        Assert.NotEqual(0, handler.ConvertFromDWG(fromDwg, "AcVar", "Object.Layer"));
        Assert.NotEqual(0, handler.ConvertFromDWG(fromDwg, "AcObjProp", "Object.Linetype"));
    }

    [Fact]
    public void MemoryBlockReadsBackWhatItWrote()
    {
        // Values are written one after another, then Offset is reset to 0 so they are read back in
        // the same order.
        var block = new MemoryBlock(10, 10);
        block.WriteInt32Array(new[] { -1, 70000 });
        block.WriteInt64Array(new[] { long.MinValue, 5L });
        block.WriteDoubleArray(new[] { -2.5 });
        block.WriteString("plain");
        block.WriteString("wide \u0416");
        // A null string reads back as an empty string.
        block.WriteString(null);
        block.Offset = 0;
        Assert.Equal(new[] { -1, 70000 }, block.ReadInt32Array());
        Assert.Equal(new[] { long.MinValue, 5L }, block.ReadInt64Array());
        Assert.Equal(new[] { -2.5 }, block.ReadDoubleArray());
        Assert.Equal("plain", block.ReadString());
        Assert.Equal("wide \u0416", block.ReadString());
        Assert.Equal("", block.ReadString());
        // Reading past the last written value throws ApplicationException.
        Assert.Throws<ApplicationException>(() => block.ReadByte());
    }
}
