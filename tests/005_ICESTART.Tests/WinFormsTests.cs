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
            int[] resize = { 2, 120, 80 }, destroy = { 4 };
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
        Session.Reset();
        var saved = Session.Out;
        var output = new StringWriter();
        Session.Out = output;
        try
        {
            MessageCenter.ShowErrorMessage("bad radius", null, false);
            MessageCenter.ShowInfoMessage("saved", "saved 3 icons", true);
            MessageCenter.ShowDebugMessage("same", "same", false);
        }
        finally { Session.Out = saved; }
        Assert.Equal(new[] { "Error: bad radius", "Information: saved (saved 3 icons)", "DebugPrint: same" }, Session.Messages);
        Assert.Contains("alert: saved", output.ToString());
        Assert.DoesNotContain("alert: bad radius", output.ToString());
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
    public void IconLoadsFilesAndAsksMicroStationForNamedIcons()
    {
        var path = Path.Combine(Path.GetTempPath(), "005_icon_test.bmp");
        new Bitmap(20, 10).Save(path);
        using (var icon = new Icon(path))
        {
            Assert.Equal(new Size(20, 10), icon.GetBitmap().Size);
            Assert.Null(icon.GetIcon());
        }
        Assert.Equal(32768, IconHelper.ImportImageAsDgnIcon("none", null, IntPtr.Zero));
        Assert.Throws<DllNotFoundException>(() => new Icon("Delete", IconStyle.Color));
    }

    [Fact]
    public void ViewAttributesPanelReportsItsMinimumSize()
    {
        var panel = new TestPanel();
        int changes = 0;
        panel.MinimumSizeChanged += (s, e) => changes++;
        panel.MinimumSize = new Size(50, 40);
        Assert.Equal(1, changes);
        Assert.Equal(new Size(50, 40), panel.MinimumSize);
        panel.Dispose();
    }
}
