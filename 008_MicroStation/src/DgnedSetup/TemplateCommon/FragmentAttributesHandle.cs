using System;
using System.Collections.Generic;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    // The header of a customize-data fragment held by an application element: the element holds the fragment of
    // application appinfoTag with tag extractTag when its "ecx:major"/"ecx:minor" name them; the fragment gives the
    // node's name ("ecx:name"), sort order ("ecx:sort") and whether it is a group ("ecx:group").
    public partial class FragmentAttributes
    {
        /// <summary>0 when the element holds the fragment (name, sort order and group flag returned), else 1.</summary>
        public static unsafe int ExtractFromHandle(ref string name, ref int sortOrder, ref bool isGroup, ushort appinfoTag, ushort extractTag, Element element)
        {
            IDictionary<string, string> values = null == element ? null : Mdl.elementRef_getProperties(element.ElemRef);
            if (null == values ||
                !values.TryGetValue("ecx:major", out string major) || major != appinfoTag.ToString() ||
                !values.TryGetValue("ecx:minor", out string minor) || minor != extractTag.ToString())
                return 1;
            values.TryGetValue("ecx:name", out name);
            name = name ?? String.Empty;
            sortOrder = values.TryGetValue("ecx:sort", out string sort) ? int.Parse(sort) : 0;
            isGroup = values.TryGetValue("ecx:group", out string group) && bool.Parse(group);
            return 0;
        }
    }
}
