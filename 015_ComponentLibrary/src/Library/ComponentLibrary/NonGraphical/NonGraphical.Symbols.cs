using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Components.NonGraphical
{
    /// <summary>
    /// The members of IBMechComponent that the other fragment (NonGraphical.cs) lacks. A NonGraphical entity is of
    /// infinitely small size: like its end data, it has no key points, dimensions, label or drawing symbol.
    /// </summary>
    public partial class NonGraphical
    {
        public List<ElementHolder> CreateKeyPoints()
        {
            return new List<ElementHolder>();
        }

        public List<ElementHolder> CreateDimensions()
        {
            return new List<ElementHolder>();
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            return new List<ElementHolder>();
        }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            return null;
        }
    }
}
