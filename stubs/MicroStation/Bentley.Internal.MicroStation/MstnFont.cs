// Stand-in for Bentley.Internal.MicroStation.MstnFont (MicroStation host API): a font of the font table.
namespace Bentley.Internal.MicroStation
{
    public class MstnFont
    {
        public MstnFont(uint number, string name, MstnFontType type, bool isBigFont = false)
        {
            Number = number;
            Name = name;
            FontType = type;
            IsBigFont = isBigFont;
        }

        public MstnFontType FontType { get; }

        /// <summary>The font's kind (hides object.GetType, as the host's class does).</summary>
        public new MstnFontType GetType() => FontType;

        /// <summary>A handle unique to the font.</summary>
        public uint GetFontPtr() => (IsBigFont ? 0x10000u : 0u) + Number + 1;

        /// <summary>The font's number in the file's font table (the stand-in's table is the file's).</summary>
        public uint FindNumberInFile(System.IntPtr dgnFile, bool addIfMissing) => Number;

        /// <summary>Whether the font's files are on this machine: the stand-in's fonts are.</summary>
        public bool IsPresent() => FontType != MstnFontType.NoFont;

        public bool IsHidden() => false;

        public uint Number { get; }
        public string Name { get; }
        public bool IsBigFont { get; }
        public string GetName() => Name;
        public override string ToString() => Name;
    }
}
