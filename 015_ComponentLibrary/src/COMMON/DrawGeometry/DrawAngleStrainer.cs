/*
 * Builds the solid model of an angle strainer. The constructor derives the strainer, bottom and
 * elevation sizes from the bowl length and the run port diameter. Create3DElements turns these
 * sizes into cylinders for the bowl, its handle, the run and main connections, and a thin vertical
 * and horizontal straining element. Any exception inside Create3DElements is discarded, and the
 * elements already added are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawAngleStrainer : BaseGeometry
    {
        #region Variables
        private FluidPort mainPort;
        private FluidPort runPort;
        /// <summary>
        /// Distance to the end of the main connection cylinder; the constructor shortens it by the
        /// run diameter divided by 2.6.
        /// </summary>
        private double centerLength;
        private double bowlLength;
        /// <summary>
        /// Run port diameter times 1.1. The handle uses it times 1.1 again, and the straining
        /// pieces use a sixth of it.
        /// </summary>
        private double stainerDiameter;
        private double stainerLength;
        private double bottomLength;
        private double runLength;
        /// <summary>
        /// Height at which the bowl cylinder and the handle end: bowlLength minus runLength.
        /// </summary>
        private double elevatePt;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mainPort"></param>
        /// <param name="runPort"></param>
        /// <param name="centerLength"></param>
        public DrawAngleStrainer(FluidPort mainPort, FluidPort runPort, double centerLength, double runLength, double bowlLength)
        {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.centerLength = centerLength;
            this.runLength = runLength;
            this.bowlLength = bowlLength;
            
            // Example: a run diameter of 2.6 and a centerLength of 10 leave 9 for the main
            // connection.
            this.centerLength -= runPort.Diameter / 2.6;
            this.stainerDiameter = runPort.Diameter * 1.1;
            // The bowl is split 20/80. With bowlLength 10, bottomLength is 2 and stainerLength is
            // 8; with runLength 4, elevatePt is then 6.
            this.bottomLength = bowlLength * 0.2;
            this.stainerLength = bowlLength - bottomLength;
            this.elevatePt = bowlLength - runLength;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Create 3D Elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> element = new List<ElementHolder>();

            try
            {
                DPoint3d startPoint = ((Port)runPort).Location;
                // The bowl cylinder ends at height elevatePt above the run port's X position and
                // is laid along the run direction.
                DPoint3d endPoint = DPoint3d.FromXYZ(startPoint.X, 0, elevatePt);
                Cylindrical cylinder = new Cylindrical(stainerDiameter, stainerDiameter, stainerLength,
                    DPoint3d.FromXYZ(0, 0, 0), endPoint, ((Port)runPort).Direction);

                // creating the strainer handle
                SolidCylinder strainer = new SolidCylinder(stainerDiameter * 1.1, stainerDiameter * 1.1, bowlLength * 0.1, 0.0, endPoint, ((Port)runPort).Direction);

                //creating the run port connection
                startPoint = ((Port)runPort).Location;
                // The run connection ends at bottomLength - runLength, which is 2 - 4 = -2 with
                // the numbers above.
                endPoint = DPoint3d.FromXYZ(startPoint.X, 0, bottomLength - runLength);

                Cylindrical cylinder2 = new Cylindrical(runPort.Diameter, runPort.Diameter, bottomLength,
                    DPoint3d.FromXYZ(0, 0, 0), endPoint, ((Port)runPort).Direction);

                //creating the main port connection
                endPoint = DPoint3d.FromXYZ(centerLength, 0, 0);
                // Ends at X = centerLength on the axis through the origin and is aimed along the
                // main port direction.
                Cylindrical cylinder3 = new Cylindrical(runPort.Diameter, runPort.Diameter, centerLength,
                    DPoint3d.FromXYZ(0, 0, 0), endPoint, ((Port)mainPort).Direction);
                
                // creating the vertical straining element
                endPoint = DPoint3d.FromXYZ(((Port)runPort).Location.X, 0, elevatePt + bowlLength*0.1);
                // Sits one tenth of the bowl length above elevatePt and uses a sixth of the
                // strainer diameter.
                SolidCylinder strainingElement = new SolidCylinder(stainerDiameter / 6, stainerDiameter / 6, bowlLength * 0.1, 0.0, endPoint, ((Port)runPort).Direction);


                //creating the horizontal element
                BMechEndData endData1 = new BMechEndData();
                endData1.Width = stainerDiameter/6;
                endData1.Depth = endData1.Width;
                endData1.Shape = BMdEndShape.CylindricalEnd;

                BMechEndData endData2 = new BMechEndData();
                endData2.Width = stainerDiameter / 6;
                endData2.Depth = endData1.Width;
                endData2.Shape = BMdEndShape.CylindricalEnd;

                // The horizontal piece starts 0.1 × bowlLength before the run port X, at the same
                // height as the vertical piece. That offset is half of its 0.2 × bowlLength
                // length.
                DPoint3d startpoint = DPoint3d.FromXYZ(((Port)runPort).Location.X - bowlLength * 0.1, 0, elevatePt + bowlLength * 0.1);

                BMGatheredElement gatheredElement = bmApp.CreateGatheredElement();
                gatheredElement.Cursor.Location = startpoint;

                gatheredElement.AddSolid(endData1, endData2, DPoint3d.Zero, BMdGraphicsType.GraphicsBody, BMdComponentType.MechComponent,
                    bowlLength * 0.2);

                // The gathered element is added first. The cylinders built above only yield
                // elements in the calls below, so an exception here leaves them all out of the
                // result.
                element.Add(gatheredElement.Create());

                // Add Cylindrical Elements to component files
                element.AddRange(cylinder.Create3DElements());
                element.AddRange(cylinder2.Create3DElements());
                element.AddRange(cylinder3.Create3DElements());
                element.AddRange(strainer.Create3DElements());
                element.AddRange(strainingElement.Create3DElements());
            }
            catch(Exception)
            {

            }
            // After an exception, the list holds only what was added before it.
            return element;
        }
        #endregion
    }
}
