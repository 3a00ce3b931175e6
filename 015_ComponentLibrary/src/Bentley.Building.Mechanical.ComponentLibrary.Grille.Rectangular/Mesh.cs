using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary
{
    /// <summary>
    /// The members of IBMechComponent as Grille.Round.SideMesh holds them, for the components whose other fragment
    /// (Bentley.Building.Mechanical.ComponentLibrary.cs) holds only the discipline and end data (RoundConnection, Fixture,
    /// Mesh): it keeps the BMECObject it is given, has no ports or placement points and draws nothing.
    /// </summary>
    public abstract class NonDrawingComponent
    {
        /// <summary>
        /// Kept only so that callers can read it back. Setup never uses it.
        /// </summary>
        private IBMECObject _bmECObject;

        public IBMECObject BMECObject
        {
            get { return _bmECObject; }
            set { _bmECObject = value; }
        }

        /// <summary>
        /// Ports and PlacementPoints are null, not empty, so callers must check for null before
        /// iterating.
        /// </summary>
        public List<Port> Ports
        {
            get { return null; }
        }

        public List<PlacementPoint> PlacementPoints
        {
            get { return null; }
        }

        public void Setup()
        {
        }

        /// <summary>
        /// Every creation method returns null, so no geometry, key points, dimensions, symbol or
        /// label ever comes from these components.
        /// </summary>
        public List<ElementHolder> Create3DElements()
        {
            return null;
        }

        public List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }

        public List<ElementHolder> CreateDimensions()
        {
            return null;
        }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            return null;
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }
    }
}

namespace Bentley.Building.Mechanical.ComponentLibrary.Grille.Rectangular
{
    /// <summary>The rest of Mesh: the members of IBMechComponent of a component that draws nothing.</summary>
    public partial class Mesh : NonDrawingComponent
    {
    }
}
