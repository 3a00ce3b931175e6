/*
 * Models a straight nipple pipe of the length stored in LENGTH. Setup reads that length and
 * positions the two ports from it. Create3DElements then draws the pipe body between the ports,
 * optional insulation, end preparations and a center line. It applies symbology to everything and
 * finally calls the base length adjustment. The reduced nipple subclass reuses this sequence and
 * adds to the returned list.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	/// <summary>
	/// Class to model a nipple pipe
	/// </summary>
	public class NipplePipe : TwoPortPipingComponent
	{
        ///   <summary>
        ///   Double Values
        ///   </summary>
		protected double Length; 

		/// <summary>
		/// Default Constructor for NipplePipe Class
		/// </summary>
		public NipplePipe(){}

		/// <summary>
		/// Create3DElements function for NipplePipe
		/// </summary>
		/// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // A fresh list is created on each call, so repeated calls do not accumulate geometry.
            elements = new List<ElementHolder>();
            try
            {
                // Setup must run before drawing, since it loads Length and places the ports that
                // PipeDraw uses.
                Setup();
                PipeDraw elem = new PipeDraw(Length, mainPort, runPort);
                List<ElementHolder> tempElems = elem.Create3DElements();

                if (tempElems != null)
                    elements.AddRange(tempElems);

                if (insulationThickness > 0.001)
                {
                    tempElems = elem.CreateInsulation(insulationThickness);

                    if (tempElems != null)
                        elements.AddRange(tempElems);
                }

                // Only the main port is passed to the female end prep adjustment, and this happens
                // before the end preps are created.
                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();
                
                // The center line is added before symbology is set, so it is included in the list
                // that receives symbology.
                CreateCenterLine();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySymbology, _bmECObject);

                LengthAdjustment();
            }
            catch (System.Exception ex)
            {
                // Any exception stops drawing, and the partial list is returned.
                string errorMessage = ex.Message;
            }
            return elements;
        }

		/// <summary>
		/// Function to draw center line of NipplePipe
		/// </summary>
		public virtual void CreateCenterLine()
		{
			FluidPort port = this.mainPort;
			List<ElementHolder> lines = new List<ElementHolder>();
			double endLength = BMEndPrepHelper.GetEndPrepLength(port);		//End Preparation Length
			double engLength = BMEndPrepHelper.GetEngagementLength(port);
			DPoint3d linePointB, linePointA, temppt;
            
			// The line runs from the main port location Length units along +X. For example, a port
			// at (0,0,0) with Length 150 gives a line ending at (150,0,0).
			linePointA = new DPoint3d(port.Location.X + Length , port.Location.Y, port.Location.Z);
			temppt = new DPoint3d(port.Location.X, port.Location.Y, port.Location.Z);
			linePointB = new DPoint3d(temppt.X, port.Location.Y, port.Location.Z);
			lines.Add(_app.CreateLineElement(linePointB, linePointA));

            foreach (ElementHolder elmt in lines)
            {
                if (elmt != null)
                    elmt.SetGraphicsType(BMdGraphicsType.Line, false);
            }
            elements.AddRange(lines);
		}

		/// <summary>
		/// Setup function for NipplePipe
		/// </summary>
		public override void Setup()
		{
			try
			{
				base.Setup();
				// Length is read after base.Setup so that the port initialization below uses the
				// current value.
				Length = _bmECObject.GetDoubleValue("LENGTH");
				portInitializationSetup(Length);
			}
			catch(System.Exception ex)
			{
				string errorMessage = ex.Message;
			}
		}
	}
}
