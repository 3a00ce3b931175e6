// Stand-in for the host's tool subsystem output (toolsubs.dll toolSubsystem_printf), which 005's Utils.TraceString
// and TraceResult reach: the host prints the (already formatted) trace text as it is given. Also MicroStation's
// import of images as a DGN icon of a file (mdlWindow_iconImportToDgnFile): a DGN icon is a model named after it,
// holding one "IconImage" element per image (its size and RGBA pixels, base64).
using System;
using System.Linq;
using Bentley;
using HostStandIn;

public static unsafe partial class Mdl
{
    /// <summary>Prints the text; returns the number of characters printed.</summary>
    public static int toolSubsystem_printf(string format)
    {
        Session.Out.Write("trace: " + format);
        return format.Length;
    }

    /// <summary>Stores the square RGBA images (sizes[i] pixels a side, one after the other) as the file's icon NAME;
    /// the icon's index (its model's), or 32768 without a file, a name or an image, or when the name is taken.</summary>
    public static int mdlWindow_iconImportToDgnFile(void* dgnFilePtr, sbyte* name, byte* rgbaImages, int* sizes, int imageCount)
    {
        var file = DgnFile.FileOf((DgnFile*)dgnFilePtr);
        var iconName = name == null ? null : new string(name);
        if (file == null || string.IsNullOrEmpty(iconName) || imageCount < 1 || file.Models.Any(m => string.Equals(m.Name, iconName, StringComparison.OrdinalIgnoreCase)))
            return 32768;
        var icon = file.AddModel(iconName);
        for (int i = 0, offset = 0; i < imageCount; offset += sizes[i] * sizes[i] * 4, i++)
        {
            var pixels = new byte[sizes[i] * sizes[i] * 4];
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)(rgbaImages + offset), pixels, 0, pixels.Length);
            icon.Add(new ElementRecord { Type = "IconImage", Properties = { ["size"] = sizes[i].ToString(), ["rgba"] = Convert.ToBase64String(pixels) } });
        }
        return file.Models.IndexOf(icon);
    }
}
