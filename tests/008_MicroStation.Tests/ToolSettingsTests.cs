/*
 * Checks how a NamedTool's tool settings become native value descriptors. An in-memory class with
 * an integer, a double and a string property is built and one instance of it is filled. Each
 * property goes to SetValueDescr with its settings type, and the descriptor's type tag and data
 * union are then read back. The test also checks the lookups from settings and lock types to
 * property names, including an unknown lock type.
 */
using System.Runtime.InteropServices;
using Bentley.ECObjects.Schema;
using Xunit;
using EC = Bentley.ECObjects.ECObjects;

// Job 3: a NamedTool entry's tool settings handed to the native tool as value descriptors.
public class ToolSettingsTests
{
    [Fact]
    public unsafe void SettingsFillTheValueDescriptorByType()
    {
        var cls = new ECClass("ToolSettings");
        cls.Add(new ECProperty("KeyPoint", EC.IntegerType));
        cls.Add(new ECProperty("Angle", EC.DoubleType));
        cls.Add(new ECProperty("CellLibrary", EC.StringType));
        var settings = cls.CreateInstance();
        settings["KeyPoint"].IntValue = 7;
        settings["Angle"].DoubleValue = 45.5;
        settings["CellLibrary"].StringValue = "doors.cel";

        // One stack descriptor is passed by address, so the test is unsafe; it is reused for all
        // three writes, each overwriting type and data.
        valuedescr value;
        Assert.Equal("KeyPoint", ToolApiSupport.GetPropertyNameFromSettingsType(ToolSettingsType.Snap));
        ToolApiSupport.SetValueDescr(&value, ToolSettingsType.Snap, settings["KeyPoint"]);
        Assert.Equal(3, value.type);
        Assert.Equal(7, value.data.int4);
        ToolApiSupport.SetValueDescr(&value, ToolSettingsType.Angle, settings["Angle"]);
        Assert.Equal(4, value.type);
        Assert.Equal(45.5, value.data.double8);
        Assert.Equal(0, ToolApiSupport.SetValueDescr(&value, ToolSettingsType.CellLibrary, settings["CellLibrary"]));
        // For a string, the data union holds a pointer to UTF-16 text, which is read back with
        // PtrToStringUni.
        Assert.Equal("doors.cel", Marshal.PtrToStringUni(value.data.pointer));
        Assert.Equal("BoreSite", ToolApiSupport.GetPropertyNameFromLockType(LockType.Boresite));
        Assert.Null(ToolApiSupport.GetPropertyNameFromLockType((LockType)999));
    }
}
