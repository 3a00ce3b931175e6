/*
 * Builds a straight oval flexible duct connection between two ports along X, with bellow outlines
 * spaced along its length. Setup reads and corrects the sizes, then places the main port at the
 * origin and the run port at X = length. Create3DElements runs Setup, draws the body with bellows,
 * optional insulation, end preps and an optional centerline, and returns whatever was built if an
 * exception occurs. CreateInsulation enlarges the size fields and redraws only the body, without
 * bellows.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.ECObjects;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class OvalFlexConnection : HvacComponent
    {
        private double length;
        private double mainHeight;
        private double mainWidth;
        private double runHeight;
        private double runWidth;
        private OvalGasPort mainPort;
        private OvalGasPort runPort;

        private int flexcount = 9; //overall number of bellows on the connection

        /// <summary>
        /// Discipline is fixed at 0 here, and Create3DProfile also hardcodes 0 for its end data.
        /// </summary>
        public OvalFlexConnection()
        {
            _discipline = 0;
            mainPort = new OvalGasPort(); mainPort.ID = 1; mainPort.Name = "MAIN_PORT";
            runPort = new OvalGasPort(); runPort.ID = 2; runPort.Name = "RUN_PORT";
            _ports.Add(mainPort); _ports.Add(runPort);
        }

        /// <summary>
        /// Both ends always share one section, because the run sizes are copied from the main sizes
        /// and written back.
        /// </summary>
        private void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            // A near-circular oval is avoided by lowering the height 0.001 below the width, e.g.
            // 12 x 12 becomes 11.999 high by 12 wide. This value is stored through
            // _bmECObject.SetDoubleValue rather than SetPropertyAsDouble.
            if (Math.Abs(mainHeight - mainWidth) < 0.001)
            {
                mainHeight = mainWidth - 0.001;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainHeight);
            }
            runHeight = GetPropertyAsDouble("RUN_HEIGHT", true);
            runWidth = GetPropertyAsDouble("RUN_WIDTH", true);

            // Exact comparison, so any difference copies the main value, e.g. a run height of 10
            // with a main height of 11.999 becomes 11.999.
            if (runHeight != mainHeight)
            {
                runHeight = mainHeight;
                this.SetPropertyAsDouble("RUN_HEIGHT", this.runHeight, true);
            }
            if (runWidth != mainWidth)
            {
                runWidth = mainWidth;
                this.SetPropertyAsDouble("RUN_WIDTH", this.runWidth, true);
            }
        }

        #region Draw 3D graphic

        /// <summary>
        /// With insulation true, only the plain body is drawn, and the bellow outlines are added
        /// only in the uninsulated pass.
        /// </summary>
        private List<ElementHolder> Create3DProfile(bool insulation) //insulation creation
        {
            List<ElementHolder> elementList = new List<ElementHolder>();

            try
            {
                BMechEndData mainEndData = new BMechEndData();
                mainEndData.Width = this.mainWidth;
                mainEndData.Depth = this.mainHeight;
                mainEndData.Shape = BMdEndShape.Oval;
                mainEndData.Discipline = 0;

                BMGatheredElement gElement = _app.CreateGatheredElement();
                gElement.isHVAC = true;

                gElement.Cursor.Initialize();
                gElement.Cursor.Location = DPoint3d.Zero;

                // The same end data is used for both ends, so the body is a straight, constant
                // section running length along X from the origin.
                gElement.AddSurface(mainEndData, mainEndData, DPoint3d.Zero, BMdGraphicsType.Outside_Diameter, BMdComponentType.NoEnd, length);

                elementList.Add(gElement.Create());

                CalculateOutsideSurfaceArea(gElement.SurfaceArea);

                //create flex bellows on one side only, because the outer boundary will remain the same in both cases
                if (!insulation)
                {

                    // Example: a length of 20 gives a step of 2.
                    double singlebellowlength = length * 0.1; //each flex fitting is 10% of total fitting length; i.e. 10 segments

                    double ovalwidth = this.mainWidth + 0.25; //bellow boundary width with the given constant of 0.25 inch
                    double ovalheight = this.mainHeight + 0.25; //bellow boundary height with the given constant of 0.25 inch
                    DPoint3d origin = DPoint3d.Zero; //bellows are placed starting from the first point of the pipe
                    DMatrix3d orientation = new DMatrix3d();
                    orientation.InitIdentity(); // these bellows boundaries will be placed straight along X axis
                    // This template at the origin is never added to the list; only its clones are,
                    // so with length 20 the nine outlines sit at X = 2, 4, ..., 18.
                    ElementHolder orgflexele = _app.CreateFlatOvalElement(origin, ovalwidth, ovalheight, orientation, 0);

                    //creating clones that are 10% of total fitting length away from the previous bellow
                    for (int i=0; i<flexcount; i++)
                    {
                        // The step is the same on every pass, and because each clone is taken from
                        // the previously moved one, the positions accumulate.
                        DPoint3d nextbellowstart = DPoint3d.FromXYZ(singlebellowlength, 0, 0);
                        ElementHolder orgflexele2 = (ElementHolder)orgflexele.Clone();
                        _app.TranslateElement(orgflexele2, orientation, nextbellowstart);

                        elementList.Add(orgflexele2);
                        orgflexele = orgflexele2; // we want to place them each 10% of total length away from the previous one
                    }
                }

                // Exceptions are swallowed, and the list built so far is returned.
                SetTypeAndSymbology(ref elementList, BMdGraphicsType.Outside_Diameter);
            }
            catch (Exception)
            {
            }

            return elementList;
        }

        /// <summary>
        /// Draws a single line from the main port to the run port.
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elist = new List<ElementHolder>();
            if (_ports.Count > 1) elist.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            if (elist != null) SetTypeAndSymbology(ref elist, BMdGraphicsType.Centerline);
            return elist;
        }

        #endregion

        /// <summary>
        /// Ports are looked up by IDs 1 and 2 and used directly. A missing port throws, and
        /// Create3DElements catches it. Each port then becomes a placement point flagged as a port.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            setFittingDefaults();

            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as OvalGasPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as OvalGasPort;

            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Height = this.mainHeight;
            mainPort.Width = this.mainWidth;

            runPort.Location = DPoint3d.FromXYZ(this.length, 0, 0);
            runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
            runPort.Height = this.runHeight;
            runPort.Width = this.runWidth;

            foreach (OvalGasPort gcp in _ports)
            {
                PlacementPoint p = new PlacementPoint(gcp);
                p.IsPort = true;
                this._placementPoints.Add(p);
            }
        }

        /// <summary>
        /// surfaceArea is zeroed, and Setup rereads the properties, which resets any enlargement
        /// left by an earlier CreateInsulation.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            _elements = new List<ElementHolder>();
            try
            {
                this.Setup();
                List<ElementHolder> gelements = Create3DProfile(false);
                if (gelements != null) _elements.AddRange(gelements);
                // Insulation comes after the body because it enlarges the size fields in place.
                if (_insulationThickness != 0.0) _elements.AddRange(this.CreateInsulation());
                _elements.AddRange(this.CreateHvacEndPreps());
                if (_addcenterline) _elements.AddRange(this.CreateCenterLine());
            }
            catch (Exception)
            {
            }

            return _elements;
        }

        /// <summary>
        /// Adds twice the thickness to each height and width and redraws the body without bellows.
        /// The fields stay enlarged until the next Setup.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            mainHeight += 2 * _insulationThickness;
            mainWidth += 2 * _insulationThickness;
            runHeight += 2 * _insulationThickness;
            runWidth += 2 * _insulationThickness;

            elements.AddRange(this.Create3DProfile(true));
            if (elements != null) SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);
            return elements;
        }
    }
}
