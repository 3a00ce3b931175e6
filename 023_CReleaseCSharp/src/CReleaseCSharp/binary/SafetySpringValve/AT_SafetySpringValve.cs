/*
 * Defines a regulator component that keeps the base setup unchanged and draws no 3D geometry.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.ComponentLibrary.Valve;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace SafetySpringValve
{
    // Parts
    // Inline Valves - Generic - Regulator Safety Spring

    sealed class AT_SAFETY_SPRING_VALVE : FluidRegulator
    {
        public override void Setup()
        {
            base.Setup();
        }

        /// <summary>
        /// Each call replaces the inherited elements field with a new empty list and returns that
        /// same list, so callers always receive zero holders.
        /// </summary>
        public override List<ElementHolder> Create3DElements() { elements = new List<ElementHolder>(); return elements; }

    }
}
