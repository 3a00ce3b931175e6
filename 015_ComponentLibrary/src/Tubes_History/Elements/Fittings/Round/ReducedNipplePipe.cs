/*
 * Extends the nipple pipe with a hexagonal reducer hub. Setup adds the hub dimensions to the
 * nipple's length and port setup. Create3DElements draws the full nipple first and then appends a
 * hexagonal nut shape at the main port, sized between the main and run port diameters.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	/// <summary>
	/// Class to model a Reduced nipple pipe
	/// </summary>
	public class ReducedNipplePipe : NipplePipe
	{
        /// <summary>
		/// Dimensions of Reduced NipplePipe
		/// </summary>
        protected double hubWidth;
        protected double hubDepth;
        protected double flatLength;

        ///<summary>
        /// Default Constructor for ReducedNipplePipe Class
        /// </summary>
        public ReducedNipplePipe(){}

        /// <summary>
        /// Create3DElements function for ReducedNipplePipe class
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            try
            {
                Setup();
                // The base call runs Setup again through this override and rebuilds the nipple
                // elements. Its returned list replaces elements.
                elements = base.Create3DElements();
                // Because && binds before ||, the hub is drawn either when flat length and hub
                // depth are both positive, or whenever hub width is positive.
                if (flatLength > 0.0 && hubDepth > 0.0 || hubWidth > 0.0)
                {
                    // The hub is placed at the main port and points along +X, the same axis as the
                    // nipple's center line.
                    NutHexagonal reducerHub = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, runPort.Diameter, mainPort.Location, DVector3d.FromXYZ(1.0, 0.0, 0.0));
                    List<ElementHolder> solidElementList = reducerHub.Create3DElements();

                    if (solidElementList != null)
                    {
                        foreach (ElementHolder elmt1 in solidElementList)
                            elmt1.SetGraphicsType(BMdGraphicsType.SolidFill, false);

                        elements.AddRange(solidElementList);
                    }
                }
            }
            catch (System.Exception ex)
            {
                string errorMessage = ex.Message;
            }
            return elements;
        }


		/// <summary>
		/// Setup function for ReducedNipplePipe class
		/// </summary>
		public override void Setup()
		{
            try
            {
                // base.Setup loads Length and places the ports before the hub dimensions are read.
                base.Setup();
                hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
                hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");
                flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");
            }
            catch (System.Exception ex)
            {
                string errorMessage = ex.Message;
            }
        }
	}


}
