// Stand-in for Bentley.EC.AbstractUI.AUICommandItemList (EC framework): a named menu or tool bar of command items.
using System.Collections.Generic;

namespace Bentley.EC.AbstractUI
{
    public class AUICommandItemList : List<AUICommandItem>
    {
        public AUICommandItemList(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }
        public string Description { get; }
    }
}
