// The base of the valve operator draws that ValveOperator's Handwheel and ValveWrench draw through: an operator's geometry.
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public abstract class ValveOperatorDraw
    {
        public abstract List<ElementHolder> Create3DElements();
    }
}
