// Stand-in for MicroStation's icon functions (mdlWindow_iconCreate*, mdlWindow_destroyIcon of ustation.dll). An icon
// comes from the host's icons/ folder (beside the program): a picture NAME.png/.ico/.bmp (by type and id,
// TYPE_ID.png) at the size asked for; else, for a name that icons/names.txt lists and for every type and id, a blank
// placeholder; a name the host does not know gives none (null). The handle is a real icon handle (HICON).
using System;
using System.Drawing;
using System.IO;
using System.Linq;

public static unsafe partial class Mdl
{
    static string IconFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "icons");

    static bool IsKnownIconName(string name)
    {
        var names = Path.Combine(IconFolder, "names.txt");
        return File.Exists(names) && File.ReadAllLines(names).Any(line => string.Equals(line.Trim(), name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A handle of the icon's picture from the icons folder, else a blank placeholder when placeholder is
    /// true, else null. A width or height of 0 keeps the picture's own size (16 for a placeholder).</summary>
    static void* CreateIcon(string name, bool placeholder, int width, int height)
    {
        var file = new[] { ".png", ".ico", ".bmp" }.Select(extension => Path.Combine(IconFolder, name + extension)).FirstOrDefault(File.Exists);
        if (file == null && !placeholder) return null;
        using (var picture = file == null ? null : Image.FromFile(file))
        {
            var size = width > 0 && height > 0 ? new Size(width, height) : picture?.Size ?? new Size(16, 16);
            using (var bitmap = new Bitmap(size.Width, size.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    if (picture != null) graphics.DrawImage(picture, 0, 0, size.Width, size.Height);
                return bitmap.GetHicon().ToPointer();
            }
        }
    }

    public static void* mdlWindow_iconCreateById(int iconType, int iconId, sbyte* taskId, int iconStyle, int fgColorIndex, int bgColorIndex, int width, int height) =>
        CreateIcon(iconType + "_" + iconId, true, width, height);

    /// <summary>A name ending in _WxH (a bitmap of a size) is the icon of the rest of the name at that size.</summary>
    public static void* mdlWindow_iconCreateByName(sbyte* iconName, int iconType, int iconStyle, int bgColorIndex, int width, int height)
    {
        var name = new string(iconName);
        var sized = System.Text.RegularExpressions.Regex.Match(name, @"^(.+)_(\d+)x(\d+)$");
        if (sized.Success && !IsKnownIconName(name))
            return CreateIcon(sized.Groups[1].Value, IsKnownIconName(sized.Groups[1].Value), int.Parse(sized.Groups[2].Value), int.Parse(sized.Groups[3].Value));
        return CreateIcon(name, IsKnownIconName(name), width, height);
    }

    /// <summary>An icon stored in a DGN file or library: the stand-in's design files hold none of their own, so the
    /// host's icon of that name.</summary>
    public static void* mdlWindow_iconCreateFromDgnFile(sbyte* fileName, sbyte* iconName, int iconIndex, int sourceType, int width, int height) =>
        mdlWindow_iconCreateByName(iconName, 0, 0, 0, width, height);

    /// <summary>Destroys an icon: the stand-in's handles live as long as the host.</summary>
    public static void mdlWindow_destroyIcon(void* iconHandle) { }
}
