/*
 * Builds the 3D model of a vertical in-line pump as a stack of solids along +Z and returns it with
 * a datum marker. Create3DElements first calls Setup, which reads six dimensions from the
 * component's properties into the protected fields. It then walks a running height upward through
 * a solid body cylinder, a cone from body to head diameter, a head cylinder and an elliptical top.
 * The shapes are marked as model elements and given primary symbology before a datum named "shell"
 * is appended.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    public class VInlinePump : BaseEquipment
        {
        protected double cylHeadHeight;
        protected double cylHeadDiameter;
        protected double cylHeadLength;
        
        protected double dischBodyDiameter;
        protected double transitionLength;
        protected double dischBodyLength;

        public VInlinePump ()
            {
            _app = new BMApplication ();
            _fluidPorts = new List<Port>();
            }

        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> elementsRet = new List<ElementHolder>();
            try
                {
                Setup ();
                _app.CreateGatheredElement ();

                // The elements are modeled with Y at Z=0 and Z at X=0
                double lenUsed = 0;
                // lenUsed is the running Z height: each section starts at it, and then its own
                // length is added. Example: BODY_LENGTH 500, TRANSITION_LENGTH 100 and
                // HEAD_TAN_TAN 300 put the cone base at 500, the head cylinder at 600 and the top
                // at 900.
                DPoint3d dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);
                DVector3d dvAxis = DVector3d.FromXYZ (0, 0, 1);

                // Below shell
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);
                // surveyPoint keeps the body's base height (0), so the datum below is placed at
                // the bottom of the body.
                double surveyPoint = lenUsed;
                SolidCylinder belowShell = new SolidCylinder (dischBodyDiameter, dischBodyDiameter, dischBodyLength, 0.0, dpBase, dvAxis);
                elementsRet.AddRange (belowShell.Create3DElements ());

                lenUsed += dischBodyLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Transition cone
                Cylindrical transitionCone = new Cylindrical (dischBodyDiameter, cylHeadDiameter, transitionLength, 0, dpBase, dvAxis);
                elementsRet.AddRange (transitionCone.Create3DElements ());
                
                lenUsed += transitionLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Center cylinder
                Cylindrical aboveShell = new Cylindrical (cylHeadDiameter, cylHeadDiameter, cylHeadLength, 0, dpBase, dvAxis);
                elementsRet.AddRange (aboveShell.Create3DElements ());

                lenUsed += cylHeadLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Top
                Elliptical dome = new Elliptical (cylHeadHeight, cylHeadDiameter / 2, cylHeadDiameter / 2, Angle.FromDegrees (180), dpBase, dvAxis);
                elementsRet.AddRange (dome.Create3DElements ());
                
                MarkAsModel (elementsRet, 0);

                BaseGeometry.SetSymbologyForElementTypes (elementsRet, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
                
                // Equipment datum creation
                EquipDatum.Origin = DPoint3d.FromXYZ (0, 0, surveyPoint);
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ (0, 0, surveyPoint + dischBodyLength);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ (0, dischBodyDiameter / 2, surveyPoint);
                EquipDatum.DatumName = "shell";

                EquipmentDatum datum = new EquipmentDatum (EquipDatum);
                elementsRet.AddRange (datum.Create3DElements ());
                }
            catch (Exception) { }
            return elementsRet;
            }
        public override void Setup ()
            {
            try
                {
                // All reads share one try block. If one read throws, that field and the fields
                // after it keep their earlier values, which are 0 on a new instance.
                cylHeadDiameter = GetPropertyAsDouble("HEAD_DIAMETER", true);
                cylHeadHeight = GetPropertyAsDouble("HEAD_HEIGHT", true);
                cylHeadLength = GetPropertyAsDouble("HEAD_TAN_TAN", true);

                dischBodyDiameter = GetPropertyAsDouble("BODY_DIAMETER", true);
                transitionLength = GetPropertyAsDouble("TRANSITION_LENGTH", true);
                dischBodyLength = GetPropertyAsDouble("BODY_LENGTH", true);
                }
            catch (Exception) { }
            }

        public void TogglePlacementOrigin()
            {
            }
        public override List<PlacementPoint> PlacementPoints
            {
            get { return null; }
            }
        }
    }
