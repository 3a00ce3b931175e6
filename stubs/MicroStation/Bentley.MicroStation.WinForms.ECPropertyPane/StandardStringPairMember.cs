// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.StandardStringPairMember (MicroStation property pane):
// one standard value of a string property: the text shown and the value stored.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class StandardStringPairMember
    {
        public StandardStringPairMember(string displayString, string valueString)
        {
            DisplayString = displayString;
            ValueString = valueString;
        }

        public string DisplayString { get; }
        public string ValueString { get; }

        public override string ToString() => DisplayString;
    }
}
