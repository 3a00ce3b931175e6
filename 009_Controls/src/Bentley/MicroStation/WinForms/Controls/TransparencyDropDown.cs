using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.WinForms.Controls
{    
    /// <summary>
    /// Represents a Control that contains a a text box, a list box and a slider to
    /// present the user with a quick way to select a transparency level for elements
    /// </summary>
    public sealed class TransparencyDropDownPanel : PopupPanel
    {
        #region Fields

        ImageListBox        m_list;
        TextBox             m_text;
        HScrollBar          m_slider;

        int                 m_previousValidValue;

        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the Transparency value that is currently selected,
        /// and forces the list box to display the actual value.
        /// </summary>
        public int SelectedValue
        {
            get 
            { 
                // Text that is not a number reads as 0, and out-of-range numbers are clamped, so
                // "150" reads as 100. Only FormatException is caught; a number too large for int
                // raises OverflowException here.
                int retVal = 0;
                try
                {
                    retVal = int.Parse(m_text.Text);
                    if (retVal < 0 || retVal > 100)
                    {
                        if (retVal < 0)
                            retVal = 0;
                        else
                            retVal = 100;
                    }
                    
                }
                catch (FormatException) { }
                    
                return retVal;
            }
            set 
            {
                // Clamps to 0..100 before anything is updated.
                if (value < 0 || value > 100)
                {
                    if (value < 0)
                        value = 0;
                    else
                        value = 100;
                }

                // Returns early when the text already shows the value, so nothing is re-synced and
                // no event is raised. Before the first set the text is empty, so the constructor's
                // set of 0 always proceeds.
                if (value.ToString() == m_text.Text)
                    return;

                m_text.Text = value.ToString();                
                TrySetListValue(value);
                // Selecting a list item and changing the slider each raise SelectedValueChanged
                // through their own handlers, so one set can raise the event more than once.
                m_slider.Value = value;
                m_previousValidValue = value;
                
                OnSelectedValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the "natural" control to expect focus when the panel is loaded.
        /// </summary>
        public Control DesiredActiveControl
        {
            get { return m_text; }
        }

        /// <summary>
        /// Gets the control that the parent form should set focus to initially.
        /// </summary>
        protected override Control DefaultFocusControl
        {
            get { return m_text; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new TransparencyDropDownPanel object.
        /// </summary>
        public TransparencyDropDownPanel()
        {
            Size = new System.Drawing.Size(186, 238);
            CreateControls();
            // Must run after CreateControls, because the setter writes to the text box, the list
            // and the slider.
            SelectedValue = 0;
            m_previousValidValue = 0;
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Creates the controls for the form.
        /// </summary>
        private void CreateControls()
        {
            // Create controls.
            BorderedPanel pnlMain = new BorderedPanel();
            BorderedPanel pnlCaption = new BorderedPanel();
            Label lblMain = new Label();
            ImageList imgList = new ImageList();
            
            Color comboBorderColor;
            
            if (VisualStyleRenderer.IsSupported)
            {
                VisualStyleRenderer vsRenderer = new VisualStyleRenderer(VisualStyleElement.TextBox.TextEdit.Normal);
                comboBorderColor = vsRenderer.GetColor(ColorProperty.BorderColor);
            }
            else
            {
                comboBorderColor = SystemColors.ButtonFace;
            }
            m_list = new ImageListBox();
            m_text = new TextBox();
            m_slider = new HScrollBar();


            // Do all the rediculous crap required to setup this list box.
            imgList.ColorDepth = ColorDepth.Depth32Bit;
            // Matches the 14x14 size requested for each icon below.
            imgList.ImageSize = new Size(14, 14);
            imgList.TransparentColor = Color.Transparent;

            // Add transparency imagelist icons
            imgList.Images.Add((Image)MSWinFormUtilities.GetMSIconFromNameAsBitmap("TransparencyLow", new Size(14, 14)));
            imgList.Images.Add((Image)MSWinFormUtilities.GetMSIconFromNameAsBitmap("Transparency", new Size(14, 14)));
            imgList.Images.Add((Image)MSWinFormUtilities.GetMSIconFromNameAsBitmap("TransparencyHigh", new Size(14, 14)));

            // Setup pop up title.
            lblMain.Dock = DockStyle.Fill;
            lblMain.Text = Properties.Resources.POPUPTITLE_Transparency;
            lblMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // Create popup title panel with beveled border.
            pnlCaption.BorderLeftColor = pnlCaption.BorderTopColor = Color.FromKnownColor(KnownColor.ControlLightLight);
            pnlCaption.BorderRightColor = pnlCaption.BorderBottomColor = Color.FromKnownColor(KnownColor.ControlDarkDark);
            pnlCaption.Dock = DockStyle.Top;
            pnlCaption.Height = 18;
            pnlCaption.Margin = new Padding(0, 0, 0, 2);
            pnlCaption.Padding = new Padding(2);
            pnlCaption.Controls.Add(lblMain);

            // Create the Transparency list control.            
            m_list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            m_list.Dock = DockStyle.Fill;
            m_list.ImageList = imgList;
            m_list.ItemHeight = 15;
            m_list.ScrollAlwaysVisible = false;
            // Only 0, 50 and 90 carry icons: image indexes 0, 1 and 2 follow the Low, normal and
            // High order added above. Items step by 10, so values between steps have no list
            // match.
            m_list.Items.Add(new ImageListBoxItem("0", 0));
            m_list.Items.Add(new ImageListBoxItem("10"));
            m_list.Items.Add(new ImageListBoxItem("20"));
            m_list.Items.Add(new ImageListBoxItem("30"));
            m_list.Items.Add(new ImageListBoxItem("40"));
            m_list.Items.Add(new ImageListBoxItem("50", 1)); 
            m_list.Items.Add(new ImageListBoxItem("60"));
            m_list.Items.Add(new ImageListBoxItem("70"));
            m_list.Items.Add(new ImageListBoxItem("80"));
            m_list.Items.Add(new ImageListBoxItem("90", 2)); 
            m_list.SelectedValueChanged += new EventHandler(m_list_SelectedValueChanged);
            m_list.MouseUp += new System.Windows.Forms.MouseEventHandler(ListBox_MouseUp);

            // Configure BorderedPanel which wraps around list.
            pnlMain.BorderColor = comboBorderColor;
            pnlMain.Height = 188;
            pnlMain.Left = 10;
            pnlMain.Padding = new System.Windows.Forms.Padding(2);
            pnlMain.Top = 10;
            pnlMain.Width = 163;
            pnlMain.Controls.Add(m_list);
            pnlMain.Controls.Add(pnlCaption);

            // Setup te text box.
            m_text.Left = 10;
            m_text.Top = 206;
            m_text.Width = 31;
            m_text.LostFocus += new EventHandler(m_text_LostFocus);
            m_text.KeyUp += new KeyEventHandler(TextBox_KeyUp);

            // Setup the slider.
            m_slider.LargeChange = 10;
            m_slider.Left = 44;
            // A scroll bar can be dragged only to Maximum - LargeChange + 1. So 100 + 10 - 1 = 109
            // makes 100 reachable.
            m_slider.Maximum = 100 + m_slider.LargeChange - 1;
            m_slider.Minimum = 0;
            m_slider.SmallChange = 1;
            m_slider.Top = 207;
            m_slider.Width = 129;
            m_slider.ValueChanged += new EventHandler(m_slider_ValueChanged);
            m_slider.LostFocus += new EventHandler(m_slider_LostFocus);
            m_slider.MouseCaptureChanged += new EventHandler(m_slider_MouseCaptureChanged);

            // Unfortunate, but a necessary weirdness.
            Controls.Add(pnlMain);
            Controls.Add(m_text);
            Controls.Add(m_slider);
        }
        
        /// <summary>
        /// Attempts to set the list selection by value; clears the selection
        /// when no list item matches.
        /// </summary>
        private void TrySetListValue(int val)
        {
            // Matches by item text. For example, 30 matches "30", but 35 matches nothing and the
            // selection is cleared.
            foreach (ImageListBoxItem item in m_list.Items)
            {
                if (item.ToString() == val.ToString())
                {
                    m_list.SelectedItem = item;
                    return;
                }
            }

            // Clearing the selection fires SelectedValueChanged, and the handler returns early on
            // the null item.
            m_list.SelectedIndex = -1;
        }
               
        /// <summary>
        /// Event handler to force Parse and Slider from List.
        /// </summary>
        private void m_list_SelectedValueChanged(object sender, EventArgs e)
        {
            if (m_list.SelectedItem == null)
                return;

            // Every list item holds plain digit text, which int.Parse reads directly.
            int val = int.Parse(m_list.SelectedItem.ToString());
            
            m_text.Text = val.ToString();
            m_slider.Value = val;
            m_previousValidValue = val;
            
            OnSelectedValueChanged(EventArgs.Empty);
        }           
                
        /// <summary>
        /// Handles Parsing Changes to Display in other places
        /// </summary>
        private void m_text_LostFocus(object sender, EventArgs args)
        {
            int val;
            // Invalid or out-of-range text is reverted to the last accepted value and focus stays
            // in the box. No event is raised.
            if (!int.TryParse(m_text.Text, out val))
            {
                m_text.Text = m_previousValidValue.ToString();
                m_text.Focus();
                return;
            }

            if (val < 0 || val > 100)
            {
                m_text.Text = m_previousValidValue.ToString();                
                m_text.Focus();
                return;
            }
            
            // Setting the slider raises its ValueChanged when the value differs, which raises
            // SelectedValueChanged as well.
            m_slider.Value = val;
            TrySetListValue(val);
            m_previousValidValue = val;
            OnSelectedValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Handles Selecting inside of list box to disable the pop-up.
        /// </summary>
        private void ListBox_MouseUp(object sender, MouseEventArgs args)
        {            
            // Re-applied on mouse up so that clicking the item that is already selected still
            // takes effect before the popup is told to close.
            m_list_SelectedValueChanged(sender, args);
                          
            OnItemSelected(EventArgs.Empty);
        }

        /// <summary>
        /// Handles enter while in the text box.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs args)
        {
            // Check if the user pressed the 'enter' key
            if (Keys.Return == args.KeyCode)
            {
                args.Handled = true;
                int val;
                // Enter only reverts bad text. A valid entry is not pushed to the slider or list
                // here, and ItemSelected is raised in every case.
                if (!int.TryParse(m_text.Text, out val))
                {
                    m_text.Text = m_previousValidValue.ToString();                    
                }
                else
                {
                    if (val < 0 || val > 100)
                    {
                        m_text.Text = m_previousValidValue.ToString();
                    }
                }
                
                OnItemSelected(EventArgs.Empty);
                return;
            }   
        }

        /// <summary>
        /// Handles Changing the Value of the Slider to update Text Box
        /// </summary>
        void m_slider_ValueChanged(object sender, EventArgs args)
        {
            // The list is not synced here. It is synced when the slider loses focus or mouse
            // capture, so it does not jump while the slider is dragged.
            m_text.Text = m_slider.Value.ToString();
            m_previousValidValue = m_slider.Value;
            OnSelectedValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Handle Setting List Value from Slider
        /// </summary>
        void m_slider_LostFocus(object sender, EventArgs args)
        {
            TrySetListValue(m_slider.Value);
        }

        /// <summary>
        /// Handle Setting List Value from Slider
        /// </summary>
        void m_slider_MouseCaptureChanged(object sender, EventArgs args)
        {
            // Capture changes when a drag ends, so the list catches up once per drag.
            TrySetListValue(m_slider.Value);
        }

        #endregion
    }

    /// <summary>
    /// Represents the form that is showed below transparency drop down button. The
    /// form contains a text box, a list box and a slider to present the user with a quick way
    /// to select a transparency level for elements
    /// </summary>
    internal sealed class TransparencyDropDownForm : Bentley.UI.Controls.WinForms.IconPopup.DropDownFormBase
    {
        #region Fields

        TransparencyDropDownPanel   m_panel;
        bool                        m_wasPopupCancelled;

        #endregion
        #region Events

        /// <summary>
        /// Occurs when the selected value is changed.
        /// </summary>
        public event EventHandler SelectedValueChanged;

        #endregion
        #region Properties
        /// <summary>
        /// Gets/Sets the Transparency value that is currently selected,
        /// and forces the list box to display the actual value.
        /// </summary>
        public int SelectedValue
        {
            get { return m_panel.SelectedValue; }
            set { m_panel.SelectedValue = value; }
        }
        
        /// <summary>
        /// Gets whether the popup window was cancelled.
        /// </summary>
        public bool WasPopupCancelled
        {
            get { return m_wasPopupCancelled; }
        }

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new TransparencyDropDownForm object.
        /// </summary>
        public TransparencyDropDownForm (MSIconPopup owner) : base(owner)
        {
            // Only the escape path sets this to true. Enter and list selection close with it left
            // false.
            m_wasPopupCancelled = false;

            // Matches the panel's size, so the panel fills the form.
            Size = new System.Drawing.Size(186, 238);

            CreateControls();

            // Set focus to text.
            ActiveControl = m_panel.DesiredActiveControl;
        }

        #endregion
        #region Private Functions
        /// <summary>
        /// Raises the SelectedValueChanged event.
        /// </summary>
        private void OnSelectedValueChanged(EventArgs args)
        {
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, args);
        }

        /// <summary>
        /// Creates the controls for the form.
        /// </summary>
        private void CreateControls()
        {
            m_panel = new TransparencyDropDownPanel();
            m_panel.Left = 0;
            m_panel.Top = 0;
            m_panel.SelectedValueChanged += new EventHandler(Panel_SelectedValueChanged);
            m_panel.ItemSelected += new EventHandler(Panel_ItemSelected);
            m_panel.EnterPressed += new EventHandler(Panel_EnterPressed);
            m_panel.EscapePressed += new EventHandler(Panel_EscapePressed);

            // Unfortunate, but a necessary weirdness.
            Controls.Add(m_panel);
        }

        /// <summary>
        /// Passes on a change of the panel's selected value.
        /// </summary>
        void Panel_SelectedValueChanged(object sender, EventArgs args)
        {
            OnSelectedValueChanged(args);
        }

        /// <summary>
        /// Handles escape out of the panel.
        /// </summary>
        void Panel_EscapePressed(object sender, EventArgs args)
        {
            m_wasPopupCancelled = true;
            Close();
        }

        /// <summary>
        /// Handles Enter out of the Panel.
        /// </summary>
        void Panel_EnterPressed(object sender, EventArgs args)
        {
            Close();            
        }
                        
        /// <summary>
        /// Handles Using the List to Select a value.
        /// </summary>
        void Panel_ItemSelected(object sender, EventArgs args)
        {            
            Close();           
        }

        #endregion
    }
}
