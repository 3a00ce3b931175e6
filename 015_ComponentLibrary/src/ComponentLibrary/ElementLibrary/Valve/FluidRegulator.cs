/*
 * Base class for two-port regulator components. Setup splits the LENGTH property evenly into
 * mainLength and runLength. It then reads the operator diameter, length and angle from the first
 * VALVE_HAS_VALVE_OPERATING_DEVICE relationship whose source is this instance, skipping any value
 * that is absent or null. Convert checks that operator's target class for CREATION_ATTRIBUTE.
 * CreateCenterLine appends one centerline element, running from the main port to the run port, to
 * the shared elements list.
 */
using System;
using System.Collections.Generic;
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
    public abstract class FluidRegulator : Bentley.Building.Mechanical.ComponentLibrary.Common.TwoPortPipingComponent
    {
        #region References and Member Variables
        //geometry components/shape
        protected double mainLength; //comp length/2  - container used for flow - used in drawing centerline
        protected double runLength; //comp length/2 - container used for flow
        protected double operatorDiameter; //valve operator diameter
        protected double operatorLength; //valve operator length
        protected double operatorAngle; //valve operator install angle
        #endregion

        #region Constructors

        public FluidRegulator()
        {

        }


        #endregion

        #region IComponent Setup
        //deserialize ECClass instance of component
        public override void Setup()
        {
            base.Setup();
            // Both halves come from the same LENGTH, so a length of 10 gives mainLength =
            // runLength = 5.
            mainLength = this._bmECObject.GetDoubleValue("LENGTH") / 2;
            runLength = this._bmECObject.GetDoubleValue("LENGTH") / 2;

            //get operator properties
            foreach (IECRelationshipInstance rel in this._bmECObject.Instance.GetRelationshipInstances())
            {
                // Only relationships where this regulator is the source count, and the break below
                // stops after the first one.
                if (rel.ClassDefinition.Name == "VALVE_HAS_VALVE_OPERATING_DEVICE" && rel.Source == this._bmECObject.Instance)
                {
                    //attempt to get diameter
                    IECPropertyValue pv = rel.Target.FindPropertyValue("DIAMETER");
                    // A null lookup result and a null value are both skipped, so that field keeps
                    // its prior value, zero on a new instance, instead of throwing.
                    if (pv != null && pv.IsNull == false)
                    {
                        operatorDiameter = pv.DoubleValue;
                    }

                    //attempt to get length
                    pv = rel.Target.FindPropertyValue("LENGTH");
                    if (pv != null && pv.IsNull == false)
                    {
                        operatorLength = pv.DoubleValue;
                    }

                    //attempt to get angle
                    pv = rel.Target.FindPropertyValue("ANGLE");
                    if (pv != null && pv.IsNull == false)
                    {
                        operatorAngle = pv.DoubleValue;
                    }
                    // Any later operator relationships are ignored once the first match has been
                    // read.
                    break; //done
                }
            }
        }

        /// <summary>
        /// Returns true at the first operator relationship whose target class defines
        /// CREATION_ATTRIBUTE; returns false when none does or no operator exists.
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

        #region Utility Functions
        /// <summary>
        /// this.elements must already exist before this runs, because the line is appended to it
        /// rather than to a new list.
        /// </summary>
        public virtual void CreateCenterLine()
        {

            FluidPort mainPort = this.mainPort;
            FluidPort runPort = this.runPort;
            List<ElementHolder> center = new List<ElementHolder>();

            //Get End Prep Lengths
            double mainPrepLength = BMEndPrepHelper.GetEndPrepLength(mainPort);
            double runPrepLength = BMEndPrepHelper.GetEndPrepLength(runPort);
            double mainEngageLength = BMEndPrepHelper.GetEngagementLength(mainPort);

            //End Points for Run Centerline
            DPoint3d runEnd = DPoint3d.FromXYZ(runPort.Location.X, runPort.Location.Y, runPort.Location.Z);

            //End Points for Main Centerline
            DPoint3d mainStart = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z);
            {
                ElementHolder line;
                // One straight segment joins the main port to the run port.
                line = _app.CreateLineElement(mainStart, runEnd);
                center.Add(line);

                foreach (ElementHolder eh in center)
                {
                    // Null holders are skipped when tagging as centerline, but AddRange below
                    // still adds them to elements.
                    if (eh != null)
                        eh.SetGraphicsType(BMdGraphicsType.Centerline, false);

                }

                this.elements.AddRange(center);
            }

        }
        #endregion
    }
}
