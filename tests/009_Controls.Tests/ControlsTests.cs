using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.Controls;
using Bentley.UI.Controls.WinForms;
using Bentley.UI.Controls.WinForms.IconPopup;
using HostStandIn;
using Xunit;
using Color = System.Drawing.Color;

public class ControlsTests
{
    // job 1: the colour book strip of the colour picker shows the book's colours top to bottom
    [Fact]
    public void ColorBookStackDrawsTheBookFromTheDesignFile()
    {
        // The book named "Test" is a config entry listing its colours in order as name=r/g/b.
        Session.ActiveFile = DesignFile.Parse("config COLORBOOK_Test = Red=255/0/0;Blue=0/0/255");
        using (var list = new ListBox())
        using (var stack = new ColorBookStack(list) { Size = new Size(21, 42) })
        {
            stack.BookName = "Test";
            var bitmap = stack.CreateBitmap();
            // With two colours, y=1 falls in the first colour's band and y=20 in the second's.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), bitmap.GetPixel(5, 1).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bitmap.GetPixel(5, 20).ToArgb());
        }
    }

    // job 1: the fill colour picker lists an element's gradient keys; a key double-clicked is edited in the key editor
    // (answered OK with a new colour) and OK writes the gradient to the element
    [Fact]
    public void FillColorPickerEditsAGradientKey()
    {
        // Gradient keys are written position:r/g/b and separated by ';'.
        Session.ActiveFile = DesignFile.Parse("element Shape id=7 gradient=0:255/0/0;1:0/0/255 gradientmode=Curved 0,0 6,0 6,6 0,0");
        // The queued answer closes the key editor with OK and the new colour. It is taken only
        // inside Answering.
        Host.Program.GiveAnswer("OK Red=0 Green=200 Blue=50");
        using (Host.Program.Answering())
            Host.Joins.ControlsJoin.Fill("7 key 1");
        Assert.Equal("0:255/0/0;1:0/200/50", Session.ActiveModel.Find(7).Properties["gradient"]);
        // Editing a key leaves the gradient mode as it was.
        Assert.Equal("Curved", Session.ActiveModel.Find(7).Properties["gradientmode"]);
    }

    class ColorUser : IColorControlUser
    {
        public bool Update;
        /// <summary>
        /// The flag passed in is stored and also returned.
        /// </summary>
        public bool Finished(bool update) => Update = update;
    }

    // what the user's click, key or focus change does on a control
    static void Raise(Control control, string handler, EventArgs args) =>
        control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });

    // job 1: ByCell only in a model placed as a cell; a bad index (also one too long for a number) is reported and
    // undone, a good one is taken on OK
    [Fact]
    public void ColorPickerOffersByCellInACellModelAndTakesTheTypedIndex()
    {
        // PLACEASCELL set on Default makes it a model placed as a cell, which is why ByCellButton
        // is shown.
        Session.ActiveFile = DesignFile.Parse("config Default.PLACEASCELL = true\nmodel Default");
        var color = new ElementColor();
        color.SetIndex(3, ModelReference.Active);
        var user = new ColorUser();
        using (var picker = new ColorControl(ModelReference.Active, color, user))
        {
            Assert.Single(picker.Controls.Find("ByCellButton", true));
            var text = picker.Controls.Find("ColorText", true).Single();
            // 999 is refused when focus leaves the text: a message is given and the text reverts
            // to 3.
            text.Text = "999";
            Raise(text, "OnLostFocus", EventArgs.Empty);
            Assert.Equal("3", text.Text);
            Assert.Contains(Session.Messages, m => m.StartsWith("Invalid Color Number"));
            // A number too long for an int takes the same path as 999, with no exception.
            text.Text = "99999999999";
            Raise(text, "OnLostFocus", EventArgs.Empty);
            Assert.Equal("3", text.Text);
            text.Text = "12";
            Raise(text, "OnLostFocus", EventArgs.Empty);
            // Only OK hands the typed index to the user and the selected colour.
            Raise(picker.Controls.Find("OkButton", true).Single(), "OnClick", EventArgs.Empty);
            Assert.True(user.Update);
            Assert.Equal(12, picker.SelectedColor.Index);
        }
        // A file without PLACEASCELL has no cell model, so the ByCell button is absent.
        Session.ActiveFile = DesignFile.Parse("");
        using (var picker = new ColorControl(ModelReference.Active, color, user))
            Assert.Empty(picker.Controls.Find("ByCellButton", true));
    }

    // jobs 1, 2: a picker opens its drop-down; what the user picks there (typed, a list item clicked with the
    // pointer over the drop-down, or chosen with Enter wherever the pointer rests) becomes its value
    [Fact]
    public void PickersTakeWhatIsPickedInTheirDropDown()
    {
        Session.ActiveFile = DesignFile.Parse("");
        var transparency = new TransparencyPickerPopup();
        var weight = new LineWeightPickerPopup();
        using (var form = new Form())
        {
            form.Controls.Add(transparency);
            form.Controls.Add(weight);
            // The form is shown so the pickers have a visible owner. Each drop-down is then found
            // as the last open DropDownFormBase.
            form.Show();
            Assert.NotNull(transparency.ButtonIcon);
            Raise(transparency, "OnClick", EventArgs.Empty);
            var text = Application.OpenForms.OfType<DropDownFormBase>().Last().Controls[0].Controls.OfType<TextBox>().Single();
            // 140 is not taken, so the value stays 0. 35 below is taken.
            text.Text = "140";
            Raise(text, "OnKeyUp", new KeyEventArgs(Keys.Return));
            Assert.Equal(0, transparency.SelectedValue);
            Raise(transparency, "OnClick", EventArgs.Empty);
            text = Application.OpenForms.OfType<DropDownFormBase>().Last().Controls[0].Controls.OfType<TextBox>().Single();
            text.Text = "35";
            Raise(text, "OnKeyUp", new KeyEventArgs(Keys.Return));
            Assert.Equal(35, transparency.SelectedValue);

            Raise(weight, "OnClick", EventArgs.Empty);
            var dropDown = Application.OpenForms.OfType<DropDownFormBase>().Last();
            var list = (ImageListBox)dropDown.Controls[0].Controls[0].Controls[0];
            Assert.DoesNotContain(list.Items.Cast<object>(), i => i.ToString() == "By Cell");
            // The pointer rests over the drop-down, so the click takes the list's selection. Item
            // 7 gives weight 5.
            Cursor.Position = dropDown.PointToScreen(new Point(10, 10));
            list.SelectedIndex = 7;
            Raise(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Equal(5, weight.SelectedValue);

            Raise(weight, "OnClick", EventArgs.Empty);
            dropDown = Application.OpenForms.OfType<DropDownFormBase>().Last();
            list = (ImageListBox)dropDown.Controls[0].Controls[0].Controls[0];
            // The pointer lies outside the drop-down, yet Enter still takes item 9, which gives
            // weight 7.
            Cursor.Position = dropDown.PointToScreen(new Point(dropDown.Width + 20, dropDown.Height + 20));
            list.SelectedIndex = 9;
            // ProcessDialogKey is not public, so it is invoked through reflection.
            typeof(PopupPanel).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dropDown.Controls[0], new object[] { Keys.Return });
            Assert.Equal(7, weight.SelectedValue);
        }

        // a display priority beyond the drop-down's -500..500 slider, typed (focus then leaving the text) or shown
        using (var priority = new DisplayPriorityDropDownPanel())
        {
            var text = priority.Controls.OfType<TextBox>().Single();
            // A value beyond the slider's -500..500 is kept as typed, not clamped.
            text.Text = "1000";
            Raise(text, "OnLostFocus", EventArgs.Empty);
            Assert.Equal(1000, priority.SelectedValue);
            // A value set in code is shown in the text unchanged.
            priority.SelectedValue = -2000;
            Assert.Equal("-2000", text.Text);
        }
    }

    // job 3: the host hosts its dialog in the preview, which draws the element over its range (a circle's: its curve's)
    [Fact]
    public void ElementPreviewHostsTheDialogAndDrawsTheElement()
    {
        // A circle of radius 2.5 at 5,5 has the range 2.5,2.5 to 7.5,7.5. The view therefore
        // starts at 2.5,2.5,0 and spans 5,5,0.
        Session.ActiveFile = DesignFile.Parse("element Circle id=5 radius=2.5 5,5");
        // The messages are cleared so the last message is the dialog's close.
        Session.Messages.Clear();
        Host.Joins.ControlsJoin.Dialog("5");
        Assert.Contains("dialog 'Element Preview' displays element 5 Circle level=Default color=0 weight=0 style=0 radius=2.5 5,5,0 in (0,0)-(240,180), top view from 2.5,2.5,0 over 5,5,0", Session.Messages);
        Assert.Equal("dialog 'Element Preview' closed", Session.Messages.Last());
    }

    // job 4: line weights and styles map to their icon ids; the cache gives the host's icons by name (an unknown name
    // none) and by type and id; an unknown icon list gives no index
    [Fact]
    public void WeightAndStyleIconIds()
    {
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.ByLevel, MSWinFormUtilities.GetIconIdByWeight((int)Weight.WeightByLevel));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.Weight3, MSWinFormUtilities.GetIconIdByWeight(3));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.Weight15, MSWinFormUtilities.GetIconIdByWeight(31));
        Assert.Equal((IconId)MSWinFormUtilities.LevelFixedIconIds.LinestyleByCell, MSWinFormUtilities.GetIconIdByLineStyle((int)LineStyleID.StyleByCell));
        Assert.Equal((IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle2, MSWinFormUtilities.GetIconIdByLineStyle(2));
        var cache = new IconCache();
        // Before any icon list is added, a lookup in an unknown list gives -1.
        Assert.Equal(-1, cache.GetImageIndexByName("Delete", "none"));
        cache.AddIconImageList("host", 16, 16);
        // An unknown name gives -1, and looking up a name again returns the index it got the first
        // time.
        Assert.Equal(new[] { 0, 1, -1, 0 }, new[] { "Delete", "LineStyle", "NoSuch", "Delete" }.Select(n => cache.GetImageIndexByName(n, "host")));
        Assert.Equal(2, cache.GetImageIndexByIdAndOwner(7, (int)IconType.ElementType, null, "host"));
    }
}
