using System;
using System.Linq;
using Bentley;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Templates.Support;
using HostStandIn;
using Xunit;
using Session = HostStandIn.Session;

// Job 6: detailing-symbol styles: the host hands the style extender to the template manager; a style saved in the
// active file is written into every detailing symbol that refers to it.
public class DetailSymbolStyleTests
{
    [Fact]
    public unsafe void ChangedStyleIsWrittenIntoTheSymbolsThatReferToIt()
    {
        NativeTemplateApiTests.LoadFile("element Shape id=5 symbolType=2 0,0 1,0 1,1\nelement Shape id=6 symbolType=2 0,0 1,0 1,1");
        var tree = DetailSymbolExtender.DataTree;

        // The style node is filled with the extender's new-style instances and written, which
        // gives it the ElementID that symbols refer to.
        var style = new ECXDataTreeNode(tree, "Callout", tree.CurrentFile, -1, false);
        foreach (var instance in DetailSymbolExtender.Instance.CreateNewStyleInstanceList())
            style.ECInstanceList.Add(instance);
        Assert.Equal(0, style.WriteToDesignFile(false));
        // Only symbol 5 refers to the style. Symbol 6 must stay untouched.
        Assert.Equal(0, DetailSymbolRefXAttrUtils.Set(IElementRef.For(Session.ActiveModel.Find(5)), style.ElementID));

        Assert.False(DetailSymbolExtender.IsStyleTemplateInUse(new ECXDataTreeNode(tree, "Unused", tree.CurrentFile, -1, false)));
        Assert.True(DetailSymbolExtender.IsStyleTemplateInUse(style));
        // The first update writes the style into the one symbol that refers to it and returns 1. A
        // repeat with no change returns 0.
        Assert.Equal(1, DetailSymbolExtender.UpdateElementsAssociatedWithTemplate(style, null));
        Assert.Contains(Session.ActiveModel.Find(5).Properties.Keys, k => k.StartsWith("style:"));
        Assert.DoesNotContain(Session.ActiveModel.Find(6).Properties.Keys, k => k.StartsWith("style:"));
        Assert.Equal(0, DetailSymbolExtender.UpdateElementsAssociatedWithTemplate(style, null));   // nothing changed since

        DetailSymbolExtender.OpenDetailStylesDialog(null);   // the styles dialog lists the file's styles
        Assert.Contains("Callout", DetailSymbolExtender.Instance.Dialog.m_ImageListBox.Items.Cast<System.Windows.Forms.ListViewItem>().Select(i => i.Text));
        // Closed so the dialog does not outlive the test.
        DetailSymbolExtender.Instance.Dialog.Close();
    }
}
