/*
 * Lets the user pick an integer priority through three linked inputs: a list of preset steps from
 * -500 to 500, a text box that takes any integer within plus or minus limit, and a slider covering
 * -500 to 500. Each input's handler copies its value into the others, records it in
 * m_previousValidValue and raises SelectedValueChanged. Invalid text is rolled back to that last
 * valid value. Clicking a list item or pressing Enter in the text box raises ItemSelected, which
 * the hosting form uses to close.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.WinForms.Controls
{
    public sealed class DisplayPriorityDropDownPanel : PopupPanel
    {
        ImageListBox m_list;
        TextBox m_text;
        HScrollBar m_slider;
        /// <summary>
        /// Last value accepted from any input; text that fails to parse or is out of range is
        /// restored to it.
        /// </summary>
        int m_previousValidValue;
        int m_minimumValue;
        int m_maximumValue;

        public int SelectedValue
        {
            get
            {
                // The value is read back from the text box, not from the list or slider. Text that
                // is not an integer gives 0, and an integer outside the range is reported as -500
                // or 500 by its sign, so text "-9000000" returns -500.
                int val = 0;
                try
                {
                    val = Int32.Parse(m_text.Text);

                    if (val < m_minimumValue || val > m_maximumValue)
                    {
                        if (val < m_minimumValue)
                            val = -500;
                        else
                            val = 500;
                    }
                }
                catch (FormatException)
                {
                    // do nothing
                }
                return val;
            }
            set
            {
                // Out-of-range input is mapped as in the getter, so setting 9000000 stores 500.
                if (value < m_minimumValue || value > m_maximumValue)
                {
                    if (value < m_minimumValue)
                        value = -500;
                    else
                        value = 500;
                }

                // Returning when the text already shows this value means no event is raised and
                // the slider and list keep their state.
                if (value.ToString() == m_text.Text)
                    return;

                m_text.Text = value.ToString();
                // Selecting a matching list item raises the list's SelectedValueChanged, whose
                // handler also writes the text and slider.
                TrySetListValue(value);
                // The highest value a user can reach on the slider is Maximum - LargeChange + 1,
                // which is 500 here. The slider is therefore clamped to -500..500 while the text
                // keeps the full value, so 1200 leaves the slider at 500.
                m_slider.Value = Math.Max(m_slider.Minimum, Math.Min(m_slider.Maximum - m_slider.LargeChange + 1, value));
                // Setting the slider raises m_slider_ValueChanged, which overwrites the text with
                // the clamped slider value. This line restores the exact value, writing "1200"
                // back after the handler wrote "500".
                m_text.Text = value.ToString();
                m_previousValidValue = value;

                OnSelectedValueChanged(EventArgs.Empty);
            }
        }

        public Control DesiredActiveControl
        {
            get {return m_text;}
        }

        protected override Control DefaultFocusControl
        {
            get {return m_text;}
        }

        public DisplayPriorityDropDownPanel()
        {
            // The text box accepts integers from -limit to limit; the list and slider only cover
            // -500 to 500.
            int limit = 7864288;
            m_minimumValue = -limit;
            m_maximumValue = limit;

            Size = new Size(186, 238);

            CreateControls();

            // The text box starts empty, so the setter's early return is not taken and all three
            // inputs are filled with 0. The SelectedValueChanged raised here has no subscribers
            // yet.
            this.SelectedValue = 0;
            m_previousValidValue = 0;
        }

        private void CreateControls()
        {
            BorderedPanel stackPanel = new BorderedPanel();
            BorderedPanel headerPanel = new BorderedPanel();

            Label headerLabel = new Label();

            ImageList imageList = new ImageList();

            Color borderColor;
            // The stack panel border takes the visual-style text box border colour when visual
            // styles are available, else ButtonFace.
            if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported) // XP or better
            {
                System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Normal);
                borderColor = renderer.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.BorderColor);
            }
            else
            {
                borderColor = SystemColors.ButtonFace;
            }

            m_list = new ImageListBox();
            m_text = new TextBox();
            m_slider = new HScrollBar();

            // Setup imagelist properties
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(14, 14);
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.Add((Image) MSWinFormUtilities.GetMSIconFromNameAsBitmap("PriorityFront", new Size(14, 14)));
            imageList.Images.Add((Image) MSWinFormUtilities.GetMSIconFromNameAsBitmap("PrioritySame", new Size(14, 14)));
            imageList.Images.Add((Image) MSWinFormUtilities.GetMSIconFromNameAsBitmap("Priority", new Size(14, 14)));

            // Setup headerLabel properties
            headerLabel.Dock = DockStyle.Fill;
            headerLabel.Text = Properties.Resources.POPUPTITLE_DisplayPriority;
            headerLabel.TextAlign = ContentAlignment.MiddleLeft;

            // Setup headerPanel properties
            headerPanel.BorderTopColor = headerPanel.BorderLeftColor = Color.FromKnownColor(KnownColor.ControlLightLight);
            headerPanel.BorderRightColor = headerPanel.BorderBottomColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Height = 18;
            headerPanel.Margin = new Padding(0, 0, 0, 2);
            headerPanel.Padding = new Padding(2);
            headerPanel.Controls.Add(headerLabel);

            // Setup m_list properties
            m_list.BorderStyle = BorderStyle.None;
            m_list.Dock = DockStyle.Fill;
            m_list.ImageList = imageList;
            m_list.ItemHeight = 15;
            m_list.ScrollAlwaysVisible = false;
            //Note: Value, Image index
            m_list.Items.Add(new ImageListBoxItem("-500", 0));
            m_list.Items.Add(new ImageListBoxItem("-400"));
            m_list.Items.Add(new ImageListBoxItem("-300"));
            m_list.Items.Add(new ImageListBoxItem("-200"));
            m_list.Items.Add(new ImageListBoxItem("-100"));
            m_list.Items.Add(new ImageListBoxItem("0", 1));
            m_list.Items.Add(new ImageListBoxItem("100"));
            m_list.Items.Add(new ImageListBoxItem("200"));
            m_list.Items.Add(new ImageListBoxItem("300"));
            m_list.Items.Add(new ImageListBoxItem("400"));
            m_list.Items.Add(new ImageListBoxItem("500", 2));
            m_list.SelectedValueChanged +=new EventHandler(m_list_SelectedValueChanged);
            m_list.MouseUp +=new MouseEventHandler(this.m_list_MouseUp);

            // Setup stackPanel properties
            stackPanel.BorderColor = borderColor;
            stackPanel.Height = 188;
            stackPanel.Left = 10;
            stackPanel.Padding = new Padding(2);
            stackPanel.Top = 10;
            stackPanel.Width = 163;
            // m_list is added before headerPanel because WinForms docks from the end of the
            // collection. The header therefore takes the top first and the list fills the rest.
            stackPanel.Controls.Add(m_list);
            stackPanel.Controls.Add(headerPanel);

            // Setup m_text properties
            m_text.Left = 10;
            m_text.Top = 206;
            m_text.Width = 31;
            m_text.LostFocus +=new EventHandler(m_text_LostFocus);
            m_text.KeyUp +=new KeyEventHandler(m_text_KeyUp);

            // Setup m_slider properties
            m_slider.LargeChange = 10;
            m_slider.Left = 44;
            // A scroll bar's reachable Value stops at Maximum - LargeChange + 1, so adding
            // LargeChange - 1 makes 500 reachable with the thumb.
            m_slider.Maximum = 500 + m_slider.LargeChange - 1;
            m_slider.Minimum = -500;
            m_slider.SmallChange = 1;
            m_slider.Top = 207;
            m_slider.Width = 129;
            m_slider.ValueChanged +=new EventHandler(m_slider_ValueChanged);
            m_slider.LostFocus +=new EventHandler(m_slider_LostFocus);
            m_slider.MouseCaptureChanged +=new EventHandler(m_slider_MouseCaptureChanged);

            // Add the controls to this panel
            Controls.Add(stackPanel);
            Controls.Add(m_text);
            Controls.Add(m_slider);
        }

        /// <summary>
        /// Selects the list item whose text equals val, or clears the selection when no preset
        /// matches, so 250 leaves no stale preset highlighted.
        /// </summary>
        private void TrySetListValue(int val)
        {
            foreach (ImageListBoxItem item in m_list.Items)
            {
                if (item.ToString() == val.ToString())
                {
                    m_list.SelectedItem = item;
                    return;
                }
            }

            m_list.SelectedIndex = -1;
        }

        private void m_list_SelectedValueChanged(Object sender, EventArgs e)
        {
            // A null selection comes from TrySetListValue clearing it, and then there is nothing
            // to copy.
            if (m_list.SelectedItem == null)
                return;

            int val = Int32.Parse(m_list.SelectedItem.ToString());
            m_text.Text = val.ToString();
            // Every preset lies within -500..500, so no clamping is needed here.
            m_slider.Value = val;
            m_previousValidValue = val;

            OnSelectedValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Commits typed text when focus leaves the box. Invalid or out-of-range text is replaced
        /// by the last valid value and focus is sent back to the box.
        /// </summary>
        private void m_text_LostFocus(object sender, EventArgs args)
        {
            int val;
            if (!Int32.TryParse(m_text.Text, out val) ||
                val < m_minimumValue || val > m_maximumValue)
            {
                m_text.Text = m_previousValidValue.ToString();
                m_text.Focus();
                return;
            }

            m_slider.Value = Math.Max(m_slider.Minimum, Math.Min(m_slider.Maximum - m_slider.LargeChange + 1, val));
            // Writing the parsed value normalises the text, turning "+050" into "50". It also
            // replaces the clamped value the slider handler has just written.
            m_text.Text = val.ToString();
            TrySetListValue(val);
            m_previousValidValue = val;

            OnSelectedValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Re-runs the selection handler on every click, so the clicked value reaches the text and
        /// slider and the event is raised before ItemSelected, even if the list raised no change
        /// event.
        /// </summary>
        private void m_list_MouseUp(Object sender, MouseEventArgs args)
        {
            m_list_SelectedValueChanged(sender, args);
            OnItemSelected(EventArgs.Empty);
        }

        private void m_text_KeyUp(object sender, KeyEventArgs args)
        {
            // Valid text is left as typed, while invalid text is first rolled back to the last
            // valid value; either way ItemSelected is raised.
            if (Keys.Return == args.KeyCode)
            {
                args.Handled = true;

                int val;
                if (!Int32.TryParse(m_text.Text, out val) ||
                    val < m_minimumValue || val > m_maximumValue)
                {
                    m_text.Text = m_previousValidValue.ToString();
                }
                OnItemSelected(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each slider step updates the text and raises the event. The list is only synced when
        /// focus leaves the slider or mouse capture changes, by the two handlers below.
        /// </summary>
        private void m_slider_ValueChanged(object sender, EventArgs args)
        {
            m_text.Text = m_slider.Value.ToString();
            m_previousValidValue = m_slider.Value;

            OnSelectedValueChanged(EventArgs.Empty);
        }

        private void m_slider_LostFocus(object sender, EventArgs args)
        {
            TrySetListValue(m_slider.Value);
        }

        /// <summary>
        /// Capture changes when a drag on the thumb ends, so the list catches up to the final
        /// slider value.
        /// </summary>
        private void m_slider_MouseCaptureChanged(object sender, EventArgs args)
        {
            TrySetListValue(m_slider.Value);
        }
    }
}
