using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Bentley.Interop.MicroStationDGN;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;
using B = Bentley.Building.Mechanical.ComponentLibrary.Common;
using D = Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
    public class DoubleOrificeValve : AirReleaseValve
    {
        #region Constructors
        public DoubleOrificeValve()
        {

        }
        #endregion

        #region IComponent Setup
        /// <summary>
        /// Same sequence as the other air release valves: setup, body, optional insulation,
        /// female-end adjustment, end preps, then symbology over everything collected.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            this.elements = new List<ElementHolder>();

            // Exceptions are swallowed, so a failed draw returns the partial or empty list instead
            // of throwing.
            try
            {
                // Call component setup
                this.Setup();

                //Draw the component
                //create an instance of the valve geometry class and draw 
                DoubleOrificeValveDraw valveDraw = new DoubleOrificeValveDraw(this.mainPort, this.valveLength, this.compDiameter, this.outletDiameter, this.outletLength);
                // Unlike the double-acting valve, this draw class also takes outletLength, the
                // center-to-outlet distance.
                List<ElementHolder> compShape = valveDraw.Create3DElements();

                //Check for null (Create3DElements may return a list containing null) and add to output list
                if (compShape != null)
                {
                    this.elements.AddRange(compShape);
                }

                // A thickness at or below 0.001 counts as no insulation.
                if (insulationThickness > 0.001)
                {
                    //create insulation if insulation is turned on for the component
                    this.elements.AddRange(valveDraw.CreateInsulation(insulationThickness));
                }

                //Use this utility if the main port is female. Place it before end treatment geometry creation if caps are to be rendered with shrink or weld.
                this.AdjustGeometryForFemaleEndPreps(this.mainPort);

                //perform the following commands regardless of insulation type
                CreateEndPreps();

                //set the symbology for valves
                D.BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.ByDiscipline, this._bmECObject);
            }
            catch (System.Exception e)
            {
                //dump the error message
                String mes = e.Message;
            }
            return this.elements;
        }

        //deserialize ECClass instance of component
        public override void Setup()
        {
            // Adds nothing to AirReleaseValve.Setup; the override only delegates.
            base.Setup();
        }
        #endregion
    }
}
