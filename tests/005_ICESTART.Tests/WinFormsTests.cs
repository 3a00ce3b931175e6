/*
 * Tests for the MicroStation WinForms helpers in a host that is not MicroStation. The Adapter form
 * stays unattached, and its dialog hook still handles resize and destroy messages. MessageCenter
 * messages and traces reach the session, and Icon loads bitmaps from files or asks the host by
 * name, size and id. A minimal AddIn and an empty ViewAttributesGroupPanel subclass give the tests
 * instances of those abstract bases.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Bentley.MicroStation.Application;
using Bentley.MicroStation.Diagnostics;
using Bentley.MicroStation.InteropServices;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.ViewAttributesDialogInterface;
using HostStandIn;
using Xunit;
using Icon = Bentley.MicroStation.WinForms.Icon;

public class WinFormsTests
{
    class TestAddIn : Bentley.MicroStation.AddIn
    {
        /// <summary>
        /// The base constructor gets a zero handle.
        /// </summary>
        public TestAddIn() : base(IntPtr.Zero) { }
        public override int Run(string[] commandLine) => 0;
    }

    class TestPanel : ViewAttributesGroupPanel { }

    [Fact]
    public void AdapterOutsideMicroStationStaysAPlainForm()
    {
        using (var form = new Adapter { Modal = true })
        {
            var child = new System.Windows.Forms.Button();
            form.Controls.Add(child);
            // Attaching outside MicroStation leaves AttachmentType at None and gives the child
            // control no MicroStation peer.
            form.AttachAsTopLevelForm(new TestAddIn(), true);
            Assert.Equal(AttachmentType.None, form.AttachmentType);
            Assert.Equal(IntPtr.Zero, Utils.GetMicroStationPeerOfForm(child));
            form.DetachFromMicroStation();
        }
    }

    [Fact]
    public unsafe void HostDialogHookMessagesReachTheAdapter()
    {
        using (var form = new Adapter())
        {
            bool destroyed = false;
            form.OnHostDestroyedEvent += (s, e) => destroyed = true;
            // the hook the Adapter hands to MicroStation (mdlNativeWindow_setSecondaryDialogHook)
            var hookProc = (Delegate)typeof(Adapter).GetField("m_hookProc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Action<IntPtr> hook = message => hookProc.DynamicInvoke(message);
            // As the assertions show, {2, 120, 80} sets HostClientSize to 120 by 80, and {4}
            // raises OnHostDestroyedEvent.
            int[] resize = { 2, 120, 80 }, destroy = { 4 };
            // fixed pins the array so the pointer stays valid for the duration of the hook call.
            fixed (int* p = resize) hook(new IntPtr(p));
            Assert.Equal(new Size(120, 80), form.HostClientSize);
            Assert.False(destroyed);
            fixed (int* p = destroy) hook(new IntPtr(p));
            Assert.True(destroyed);
        }
    }

    [Fact]
    public void MessageCenterMessagesReachTheHost()
    {
        // Reset clears earlier messages so the comparison holds only these two.
        Session.Reset();
        MessageCenter.ShowErrorMessage("bad radius", null, false);
        // A message with details is recorded as "brief - details", while the error message without
        // details is recorded as is.
        MessageCenter.ShowInfoMessage("saved", "saved 3 icons", true);
        Assert.Equal(new[] { "bad radius", "saved - saved 3 icons" }, Session.Messages);
    }

    [Fact]
    public void TraceStringNumbersEachTraceAndNamesItsCaller()
    {
        // Session.Out is swapped for a StringWriter and restored in finally so later tests write
        // to the usual output.
        var saved = Session.Out;
        var output = new StringWriter();
        Session.Out = output;
        // TraceNumber is read before tracing because each trace takes the next number: here number
        // and number + 1.
        int number = Utils.TraceNumber;
        try
        {
            Utils.TraceString(new System.Windows.Forms.Button { Name = "OkButton" }, "pressed");
            // With a null control, the first text takes the place of the control's name.
            Utils.TraceString(null, "Hiding", "ContextMenu Tools");
        }
        finally { Session.Out = saved; }
        Assert.Equal($"trace: {number} OkButton pressed\ntrace: {number + 1} Hiding ContextMenu Tools\n", output.ToString());
    }

    [Fact]
    public void TheStandInHostIsNotMicroStation()
    {
        Assert.False(Bentley.MicroStation.InteropServices.Utilities.IsMicroStation);
        Assert.False(Bentley.MicroStation.InteropServices.Utilities.IsMicroStationMainThread);
        Assert.False(ProcessInformation.IsMicroStation);
        Assert.Null(Utils.ComApp);
    }

    [Fact]
    public void IconLoadsFilesAndAsksTheHostForIconsByNameSizeAndId()
    {
        // Icon finds "Probe" by name as a PNG in the icons folder beside the test binaries.
        var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icons");
        Directory.CreateDirectory(folder);
        using (var red = new Bitmap(8, 8))
        {
            using (var graphics = Graphics.FromImage(red)) graphics.Clear(Color.Red);
            red.Save(Path.Combine(folder, "Probe.png"), System.Drawing.Imaging.ImageFormat.Png);
        }
        // The centre pixel being red shows that the file was loaded.
        using (var icon = new Icon("Probe", IconStyle.Color))
            Assert.Equal(Color.Red.ToArgb(), icon.GetBitmap().GetPixel(4, 4).ToArgb());
        var size = new Size(14, 14);
        // Size is passed by ref; the returned bitmap must match the size the call leaves in it.
        using (var icon = new Icon("Probe", IconType.Palette32x32, IconStyle.Standard, ColorIndex.White, ref size))
            Assert.Equal(size, icon.GetBitmap().Size);
        size = new Size(24, 24);
        using (var icon = new Icon(IconType.ElementType, 7, null, IconStyle.Standard, ColorIndex.Black, ColorIndex.White, ref size))
            Assert.Equal(size, icon.GetIcon().Size);
        // An unknown name gives a null bitmap rather than throwing.
        using (var icon = new Icon("NoSuchIcon", IconStyle.Color))
            Assert.Null(icon.GetBitmap());
        using (var icon = new Icon("my.dgn", "Probe", ref size, IcoSourceType.DGNIcon))
            Assert.Equal(size, icon.GetIcon().Size);

        var path = Path.Combine(Path.GetTempPath(), "005_icon_test.bmp");
        new Bitmap(20, 10).Save(path);
        // An icon loaded from a file path gives a bitmap of the file's size but no Icon.
        using (var icon = new Icon(path))
        {
            Assert.Equal(new Size(20, 10), icon.GetBitmap().Size);
            Assert.Null(icon.GetIcon());
        }
        Assert.Equal(32768, IconHelper.ImportImageAsDgnIcon("none", null, IntPtr.Zero));
    }

    [Fact]
    public void ViewAttributesPanelReportsItsMinimumSize()
    {
        // Setting MinimumSize raises MinimumSizeChanged once and keeps the value.
        var panel = new TestPanel();
        int changes = 0;
        panel.MinimumSizeChanged += (s, e) => changes++;
        panel.MinimumSize = new Size(50, 40);
        Assert.Equal(1, changes);
        Assert.Equal(new Size(50, 40), panel.MinimumSize);
        panel.Dispose();
    }
}
