using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Grille.Rectangular
{
    /// <summary>
    /// The rest of Mesh (its other fragment, Bentley.Building.Mechanical.ComponentLibrary.cs, holds the discipline and
    /// end data): the members of IBMechComponent as its sibling Grille.Round.SideMesh holds them. It keeps the
    /// BMECObject it is given, has no ports or placement points and draws nothing.
    /// </summary>
    public partial class Mesh
    {
        private IBMECObject _bmECObject;

        public IBMECObject BMECObject
        {
            get { return _bmECObject; }
            set { _bmECObject = value; }
        }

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
