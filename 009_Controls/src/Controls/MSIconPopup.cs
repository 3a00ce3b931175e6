using System;
using System.Drawing;

using Bentley.UI.Controls.WinForms.IconPopup;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// Base of the MicroStation picker popups: an icon popup button whose icon is a MicroStation icon.
    /// </summary>
    public class MSIconPopup : IconPopupButton
    {
        /// <summary>
        /// Sets the button icon from the MicroStation icon with the given name, at the current icon size.
        /// </summary>
        protected void SetButtonIconFromMSIconName(string iconName)
        {
            ButtonIcon = MSWinFormUtilities.GetMSIconFromNameAsBitmap(iconName, IconSize);
        }
    }
}
