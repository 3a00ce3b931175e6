/*
 * Draws a knife gate valve as one cylindrical shell spanning both port lengths, oriented by a
 * frame built from the main port. It derives from BaseGeometry rather than ValveDraw, so it keeps
 * its own port and length fields. Create3DElements reads only mainPort, and CreateInsulation
 * widens both ports, runs it with insulationThickness set and relabels the result as Insulation.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using OPM = Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Knife gate valve orientation matrix , draw 3d elements and insulation
    /// </summary>
    public class KnifeGateValveDraw : BaseGeometry
    {
        #region Private/protected variables
        /// <summary>
        /// Ports are held as FluidPort instances built from the constructor arguments;
        /// CreateInsulation changes their diameters.
        /// </summary>
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double mainLength;
        protected double runLength;
        #endregion

        #region Public variables
        /// <summary>
        /// Knife gate valve draw .
        /// </summary>
        /// <param name="mainPort">main port</param>
        /// <param name="runPort">run port</param>
        /// <param name="compLength">component length</param>
        public KnifeGateValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
        {
            // The component length is split evenly, so 300 gives main and run lengths of 150 each.
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.mainLength = compLength / 2;
            this.runLength = compLength / 2;
        }

        /// <summary>
        /// Takes the two lengths separately; only their sum is used when drawing.
        /// </summary>
        public KnifeGateValveDraw(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.mainLength = mainLength;
            this.runLength = runLength;
        }
        #endregion

        #region OMV for Orientation matrix
        /// <summary>
        /// Orientation matrix for angle valves 
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        private DMatrix3d GetOrientationMatrix(FluidPort port)
        {
            // Columns are x = reversed port direction, z = port orientation, y = x × z; direction
            // (1,0,0) with orientation (0,0,1) gives x = (-1,0,0) and y = (0,1,0).
            DMatrix3d rMatrix3D = DMatrix3d.Zero;
            DVector3d xColumn = port.Direction;
            DVector3d zColumn = port.Orientation;
            xColumn.ScaleInPlace(-1);
            DVector3d yColumn = xColumn.CrossProduct(ref zColumn);
            rMatrix3D.InitColumns(ref xColumn, ref yColumn, ref zColumn);
            return rMatrix3D;
        }
        #endregion

        #region Overridden Method, Create3DElements and Create3DElements along with insulation
        /// <summary>
        /// Create 3d elements based on the relevant structures
        /// </summary>
        /// <returns>Created element holders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            try
            {
                // Offset is minus half the gap between flange-end and bore diameters: 200 and 150
                // give -25; after insulating by 10 the bore is 170 and the offset -15, while the
                // shell diameter stays at DiameterFlangeEnd.
                double offsetLength = -(mainPort.DiameterFlangeEnd - mainPort.Diameter) / 2;
                CylindricalShell knifeGateValveShell = new CylindricalShell(DPoint3d.FromXYZ(0, 0, 0), GetOrientationMatrix(mainPort),
                                                                        mainLength + runLength, mainPort.DiameterFlangeEnd, offsetLength, true);

                // No graphics type is set here; CreateInsulation labels these shapes as
                // Insulation.
                List<ElementHolder> knifeGateValveElements = knifeGateValveShell.Create3dElements();
                if (knifeGateValveElements != null)
                    elementsList.AddRange(knifeGateValveElements);
            }
            catch (System.Exception)
            {
            }
            // Exceptions are swallowed, so a failure returns an empty list.
            return elementsList;
        }

        /// <summary>
        /// Create Rectangular Valve Insulation with Value Parameters
        /// </summary>
        /// <param name="insulationThickness">insulation thickness</param>
        /// <returns>Created Insulation Element</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elementsList = new List<ElementHolder>();
            mainPort.Diameter = mainPort.Diameter + 2 * insulationThickness;
            runPort.Diameter = runPort.Diameter + 2 * insulationThickness;
            this.insulationThickness = insulationThickness;
            elementsList.AddRange(Create3DElements());
            if (elementsList != null)
            {
                foreach (ElementHolder elem in elementsList)
                    elem.SetGraphicsType(BMdGraphicsType.Insulation);
            }
            // Create3DElements does not read insulationThickness or runPort, so the insulation
            // shape changes only through the wider main bore's effect on the offset; the widened
            // diameters stay on the ports.
            this.insulationThickness = 0;
            return elementsList;
        }
        #endregion
    }
}
