namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// A data type offered for processing, listed by its label.
    /// </summary>
    public class XmlProcessingData
        {
        public string Label;
        public string Name;
        public bool Selected;

        public XmlProcessingData (string label, string name, bool selected)
            {
            Label = label;
            Name = name;
            Selected = selected;
            }

        /// <summary>
        /// The checked list box shows items through ToString, so Label is the text the user sees.
        /// </summary>
        public override string ToString ()
            {
            return Label;
            }
        }
    }
