namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// A combo box item of the gradient tab: a label and the value it stands for.
    /// </summary>
    internal class GradientComboBoxItem
    {
        private int    m_intValue;
        private string m_label;

        public GradientComboBoxItem(int intValue, string label)
            {
            m_intValue = intValue;
            m_label = label;
            }

        public int IntValue { get { return m_intValue; } }

        public override string ToString() { return m_label; }
    }
}
