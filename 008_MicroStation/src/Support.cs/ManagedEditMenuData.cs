using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// One entry of an edit (context or popup) menu as the ToolBoxManager builds it from the menu data, before it
    /// is handed to the native menu.
    /// </summary>
    public class ManagedEditMenuData
    {
        public string                       label;
        public bool                         enabled;
        public Byte                         mark;
        public UInt32                       commandNumber;
        public string                       commandTask;
        public UInt32                       iconType;
        public int                          iconId;
        public string                       iconName;
        public string                       iconTask;
        public UInt32                       rscType;
        public int                          priority;
        public string                       unparsed;
        public List<ManagedEditMenuData>    childItems;
    }
}
