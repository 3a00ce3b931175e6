/*
 * Models a flexible round duct that follows an assigned path element. Assigning PathElement
 * transforms the path, records its length and moves both ports to the path ends. Create3DElements
 * then builds a helix, a tube of the main diameter along the path, end preps, a centre line and
 * optional insulation. Insulation reuses Create3DElements with an enlarged diameter and the
 * creatingInsulation flag set, so the flag and maindiameter are state shared between the two
 * calls.
 */
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Flexible HVAC Duct
    /// </summary>
    public class HvacFlexibleDuct : HvacComponent, IFlexible
    {
        bool _initialized = false;

        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        protected double maindiameter;
        protected double ridgedistance;
        protected double length;
        /// <summary>
        /// True only during CreateInsulation's nested Create3DElements call; it makes that call
        /// skip Setup, the helix, end preps, the centre line and further insulation.
        /// </summary>
        private bool creatingInsulation = false;

        private ElementHolder _pathElement = null;

        public HvacFlexibleDuct()
        {
            _discipline = (ushort)BMdDiscipline.kDuct;
            _pathElement = null;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Raises a main diameter below 1 to 1 and writes it back to MAIN_DIAMETER.
        /// </summary>
        public void ValidateProperties()
        {
            double min = 1;
            if (maindiameter < min)
            {
                maindiameter = min;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }
        }

        public virtual ElementHolder PathElement
        {
            get { return _pathElement; }
            // Applies the transform derived from the path to the path itself, stores the path
            // length as LENGTH, and puts port 0 and port 1 at the path's start and end with the
            // end vectors as directions. Assigning null only clears the path.
            set
            {
                if (_pathElement != null)
                {
                    _pathElement = null;
                }
                _pathElement = value;

                if (_pathElement != null)
                {
                    _bmECObject.Transform3d = _app.TransformFromPath(_pathElement);
                    _pathElement.Transform(_bmECObject.Transform3d, true);
                    _bmECObject.SetDoubleValue("LENGTH", _app.getPathLength(_pathElement));
                    DPoint3d startPoint = new DPoint3d(0, 0, 0);
                    DVector3d startVectorGlobal = new DVector3d(0, 0, 0);
                    DPoint3d endPoint = new DPoint3d(0, 0, 0);
                    DVector3d endVectorGlobal = new DVector3d(0, 0, 0);
                    _app.GetBSplineEndOrientations(ref startPoint, ref startVectorGlobal, ref endPoint, ref endVectorGlobal, _pathElement);

                    _ports[0].Location = startPoint;
                    _ports[0].Direction = startVectorGlobal;
                    _ports[1].Location = endPoint;
                    _ports[1].Direction = endVectorGlobal;
                }
            }
        }

        /// <summary>
        /// Both ports are placed at the origin facing -X and +X here; Create3DElements later
        /// overwrites their locations and directions from the path ends.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }

            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            ridgedistance = _bmECObject.GetDoubleValue("RIDGE_DISTANCE");
            // Validation runs after the read, so the clamped diameter is what the ports and
            // geometry use.
            ValidateProperties();

            // Setup clears the insulation flag, which is why Create3DElements does not call Setup
            // while the flag is set.
            creatingInsulation = false;

            DVector3d Upvector = new DVector3d(0, 0, 1);
            if (mainPort != null)
            {
                mainPort.Location = new DPoint3d(0, 0, 0);
                mainPort.Orientation = Upvector;
                mainPort.Direction = new DVector3d(-1, 0, 0);
                mainPort.Diameter = maindiameter;
            }
            if (runPort != null)
            {
                runPort.Location = new DPoint3d(0,0,0);
                runPort.Orientation = Upvector;
                runPort.Direction = new DVector3d(1, 0, 0);
                runPort.Diameter = maindiameter;
            }

            // Placement points are made for the first two ports only; any further entries in
            // _ports are counted but skipped.
            int portcount = 2;
            int count = 0;
            foreach (RoundGasPort port in this._ports)
            {
                if (count < portcount)
                {
                    var _placePort = new PlacementPoint(port);
                    _placePort.IsPort = true;
                    _placementPoints.Add(_placePort);
                }
                count++;
            }
        }

        /// <summary>
        /// Uses a clone of the path as the centre line, so _pathElement must be set before this
        /// call.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            elements.Add(_pathElement.Clone() as ElementHolder);

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.kCenterLine);

            return elements;
        }


#region IComponent Members
        /// <summary>
        /// Temporarily widens the tube by twice the thickness, so a diameter of 10 with thickness 1
        /// is built at 12 and then restored to 10, with the port diameters following.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            double dInsulationOffset = this._insulationThickness;
            maindiameter += 2 * dInsulationOffset;
            mainPort.Diameter = maindiameter;
            runPort.Diameter = maindiameter;
            creatingInsulation = true;

            elements.AddRange(Create3DElements());

            creatingInsulation = false;
            maindiameter -= 2 * dInsulationOffset;
            mainPort.Diameter = maindiameter;
            runPort.Diameter = maindiameter;

            // The nested call tagged the tube as k3dData; this re-tags the returned elements as
            // insulation.
            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.kInsulation);

            // Clearing the thickness means a later Create3DElements call adds no insulation unless
            // the thickness is set again.
            _insulationThickness = 0;
            return elements;
        }

        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            if (_pathElement == null)
            {
                // Without a path this returns null rather than an empty list.
                return null;
            }

            List<ElementHolder> elements = new List<ElementHolder>();

            if (!creatingInsulation)
            {
                Setup();
            }

            DPoint3d startPoint = new DPoint3d(0, 0, 0);
            DVector3d startVectorGlobal = new DVector3d(0, 0, 0);
            DPoint3d endPoint = new DPoint3d(0,0,0);
            DVector3d endVectorGlobal = new DVector3d(0, 0, 0);
            _app.GetBSplineEndOrientations(ref startPoint, ref startVectorGlobal, ref endPoint, ref endVectorGlobal, _pathElement);

            // Ports are moved to the path ends on every build, replacing the origin placement made
            // by Setup.
            _ports[0].Location = startPoint;
            _ports[0].Direction = startVectorGlobal;
            _ports[1].Location = endPoint;
            _ports[1].Direction = endVectorGlobal;

            if (!creatingInsulation)
            {
                // The helix uses the ridge distance and is built only for the duct body, never for
                // the insulation pass.
                elements.Add(_app.createFlexHelix(_pathElement, maindiameter, ridgedistance));
            }
            BMGatheredElement _Tube = _app.CreateGatheredElement();
            _Tube.isHVAC = true;

            DPoint3d FlexStart = _ports[0].Location;

            // The tube starts at port 0 and uses the current maindiameter, which is enlarged
            // during the insulation pass.
            _Tube.createFlex(_pathElement, FlexStart, maindiameter);
    
            var ele = _Tube.Create();

            elements.Add(ele);
            CalculateOutsideSurfaceArea(_Tube.SurfaceArea);

            SetTypeAndSymbology(ref elements, BMdGraphicsType.k3dData);

            if (!creatingInsulation)
            {
                elements.AddRange(CreateHvacEndPreps());
            }

            if (!creatingInsulation)
            {
                elements.AddRange(CreateCenterLine());
            }

            // The insulation call sets the thickness back to 0, so it is added at most once per
            // thickness setting.
            if (!creatingInsulation && _insulationThickness != 0)
            {
                elements.AddRange(CreateInsulation());
            }
            return elements;
        }
#endregion
    }
}
