/*
 * Builds a parametric oval duct silencer: a straight oval body along +X from the origin to LENGTH,
 * with a row of rectangular damper plates across its width. Setup reads the component properties
 * and forces both port sizes to the body size. It also trims the damper count to fit the width. It
 * then places the main port at the origin facing -X and the run port at the far end facing +X.
 * Create3DElements calls Setup first and then draws the body and dampers, optional insulation, end
 * preps and an optional centre line, so the geometry methods rely on fields that Setup has just
 * filled.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using BM = Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class HvacOvalSilencer : HvacComponent
    {
        private double length;
        private double height;
        private double width;
        private double mainHeight;
        private double mainWidth;
        private double runHeight;
        private double runWidth;
        private double damperWidth;
        private double damperSpaceDist;
        /// <summary>
        /// Gap left on each side of the damper row so the row is centred across the width; it is
        /// derived in setFittingDefaults, not read from a property.
        /// </summary>
        private double damperSideSpace;
        /// <summary>
        /// Held as a double because it comes from a property read; setFittingDefaults may lower it
        /// and write it back.
        /// </summary>
        private double numDampers;
        /// <summary>
        /// Both port fields are replaced in Setup by whatever ports sit at sequence 1 and 2 in
        /// _ports.
        /// </summary>
        private OvalGasPort mainPort;
        private OvalGasPort runPort;

        /// <summary>
        /// The main port (ID 1) is added before the run port (ID 2), and createCenterLine indexes
        /// _ports[0] and _ports[1], so this order makes the centre line run from main to run.
        /// </summary>
        public HvacOvalSilencer()
        {
            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new OvalGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            height = GetPropertyAsDouble("HEIGHT", true);
            width = GetPropertyAsDouble("WIDTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            runHeight = GetPropertyAsDouble("RUN_HEIGHT", true);
            runWidth = GetPropertyAsDouble("RUN_WIDTH", true);
            damperWidth = GetPropertyAsDouble("DAMPER_WIDTH",true);
            damperSpaceDist = GetPropertyAsDouble("DAMPER_SPACE_DISTANCE",true);
            numDampers = GetPropertyAsDouble("NUMBER_OF_DAMPERS", true);

            // Main and run sizes are forced to the body's WIDTH and HEIGHT, and any stored value
            // that differs is overwritten in the properties, so both ends always match the body
            // section.
            if (Math.Abs(width - runWidth) > 0.0)
            {
                runWidth = width;
                SetPropertyAsDouble("RUN_WIDTH", runWidth, true);
            }
            if (Math.Abs(height - runHeight) > 0.0)
            {
                runHeight = height;
                SetPropertyAsDouble("RUN_HEIGHT", runHeight, true);
            }
            if (Math.Abs(mainWidth - width) > 0.0)
            {
                mainWidth = width;
                SetPropertyAsDouble("MAIN_WIDTH", mainWidth, true);
            }
            if (Math.Abs(mainHeight - height) > 0.0)
            {
                mainHeight = height;
                SetPropertyAsDouble("MAIN_HEIGHT", mainHeight, true);
            }
            //calculate the side gap
            double sideDimEmptySpace = numDampers * damperWidth + (numDampers - 1) * damperSpaceDist;
            // if width smaller than occupied space: change number of dampers to fit
            if(width < sideDimEmptySpace)
            {
                //calculate how many spaces can be fit, go down from there
                for(double n = (numDampers - 1); n > 0; n--)
                {
                    // Walks the count down one damper at a time. With WIDTH 10, DAMPER_WIDTH 2,
                    // spacing 1 and 4 dampers, the row needs 11, so n=3 gives 8 and is kept,
                    // leaving a side gap of (10 - 8) / 2 = 1. The fit test is strict, so a span
                    // exactly equal to WIDTH is rejected.
                    sideDimEmptySpace = (n * damperWidth) + ((n - 1) * damperSpaceDist);
                    if(width > sideDimEmptySpace)
                    {
                        numDampers = n;
                        // The reduced count is written back so the stored property matches what is
                        // drawn.
                        SetPropertyAsDouble("NUMBER_OF_DAMPERS", numDampers, true);                        
                        break;
                    }
                }
            }
            //finalize gap distance
            damperSideSpace = (width - sideDimEmptySpace)/2;            
        }

        /// <summary>
        /// With insulation true it returns one oval surface of the current width and height along
        /// LENGTH. With false it adds the solid body and cuts a MAIN_WIDTH by MAIN_HEIGHT rectangle
        /// from the oval at X=0 and at X=LENGTH. It then adds the damper plates. Any exception is
        /// swallowed and the elements built so far are returned.
        /// </summary>
        private List<ElementHolder> create3DProfile(bool insulation)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                var gathered = _app.CreateGatheredElement();

                var end1 = new BMechEndData();
                var end2 = new BMechEndData();

                if (insulation)
                {
                    end1.Width = width;
                    end1.Depth = height;
                    end1.Shape = BM.BMdEndShape.Oval;
                    end1.Discipline = _discipline;
                    gathered.Cursor.Initialize();
                    gathered.Cursor.Location = DPoint3d.Zero;
                    gathered.AddSurface(end1, end1, DPoint3d.Zero, BM.BMdGraphicsType.Insulation, BM.BMdComponentType.Pipe, length);
                    elements.Add(gathered.Create());
                }
                else
                {
                    end1.Width = width;
                    end1.Depth = height;
                    end1.Shape = BM.BMdEndShape.Oval;
                    end1.Discipline = _discipline;
                    gathered.Cursor.Initialize();
                    gathered.Cursor.Location = DPoint3d.Zero;
                    gathered.AddSurface(end1, end1, DPoint3d.Zero, BM.BMdGraphicsType.Solid, BM.BMdComponentType.Pipe, length);
                    end2.Width = mainWidth;
                    end2.Depth = mainHeight;
                    end2.Shape = BM.BMdEndShape.Rectangular;
                    end2.Discipline = _discipline;
                    gathered.Cursor.Initialize();
                    gathered.AddDifference(end1, end2, DPoint3d.Zero, BM.BMdComponentType.Unknown, BM.BMdGraphicsType.Solid);
                    // Moving the cursor to the far end makes the second difference land at the
                    // run-port end.
                    gathered.Cursor.Location = DPoint3d.FromXYZ(length, 0, 0);
                    gathered.AddDifference(end1, end2, DPoint3d.Zero, BM.BMdComponentType.Unknown, BM.BMdGraphicsType.Solid);
                    elements.Add(gathered.Create());
                    DPoint3d[] shapePtsR = new DPoint3d[4];//right shape
                    DPoint3d[] shapePtsL = new DPoint3d[4];//left shape
                    // Starting Y is the left edge of the damper row: with WIDTH 10 and a side gap
                    // of 1 it is -4, so the first damper spans Y -4 to -2.
                    double right = -((width / 2) - damperSideSpace); //start at left ()
                    for (int ndamp = 0; ndamp < numDampers; ndamp++)
                    {
                        double startX = 0.0;//setting the rectangular at the beginning of the box
                        // Draws the damper's two end faces in the YZ plane, first at X=0 and then
                        // at X=LENGTH.
                        for (int i = 0; i < 2; i++)
                        {
                            shapePtsL[0] = DPoint3d.FromXYZ(startX, right, -height / 2);
                            shapePtsL[1] = DPoint3d.FromXYZ(startX, right + damperWidth, -height / 2);
                            shapePtsL[2] = DPoint3d.FromXYZ(startX, right + damperWidth, height / 2);
                            shapePtsL[3] = DPoint3d.FromXYZ(startX, right, height / 2);
                            elements.Add(_app.CreateShapeElement(shapePtsL, -1));
                            startX = length;//set to the end for the next loop

                        }
                        // Draws the damper's two long side plates along X, at Y=right and
                        // Y=right+DAMPER_WIDTH; each pass advances right by DAMPER_WIDTH.
                        for (int i = 0; i < 2; i++)
                        {

                            shapePtsR[0] = DPoint3d.FromXYZ(0.0, right, -height / 2);
                            shapePtsR[1] = DPoint3d.FromXYZ(length, right, -height / 2);
                            shapePtsR[2] = DPoint3d.FromXYZ(length, right, height / 2);
                            shapePtsR[3] = DPoint3d.FromXYZ(0.0, right, height / 2);
                            elements.Add(_app.CreateShapeElement(shapePtsR, -1));
                            right += (damperWidth);//set the spacing for the orthogonal shape
                        }
                        //set back one unit and the next spacing
                        right -= damperWidth;
                        // After the side loop, right has moved two damper widths, so one is taken
                        // back and the spacing added to reach the next damper's start: in the
                        // example -4 becomes -2 + 1 = -1.
                        right += damperSpaceDist;
                    }
                    // Solid symbology is applied only on this path; CreateInsulation restyles the
                    // insulation surface itself.
                    SetTypeAndSymbology(ref elements, BM.BMdGraphicsType.Solid);
                }
            }
            catch (System.Exception) { }

            return elements;
        }

        /// <summary>
        /// Draws a line from the main port to the run port, which Setup places at the origin and at
        /// (LENGTH, 0, 0).
        /// </summary>
        private List<ElementHolder> createCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            //Main line
            elements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BM.BMdGraphicsType.Thematic);
            }
            return elements;
        }

        /// <summary>
        /// Rebuilds _elements from scratch on each call. Setup must run first because it refreshes
        /// every dimension and the port positions. The main profile is drawn before
        /// CreateInsulation, which enlarges width and height. Any exception is swallowed and the
        /// elements gathered so far are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            _elements = new List<ElementHolder>();
            try
            {
                Setup();
                //main geometry
                _elements.AddRange(create3DProfile(false));
                // Thicknesses of 0.001 or less are treated as no insulation.
                if (_insulationThickness > 0.001)
                {
                    _elements.AddRange(CreateInsulation());
                }
                _elements.AddRange(CreateHvacEndPreps());
                if (_addcenterline)
                {
                    _elements.AddRange(createCenterLine());
                }
            }
            catch (System.Exception) { }

            return _elements;
        }
        
        public override void Setup()
        {
            base.Setup();
            // Port sizes come from setFittingDefaults, so it must run before the ports are sized.
            setFittingDefaults();
            //setup the size of the fitting and the ports
            mainPort = PortHelper.GetPortBySequence(_ports, 1) as OvalGasPort;
            runPort = PortHelper.GetPortBySequence(_ports, 2) as OvalGasPort;
            
            //set specifically gas ports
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

            //set the centers of the ports
            //main (-X)
            var _defaultOrientation = DVector3d.FromXYZ(0, 0, 1); // Up
            // Both ports use +Z as orientation. The main port at the origin points along -X and
            // the run port at LENGTH points along +X, so the body lies between them on the X axis.
            var location = DPoint3d.FromXYZ(0, 0, 0);
            var direction = DVector3d.FromXYZ(-1, 0, 0);
            if (mainPort != null)
            {
                mainPort.ID = 1;
                mainPort.Name = "MAIN_PORT";
                mainPort.Location = location;
                mainPort.Orientation = _defaultOrientation;
                mainPort.Direction = direction;
            }
            //run (+X)
            location = DPoint3d.FromXYZ(length, 0, 0);
            direction = DVector3d.FromXYZ(1, 0, 0);
            if (runPort != null)
            {
                runPort.ID = 2;
                runPort.Name = "RUN_PORT";
                runPort.Location = location;
                runPort.Orientation = _defaultOrientation;
                runPort.Direction = direction;
            }
            // Placement points are cleared and rebuilt from every port, so repeated Setup calls do
            // not duplicate them.
            _placementPoints.Clear();
            PlacementPoint p;
            foreach(GasPort port in _ports)
            {
                p = new PlacementPoint(port);
                p.IsPort = true;
                _placementPoints.Add(p);
            }
        }

        /// <summary>
        /// Widens width and height by twice the insulation thickness and draws the insulation shell
        /// at that size; 10 by 6 with thickness 0.5 becomes 11 by 7. The fields stay enlarged until
        /// setFittingDefaults reads the properties again, so a second call without Setup enlarges
        /// them again.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            var insulation = new List<ElementHolder>();
            height += 2 * _insulationThickness;
            width += 2 * _insulationThickness;
            insulation.AddRange(create3DProfile(true));
            if (insulation != null)
            {
                SetTypeAndSymbology(ref insulation, BM.BMdGraphicsType.Insulation);
            }
            return insulation;
        }
    }
}
