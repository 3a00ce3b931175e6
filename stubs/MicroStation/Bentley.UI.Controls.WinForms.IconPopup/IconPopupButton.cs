// Stand-in for the icon popup button of Bentley.UI.Controls.WinForms.IconPopup (Bentley UI controls library): a
// button-like control drawing an icon and a text; pressed while ToggleState is not None.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms.IconPopup
{
    public class IconPopupButton : Control
    {
        string buttonText = string.Empty;
        Image buttonIcon;
        Size iconSize = new Size(16, 16);
        PopupToggleState toggleState;

        public string ButtonText
        {
            get { return buttonText; }
            set { buttonText = value ?? string.Empty; Invalidate(); }
        }

        public StringAlignment ButtonTextAlignment { get; set; } = StringAlignment.Near;

        public Image ButtonIcon
        {
            get { return buttonIcon; }
            set { buttonIcon = value; Invalidate(); }
        }

        public Size IconSize
        {
            get { return iconSize; }
            set { iconSize = value; OnIconSizeChanged(EventArgs.Empty); }
        }

        public PopupToggleState ToggleState
        {
            get { return toggleState; }
            set { toggleState = value; Invalidate(); }
        }

        protected virtual void OnIconSizeChanged(EventArgs args) { }

        /// <summary>The width that shows the icon and the given text.</summary>
        public int ComputePreferredWidthBasedOnString(string text)
        {
            return iconSize.Width + TextRenderer.MeasureText(text, Font).Width + 8;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(ComputePreferredWidthBasedOnString(buttonText), Math.Max(iconSize.Height, Font.Height) + 6);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ButtonRenderer.DrawButton(e.Graphics, ClientRectangle, toggleState != PopupToggleState.None
                ? System.Windows.Forms.VisualStyles.PushButtonState.Pressed : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
            if (buttonIcon != null) e.Graphics.DrawImage(buttonIcon, 3, (Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
            var textRect = new RectangleF(iconSize.Width + 5, 0, Width - iconSize.Width - 8, Height);
            using (var format = new StringFormat { Alignment = ButtonTextAlignment, LineAlignment = StringAlignment.Center })
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(buttonText, Font, brush, textRect, format);
        }
    }
}
