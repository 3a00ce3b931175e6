/*
 * Fills a popup list with line style choices in a fixed order: ByLevel labelled with the active
 * level's style, ByCell, a separator, styles 0 to 7, then the model's custom styles if allowed.
 * Each item carries its style id as UserData. Choosing an item updates SelectedValue, and a mouse
 * click raises OnItemSelected. Setting SelectedValue from outside moves the list selection to the
 * matching item.
 */
using System;
using Bentley.Internal.MicroStation;
using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.WinForms.Controls
    {
    /// <summary>
    /// A popup panel with a list box for selecting a line style: ByLevel, ByCell, the standard styles 0..7 and,
    /// if allowed, the custom styles of the model.
    /// </summary>
    public sealed class LineStyleDropDownPanel : PopupPanel
        {
        private ImageListBox m_list;
        /// <summary>
        /// Holds the selected style id; it is InvalidStyle until something is selected.
        /// </summary>
        private int m_style;

        public int SelectedValue
            {
            get { return m_style; }
            set
                {
                // Only a change is stored and reported. This ends the round trip when
                // TrySetListValue selects an item and the list's SelectedValueChanged handler sets
                // the same value back.
                if (value != m_style)
                    {
                    m_style = value;
                    TrySetListValue (value);
                    OnSelectedValueChanged (EventArgs.Empty);
                    }
                }
            }

        protected override System.Windows.Forms.Control DefaultFocusControl
            {
            get { return m_list; }
            }

        public LineStyleDropDownPanel (ModelReference modelref, bool allowCustomLineStyles, LineStyleID? initialSelection)
            {
            m_style = (int)LineStyleID.InvalidStyle;
            this.Size = new System.Drawing.Size (132, 276);
            // A null model reference falls back to the active model.
            CreateControls (modelref ?? ModelReference.Active, allowCustomLineStyles);
            if (initialSelection.HasValue)
                SelectedValue = (int)initialSelection.Value;
            }

        private void CreateControls (ModelReference modelref, bool allowCustomLineStyles)
            {
            System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList ();
            imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            // The icons are added in this order, so image index 0 is ByLevel, 1 is ByCell and
            // style n sits at n + 2. For example, style 3 uses image 5.
            int[] iconStyles = { (int)LineStyleID.StyleByLevel, (int)LineStyleID.StyleByCell, 0, 1, 2, 3, 4, 5, 6, 7 };
            foreach (int style in iconStyles)
                {
                System.Drawing.Bitmap icon = MSWinFormUtilities.GetMSIconFromIconIDAsBitmap (MSWinFormUtilities.GetIconIdByLineStyle (style));
                // The image list takes its size from the first icon.
                if (0 == imageList.Images.Count)
                    imageList.ImageSize = icon.Size;
                imageList.Images.Add (icon);
                }

            BorderedPanel borderPanel = new BorderedPanel ();
            borderPanel.BorderColor = System.Drawing.Color.FromKnownColor (System.Drawing.KnownColor.ButtonFace);
            borderPanel.Dock = System.Windows.Forms.DockStyle.Fill;

            m_list = new ImageListBox ();
            m_list.Dock = System.Windows.Forms.DockStyle.Fill;
            m_list.EnableMouseTracking = true;
            m_list.ImageList = imageList;
            m_list.ItemHeight = 14;

            // The ByLevel label shows the active level's line style in parentheses ahead of the
            // ByLevel text.
            Level activeLevel = new Level (modelref, (LevelID)Settings.GetLevelIdFromName (Settings.Level));
            ImageListBoxItem listItem = new ImageListBoxItem (String.Format ("({0:g}) {1:g}", activeLevel.ElementStyle, Properties.Resources.ByLevel), 0);
            listItem.UserData = (int)LineStyleID.StyleByLevel;
            m_list.Items.Add (listItem);

            listItem = new ImageListBoxItem (Properties.Resources.ByCell, 1);
            listItem.UserData = (int)LineStyleID.StyleByCell;
            m_list.Items.Add (listItem);

            m_list.Items.Add (new SeparatorListBoxItem ());

            for (int style = 0; style <= 7; ++style)
                {
                listItem = new ImageListBoxItem (style.ToString (), style + 2);
                listItem.UserData = style;
                m_list.Items.Add (listItem);
                }

            if (allowCustomLineStyles)
                {
                // Custom styles are listed by name and get no image index.
                foreach (LineStyleID custom in LineStyle.GetCustomStyles (modelref))
                    {
                    listItem = new ImageListBoxItem (new LineStyle (modelref, custom).Name);
                    listItem.UserData = (int)custom;
                    m_list.Items.Add (listItem);
                    }
                }

            m_list.SelectedValueChanged += (sender, args) =>
                {
                // Separator items are not ImageListBoxItems, so selecting one leaves SelectedValue
                // unchanged.
                if (m_list.SelectedItem is ImageListBoxItem)
                    this.SelectedValue = (int)(m_list.SelectedItem as ImageListBoxItem).UserData;
                };

            m_list.MouseClick += (sender, args) =>
                {
                // Any mouse click on the list reports an item as chosen.
                OnItemSelected (EventArgs.Empty);
                };

            borderPanel.Controls.Add (m_list);
            this.Controls.Add (borderPanel);
            }

        private void TrySetListValue (int val)
            {
            foreach (Object item in m_list.Items)
                {
                ImageListBoxItem listItem = item as ImageListBoxItem;
                if (null != listItem && (int)listItem.UserData == val)
                    {
                    m_list.SelectedItem = listItem;
                    return;
                    }
                }

            // A value with no matching item clears the list selection.
            m_list.SelectedIndex = -1;
            }
        }
    }
