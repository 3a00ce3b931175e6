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
    }
}
