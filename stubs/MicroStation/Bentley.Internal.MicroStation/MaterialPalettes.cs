// Stand-in for the host's material palettes (MicroStation rendering materials). The palettes are the design file's
// config variables MATERIALPALETTE_<palette> = "material;material;..."; palettes whose names start with '_' are
// internal. Each material is handed out as the host does, as a native material record: at offset 4 the material
// name, at offset 34 the palette name (zero-terminated, single-byte). Previews are blank placeholders.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class MaterialPalettes
    {
        const string Prefix = "MATERIALPALETTE_";
        const int NameOffset = 4, PaletteOffset = 34, RecordSize = 34 + 256;
        static readonly Dictionary<string, IntPtr> records = new Dictionary<string, IntPtr>();

        /// <summary>The palette names, in order; internal palettes only if asked for.</summary>
        public static IList<string> GetPaletteNames(bool includeInternal) =>
            HostStandIn.Session.ActiveFile.ConfigVariables.Keys.Where(k => k.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(Prefix.Length)).Where(n => includeInternal || !n.StartsWith("_"))
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

        /// <summary>The material names of a palette (empty for an unknown palette).</summary>
        public static IList<string> GetMaterialNames(string palette) =>
            palette != null && HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(Prefix + palette, out var text)
                ? text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()).ToList()
                : new List<string>();

        /// <summary>The native record of a material of a palette; the host keeps it alive.</summary>
        public static IntPtr GetMaterialRecord(string palette, string material)
        {
            var key = palette + "\n" + material;
            if (records.TryGetValue(key, out var record)) return record;
            record = Marshal.AllocHGlobal(RecordSize);
            var bytes = new byte[RecordSize];
            Encoding.Default.GetBytes(material, 0, System.Math.Min(material.Length, PaletteOffset - NameOffset - 1), bytes, NameOffset);
            Encoding.Default.GetBytes(palette, 0, System.Math.Min(palette.Length, RecordSize - PaletteOffset - 1), bytes, PaletteOffset);
            Marshal.Copy(bytes, 0, record, RecordSize);
            return records[key] = record;
        }

        /// <summary>A preview image of a material: a blank placeholder of the size asked for.</summary>
        public static Bitmap GetPreview(string palette, string material, Size size) => new Bitmap(size.Width, size.Height);
    }
}
