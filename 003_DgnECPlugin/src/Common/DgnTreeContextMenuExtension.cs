/*
 * Builds a one-entry context menu that holds the change-threshold command, and offers it only for
 * DGN tree display items whose display item type is the too-many-results marker. A DGN tree item
 * is recognised by the identifier key that DgnTreeSupplier puts into every tree's extended
 * parameters. In every other case, including a null session, item or context, no menu is returned.
 * DgnTreeCommandExecutor matches on the command ID defined here.
 */
using System;
using Bentley.EC.AbstractUI;
using Bentley.Collections;
using Bentley.ECSystem.Session;
using Bentley.ConfigurableECPlugin;

namespace Bentley.DGNECPlugin {
  internal class DgnTreeContextMenuExtension : IAUICommandManagerExtension {
    internal static string MENU_ID = "DgnTreeContextMenu";
    internal static string COMMAND_CHANGETHRESHOLD = "COMMAND_CHANGETHRESHOLD";

    private AUICommandItemList m_changeThresholdContextMenu;

    internal DgnTreeContextMenuExtension() {
      m_changeThresholdContextMenu = new AUICommandItemList(MENU_ID, Resources.GetLocalizedString(LocalizedStrings.DgnTreeContextMenuListLabel));
      m_changeThresholdContextMenu.Add(new AUICommandItem(COMMAND_CHANGETHRESHOLD, Resources.GetLocalizedString(LocalizedStrings.DgnTreeContextMenuChangeThresholdCommandLabel), Resources.GetLocalizedString(LocalizedStrings.DgnTreeContextMenuChangeThresholdCommandDescription)));
    }
    public virtual AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters context) {
      String itemType = null;
      if (null != displayItem && null != session && null != context) {
        if (!context.ContainsKey("Bentley.DgnECPlugin.DgnTreeDefinition.DgnTree_Identificator")) {
          // Item is not from DGN tree supplier
          return null;
        }

        itemType = String.Empty;
        // itemType is an out argument, so its value comes from this call alone; a null or empty
        // result means the type is unknown and no menu is offered.
        NamedValueAccessor<DisplayItemType, String>.TryGetFrom(displayItem.ExtendedData, out itemType);

        if (String.IsNullOrEmpty(itemType)) {
          return null;
        }

        if (itemType == "ECBrowserTooManyResultsItem") {
          // The list built once in the constructor is returned for every matching item, so all
          // callers share it.
          return m_changeThresholdContextMenu;
        }
      }
      return null;
    }
  }
}
