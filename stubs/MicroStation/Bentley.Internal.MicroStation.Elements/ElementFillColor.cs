// Stand-in for Bentley.Internal.MicroStation.Elements.ElementFillColor (MicroStation host API): an element's fill
// colour, which may be a gradient of key colours.
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation.Elements
{
    /// <summary>
    /// Keeps gradient settings and its own copy of the key array; key indexes out of range give
    /// null, and Clone copies that array so clones do not share it.
    /// </summary>
    public class ElementFillColor : ElementColor
    {
        GradientKeyColor[] keys = new GradientKeyColor[0];

        public GradientMode GradientMode { get; set; } = GradientMode.Linear;
        public GradientFlags GradientFlags { get; set; }
        public double GradientAngle { get; set; }
        public double GradientShift { get; set; }
        public double GradientTint { get; set; }
        public int NumGradientKeys { get; set; }

        public ElementFillColor()
        {
            SupportedTypes |= SupportedType.Gradient | SupportedType.NoFill;
        }

        public ElementFillColor(ColorSupport support) : this() { }

        public GradientKeyColor GetGradientKeyColor(int index) => index >= 0 && index < keys.Length ? keys[index] : null;

        public ElementColor GetGradientKey(int index) => index >= 0 && index < keys.Length ? keys[index] : null;

        public void SetGradientKeyColors(int numKeys, GradientKeyColor[] colors)
        {
            keys = (GradientKeyColor[])colors.Clone();
            NumGradientKeys = numKeys;
        }

        public override object Clone()
        {
            var clone = (ElementFillColor)base.Clone();
            clone.keys = (GradientKeyColor[])keys.Clone();
            return clone;
        }
    }
}
