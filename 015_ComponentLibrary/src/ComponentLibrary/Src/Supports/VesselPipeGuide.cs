/*
 * Builds a pipe guide from a curved pad wrapped on the pipe and a plate hanging below it. Setup
 * reads the pad and plate sizes from this component once a pipe diameter is available.
 * Create3DElements places the pad at the pipe radius, places the plate starting under the pad, and
 * marks the bottom of the pipe as the support point. Last, it records the total length and applies
 * symbology.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class VesselPipeGuide : Supports
    {
        protected double padLength;
        protected double padDiameter;
        protected double padThickness;
        protected double plateLength;
        protected double plateWidth;
        protected double plateThickness;
                
        public VesselPipeGuide()
        {
            _app = new BMApplication();
            // The placement-point list starts empty.
            _placementPoints = new List<PlacementPoint>();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            try
            {
                this.Setup();
                _app.CreateGatheredElement(); 
                
                double height = 0.0; double angle; double rot = height;
                angle = rot;
                height = rot;
                currentLocation.x = currentLocation.y = currentLocation.z = 0;
                // height, angle and rot are all zero, so this direction is (0, 0, 0) when the pad
                // is built.
                currentDir = DVector3d.FromXYZ(height, angle, rot);
                // The pad is shifted back a quarter of its length and uses the pipe radius as its
                // curve radius, sweeping a full 2π.
                currentLocation.x -= padLength * 0.25;
                PadPlate Pad = new PadPlate(padLength, pipeDiameter / 2, padThickness, currentLocation, currentDir, (2 * Math.PI));
                graphics.AddRange(Pad.Create3DElements());
                currentDir.x = 0;currentDir.y = 0; currentDir.z = -1;
                currentLocation.x = currentLocation.y = 0;
                // The plate starts under the pad and runs down; for example, pipe diameter 100 and
                // GUIDE_THICKNESS 8 put its start at z = -58.
                currentLocation.z = -(pipeDiameter / 2 + padThickness);
                Plate  plate = new Plate(plateLength,plateThickness, plateWidth,0,currentLocation, currentDir);
                graphics.AddRange(plate.Create3DElements());
                currentLocation.x = currentLocation.y = 0;
                currentLocation.z = -(pipeDiameter / 2);
                // The support point is the bottom of the pipe, (0, 0, -d/2), and is set after both
                // primitives are built.
                SetSupportPoint(currentLocation);        
        
                // Set Symbology and Category
                currentLocation = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder pstring = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(pstring);
                // Example: TOTAL_HEIGHT 200 gives 200 + 8 + 50 = 258.
                supportLength = plateLength + padThickness + (pipeDiameter / 2);
                SetSupportLength(supportLength); 
                SetTypeAndSymbology(ref graphics);      
            }
            catch (Exception ex)
            {
            }
            return graphics;
        }

        public override void Setup()
        {
            string propName = "";
            try
            {
                if (SetPipeDiameter()) {
                // Pad Length
                propName = "GUIDE_LENGTH";
                // GUIDE_LENGTH sets the pad length, and TOTAL_HEIGHT below sets the plate length.
                padLength = (_bmECObject.Instance.GetPropertyValue(propName).DoubleValue);
                //Total height
                propName = "TOTAL_HEIGHT";
                plateLength = (_bmECObject.Instance.GetPropertyValue(propName).DoubleValue);
                //Plate width
                propName = "WIDTH";               
                plateWidth = (_bmECObject.Instance.GetPropertyValue(propName).DoubleValue);
                //Plate thickness
                propName = "THICKNESS";
                plateThickness = (_bmECObject.Instance.GetPropertyValue(propName).DoubleValue);
                //Pad thickness
                propName = "GUIDE_THICKNESS";
                padThickness = (_bmECObject.Instance.GetPropertyValue(propName).DoubleValue);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
