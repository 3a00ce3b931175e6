/*
 * Base class for one-port air release valves. Setup reads body length, outlet distance and the two
 * diameters from the EC instance. It then takes the operator diameter, length and angle from the
 * first VALVE_HAS_VALVE_OPERATING_DEVICE relationship whose source is this instance, and finally
 * runs portInitializationSetup. Derived valves call Setup inside Create3DElements and pass these
 * fields to their draw classes. Convert reports whether that operator's target class defines
 * CREATION_ATTRIBUTE.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Bentley.Interop.MicroStationDGN;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;
using BMCommon = Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
    public abstract class AirReleaseValve : Bentley.Building.Mechanical.ComponentLibrary.Common.OnePortPipingComponent
    {
        #region References and Member Variables
        //geometry component/shapes
        protected double valveLength; //valve body length
        protected double outletLength; //INCH - outlet distance from center of valve
        protected double compDiameter; //body diameter
        protected double outletDiameter; //INCH - vent diameter

        //geometry valve operator
        protected double operatorDiameter; //valve operator diameter
        protected double operatorLength; //valve operator length
        protected double operatorAngle; //valve operator install angle
        #endregion

        #region IComponent Setup
        public AirReleaseValve()
        {

        }

        //deserialize ECClass instance of component
        public override void Setup()
        {
            // The base setup runs before the property reads and port initialization, so those
            // steps see whatever state it prepares.
            base.Setup();

            this.valveLength = this._bmECObject.GetDoubleValue("LENGTH");
            this.outletLength = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");   

            this.compDiameter = this._bmECObject.GetDoubleValue("DIAMETER");
            this.outletDiameter = this._bmECObject.GetDoubleValue("OUTLET_DIAMETER");            

            //get operator properties
            foreach (IECRelationshipInstance rel in this._bmECObject.Instance.GetRelationshipInstances())
            {
                // Relationships where the valve is the target are skipped, and the break means
                // only the first match is read.
                if (rel.ClassDefinition.Name == "VALVE_HAS_VALVE_OPERATING_DEVICE" && rel.Source == this._bmECObject.Instance)
                {
                    this.operatorDiameter = rel.Target["DIAMETER"].DoubleValue;
                    this.operatorLength = rel.Target["LENGTH"].DoubleValue;
                    // With no matching relationship, the three operator fields keep their prior
                    // values, zero on a new instance.
                    this.operatorAngle = rel.Target["ANGLE"].DoubleValue;
                    break; //done
                }
            }
            portInitializationSetup();
        }

        /// <summary>
        /// Returns true at the first operator relationship whose target class defines
        /// CREATION_ATTRIBUTE, and false when none does.
        /// </summary>
        public override bool Convert()
        {
            foreach (IECRelationshipInstance rel in this._bmECObject.Instance.GetRelationshipInstances())
            {
                if (rel.ClassDefinition.Name == "VALVE_HAS_VALVE_OPERATING_DEVICE" && rel.Source == this._bmECObject.Instance)
                {
                    if (rel.Target.ClassDefinition.IsDefined("CREATION_ATTRIBUTE"))
                    {
                        //get attribute and setting
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
