// Stand-in for Bentley.UI.Controls.WinForms.PopupToggleState (Bentley UI controls library): what the
// icon popup button shows as pressed.
using System;

namespace Bentley.UI.Controls.WinForms
{
    [Flags]
    public enum PopupToggleState
    {
        None = 0,
        FormIsOpen = 1,
        AttachedPopupOpen = 2,
        DropDownActive = 4,
    }
}
