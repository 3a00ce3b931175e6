using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Bentley.Internal.MicroStation;
using Bentley.UI.Controls.WinForms;

namespace Bentley.MicroStation.MaterialControl
{
    public partial class MaterialSpecificationControl
    {
        /// <summary>
        /// Scales a layout value by the ratio the configuration variable gives (e.g. for long translated labels);
        /// the value stays as it is where the variable is not set to a positive number.
        /// </summary>
        private int ApplyAspectRatio (int value, string configVariable)
            {
            string ratioText = ConfigurationManager.GetVariable (configVariable);
            double ratio;
            if (null == ratioText || !Double.TryParse (ratioText, NumberStyles.Float, CultureInfo.InvariantCulture, out ratio) || ratio <= 0)
                return value;
            return (int)(value * ratio + 0.5);
            }

        /// <summary>
        /// Fills the palette combo: the user palettes, then (if shown) a separator and the internal palettes.
        /// </summary>
        private void CreatePaletteList ()
            {
            m_paletteCombo.Items.Clear ();
            IList<string> userPalettes = MaterialPalettes.GetPaletteNames (false);
            foreach (string palette in userPalettes)
                m_paletteCombo.Items.Add (palette);

            if (!m_showInternals)
                return;

            bool separatorAdded = false;
            foreach (string palette in MaterialPalettes.GetPaletteNames (true))
                {
                if (userPalettes.Contains (palette))
                    continue;
                if (!separatorAdded && 0 < m_paletteCombo.Items.Count)
                    m_paletteCombo.Items.Add (new SeparatorListBoxItem ());
                separatorAdded = true;
                m_paletteCombo.Items.Add (palette);
                }
            }

        /// <summary>
        /// Selects the palette of the current material (else the palette chosen last, else the first) and, in its
        /// preview list, the current material.
        /// </summary>
        private void SelectInitialSelection ()
            {
            int paletteIndex = -1;
            if (!String.IsNullOrEmpty (m_paletteName))
                paletteIndex = m_paletteCombo.Items.IndexOf (m_paletteName);
            if (paletteIndex < 0 && null != s_lastSelectedPalette)
                paletteIndex = m_paletteCombo.Items.IndexOf (s_lastSelectedPalette);
            if (paletteIndex < 0 && 0 < m_paletteCombo.Items.Count)
                paletteIndex = 0;
            if (paletteIndex < 0)
                return;

            if (paletteIndex == m_paletteCombo.SelectedIndex)
                SynchronizeComboButtons ();
            else
                m_paletteCombo.SelectedIndex = paletteIndex;

            foreach (ListViewItem item in m_previewListView.Items)
                {
                if (item.Text == m_materialName)
                    {
                    item.Selected = true;
                    item.EnsureVisible ();
                    break;
                    }
                }
            }

        /// <summary>
        /// Shows the materials of the selected palette in the preview list; each item's Tag is the address of the
        /// host's material record.
        /// </summary>
        private void SynchronizeComboButtons ()
            {
            string palette = m_paletteCombo.SelectedItem as string;
            m_previewListView.BeginUpdate ();
            m_previewListView.Items.Clear ();
            m_previewListView.LargeImageList.Images.Clear ();
            if (null != palette)
                {
                s_lastSelectedPalette = palette;
                foreach (string material in MaterialPalettes.GetMaterialNames (palette))
                    {
                    m_previewListView.LargeImageList.Images.Add (MaterialPalettes.GetPreview (palette, material, m_previewListView.LargeImageList.ImageSize));
                    ListViewItem item = new ListViewItem (material, m_previewListView.LargeImageList.Images.Count - 1);
                    item.Tag = MaterialPalettes.GetMaterialRecord (palette, material).ToInt64 ();
                    m_previewListView.Items.Add (item);
                    }
                }
            m_previewListView.EndUpdate ();
            }
    }
}
