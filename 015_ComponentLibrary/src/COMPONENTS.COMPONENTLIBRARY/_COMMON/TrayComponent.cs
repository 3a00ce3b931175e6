using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    /// <summary>
    /// Abstract base class for Tray components
    /// </summary>
    public abstract class TrayComponent : Bentley.Building.Mechanical.ComponentLibrary.Common.BaseComponent
    {
        /// <summary>parts used to create isometric drawing</summary>
        protected List<ElementHolder> elements;

        /// <summary> constructor </summary>
        public TrayComponent()
        {
        }

        /// <summary>used to populate end data for paramatric drawing</summary>
        public override List<BMechEndData> EndDataCollection
        {
            // Builds one entry per port, but all entries are the same instance, so every port
            // reports the component's OUTSIDE_WIDTH and NOMINAL_DEPTH.
            get
            {
                List<BMechEndData> endDataCollection = new List<BMechEndData>();
                BMechEndData end = new BMechEndData();

                // to make the parameterized drawing same as isometric
                foreach (Port port in _ports)
                {
                    // This cast sits outside the try, so a port that is not a TrayPort throws out
                    // of the getter.
                    TrayPort driveMyPort = (TrayPort)port;
                    end.Shape = BMdEndShape.Rectangular;
                    end.Discipline = _discipline;

                    // If a property read fails, the entry is still added, keeping whatever width
                    // and depth it had before.
                    try
                    {
                        end.Width = _bmECObject.GetDoubleValue("OUTSIDE_WIDTH");
                        end.Depth = _bmECObject.GetDoubleValue("NOMINAL_DEPTH");
                    }
                    catch (Exception ex)
                    {
                        string message = ex.Message;
                    }

                    endDataCollection.Add(end);
                }

                return endDataCollection;
            }
        }

        /// <summary>
        /// Gets the port in the given list of ports by ID
        /// </summary>
        /// <param name="ports"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Port GetPortByID(List<Port> ports, int id)
        {
            // Returns the first port with the ID, or null if none matches.
            foreach (Port port in ports)
            {
                if (id == port.ID)
                {
                    return port;
                }
            }
            return null;
        }



        /// <summary>Populates ports list</summary>
        public override void PopulatePorts()
        {
            // Any exception ends population silently; ports assigned up to that point keep their
            // instances.
            try
            {
                bool shouldAssignPortIDs = false;
                //first loop through this and get all port instances
                foreach (IECRelationshipInstance rel in _bmECObject.Instance.GetRelationshipInstances())
                {
                    // Tap ports are excluded and never bound to a port in _ports.
                    if (rel.ClassDefinition.Name == "TRAY_COMPONENT_HAS_PORT" && !rel.Target.ClassDefinition.Name.Equals("TAP_PORT"))
                    {

                        foreach (Port port in _ports)
                        {

                            // A port with ID 0 takes the next unassigned target in relationship
                            // order. Otherwise the target's PORT_SEQUENCE_NUMBER must equal the
                            // port ID.
                            if (port.ID == 0 || port.ID == rel.Target["PORT_SEQUENCE_NUMBER"].IntValue)
                            {
                                // The PORT_ASSIGNED marker stops a port from taking a second
                                // target. The break binds each relationship to at most one port.
                                if (!port.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
                                {
                                    port.Instance = rel.Target;
                                    port.Instance.ExtendedDataValueSetter["PORT_ASSIGNED"] = true;
                                    if (port.ID == 0)
                                    {
                                        // If any port was matched with ID 0, every port is
                                        // renumbered 1..n in list order.
                                        shouldAssignPortIDs = true;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                {
                    int newID = 1;
                    foreach (Port port in _ports)
                    {
                        if (shouldAssignPortIDs)
                        {
                            port.ID = newID++;
                        }
                        // The marker is removed so a later call can bind the ports again.
                        if (port.Instance.ExtendedData.ContainsKey("PORT_ASSIGNED"))
                        {
                            port.Instance.ExtendedData.Remove("PORT_ASSIGNED");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>Create tray component ports from bmecObject</summary>
        protected void CreatePorts()
        {
            foreach (IECRelationshipInstance rel in _bmECObject.Instance.GetRelationshipInstances())
            {
                // Adds one port per TRAY_PORT relationship, in relationship order. PopulatePorts
                // later attaches the instances.
                if (rel.ClassDefinition.Name == "TRAY_COMPONENT_HAS_PORT" && rel.Target.ClassDefinition.Name.Equals("TRAY_PORT"))
                {
                    _ports.Add(new TrayPort());
                }
            }
        }

        /// <summary>Create isometric elements for this component</summary>
        /// <returns> list tray fitting 3d elements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Tray components produce no geometry here; callers receive null.
            return null;
        }

        /// <summary>Create isometric keypoints for location of fitting when food dragging</summary>
        /// <returns> list of keypoint elements</returns>
        public override List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }

        /// <summary>create dimensions for this component ( currently tray does not support it )</summary>
        /// <returns> list of dimensioning elements</returns>
        public override List<ElementHolder> CreateDimensions()
        {
            return null;
        }

        /// <summary> create drawing symbol for this component ( front back view )</summary>
        /// <param name="drawingSymbol">drawing symbol</param>
        /// <param name="settings">settings</param>		
        protected override void createFrontBackDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            return;
        }

        /// <summary> create drawing symbol for this component ( top bottom view )</summary>
        /// <param name="drawingSymbol">drawing symbol</param>
        /// <param name="settings">settings</param>
        protected override void createTopBottomDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            return;
        }

        /// <summary> create drawing symbol for this component ( left to right view )</summary>
        /// <param name="drawingSymbol">drawing symbol</param>
        /// <param name="settings">settings</param>
        protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            return;
        }

        /// <param name="settings">Drawing symbol settings</param>
        /// <returns>The ordered list of drawing element symbols.</returns>
        public override DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            return null;
        }

        /// <summary>Create this component's label</summary>
        /// <param name="propertyName">label to create</param>
        /// <returns> label elements</returns>
        public override List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }

        /// <summary>setup internal members</summary>
        public override void Setup()
        {

            // Ports are bound before the placement points are reset to an empty list.
            PopulatePorts();
            _placementPoints = new List<PlacementPoint>();
        }

        /// <summary>Create isometric end preperation parts for this component</summary>
        protected virtual void CreateEndPreps()
        {
        }

		
		
    }
}
