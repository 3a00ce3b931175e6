/*
 * Checks the properties the manager gives for objects that are not elements: the active model, an
 * item of the Models dialog and a reference attachment. Their values live in config variables of
 * the active design file. These are named after the model, such as Default.TYPE and
 * Default.SHEET.NUMBER, or after the attachment, as REF.site.*. Each test therefore seeds them
 * through Load and reads edits back from ConfigVariables.
 */
using System.Linq;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation;
using Bentley.Properties;
using HostStandIn;
using Xunit;

// The object enabler of models and reference attachments, as the host asks the manager for an object's properties.
[Collection("host")]
public class ModelEnablerTests
{
    [Fact]
    public void ModelPropertiesWriteTheModelAndShowItsSheet()
    {
        PropertyManagerTests.Load("config Default.TYPE = Sheet\nconfig Default.SHEET.NUMBER = 7\n");
        // The returned list holds a SheetModelProperties instance for this sheet model beside the
        // general one; its SheetNumber comes from Default.SHEET.NUMBER.
        var list = PropertyManager.Instance.GetObjectProperties(ModelReference.Active);
        var general = list.First(i => i.ClassDefinition.Name == "GeneralModelProperties");
        Assert.Equal("Default", general["Name"].StringValue);
        // Writing Description goes straight to the Default.DESCRIPTION config variable.
        general["Description"].StringValue = "Plan";
        Assert.Equal("Plan", Session.ActiveFile.ConfigVariables["Default.DESCRIPTION"]);
        Assert.Equal(7, list.First(i => i.ClassDefinition.Name == "SheetModelProperties")["SheetNumber"].IntValue);
    }

    // A model as an item of the Models dialog ("host pmgr modelitem NAME").
    [Fact]
    public void AModelItemShowsItsModel()
    {
        PropertyManagerTests.Load("config Default.TYPE = Sheet\nconfig Default.DESCRIPTION = Plan\n");
        var item = PropertyManager.Instance.GetObjectProperties(new ModelItem(Session.ActiveModel)).First(i => i.ClassDefinition.Name == "GeneralModelItemProperties");
        Assert.Equal("Default", item["Name"].StringValue);
        // DisplayText turns the stored Type value into the text Sheet.
        Assert.Equal("Sheet", Bentley.MicroStation.WinForms.ECPropertyPane.ElementPropertyPane.DisplayText(item["Type"]));
        Assert.Equal("Plan", item["Description"].StringValue);
    }

    [Fact]
    public void ReferenceAttachmentSettingsAreWrittenUnlessTheMasterIsReadOnly()
    {
        PropertyManagerTests.Load("config REF.site.ROTATION = 30\n");
        var attachment = new ReferenceAttachment(Session.ActiveModel, "site");
        var props = PropertyManager.Instance.GetObjectProperties(attachment).First(i => i.ClassDefinition.Name == "AttachmentModelProperties");
        // RotationAngle is held in radians, so the config value 30 reads back as 30 only after
        // multiplying by 180/π.
        Assert.Equal(30.0, props["RotationAngle"].DoubleValue * 180.0 / System.Math.PI, 6);
        props["Display"].NativeValue = false;
        // Display is written as the text "False".
        Assert.Equal("False", Session.ActiveFile.ConfigVariables["REF.site.DISPLAY"]);
        // READONLY is set after the instance was fetched and still makes Display read-only, so the
        // state is read at query time.
        Session.ActiveFile.ConfigVariables["READONLY"] = "true";
        Assert.True(props["Display"].IsReadOnly);
    }
}
