/*
 * Builds the 3D model of a vertical pump as a stack of solids along Z, placed so the body's survey
 * level lands at Z = 0 with a lower shell hanging beneath. Create3DElements calls Setup, which
 * reads eight dimensions from the component's properties, then draws from the bottom up. The stack
 * is a lower shell, a body spanning below and above the survey level, a cone to the head diameter
 * and a solid head cylinder. The shapes get model marking and primary symbology, and then a
 * "shell" datum is appended at the survey level.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    public class VerticalPump : BaseEquipment
        {
        protected double cylHeadDiameter;
        protected double cylHeadLength;
        
        protected double dischBodyDiameter;
        protected double transitionLength;
        protected double dischBodyLengthAboveSurvey;
        protected double dischBodyLengthBelowSurvey;

        protected double lowerShellDiameter;
        protected double lowerShellLength;
        
        public VerticalPump ()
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
                DPoint3d dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);
                DVector3d dvAxis = DVector3d.FromXYZ (0, 0, 1);

                // Lower shell (base support for the pump)
                lenUsed = -dischBodyLengthBelowSurvey - lowerShellLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);
                SolidCylinder lowerShell = new SolidCylinder (lowerShellDiameter, lowerShellDiameter, lowerShellLength, 0.0, dpBase, dvAxis);
                elementsRet.AddRange (lowerShell.Create3DElements ());

                lenUsed += lowerShellLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Below shell (below survey)
                double surveyPoint = lenUsed + dischBodyLengthBelowSurvey;
                SolidCylinder belowShell = new SolidCylinder (dischBodyDiameter, dischBodyDiameter, dischBodyLengthBelowSurvey + dischBodyLengthAboveSurvey, 0.0, dpBase, dvAxis);
                elementsRet.AddRange (belowShell.Create3DElements ());

                // Both body parts are added here, so the cone starts at the body top (400 in the
                // example) and the head cylinder starts at 400 plus TRANSITION_LENGTH.
                lenUsed += dischBodyLengthBelowSurvey + dischBodyLengthAboveSurvey;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Transition cone
                Cylindrical transitionCone = new Cylindrical (dischBodyDiameter, cylHeadDiameter, transitionLength, 0, dpBase, dvAxis);
                elementsRet.AddRange (transitionCone.Create3DElements ());
                
                lenUsed += transitionLength;
                dpBase = DPoint3d.FromXYZ (0, 0, lenUsed);

                // Center cylinder
                SolidCylinder centerCyllinder = new SolidCylinder (cylHeadDiameter, cylHeadDiameter, cylHeadLength, 0.0, dpBase, dvAxis);
                elementsRet.AddRange (centerCyllinder.Create3DElements ());
                
                MarkAsModel (elementsRet, 0);

                BaseGeometry.SetSymbologyForElementTypes (elementsRet, 0, -1, BMSymbolBasisType.Primary, _bmECObject);

                // Equipment datum creation
                EquipDatum.Origin = DPoint3d.FromXYZ (0, 0, surveyPoint);
                // The datum's Z axis point is the body top (survey point plus BODY_LENGTH), and
                // its Y axis point lies on the body radius at survey height.
                EquipDatum.ZAxisPt = DPoint3d.FromXYZ (0, 0, surveyPoint + dischBodyLengthAboveSurvey);
                EquipDatum.YAxisPt = DPoint3d.FromXYZ (0, dischBodyDiameter / 2, surveyPoint);
                EquipDatum.DatumName =  "shell";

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
                // All reads share one try block. If one read throws, that field and every field
                // read after it keep their earlier values.
                cylHeadDiameter = GetPropertyAsDouble("HEAD_DIAMETER", true);
                cylHeadLength = GetPropertyAsDouble("HEAD_TAN_TAN", true);

                dischBodyDiameter = GetPropertyAsDouble("BODY_DIAMETER", true);
                transitionLength = GetPropertyAsDouble("TRANSITION_LENGTH", true);
                dischBodyLengthAboveSurvey = GetPropertyAsDouble("BODY_LENGTH", true);
                // The code uses DISCHARGE_CL_TO_BODY_BASE as the body length below the survey
                // level and BODY_LENGTH as the length above it.
                dischBodyLengthBelowSurvey = GetPropertyAsDouble("DISCHARGE_CL_TO_BODY_BASE", true);

                lowerShellLength = GetPropertyAsDouble("LOWER_SHELL_LENGTH", true);
                lowerShellDiameter = GetPropertyAsDouble("LOWER_SHELL_DIAMETER", true);
                }
            catch (Exception) { }
            }

        public override List<PlacementPoint> PlacementPoints
            {
            get { return null; }
            }
        }
    }
