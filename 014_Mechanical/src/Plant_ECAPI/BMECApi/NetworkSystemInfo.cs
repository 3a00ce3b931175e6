/*
 * Maps a plant component to a discipline and derives from that discipline the EC class names used
 * to build its network. These are the system, segment and component classes, plus the
 * relationships from system to segment, segment to component, and component to port. Three
 * constructors set the discipline and component name: from an instance's class, from a component
 * class name, or from a raw discipline number. Each getter switches on the stored discipline and
 * returns an empty string for disciplines it has no case for. Component also rewrites the stored
 * component name.
 */
using System;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.EC.Persistence.Operations;

namespace Bentley.Building.Mechanical.Api
{
    public partial class NetworkSystemInfo : IDisposable
    {
        /// <summary>
        /// Drives every derived name; the Discipline setter can change it after construction.
        /// </summary>
        private BMdDiscipline _discipline;
        /// <summary>
        /// Component class name; under the equipment discipline it keeps NOZZLE and EQUIPMENT_DATUM
        /// apart from EQUIPMENT.
        /// </summary>
        private string _component;

        public NetworkSystemInfo(IECInstance instance)
        {
            BMECApi api = BMECApi.Instance;
            // Fallback: an instance matching none of the classes below keeps the current
            // discipline and an empty component name.
            BMdDiscipline dis = (BMdDiscipline)api.CurrentDiscipline;
            string comp = string.Empty;                    

            // The checks run in this order and the first match wins, so an instance defined as
            // several of these classes takes the earliest one.
            if (api.InstanceDefinedAsClass(instance, "HVAC_COMPONENT", true))
            {
                dis = BMdDiscipline.BMECD_HVAC;
                comp= "HVAC_COMPONENT";
            }
            else if (api.InstanceDefinedAsClass(instance, "PIPING_COMPONENT", true) ||
                     api.InstanceDefinedAsClass(instance, "FASTENER", true) || 
                     api.InstanceDefinedAsClass(instance, "SEAL", true) ||
                     api.InstanceDefinedAsClass(instance, "VALVE_OPERATING_DEVICE", true))
            {
                // Fasteners, seals and valve operating devices are all filed under the piping
                // component class.
                dis = BMdDiscipline.BMECD_PIPING;
                comp = "PIPING_COMPONENT";
            }
            else if (api.InstanceDefinedAsClass(instance, "SUPPORT", true))
            {
                // Supports use the cable tray discipline, which NetworkSystem maps to the piping
                // network system.
                dis = BMdDiscipline.BMECD_CABLETRAY;
                comp = "SUPPORT";
            }
            else if (api.InstanceDefinedAsClass(instance, "EQUIPMENT", true))
            {
                dis = BMdDiscipline.BMECD_EQUIPMENT;
                comp = "EQUIPMENT";
            }
            else if (api.InstanceDefinedAsClass(instance, "NOZZLE", true))
            {
                // Nozzles and equipment datums share the equipment discipline; only the component
                // name tells them apart.
                dis = BMdDiscipline.BMECD_EQUIPMENT;
                comp = "NOZZLE";
            }
            else if (api.InstanceDefinedAsClass(instance, "EQUIPMENT_DATUM", true))
            {
                dis = BMdDiscipline.BMECD_EQUIPMENT;
                comp = "EQUIPMENT_DATUM";
            }
            else if (api.InstanceDefinedAsClass(instance, "CABLETRAY_COMPONENT", true))
            {
                // Cable tray components use the electrical discipline, which maps to the tray
                // network classes.
                dis = BMdDiscipline.BMECD_ELECTRICAL;
                comp = "CABLETRAY_COMPONENT";
            }
            else if (api.InstanceDefinedAsClass(instance, "INSTRUMENT", true))
            {
                dis = BMdDiscipline.BMECD_INSTRUMENT;
                comp = "INSTRUMENT";
            }
            _discipline = dis;
            _component = comp;

        }

        /// <summary>
        /// Matches the exact class name; component must not be null. A name matching none of the
        /// cases leaves both fields at their defaults, with _component null.
        /// </summary>
        public NetworkSystemInfo(String component)
        {
            if (component.Equals("HVAC_COMPONENT"))
            {
                _discipline = BMdDiscipline.BMECD_HVAC;
                _component = "HVAC_COMPONENT";
            }
            else if (component.Equals("PIPING_COMPONENT"))
            {
                _discipline = BMdDiscipline.BMECD_PIPING;
                _component = "PIPING_COMPONENT";
            }
            else if (component.Equals("SUPPORT"))
            {
                _discipline = BMdDiscipline.BMECD_CABLETRAY;
                _component = "SUPPORT";
            }
            else if (component.Equals("EQUIPMENT"))
            {
                _discipline = BMdDiscipline.BMECD_EQUIPMENT;
                _component = "EQUIPMENT";
            }
            else if (component.Equals("NOZZLE"))
            {
                _discipline = BMdDiscipline.BMECD_EQUIPMENT;
                _component = "NOZZLE";
            }
            else if (component.Equals("EQUIPMENT_DATUM"))
            {
                _discipline = BMdDiscipline.BMECD_EQUIPMENT;
                _component = "EQUIPMENT_DATUM";
            }
            else if (component.Equals("CABLETRAY_COMPONENT"))
            {
                _discipline = BMdDiscipline.BMECD_ELECTRICAL;
                _component = "CABLETRAY_COMPONENT";
            }
            else if (component.Equals("INSTRUMENT"))
            {
                _discipline = BMdDiscipline.BMECD_INSTRUMENT;
                _component = "INSTRUMENT";
            }
            
        }

        public NetworkSystemInfo(ushort discipline)
        {
            // The number is cast to the enum without a range check. With an empty component name,
            // equipment yields EQUIPMENT from Component and EQUIPMENT_HAS_PORT from
            // ComponentToPortRelation.
            _discipline = (BMdDiscipline)discipline;
            _component = "";
        }
        /// <summary>
        /// returns the disciplin as UInt16
        /// </summary>
        public UInt16 Discipline
        {
            get
            {
                return (UInt16)_discipline;
            }
            set
            {
                // Changing the discipline leaves _component as it was until Component is next
                // read.
                _discipline=(BMdDiscipline)value;
            }
        }

        public BMdDiscipline DisciplineEnum
        {
            get { return _discipline; }
        }

        /// <summary>
        /// returns the network system according to the enum CoreECSchemaInfo::ElementClassName (core.ecs)
        /// </summary>
        public string NetworkSystem
        {
            get
            {
                string netSystem = "";
                // Equipment has no case here and gets an empty string; piping, cable tray and
                // instrument all map to the piping network system.
                switch (_discipline)
                {
                    case BMdDiscipline.BMECD_HVAC:
                        netSystem = "HVAC_NETWORK_SYSTEM";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                    case BMdDiscipline.BMECD_CABLETRAY:
                        netSystem = "PIPING_NETWORK_SYSTEM";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        netSystem = "TRAY_NETWORK_SYSTEM";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        netSystem = "PIPING_NETWORK_SYSTEM";
                        break;
                }
                return netSystem;
            }
        }
        
        /// <summary>
        /// returns the network segment according to the enum CoreECSchemaInfo::ElementClassName (core.ecs)
        /// </summary>
        public string NetworkSegment
        {
            get
            {
                string netSegment = "";
                // Only HVAC, piping, electrical and instrument have a segment class; cable tray
                // and equipment get an empty string.
                switch (_discipline)
                {
                    case BMdDiscipline.BMECD_HVAC:
                        netSegment = "HVAC_NETWORK_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                        netSegment = "PIPING_NETWORK_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        netSegment = "TRAY_NETWORK_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        netSegment = "PIPING_NETWORK_SEGMENT";
                        break;
                }
                return netSegment;
            }
        }
        
        /// <summary>
        /// returns the component according to the enum Plant::BPHYSCHEMARELCLASSNAMES
        /// </summary>
        public String Component
        {
            get
            {
                // Unlike the other getters, this one writes back to _component. For example, after
                // the setter switches from piping to equipment, the stored PIPING_COMPONENT
                // becomes EQUIPMENT on the next read.
                switch (_discipline)
                {
                    case BMdDiscipline.BMECD_HVAC:
                        _component = "HVAC_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                        _component = "PIPING_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_CABLETRAY:
                        _component = "SUPPORT";
                        break;
                    case BMdDiscipline.BMECD_EQUIPMENT:
                        // Keeps a nozzle or datum name set by a constructor; any other name,
                        // including an empty one, becomes EQUIPMENT.
                        if ("NOZZLE" != _component && "EQUIPMENT_DATUM" != _component)
                            _component = "EQUIPMENT";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        _component = "CABLETRAY_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        _component = "INSTRUMENT";
                        break;                
                }
                // For a discipline with no case, the stored name is returned unchanged, which may
                // be empty or null.
                return _component;
            }
        }

        /// <summary>
        /// returns the system-to-segment relation according to the enum Plant::BPHYSCHEMARELCLASSNAMES
        /// </summary>
        public string NetworkSystemToNetworkSegmentRelation
        {
            get
            {
                string netSegmentRel = "";
                // Instrument shares the piping relationship; cable tray and equipment get an empty
                // string.
                switch (_discipline)
                {
                     case BMdDiscipline.BMECD_HVAC:
                        netSegmentRel = "HVACSYSTEM_HAS_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                        netSegmentRel = "PIPELINE_HAS_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        netSegmentRel = "TRAYLINE_HAS_SEGMENT";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        netSegmentRel = "PIPELINE_HAS_SEGMENT";
                        break;
                }
                return netSegmentRel;
            }
        }

        /// <summary>
        /// returns the segment-to-component relation according to the enum Plant::BPHYSCHEMARELCLASSNAMES
        /// </summary>
        public string NetworkSegmentToComponentRelation
        {
            get
            {
                string netComponentRel = "";
                // Each of the four disciplines handled here has its own relationship name; cable
                // tray and equipment get an empty string.
                switch (_discipline)
                {
                    case BMdDiscipline.BMECD_HVAC:
                        netComponentRel = "SEGMENT_HAS_HVAC_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                        netComponentRel = "SEGMENT_HAS_PIPING_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        netComponentRel = "SEGMENT_HAS_TRAY_COMPONENT";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        netComponentRel = "SEGMENT_HAS_INSTRUMENT";
                        break;
                }
                return netComponentRel;
            }
        }

        /// <summary>
        /// returns the component-to-port relation according to the enum Plant::BPHYSCHEMARELCLASSNAMES
        /// </summary>
        public string ComponentToPortRelation
        {
            get
            {
                string netPortRel = "";
                switch (_discipline)
                {
                    case BMdDiscipline.BMECD_HVAC:
                        netPortRel = "HVAC_COMPONENT_HAS_PORT";
                        break;
                    case BMdDiscipline.BMECD_PIPING:
                        netPortRel = "PIPING_COMPONENT_HAS_PORT";
                        break;
                    case BMdDiscipline.BMECD_EQUIPMENT:
                        // Depends on _component, so only an object built as NOZZLE gives
                        // NOZZLE_HAS_PORT; equipment and datums share EQUIPMENT_HAS_PORT, and
                        // cable tray gets an empty string.
                        if ("NOZZLE" == _component)
                            netPortRel = "NOZZLE_HAS_PORT" ;
                        else
                            netPortRel = "EQUIPMENT_HAS_PORT";
                        break;
                    case BMdDiscipline.BMECD_ELECTRICAL:
                        netPortRel = "TRAY_COMPONENT_HAS_PORT";
                        break;
                    case BMdDiscipline.BMECD_INSTRUMENT:
                        netPortRel = "INSTRUMENT_HAS_PORT";
                        break;
                }
                return netPortRel;
            }
        }
    }
}
