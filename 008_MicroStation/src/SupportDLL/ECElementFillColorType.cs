using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>The EC type of a template's fill colours: values are ElementFillColor objects.</summary>
    public class ECElementFillColorType : ECPrimitiveType
    {
        public static readonly ECElementFillColorType Instance = new ECElementFillColorType ();

        private ECElementFillColorType () : base ("ECElementFillColor", typeof (ElementFillColor))
        {
        }

        /// <summary>A colour read from its text: a colour index, or "R,G,B" for a true colour.</summary>
        public override object Convert (object value)
        {
            string text = value as string;
            if (null == text)
                return base.Convert (value);
            ElementFillColor color = new ElementFillColor ();
            string[] rgb = text.Split (',');
            if (3 == rgb.Length)
            {
                color.Type = ColorType.True;
                color.RGB = System.Drawing.Color.FromArgb (int.Parse (rgb[0]), int.Parse (rgb[1]), int.Parse (rgb[2]));
            }
            else
                color.Index = int.Parse (text);
            return color;
        }
    }
}
