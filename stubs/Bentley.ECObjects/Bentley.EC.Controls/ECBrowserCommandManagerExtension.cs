// Stand-in for Bentley.EC.Controls.ECBrowserCommandManagerExtension (EC framework): the EC browser's own commands for
// the selected items; Delete is among them while ShowDeleteCommand is set.
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Controls
{
    public class ECBrowserCommandManagerExtension : IAUICommandManagerExtension
    {
        public bool ShowDeleteCommand { get; set; } = true;

        public virtual AUICommandItemList GetCommandItems(ECSession session, IAUISelectionControl selectionControl, IExtendedParameters context) => Commands();

        public virtual AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters context) => Commands();

        AUICommandItemList Commands()
        {
            var list = new AUICommandItemList("ECBrowserCommands", "Commands of the EC browser");
            if (ShowDeleteCommand)
                list.Add(new AUICommandItem("Delete", null, "Delete", "Deletes the selected items", "Delete", false, true, true));
            return list;
        }
    }
}
