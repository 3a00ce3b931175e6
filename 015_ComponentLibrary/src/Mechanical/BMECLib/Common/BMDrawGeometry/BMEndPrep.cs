/////////////////////////////////////////////////////////////////////////////////////////////+
// BMECLib
// Common
// BMDrawGeometry
// BMEndPrep.cs
// $Revision: 7.12$
/////////////////////////////////////////////////////////////////////////////////////////////+

using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using System.IO;


namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Class that creates the EndPrep (male) geometry
    /// </summary>
    public abstract class BMEndPrep : BaseGeometry
    {
        /// <summary>
        /// Port whose location, direction and orientation place the end prep.
        /// </summary>
        protected Port port;
        /// <summary>
        /// Optional. When present, its INSULATION_THICKNESS adds an insulation shell.
        /// </summary>
        protected IECInstance compInstance;
        public BMEndPrep()
        {
        }
    }

    /// <summary>
    /// Draws a socket-weld end prep as a round shell. Its depth is the socket depth and it sits at
    /// the port, moved forward by the end-prep length.
    /// </summary>
    public class SockWeldEndPrep : BMEndPrep
    {

        public SockWeldEndPrep()
        {
        }

        /// <summary>
        /// Creates its own BMApplication, which Create3DElements uses to build the gathered
        /// element.
        /// </summary>
        public SockWeldEndPrep(Port port)
        {
            this.port = port;
            this.bmApp = new BMApplication();
        }

        /// <summary>
        /// Same as the previous constructor, but also keeps the component so insulation can be read
        /// from it.
        /// </summary>
        public SockWeldEndPrep(Port port, IECInstance component)
        {
            this.port = port;
            this.compInstance = component;
            this.bmApp = new BMApplication();
        }

        /// <summary>
        /// Returns null when the port has no socket diameter or depth. Otherwise it returns a list
        /// with the shell and, when insulation exceeds 0.01, an insulation shell of the same depth.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            double mainShellDepth = 0.0;
            DPoint3d loc = port.Location;
            DVector3d dir = port.Direction;
            List<ElementHolder> holders = null;
            BMechEndData mainEndData = new BMechEndData();
            BMGatheredElement ele = bmApp.CreateGatheredElement();
            // A port that is not a FluidPort makes mechPort null, and the next line then throws.
            FluidPort mechPort = port as FluidPort;

            if (mechPort.DiameterSocketEnd == 0 || mechPort.SocketDepth == 0)
                return null;

            mainEndData.Width = mechPort.DiameterSocketEnd;
            mainEndData.Depth = mainEndData.Width;
            mainEndData.Shape = BMdEndShape.Round;
            mainShellDepth = mechPort.SocketDepth;
            ele.Cursor.Initialize();

            // Moves the start point forward along the port direction by the script's end-prep
            // length, which is 0 when there is no script.
            loc = DPoint3d.FromSumOf(ref loc, ref dir, BMEndPrepHelper.GetEndPrepLength(port));

            ele.Cursor.Location = loc;
            DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
            ele.Cursor.Orientation = orientation;
            // Negative half of the gap between socket and pipe diameter. For example, socket 2.5
            // and pipe 2 give -0.25.
            double shellOffset = -1 * (mechPort.DiameterSocketEnd - mechPort.Diameter) / 2;

            ele.AddSurface(mainEndData, mainEndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Default, BMdComponentType.Whole, mainShellDepth, shellOffset);
            holders = new List<ElementHolder>();
            ElementHolder mainEndHolder = ele.Create();
            mainEndHolder.SetGraphicsType(BMdGraphicsType.Default, false);
            holders.Add(mainEndHolder);

            double insulation = 0;
            if (compInstance != null)
            {
                // Reads the component's INSULATION_THICKNESS property value.
                insulation = compInstance.GetPropertyValue("INSULATION_THICKNESS").DoubleValue;
            }


            // Values at or below 0.01 count as no insulation.
            if (insulation > 0.01)
            {
                // The width grows by twice the insulation thickness. For example, 2.5 with 0.5
                // becomes 3.5.
                mainEndData.Width = mainEndData.Width + 2 * insulation;
                BMGatheredElement ele2 = bmApp.CreateGatheredElement();
                ele2.Cursor.Location = loc;
                ele2.Cursor.Orientation = orientation;
                ele2.AddSurface(mainEndData, mainEndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Insulation, BMdComponentType.Whole, mainShellDepth, -insulation);
                ElementHolder insEndHolder = ele2.Create();
                insEndHolder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                if (insEndHolder != null)
                {
                    holders.Add(insEndHolder);
                }

            }
            return holders;
        }
    }
}
