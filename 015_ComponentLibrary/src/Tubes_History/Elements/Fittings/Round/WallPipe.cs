/*
 * Models a wall pipe with a thrust collar partway along its length. Setup reads the length and
 * collar dimensions. When the instance is editable, it reports a collar position outside the pipe
 * and clamps the length to the allowed maximum and minimum. It writes the clamped value back to
 * LENGTH before placing the ports. Create3DElements then draws the pipe and collar, optional
 * insulation and end preparations (after a female end prep adjustment on the main port), applies
 * symbology and runs the base length adjustment.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// Class to model a Wall pipe
    /// </summary>
    public class WallPipe : TwoPortPipingComponent
    {
        ///   <summary>
        ///   Double Values
        ///   </summary>
        protected double Length;
        /// <summary>
        /// Distance from the pipe start to the collar. It counts as valid only when it lies
        /// strictly between zero and Length.
        /// </summary>
        protected double DistanceToThrustCollar;
        protected double ThrustCollarDia;
        protected double ThrustCollarThk;

        /// <summary>
        /// Default Constructor for WallPipe Class
        /// </summary>
        public WallPipe() { }

        /// <summary>
        /// Create3DElements function for WallPipe
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // A new list is created on each call, so geometry from earlier calls is not kept.
            elements = new List<ElementHolder>();
            try
            {
                // Setup may change Length through clamping, so drawing uses the clamped value.
                Setup();

                WallPipeDraw elem = new WallPipeDraw(Length, DistanceToThrustCollar, ThrustCollarDia, ThrustCollarThk, mainPort, runPort);
                List<ElementHolder> tempElems = elem.Create3DElements();

                if (tempElems != null)
                    elements.AddRange(tempElems);

                if (insulationThickness > 0.001)
                {
                    tempElems = elem.CreateInsulation(insulationThickness);

                    if (tempElems != null)
                        elements.AddRange(tempElems);
                }

                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySymbology, _bmECObject);

                LengthAdjustment();
            }
            catch (System.Exception ex)
            {
                string errorMessage = ex.Message;
            }
            return elements;
        }

        /// <summary>
        /// Setup function for WallPipe
        /// </summary>
        public override void Setup()
        {
            try
            {
                base.Setup();
                Length = _bmECObject.GetDoubleValue("LENGTH");
                DistanceToThrustCollar = _bmECObject.GetDoubleValue("DIST_TO_COLLAR");
                ThrustCollarDia = _bmECObject.GetDoubleValue("COLLAR_DIAMETER");
                ThrustCollarThk = _bmECObject.GetDoubleValue("COLLAR_THICKNESS");

                double MaxLength = _bmECObject.GetDoubleValue("MAX_LENGTH");
                double MinLength = _bmECObject.GetDoubleValue("MIN_LENGTH");

                // A zero maximum means no limit was set. The current length then becomes the
                // maximum, so the upper clamp cannot fire.
                if (MaxLength == 0) MaxLength = this.Length; //Set default Max length if not specified by user

                // Validation and clamping happen only on editable instances; read-only ones keep
                // their stored values.
                if (!_bmECObject.Instance.IsReadOnly)
                {
                    BMECApi bmecApi = BMECApi.Instance;
                    // Earlier messages are cleared before the checks run, so only this run's
                    // problems are shown.
                    bmecApi.SendToMessageCenter(MessageCenterAction.ClearAll, "");

                    // For example, with Length 600 a collar distance of 0 or 600 is reported,
                    // while 300 passes. This check reports only and does not change any value.
                    if (DistanceToThrustCollar <= 0 || DistanceToThrustCollar >= Length)
                    {
                        bmecApi.SendToMessageCenter(MessageCenterAction.ClearAll, "Distance to Thrust Collar is invalid for pipe length.");
                    }

                    // The maximum is checked before the minimum, so if the minimum exceeds the
                    // maximum the minimum wins. For example, Length 900 with Max 800 and Min 850
                    // ends at 850.
                    if ((this.Length > MaxLength))
                    {
                        bmecApi.SendToMessageCenter(MessageCenterAction.ClearAll, "Length is greater than maximum length allowed:" + MaxLength.ToString());
                        // Both the stored property and the field are updated, so the next Setup
                        // reads the clamped length.
                        _bmECObject.SetDoubleValue("LENGTH", MaxLength); 
                        this.Length = MaxLength;
                    }
                    if (this.Length < MinLength)
                    {
                        bmecApi.SendToMessageCenter(MessageCenterAction.ClearAll, "Length is less than minimum length allowed:" + MinLength.ToString());
                        _bmECObject.SetDoubleValue("LENGTH", MinLength);
                        this.Length = MinLength;
                    }
                }
                // Ports are placed from the final, possibly clamped length.
                portInitializationSetup(Length);
            }
            catch (System.Exception ex)
            {
                // Any failure during reading or validation is caught. Fields keep whatever values
                // were assigned before the failure.
                string errorMessage = ex.Message;
            }
        }
    }
}
