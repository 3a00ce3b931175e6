/*
 * Builds an oval-to-round transition. The constructor makes an oval main port (ID 1) and a round
 * run port (ID 2). Setup attaches the relationship instances to those ports and sizes them from
 * the BMECObject's properties. It puts the main port at the origin facing -X and the run port
 * LENGTH along +X facing +X, then adds one placement point per port. Create3DElements runs Setup
 * first and then lofts a single body from the oval end to the round end. BMECObject must be set
 * before either of these is called; the key point, dimension, symbol and label methods return
 * null.
 */
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Mixed
{
    ///!<summary>
    ///!The rest of the OvalToRound Concentric Transition, as the Oval Straight (Fittings.Oval.Linear) does it: an oval
    ///!main port (NOMINAL_WIDTH x NOMINAL_HEIGHT) and a round run port (RUN_DIAMETER) LENGTH apart on the X axis, the
    ///!body lofted from the oval to the round end
    ///!</summary>
    public partial class OvalRoundTransition
    {
        private List<Port> _gasPorts;
        private List<PlacementPoint> _placementPoints = new List<PlacementPoint>();
        private IBMECObject _bmECObject;
        private BMApplication _app;

        public OvalRoundTransition()
        {
            _app = new BMApplication();
            _gasPorts = new List<Port>();

            _gasPorts.Add(new OvalGasPort());
            _gasPorts.Add(new RoundGasPort());

            _gasPorts[0].ID = 1;
            _gasPorts[0].Name = "MAIN_PORT";

            _gasPorts[1].ID = 2;
            _gasPorts[1].Name = "RUN_PORT";
        }

        /// <summary>
        /// Gives the targets of PIPING_COMPONENT_HAS_PORT relationships to the ports in the order
        /// the relationships come. Other relationship classes are skipped, and any matches beyond
        /// the two ports are ignored; with only one match, the run port keeps whatever instance it
        /// had.
        /// </summary>
        public void PopulatePorts()
        {
            int i = 0;
            foreach (Bentley.ECObjects.Instance.IECRelationshipInstance relationshipInstance in _bmECObject.Instance.GetRelationshipInstances())
            {
                if (relationshipInstance.ClassDefinition.Name == "PIPING_COMPONENT_HAS_PORT" && i < _gasPorts.Count)
                    _gasPorts[i++].Instance = relationshipInstance.Target;
            }
        }

        public IBMECObject BMECObject
        {
            get { return _bmECObject; }
            set { _bmECObject = value; }
        }

        public List<Port> Ports
        {
            get { return _gasPorts; }
        }

        public List<PlacementPoint> PlacementPoints
        {
            get { return _placementPoints; }
        }

        public void Setup()
        {
            PopulatePorts();
            // Clearing first matters because every Create3DElements call reruns Setup; without it,
            // duplicate placement points would pile up.
            _placementPoints.Clear();

            // These casts depend on the constructor's order: index 0 is the oval port, index 1 the
            // round one.
            OvalGasPort mainPort = (OvalGasPort)_gasPorts[0];
            mainPort.Location = DPoint3d.Zero;
            mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Width = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
            mainPort.Height = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");

            RoundGasPort runPort = (RoundGasPort)_gasPorts[1];
            // For example, LENGTH 500 puts the run port at (500, 0, 0), the far end of the body.
            runPort.Location = DPoint3d.FromXYZ(_bmECObject.GetDoubleValue("LENGTH"), 0, 0);
            runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
            runPort.Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");

            foreach (Port port in _gasPorts)
            {
                PlacementPoint structure = new PlacementPoint(port);
                structure.IsPort = true;
                _placementPoints.Add(structure);
            }
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            Setup();

            BMechEndData ovalEnd = new BMechEndData();
            ovalEnd.Width = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
            ovalEnd.Depth = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
            ovalEnd.Shape = BMdEndShape.Oval;

            BMechEndData roundEnd = new BMechEndData();
            // A round end is described to the surface with equal width and depth, both taken from
            // the diameter.
            roundEnd.Width = roundEnd.Depth = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            roundEnd.Shape = BMdEndShape.Round;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            // The surface starts at the origin, where the main port sits, and is given LENGTH, the
            // same distance Setup puts between the two ports.
            gatheredElement.AddSurface(ovalEnd, roundEnd, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.Body, _bmECObject.GetDoubleValue("LENGTH"));
            components.Add(gatheredElement.Create());
            return components;
        }

        public List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }

        public List<ElementHolder> CreateDimensions()
        {
            return null;
        }

        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            return null;
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }
    }
}
