/*
 * These tests drive the tool helper classes through pointers to native-style event structs and
 * check the events they raise and the values those events carry. One test marshals the undo
 * delegate to a function pointer and calls it back. The rest run CommandToolsJoin host commands
 * with Session.Out captured and check the printed trace.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley.MicroStation.Tools;
using Bentley.Ustn;
using Bentley.Ustn.Events;
using Host.Joins;
using HostStandIn;
using Xunit;

/// <summary>
/// Unsafe is needed to pass the addresses of local event structs to the tool methods.
/// </summary>
public unsafe class ToolTests
{
    /// <summary>
    /// x, y, z set the model point, sx and sy the screen point, and view the viewport pointer.
    /// </summary>
    static MstnButtonEvent Event(double x, double y, double z, int sx, int sy, IntPtr view) =>
        new MstnButtonEvent { point = new Bentley.Ustn._dPoint3d { x = x, y = y, z = z }, viewPoint = new Bentley.Ustn._dPoint3d { x = sx, y = sy }, viewport = view };

    [Fact]
    public void PlacementToolRaisesButtonKeyAndWheelEvents()
    {
        var tool = new PrimitiveToolHelper();
        ButtonEventArgs data = null, wheel = null;
        KeyEventArgs key = null;
        tool.DataButtonEvent += (s, e) => data = e;
        tool.MouseWheelEvent += (s, e) => wheel = e;
        tool.ModifierKeyTransitionEvent += (s, e) => key = e;

        var ev = Event(1.5, 2, 3, 40, 50, (IntPtr)77);
        // OnDataButton reports the event as handled.
        Assert.True(tool.OnDataButton(&ev));
        var wheelEvent = new MstnMouseWheelEvent { buttonEvent = Event(4, 5, 6, 0, 0, IntPtr.Zero) };
        tool.OnMouseWheel(&wheelEvent);
        tool.OnModifierKeyTransition(true, 2);

        Assert.Equal(1.5, data.Point.X);
        Assert.Equal(3, data.Point.Z);
        Assert.Equal(new System.Drawing.Point(40, 50), data.ScreenPoint);
        // The viewport handed in is reached through the args' Viewport pointer, so its _tag0
        // equals 77.
        Assert.Equal((IntPtr)77, data.Viewport->_tag0);
        Assert.Equal(5, wheel.Point.Y);
        Assert.True(key.WentDown);
        Assert.Equal(2, key.Key);
        data.Dispose();
    }

    [Fact]
    public void ModifyToolRaisesDynamicsDecorateAndRestart()
    {
        var tool = new ElementSetToolHelper();
        ButtonEventArgs dynamics = null;
        IntPtr decorated = IntPtr.Zero;
        bool restarted = false, undone = false;
        tool.ComplexDynamicsEvent += (s, e) => dynamics = e;
        tool.DecorateScreenEvent += (s, e) => decorated = e.Viewport->_tag0; // the args are released after the event
        tool.RestartCommandEvent += (s, e) => restarted = true;
        tool.UndoCommandEvent += (s, e) => undone = true;

        var ev = Event(7, 8, 9, 1, 2, IntPtr.Zero);
        tool.OnComplexDynamics(&ev);
        var view = new Viewport();
        tool.OnDecorateScreen(&view);
        tool.OnRestartCommand();
        tool.OnUndoAction();

        Assert.Equal(8, dynamics.Point.Y);
        // The value read inside the handler equals the address of the local view struct passed in.
        Assert.Equal((IntPtr)(&view), decorated);
        Assert.True(restarted);
        Assert.True(undone);
    }

    [Fact]
    public void UndoCallbackMarshalsAsFunctionPointer()
    {
        int calls = 0;
        // StructureToPtr writes the delegate field as a native function pointer, which the test
        // reads back and calls.
        var helper = new Bentley.MicroStation.Tools.Marshal.CommandUndoDelegateUnsafeMarshalHelper { m_delegate = () => calls++ };
        var memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(IntPtr.Size);
        try
        {
            System.Runtime.InteropServices.Marshal.StructureToPtr(helper, memory, false);
            var pointer = System.Runtime.InteropServices.Marshal.ReadIntPtr(memory);
            Assert.NotEqual(IntPtr.Zero, pointer);
            // Calling through the pointer runs the lambda, so calls becomes 1.
            System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer<CommandUndoDelegateUnsafe>(pointer)();
            Assert.Equal(1, calls);
            // Keeps the delegate reachable until after the native call. A collected delegate would
            // leave the pointer invalid.
            GC.KeepAlive(helper.m_delegate);
        }
        finally { System.Runtime.InteropServices.Marshal.FreeHGlobal(memory); }
    }

    /// <summary>
    /// Session.Out is replaced and not restored. Each test calls this before the commands whose
    /// output it checks.
    /// </summary>
    static StringWriter Output()
    {
        var output = new StringWriter();
        Session.Out = output;
        return output;
    }

    [Fact]
    public void HostDragNoMotionStoppedAndDecorateReachTheToolWithTheirViews()
    {
        var output = Output();
        CommandToolsJoin.Place("");
        // A missing z reads as 0, a missing screen point as 0,0, and a missing view as view 1, as
        // the Stopped line shows.
        CommandToolsJoin.NoMotion("1,2 view=2");
        CommandToolsJoin.Stopped("3,4,5 30,40");
        CommandToolsJoin.Drag("0,0 view=3 to 5,6 view=3");
        CommandToolsJoin.Decorate("4");
        Assert.Contains("no motion at 1,2,0 screen 0,0 view 2", output.ToString());
        Assert.Contains("motion stopped at 3,4,5 screen 30,40 view 1", output.ToString());
        Assert.Contains("start drag at 0,0,0 screen 0,0 view 3", output.ToString());
        Assert.Contains("end drag at 5,6,0 screen 0,0 view 3", output.ToString());
        Assert.Contains("decorate view 4", output.ToString());
    }

    [Fact]
    public void HostButtonEventsCarryQualifierKeys()
    {
        var output = Output();
        CommandToolsJoin.Place("");
        CommandToolsJoin.Data("1,2 shift alt");
        // Qualifier keys are printed after the view, in the order given.
        Assert.Contains("data button at 1,2,0 screen 0,0 view 1 shift alt" + Environment.NewLine, output.ToString());
    }

    [Fact]
    public void LocateDragAndFenceRunTheModifyCycle()
    {
        Session.ActiveFile = DesignFile.Parse("element Line 0,0 10,0\nelement Circle radius=1 5,5\n");
        var output = Output();
        CommandToolsJoin.Modify("");
        // Element 1 is located. Element 9 does not exist, so the model reports it missing.
        CommandToolsJoin.Locate("1 9");
        CommandToolsJoin.Drag("4,4 to 6,6");
        CommandToolsJoin.Fence("-1,-1 to 11,1");
        Assert.Contains("no element 9 in model Default", output.ToString());
        Assert.Contains("OnElementModify element 2 -> 0", output.ToString());
        // The helper keeps originals: each element modified is added as a copy.
        Assert.Equal(new[] { "Line", "Circle", "Line", "Circle", "Line", "Line" }, Session.ActiveModel.Elements.Select(e => e.Type));
    }

    [Fact]
    public void ExitReleasesThePlacementToolThroughTheHost()
    {
        var output = Output();
        CommandToolsJoin.Place("");
        CommandToolsJoin.Exit("");
        // The first Exit releases the placement tool through the host. The second finds no active
        // tool.
        CommandToolsJoin.Exit("");
        Assert.Contains("message: host dropped the state 6 function", output.ToString());
        Assert.EndsWith("host dropped tool PrimitiveToolHelper" + Environment.NewLine + "no active tool" + Environment.NewLine, output.ToString());
    }
}
