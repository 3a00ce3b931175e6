// Stand-in for Bentley.Internal.MicroStation.Elements.ColorType (MicroStation host API): how an element colour is given.
namespace Bentley.Internal.MicroStation.Elements
{
    public enum ColorType
    {
        None = 0,
        Indexed = 1,
        True = 2,
        Book = 3,
        FillColor = 4,
        Grayscale = 5,
    }
}
