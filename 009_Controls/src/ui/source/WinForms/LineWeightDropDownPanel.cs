///*--------------------------------------------------------------------------------------+
//|
//|     $Source: ui/source/WinForms/LineWeightDropDownPanel.cs $
//|
//+--------------------------------------------------------------------------------------*/

using System;
using System.Runtime.InteropServices;
using Bentley.Internal.MicroStation;
using Bentley.UI.Controls.WinForms;
using Bentley.MicroStation.WinForms.Controls;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// A custom panel that is inherited from PopupPanel and provides a list box for selecting line weight.
    /// </summary>
    public sealed class LineWeightDropDownPanel : PopupPanel
    {
        // ustation.dll, forwarded to the host
        private static bool mdlLevelList_allowByCell() { return Mdl.mdlLevelList_allowByCell(); }

        /// <summary>
        /// Shared by every panel instance and filled only once, by the first CreateControls call;
        /// it holds the sixteen weight icons at indices 0 to 15.
        /// </summary>
        private static  System.Windows.Forms.ImageList s_weightsImageList = null;

        private ImageListBox m_list     = null;
        /// <summary>
        /// Either a raw line weight or one of the Weight values InvalidWeight, WeightByLevel or
        /// WeightByCell; it is matched against the UserData of the list items.
        /// </summary>
        private int          m_weight;

        #region properties

        /// <summary>
        /// Gets or sets the value of selected weight.
        /// </summary>
        public int SelectedValue
        {
            get { return m_weight; }
            set
            {
                // Equal values are ignored. If selecting in the list raises the list's
                // SelectedValueChanged, the handler below writes the same value back, and this
                // check stops that loop.
                if (value != m_weight)
                {
                    // Stored before the list is updated, so the value written back by the list
                    // handler already equals m_weight.
                    m_weight = value;
                    // A value with no matching item clears the list selection, but m_weight keeps
                    // that value.
                    TrySetListValue (value);
                    OnSelectedValueChanged (EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the value indicating whether the control can receive focus.
        /// This property is overriden so that focus can be set on the custom control
        /// and not the enclosing border panel.
        /// </summary>
        protected override System.Windows.Forms.Control DefaultFocusControl
        {
            get
            {
                return m_list;
            }
        }

        #endregion

        #region constructors

        ///<summary>
        /// Constructs an instance of LineWeightDropDownPanel.
        ///</summary>
        public LineWeightDropDownPanel()
        {
            // Starts at InvalidWeight, so the first real value differs from it, gets selected in
            // the list and raises the event.
            m_weight = (int)Weight.InvalidWeight;
            this.Size = new System.Drawing.Size (132, 276);
            CreateControls();
        }

        #endregion

        #region protectedInternal characters

        private void CreateControls ()
        {

            // Later panels reuse the existing list. The image size is taken from the first icon, i
            // equal to 0, before any image is added, so every icon is stored at that size.
            if (s_weightsImageList == null)
            {
                s_weightsImageList = new System.Windows.Forms.ImageList();
                s_weightsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
                s_weightsImageList.TransparentColor = System.Drawing.Color.Transparent;

                // line weights icons from 0 - 15
                for (int i = 0; i < 16; ++i)
                {
                    System.Drawing.Bitmap icon = MSWinFormUtilities.GetMSIconFromIconIDAsBitmap (MSWinFormUtilities.GetIconIdByWeight (i));

                    if (i == 0)
                        s_weightsImageList.ImageSize = icon.Size;

                    s_weightsImageList.Images.Add (icon);
                }
            }

            // Set the border
            var borderPanel = new BorderedPanel();
            m_list = new ImageListBox();


            // Adding border colors, if visual styles are not supported use button face color for border.
            if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported)
            {
                // Uses the theme's text box border colour, so the border matches an edit field.
                var renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer (System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Normal);
                borderPanel.BorderColor = renderer.GetColor (System.Windows.Forms.VisualStyles.ColorProperty.BorderColor);
            }
            else
            {
                borderPanel.BorderColor = System.Drawing.Color.FromKnownColor (System.Drawing.KnownColor.ButtonFace);
            }

            borderPanel.Dock = System.Windows.Forms.DockStyle.Fill;

            // Set list properties
            m_list.Dock = System.Windows.Forms.DockStyle.Fill;
            m_list.EnableMouseTracking = true;
            m_list.ImageList = s_weightsImageList;
            m_list.ItemHeight = 14;

            // The By Level item shows the active level's weight, read once here. For example, a
            // level weight of 3 gives "(3) " followed by the By Level text. Its icon index is
            // capped at 15, and its UserData is the WeightByLevel value, not the level's weight.
            Level activeLevel = new Level (ModelReference.Active, (LevelID) Settings.GetLevelIdFromName (Settings.Level));
            int levelWeight = (int)activeLevel.ElementWeight;
            ImageListBoxItem listItem = new ImageListBoxItem (String.Format ("({0:g}) {1:g}", levelWeight, Properties.Resources.ByLevel), Math.Min (levelWeight, 15));
            listItem.UserData = (int)Weight.WeightByLevel;
            m_list.Items.Add (listItem);

            // "By Cell" item is only added when the host allows it
            if (mdlLevelList_allowByCell ())
            {
                // By Cell always shows icon 0.
                listItem = new ImageListBoxItem (Properties.Resources.ByCell, 0);
                listItem.UserData = (int)Weight.WeightByCell;
                m_list.Items.Add (listItem);
            }

            // The separator is not an ImageListBoxItem, so the selection handler and
            // TrySetListValue skip it.
            SeparatorListBoxItem seperatorListBoxItem = new SeparatorListBoxItem();

            m_list.Items.Add (seperatorListBoxItem);

            // Use raw numbers of lineweights
            for (int weight = 0; weight < (int)Weight.MaximumLineWeights; ++weight)
            {
                // One item for each raw weight from 0 up to MaximumLineWeights minus one. The text
                // and UserData are the number, and the icon is capped at 15, so weight 20 shows
                // icon 15.
                listItem = new ImageListBoxItem (weight.ToString(), Math.Min (weight, 15));
                listItem.UserData = weight;
                m_list.Items.Add (listItem);
            }

            // Event handlers
            m_list.SelectedValueChanged += (sender, args) =>
            {
                // Only image items update SelectedValue. An empty selection or the separator
                // leaves it unchanged.
                if (m_list.SelectedItem is ImageListBoxItem)
                    this.SelectedValue = (int)(m_list.SelectedItem as ImageListBoxItem).UserData;
            };

            // Any click raises ItemSelected, which the drop-down form handles by closing.
            m_list.MouseClick += (sender, args) =>
            {
                OnItemSelected (EventArgs.Empty);
            };

            borderPanel.Controls.Add (m_list);
            this.Controls.Add (borderPanel);
        }

        private void TrySetListValue (int val)
        {
            // Linear search in which the first item whose UserData equals val wins.
            foreach (Object item in m_list.Items)
            {
                if (item is ImageListBoxItem)
                {
                    ImageListBoxItem listItem = item as ImageListBoxItem;
                    if ((int)listItem.UserData == val)
                    {
                        m_list.SelectedItem = listItem;
                        return;
                    }
                }
            }

            // No item matched, so nothing stays selected.
            m_list.SelectedIndex = -1;
        }
        #endregion
    }
}
