/*
 * Models a straight rectangular duct silencer holding a row of box-shaped inserts, called dampers
 * in the code, across its width. Setup reads the size properties through setFittingDefaults, which
 * forces both port sizes to the body size and trims the damper count to fit. It then places the
 * main port at the origin and the run port at the far end. Create3DElements runs Setup first and
 * then draws the body, optional insulation, end preparations and centre line; every drawing method
 * reads the fields Setup leaves behind, so none of them has valid input before it runs.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    ///<summary>         HVAC Rectangular Silencer </summary>
    ///<Description>     This class contains properties and functions used for creating 
    ///                  a rectangular silencer with dampers </Description>
    public class HvacRectangularSilencer : HvacComponent
    {
        #region Private Members

        /// <summary>
        /// Body size, read from LENGTH, HEIGHT and WIDTH on each Setup; CreateInsulation enlarges
        /// height and width in place.
        /// </summary>
        double length;
        double height;
        double width;
        /// <summary>
        /// Port sizes; setFittingDefaults overwrites them with the body width and height, so both
        /// ports end up matching the body.
        /// </summary>
        double mainHeight;
        double mainWidth;
        double runHeight;
        double runWidth;

        /// <summary>
        /// Damper width, the gap between neighbouring dampers and the requested count, read from
        /// the damper properties.
        /// </summary>
        double damperWidth;
        double damperSpaceDist;
        /// <summary>
        /// Margin left on each side so the row of dampers is centred across the width.
        /// </summary>
        double damperSideSpace;
        /// <summary>
        /// Held as a double because the fit loop counts it down as a double and create3DProfile
        /// compares an int counter against it.
        /// </summary>
        double numDampers;

        /// <summary>
        /// Replaced in Setup by the ports found at sequence 1 and 2 in _ports.
        /// </summary>
        private RectangularGasPort mainPort;
        private RectangularGasPort runPort;

        #endregion

        #region Constructor

        /// <summary>
        /// Adds main first and run second; createCenterLine relies on that order when it indexes
        /// _ports 0 and 1.
        /// </summary>
        public HvacRectangularSilencer()
        {
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Any difference between the body and port sizes is resolved in favour of the body, and
        /// the result is written back so the stored properties agree with the fields.
        /// </summary>
        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            width = GetPropertyAsDouble("WIDTH", true);

            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            runHeight = GetPropertyAsDouble("RUN_HEIGHT", true);
            runWidth = GetPropertyAsDouble("RUN_WIDTH", true);

            damperWidth = GetPropertyAsDouble("DAMPER_WIDTH", true);
            damperSpaceDist = GetPropertyAsDouble("DAMPER_SPACE_DISTANCE", true);
            numDampers = GetPropertyAsDouble("NUMBER_OF_DAMPERS", true);

            if (Math.Abs(width - runWidth) > 0)
            {
                runWidth = width;
                SetPropertyAsDouble("RUN_WIDTH", runWidth, true);
            }

            if (Math.Abs(height - runHeight) > 0)
            {
                runHeight = height;
                SetPropertyAsDouble("RUN_HEIGHT", runHeight, true);
            }
            if (Math.Abs(mainWidth - width) > 0)
            {
                mainWidth = width;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }
            if (Math.Abs(mainHeight - height) > 0)
            {
                mainHeight = height;
                SetPropertyAsDouble("MAIN_HEIGHT", mainHeight, true);
            }

            // A row of n dampers needs n widths plus n−1 gaps. With width 1000, damper width 100,
            // gap 50 and 8 dampers, the row needs 1150. The loop tries 7 (1000, rejected because
            // the test is strictly greater) and settles on 6 (850), leaving 75 on each side.
            double totDampersWidth = numDampers * damperWidth + (numDampers - 1) * damperSpaceDist;
            if (width < totDampersWidth)
            {
                // Counts down from one less than requested. If no count fits, numDampers stays
                // unchanged while totDampersWidth holds the one-damper width, and the side space
                // can then come out negative.
                for (double numDamper = (numDampers - 1); numDamper > 0; --numDamper)
                {
                    totDampersWidth = numDamper * damperWidth + (numDamper - 1) * damperSpaceDist;
                    if (width >totDampersWidth)
                    {
                        numDampers = numDamper;
                        SetPropertyAsDouble("NUMBER_OF_DAMPERS", numDampers, true);
                        break;
                    }
                }
            }
            // Uses whichever total the steps above ended with.
            damperSideSpace = (width - totDampersWidth) / 2;
        }

        /// Creates a profile for the Silencer
        /// <param name="insulation">if false-show body else show insulation</param>
        private List<ElementHolder> create3DProfile(bool insulation)
        {
            // Builds either the insulation shell alone or the full body with its dampers. The
            // insulated call draws at whatever size the fields hold, so it relies on
            // CreateInsulation having enlarged them first. Exceptions are swallowed and the
            // elements gathered so far are returned.
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                BMGatheredElement gatheredElement = _app.CreateGatheredElement();

                BMechEndData endData = new BMechEndData();
                BMechEndData mainEnd = new BMechEndData();

                if (insulation)
                {
                    endData.Width = width;
                    endData.Depth = height;
                    endData.Shape = BMdEndShape.e90_X_RECTANGULAR;
                    endData.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.Zero;
                    gatheredElement.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.eINSULATION,
                                               BMdComponentType.eDUCT, length);

                    elements.Add(gatheredElement.Create());
                }
                else
                {
                    endData.Width = width;
                    endData.Depth = height;
                    endData.Shape = BMdEndShape.e90_X_RECTANGULAR;
                    endData.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    gatheredElement.Cursor.Location = DPoint3d.Zero;
                    gatheredElement.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                                               BMdComponentType.eDUCT, length);

                    mainEnd.Width = mainWidth;
                    mainEnd.Depth = mainHeight;
                    mainEnd.Shape = BMdEndShape.e90_X_RECTANGULAR;
                    mainEnd.Discipline = _discipline;

                    gatheredElement.Cursor.Initialize();
                    // Two end faces, each the difference between the body outline and the
                    // main-port outline; the cursor location set before the second call moves it
                    // to x = length.
                    gatheredElement.AddDifference(endData, mainEnd, DPoint3d.Zero, BMdComponentType.eBOTH,BMdGraphicsType.eDETAIL);

                    gatheredElement.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
                    gatheredElement.AddDifference(endData, mainEnd, DPoint3d.Zero, BMdComponentType.eBOTH,BMdGraphicsType.eDETAIL);

                    elements.Add(gatheredElement.Create());

                    DPoint3d[] CurvePoints = new DPoint3d[4];
                    DPoint3d[] CurvePoints1 = new DPoint3d[4];

                    // Left edge of the centred row; for width 1000 and side space 75 it is −425.
                    double y1 = -(width / 2 - damperSideSpace);

                    // Each damper is four planar shapes spanning the full height. Two are end caps
                    // in the y-z plane at x = 0 and x = length. The other two are side plates in
                    // the x-z plane at y1 and y1 + damperWidth.
                    for (int damperCount = 0; damperCount < numDampers; ++damperCount)
                    {
                        double x1 = 0;
                        for (int i = 0; i < 2; i++)
                        {
                            CurvePoints1[0] = DPoint3d.FromXYZ(x1, y1, -height / 2);
                            CurvePoints1[1] = DPoint3d.FromXYZ(x1, y1 + damperWidth, -height / 2);
                            CurvePoints1[2] = DPoint3d.FromXYZ(x1, y1 + damperWidth, height / 2);
                            CurvePoints1[3] = DPoint3d.FromXYZ(x1, y1, height / 2);
                            elements.Add(_app.CreateShapeElement(CurvePoints1, -1));
                            x1 = length;
                        }

                        for (int j = 0; j < 2; j++)
                        {                            
                            CurvePoints[0] = DPoint3d.FromXYZ(0, y1, -height / 2);
                            CurvePoints[1] = DPoint3d.FromXYZ(length, y1, -height / 2);
                            CurvePoints[2] = DPoint3d.FromXYZ(length, y1, height / 2);
                            CurvePoints[3] = DPoint3d.FromXYZ(0, y1, height / 2);
                            elements.Add(_app.CreateShapeElement(CurvePoints, -1));

                            y1 = y1 + damperWidth;
                        }
                        // The side-plate loop left y1 two widths ahead, so stepping back one width
                        // and adding the gap moves the next damper one width plus one gap along;
                        // with width 100 and gap 50, the start goes from −425 to −275.
                        y1 -= damperWidth;
                        y1 += damperSpaceDist;
                    }
                    SetTypeAndSymbology(ref elements, BMdGraphicsType.eDETAIL);
                }
            }
            catch (Exception)
            {
            }
            return elements;
        }

        /// <summary>
        /// Creates a center line for the silencer
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // Runs between the two port locations Setup placed, a straight line along x from 0 to
            // length.
            elements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.eCENTERLINE);
            }
            return elements;
        }

        ///<summary> Creates 3d Elements of the Silencer</summary>
        public override List<ElementHolder> Create3DElements()
        {
            // A new list on each call, so repeated calls do not accumulate elements; exceptions
            // are swallowed and the partial list is returned.
            _elements = new List<ElementHolder>();
            try
            {
                // Setup re-reads width and height, undoing any enlargement left by an earlier
                // CreateInsulation. It must run before the body is drawn so the body uses the
                // unenlarged size.
                Setup();
                _elements.AddRange(create3DProfile(false));

                // Thickness values of 0.001 or less are treated as no insulation.
                if (_insulationThickness > 0.001)
                {
                    _elements.AddRange(CreateInsulation());
                }
                _elements.AddRange(CreateHvacEndPreps());
                if (_addcenterline)
                    _elements.AddRange(createCenterLine());
            }
            catch (Exception)
            {
            }
            return _elements;
        }
       
        /// <summary>
        /// Must set properties of any port even when it is not used to create 3D shape because some component
        /// engineering part might use ports.
        /// </summary>
        public override void Setup()
        {
            base.Setup();            
            setFittingDefaults();

            // Looked up by sequence rather than list position; if a lookup does not yield a
            // RectangularGasPort, the null checks below skip sizing and placing it.
            mainPort = PortHelper.GetPortBySequence(_ports, 1) as RectangularGasPort;
            runPort = PortHelper.GetPortBySequence(_ports, 2) as RectangularGasPort;

            // Set the port sizes.
            if (mainPort != null)
            {
                mainPort.Width = mainWidth;
                mainPort.Height = mainHeight;
            }
            if (runPort != null)
            {
                runPort.Width = runWidth;
                runPort.Height = runHeight;
            }

            // Both ports share +Z as orientation and face outward: main along −X at the origin,
            // run along +X at the far end.
            DVector3d up = DVector3d.FromXYZ(0, 0, 1);

            
            DPoint3d mainLoc = DPoint3d.FromXYZ(0, 0, 0);           
            DVector3d mainDir = DVector3d.FromXYZ(-1, 0, 0);

            if (mainPort != null)
            {
                mainPort.ID = 1;
                mainPort.Name = "MAIN_PORT";
                mainPort.Location = mainLoc;
                mainPort.Orientation = up;
                mainPort.Direction = mainDir;
            }

            //Assume run end is at (length, 0, 0)
            DPoint3d runLoc = DPoint3d.FromXYZ(length, 0, 0);
            DVector3d runDir = DVector3d.FromXYZ(1, 0, 0);

            if (runPort != null)
            {
                runPort.ID = 2;
                runPort.Name = "RUN_PORT";
                runPort.Location = runLoc;
                runPort.Orientation = up;
                runPort.Direction = runDir;
            }
            
            // Cleared and rebuilt, so repeated Setup calls leave exactly one placement point per
            // port.
            _placementPoints.Clear();

            foreach (GasPort port in _ports)
            {
                PlacementPoint placementPoint = new PlacementPoint(port);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }

      
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            
            // Changed in place and kept until the next Setup; for example, 400 wide with 25
            // insulation becomes 450.
            height = height + 2 * _insulationThickness;
            width = width + 2 * _insulationThickness;

            elements.AddRange(create3DProfile(true));

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.eINSULATION);
            }
            return elements;
        }

        #endregion
    }
}
