using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>The EC type of a template's element colours: values are ElementColor objects.</summary>
    public class ECElementColorType : ECPrimitiveType
    {
        public static readonly ECElementColorType Instance = new ECElementColorType ();

        private ECElementColorType () : base ("ECElementColor", typeof (ElementColor))
        {
        }
    }
}
