// Stand-in for Bentley.UI.Controls.WinForms.TrueColorPicker (Bentley UI controls library): picks an RGB colour with
// three numeric fields (Red, Green, Blue); ValueChanged is raised when the user changes one.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class TrueColorPicker : UserControl
    {
        readonly NumericUpDown red = new NumericUpDown { Name = "Red" }, green = new NumericUpDown { Name = "Green" }, blue = new NumericUpDown { Name = "Blue" };
        bool setting;

        public event EventHandler ValueChanged;

        public TrueColorPicker(Color color)
        {
            Size = new Size(240, 100);
            int top = 5;
            foreach (var box in new[] { red, green, blue })
            {
                box.Minimum = 0;
                box.Maximum = 255;
                box.Location = new Point(5, top);
                box.ValueChanged += (s, e) => { if (!setting) ValueChanged?.Invoke(this, EventArgs.Empty); };
                Controls.Add(box);
                top += 28;
            }
            SelectedColor = color;
        }

        public Color SelectedColor
        {
            get { return Color.FromArgb((int)red.Value, (int)green.Value, (int)blue.Value); }
            set
            {
                setting = true;
                red.Value = value.R;
                green.Value = value.G;
                blue.Value = value.B;
                setting = false;
            }
        }

        public void SynchEnabledStateWithCheckbox(bool state)
        {
            red.Enabled = green.Enabled = blue.Enabled = state;
        }
    }
}
