/*
 * Builds a guide for an insulated pipe on a vessel from a pad plate and two channels, hung below a
 * parent support whose LENGTH sets the starting depth. Setup reads the guide and length values
 * from the related support instance and the channel and pad sizes from this component, and derives
 * the pad thickness from the guide thickness. Create3DElements walks a single currentLocation
 * downward. It places the pad first, records the support point, then adds a long left channel
 * facing +y and a half-length right channel facing -y. Last, it records the total length, adds a
 * point string and applies symbology.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class InsulatedPipeVesselGuide : Supports
    {
        protected double GuideLength;
        protected double GuideWidth;
        protected double GuideThickness;
        protected double PadLength;
        protected double PadWidth;
        protected double PadThickness;
        protected double SupportLength;
        protected double SupportWidth;
        protected double SupportHeight;
        protected double ChannelLength;
        protected double ChannelWidth;
        protected double ChannelThickness;
        protected double ChannelVerticalLength;
        /// <summary>
        /// Filled from the related instance's LENGTH; the whole assembly starts this far below the
        /// origin.
        /// </summary>
        protected double parentSupportLength;
        public InsulatedPipeVesselGuide()
        {
            _app = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                Setup();
                _app.CreateGatheredElement(); 
                
                currentLocation.x = currentLocation.y = currentLocation.z = 0.0;
                DVector3d u_xVector = new DVector3d();
                u_xVector.x = 1; u_xVector.y = u_xVector.z = 0.0;
                DVector3d u_normal = new DVector3d();
                u_normal.x = u_normal.z = 0.0; u_normal.y = 1;
                DVector3d u_currentDir = new DVector3d();
                u_currentDir.x = u_currentDir.z = 0.0; u_currentDir.y = -1;
                DVector3d zDir = new DVector3d();
                zDir.x = zDir.y = 0.0;
                zDir.z = -1;
                // The left channel is shortened by this 5 percent; for example, SUPPORT_LENGTH 100
                // gives tempSupLength 5 and a left channel of 95.
                double tempSupLength = SupportLength * 0.05; 
              
                currentLocation.x = currentLocation.y = currentLocation.z = 0.0;
                // The pad is centred in z on the parent's end and shifted back by half its length
                // in x; for example, LENGTH 300 and pad thickness 2 give z = -301.
                currentLocation.z = -(PadThickness * 0.5) - parentSupportLength;
                currentLocation.x -= PadLength * 0.5;
                // The plate is built here, but its graphics are only added after both channels.
                Plate plate = new Plate(PadLength, PadWidth, PadThickness, 0.0, currentLocation, u_xVector);
                currentLocation.z = -parentSupportLength;
                // The support point is taken at the parent's end, with x still at -PadLength/2.
                SetSupportPoint(currentLocation);
                currentLocation.x += PadLength * 0.5;               
                // With HEIGHT 50 and pad thickness 2, y moves to -24, and z then drops by half the
                // pad thickness to -301.
                currentLocation.y -= (SupportHeight-PadThickness) * 0.5;
                currentLocation.z -= PadThickness * 0.5;
                // The left channel runs down along zDir with its normal along +y.
                Channel chanLeft = new Channel(SupportLength - tempSupLength, SupportWidth, PadThickness, SupportHeight, currentLocation, zDir, u_normal, zDir, 0.0);                
                graphics.AddRange(chanLeft.Create3DElements());
                // Moves halfway down the full SUPPORT_LENGTH and steps back in y by one pad
                // thickness to place the second channel.
                currentLocation.x += zDir.x * SupportLength * 0.5;
                currentLocation.y += -PadThickness;
                currentLocation.z += zDir.z * SupportLength*0.5;
                // The second channel is half of SUPPORT_LENGTH long and uses a -y normal, so it
                // faces the opposite way from the left channel.
                Channel chanRight = new Channel(SupportLength * 0.5, SupportWidth, PadThickness, SupportHeight, currentLocation, zDir, u_currentDir, zDir, 0.0);                
                graphics.AddRange(chanRight.Create3DElements());
                graphics.AddRange(plate.Create3DElements());
                // The total length counts the parent's length plus this guide's SUPPORT_LENGTH;
                // for example, 300 + 100 = 400.
                supportLength = SupportLength + parentSupportLength;
                SetSupportLength(supportLength);          
                // Set Symbology and Category
                currentLocation = DPoint3d.FromXYZ(1, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                SetTypeAndSymbology(ref graphics);               
            }
            catch (Exception ex)
            {
            }
            return graphics;
        }

        public override void Setup()
        {
            string prop = "";
            try
            {
                // All values depend on a related support instance; without one, the fields keep
                // their previous values.
                if (SetRelatedSupportInstance())
                {
                    // GUIDE_HEIGHT from the related instance is stored as GuideLength.
                    prop = "GUIDE_HEIGHT";
                    GuideLength = relatedInst.GetPropertyValue(prop).DoubleValue;
                    prop = "GUIDE_WIDTH";
                    GuideWidth = relatedInst.GetPropertyValue(prop).DoubleValue;
                    prop = "GUIDE_THICKNESS";
                    GuideThickness = relatedInst.GetPropertyValue(prop).DoubleValue;                                     
                    prop = "LENGTH";
                    parentSupportLength = relatedInst.GetPropertyValue(prop).DoubleValue;                    
                    prop = "SUPPORT_LENGTH";
                    SupportLength = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    prop = "WIDTH";
                    SupportWidth = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    prop = "HEIGHT";
                    SupportHeight = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    prop = "PAD_LENGTH";
                    PadLength = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    prop = "PAD_WIDTH";
                    PadWidth = (_bmECObject.Instance.GetPropertyValue(prop).DoubleValue);
                    // The pad thickness is not a property; it is one fifth of the guide thickness,
                    // so GUIDE_THICKNESS 10 gives a pad 2 thick.
                    PadThickness = GuideThickness * 0.2;
                    ChannelLength = SupportLength * 0.4;
                    ChannelWidth = SupportWidth;
                    ChannelThickness = PadThickness;
                    // This block only runs when the related instance carries a
                    // TRANSFORMATION_MATRIX, and it reads M03, M07 and M11 as x, y and z.
                    ECPropertyValue propValue = relatedInst.GetPropertyValue("TRANSFORMATION_MATRIX") as ECPropertyValue;
                    if (propValue != null)
                    {
                        IECStructValue structValue = propValue as IECStructValue;                        
                        DPoint3d pipeDir = DPoint3d.FromXYZ(structValue["M03"].DoubleValue, structValue["M07"].DoubleValue, structValue["M11"].DoubleValue);
                        IECPropertyValue supportPointX = relatedInst.GetPropertyValue("SUPPORT_POINT_X");
                        IECPropertyValue supportPointY = relatedInst.GetPropertyValue("SUPPORT_POINT_Y");
                        IECPropertyValue supportPointZ = relatedInst.GetPropertyValue("SUPPORT_POINT_Z");
                        DPoint3d supportPoint = DPoint3d.FromXYZ(supportPointX.DoubleValue, supportPointY.DoubleValue, supportPointZ.DoubleValue);                       
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
