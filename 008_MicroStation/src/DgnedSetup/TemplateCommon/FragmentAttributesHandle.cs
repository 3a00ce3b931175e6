using System;
using Bentley.Internal.MicroStation.Elements;
using HostStandIn;

namespace Bentley.MicroStation.Templates.Support
{
    // The header of a customize-data fragment held by an application element: the element holds the fragment of
    // application appinfoTag with tag extractTag when its "ecx:major"/"ecx:minor" name them; the fragment gives the
    // node's name ("ecx:name"), sort order ("ecx:sort") and whether it is a group ("ecx:group").
    public partial class FragmentAttributes
    {
        /// <summary>0 when the element holds the fragment (name, sort order and group flag returned), else 1.</summary>
        public static int ExtractFromHandle(ref string name, ref int sortOrder, ref bool isGroup, ushort appinfoTag, ushort extractTag, Element element)
        {
            ElementRecord record = null == element ? null : element.Record;
            if (null == record ||
                !record.Properties.TryGetValue("ecx:major", out string major) || major != appinfoTag.ToString() ||
                !record.Properties.TryGetValue("ecx:minor", out string minor) || minor != extractTag.ToString())
                return 1;
            record.Properties.TryGetValue("ecx:name", out name);
            name = name ?? String.Empty;
            sortOrder = record.Properties.TryGetValue("ecx:sort", out string sort) ? int.Parse(sort) : 0;
            isGroup = record.Properties.TryGetValue("ecx:group", out string group) && bool.Parse(group);
            return 0;
        }
    }
}
