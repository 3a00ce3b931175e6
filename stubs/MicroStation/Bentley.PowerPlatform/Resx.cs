// Stand-in for Bentley.PowerPlatform.Resx (PowerPlatform resources): the product's name strings.
namespace Bentley.PowerPlatform
{
    public static class Resx
    {
        public static string ProductNames_ProductName => "MicroStation";
    }
}
