/*
 * Builds a single C-channel trapeze under the pipe from three rectangular plates, two horizontal
 * flanges and one vertical web, all laid along +Y and offset to -DistanceFromCenter. It then adds
 * a placement point string and records the support point, the support length and the symbology.
 * Setup reads the five channel dimensions from the EC instance, and Create3DElements calls Setup
 * before building anything. The pipe centre is the origin, and depths are negative z.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class SingleC_ChannelTrapeze : Supports 
    {
        protected double ChannelLength;
        protected double ChannelBreadth;                 //  length in X- direction
        protected double ChannelThickness;               //  length in Y- direction                      
        protected double ChannelHeight;                  //  length in Z- direction 
        /// <summary>
        /// The offset along -Y at which all three plates are placed.
        /// </summary>
        protected double DistanceFromCenter;
    
	    public SingleC_ChannelTrapeze ()
	    {
            _app = new BMApplication ();
	    }

        override public System.Collections.Generic.List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> recompList = new List<ElementHolder>();
            try
            {
                Setup();
                _app.CreateGatheredElement();
                double x = 0.0, y = 0.0, z = 0.0;
                DVector3d dir = DVector3d.FromXYZ(0, 1, 0);

                // locate two column of channel and plate
                z = pipeDiameter / 2.0 + ChannelThickness / 2.0;
                y = DistanceFromCenter;
                currentLocation = DPoint3d.FromXYZ(x, -y, -z);
                y = DistanceFromCenter;
                currentLocation = DPoint3d.FromXYZ(x, -y, -z);

                Plate horP = new Plate(ChannelLength, ChannelBreadth, ChannelThickness, 0.0, currentLocation, dir);
                recompList.AddRange(horP.Create3DElements());
                currentLocation = DPoint3d.FromXYZ(x, y, -z);
                // The bottom flange lies half a thickness above the channel's bottom at
                // pipeDiameter/2 + ChannelHeight. With ChannelHeight 3 this gives z = 4.875, so
                // the two flanges are ChannelHeight - ChannelThickness apart.
                z = pipeDiameter / 2.0 + ChannelHeight - ChannelThickness / 2.0;
                currentLocation = DPoint3d.FromXYZ(x, -y, -z);
                Plate horP2 = new Plate(ChannelLength, ChannelBreadth, ChannelThickness, 0.0, currentLocation, dir);
                recompList.AddRange(horP2.Create3DElements());

                // vertical plate
                y = DistanceFromCenter;
                // The web is shifted along X toward the flange edge and centred at the channel's
                // mid-depth. Its height of ChannelHeight - 2 × ChannelThickness fits between the
                // flanges. For example, ChannelBreadth 2, thickness 0.25 and height 3 give x =
                // 0.875 and a height of 2.5.
                x = (ChannelBreadth - ChannelThickness) / 2.0;
                z = pipeDiameter / 2.0 + ChannelHeight / 2.0;
                currentLocation = DPoint3d.FromXYZ(x, -y, -z);
                Plate vertPlate = new Plate(ChannelLength, ChannelThickness,
                                            ChannelHeight - 2.0 * ChannelThickness,
                                            0.0, currentLocation, dir);
                recompList.AddRange(vertPlate.Create3DElements());

                // Create the point string to capture support placement
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                ElementHolder eh = _app.CreatePointStringElement(currentLocation, 
                           DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                recompList.Add(eh);

                // The support point is the pipe's bottom, and the support length is the full
                // channel height.
                currentLocation = DPoint3d.FromXYZ(0.0, 0.0, -pipeDiameter / 2.0);
                
                SetSupportPoint(currentLocation);
                SetSupportLength(ChannelHeight);
                SetTypeAndSymbology(ref recompList);
            }
            catch (System.Exception ex)
            {
            }

            return recompList;
        }

        public override void Setup()
        {
            // Holds the name of the property currently being read.
            string propertyName = "";
            try
            {
                if (SetPipeDiameter())
                {
                    // get the symbology and placement related feature definition properties
                    propertyName = "CHANNEL_LENGTH";
                    ChannelLength = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "WIDTH";
                    ChannelBreadth = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "THICKNESS";
                    ChannelThickness = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "HEIGHT";
                    ChannelHeight = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                    propertyName = "DISTANCE_FROM_CENTER";
                    DistanceFromCenter = _bmECObject.Instance.GetPropertyValue(propertyName).DoubleValue;
                }
            }

            catch (Exception ex)
            {
            }
        }
    }
}
