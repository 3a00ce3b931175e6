// Stand-in for Bentley.MicroStation.WinForms.ItemTypeSelectorEvent (MicroStation item-type selector): what the item-type
// selector asks its event hooks: the item types to offer (set by the hook, which marks the event handled); a
// repository connection when the types come from a repository rather than a file.
using System.Collections.Generic;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.WinForms
{
    public class ItemTypeSelectorEvent
    {
        public object RepositoryConnection { get; set; }
        public IList<IECClass> ItemTypes { get; set; }
        public bool Handled { get; set; }
    }
}
