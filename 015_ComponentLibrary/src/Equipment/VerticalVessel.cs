/*
 * Builds the 3D geometry of a vertical vessel: a cylindrical shell standing on z=0 up to its
 * height, with a cone, elliptical or flat head at each end, an optional insulation layer, and an
 * optional skirt and legs reaching down to the floor, plus placement points and orientation
 * datums. Create3DElements first calls Setup, which reads the ECProperties into fields, normalizes
 * head types and heights, and writes derived values back. Geometry is appended to one list in a
 * fixed order: insulation, lower head, shell, upper head, skirt, legs, then datum elements. The
 * list index where the model geometry starts is kept so that model marking begins after the
 * insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// built-in <see cref="ComponentLibraryBase"/> for equipment vertical vessel
    /// </summary>    
    public class VerticalVessel : BaseEquipment
    {
        protected double height;
        /// <summary>
        /// After Setup each head type is "Semi-elliptical", "Hemispherical", "Cone" or "None";
        /// every other value is rewritten to "None", which is the value the drawing branches test.
        /// </summary>
        protected string upperHeadType;
        protected string lowerHeadType;

        /// <summary>
        /// Distance from z=0 down to the floor; the skirt and legs start at -surveyToBase.
        /// </summary>
        protected double surveyToBase;
        protected double skirtBaseDiameter;
        /// <summary>
        /// Capped by Setup, and again while drawing, so values above 36 become 0 legs.
        /// </summary>
        protected int nLegs;
        protected string legType;
        protected double legWidth;
        protected double legDepth;
        protected double legThickness;
        protected double legShellOverlap;

        /// <summary>
        /// Derived by Setup from the head type and diameter, so it is only meaningful after Setup
        /// has run.
        /// </summary>
        protected double upperHeadHeight;
        protected double lowerHeadHeight;
        protected DPoint3d basePoint;


        /// <summary>
        /// Allocates the application handle and empty port and placement point lists; the placement
        /// point list is refilled on every Create3DElements call.
        /// </summary>
        public VerticalVessel()
        {
            this._app = new BMApplication();
            this._fluidPorts = new List<Port>();
            this._placementPoints = new List<PlacementPoint>();
        }
      
        /// <summary>
        /// Calls Setup so the fields match the current properties, then rebuilds the whole element
        /// list from scratch on each call.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            var list = new List<ElementHolder>();

            this.Setup();

            this._app.CreateGatheredElement();

            double elevation = 0;

            // Up and down axes: upper parts extrude along vector, lower heads along vector2 so
            // they hang below z=0.
            DVector3d vector = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DVector3d vector2 = DVector3d.FromXYZ(0.0, 0.0, -1.0);

            DPoint3d point;
            if (insulationThickness > 0.0001)
            {
                // The insulation shell starts at insulationZOffset and is lengthened by
                // extraHeight so it meets the insulated end caps. Example with two flat ends,
                // height 10 and thickness 0.5: both offsets add 0.5, so the cylinder runs from
                // -0.5 with length 11 and ends at 10.5, where the upper cap sits.
                double insulationZOffset = 0.0;    // this extra z height needed is because we have to make a bigger cylinder, but don't want it to start
                // too low and appear to be "sunk into the ground."
                double extraHeight = 0.0;
                // Create the insulation first, since it has to be an underlay.
                if ("Cone" == lowerHeadType)
                {
                    double angle, zshift;
                    // For a cone head the cone's third argument and the z shift both come from
                    // coneInsulationValues, using the head height, shell radius and insulation
                    // thickness; the shell insulation is then moved down and lengthened by that
                    // shift.
                    coneInsulationValues(out angle, out zshift, lowerHeadHeight,
                        diameter / 2.0, insulationThickness);

                    extraHeight += zshift;
                    insulationZOffset = -zshift;
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation + (insulationZOffset));
                    Cylindrical cone = new Cylindrical(diameter + 2 * insulationThickness,
                                                        0.0, angle, 0, point, vector2);
                    list.AddRange(cone.Create3DElements());
                }
                else if ("None" != lowerHeadType)
                {
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation);
                    // An elliptical head is simply enlarged by the insulation thickness in height
                    // and both radii, and stays at z=0, so no offset is needed.
                    Elliptical ellipt = new Elliptical(lowerHeadHeight + insulationThickness,
                                                        diameter / 2.0 + insulationThickness,
                                                        diameter / 2.0 + insulationThickness,
                                                        Angle.FromDegrees(180), point, vector2);
                    list.AddRange(ellipt.Create3DElements());
                }
                else
                {
                    // A flat bottom gets a cap one insulation thickness below z=0, and the shell
                    // insulation is lowered and lengthened to reach it.
                    insulationZOffset = -insulationThickness;
                    extraHeight += insulationThickness;
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation + (insulationZOffset));
                    Ellipse ellipse = new Ellipse(diameter / 2.0 + insulationThickness,
                                                     diameter / 2.0 + insulationThickness,
                                                   point, vector2);
                    list.AddRange(ellipse.Create3DElements());
                }

                if ("Cone" == upperHeadType)
                {
                    double angle, zshift;
                    coneInsulationValues(out angle, out zshift, upperHeadHeight,
                        diameter / 2.0, insulationThickness);
                    extraHeight += zshift;
                    // The upper insulated cone starts zshift above the shell top, matching the
                    // extra length added to the insulated shell.
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation + (height + zshift));
                    Cylindrical cone = new Cylindrical(diameter + 2 * insulationThickness,
                                                        0.0, angle, 0, point, vector);
                    list.AddRange(cone.Create3DElements());
                   
                }
                else if ("None" != upperHeadType)
                {
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation + (height));
                    Elliptical ellipt = new Elliptical(upperHeadHeight + insulationThickness,
                                                        diameter / 2.0 + insulationThickness,
                                                        diameter / 2.0 + insulationThickness,
                                                        Angle.FromDegrees(180), point, vector);
                    list.AddRange(ellipt.Create3DElements());
                }
                else
                {
                    extraHeight += insulationThickness;
                    point = DPoint3d.FromXYZ(0.0, 0.0, elevation + (height + insulationThickness));
                    Ellipse ellipse = new Ellipse(diameter / 2.0 + insulationThickness,
                                                   diameter / 2.0 + insulationThickness, point, vector);
                    list.AddRange(ellipse.Create3DElements());
                }

                // Built last, after both ends have added to extraHeight and set insulationZOffset,
                // because its start and length depend on them.
                point = DPoint3d.FromXYZ(0.0, 0.0, elevation + insulationZOffset);
                Cylindrical cyl = new Cylindrical(diameter + 2 * insulationThickness, diameter + 2 * insulationThickness,
                                                     height + (extraHeight), 0.0, point, vector);


                list.AddRange(cyl.Create3DElements());
         
                // Mark these 3D elements as insulation
                MarkAsInsulation(list);
            }


            // index at which the model elements begin
            int modelBeginsAt = list.Count;

            // Model geometry starts here; the lower head is placed at z=0 and grows downward.
            point = DPoint3d.FromXYZ(0, 0.0, elevation);
            if ("Cone" == lowerHeadType)
            {
                Cylindrical cone = new Cylindrical(diameter, 0.0, lowerHeadHeight, 0.0, point, vector2);                
                list.AddRange(cone.Create3DElements());                          
            }
            else if ("None" != lowerHeadType)
            {
                Elliptical ellipt = new Elliptical(lowerHeadHeight,  diameter / 2.0, diameter / 2.0,
                    Angle.FromDegrees(180), point, vector2);          
                list.AddRange(ellipt.Create3DElements());                
            }
            else
            {
                Ellipse ellipse = new Ellipse(diameter / 2.0, diameter / 2.0, point, vector2);
              
                list.AddRange(ellipse.Create3DElements());     
           }

            point = DPoint3d.FromXYZ(0, 0.0, elevation);
            Cylindrical cyl1 = new Cylindrical(diameter, diameter, height, 0.0, point, vector);            
            list.AddRange(cyl1.Create3DElements());           

            // Moves to the shell top so the upper head starts where the shell ends.
            elevation += height;

            point = DPoint3d.FromXYZ(0.0, 0.0, elevation);
            if ("Cone" == upperHeadType)
            {
                Cylindrical cone = new Cylindrical(diameter, 0.0, upperHeadHeight, 0.0, point, vector);                
                list.AddRange(cone.Create3DElements());                         
            }
            else if ("None" != upperHeadType)
            {
                Elliptical ellipt = new Elliptical(upperHeadHeight, diameter / 2.0, diameter / 2.0,
                    Angle.FromDegrees(180), point, vector);          
                list.AddRange(ellipt.Create3DElements());               
            }
            else
            {
                Ellipse ellipse = new Ellipse(diameter / 2.0, diameter / 2.0, point, vector);
                
                list.AddRange(ellipse.Create3DElements());                
            }


            // Skirt and legs are measured from the floor, not from the shell top, so elevation is
            // reset rather than accumulated.
            elevation = -surveyToBase;
            point = DPoint3d.FromXYZ(0.0, 0.0, elevation);

            if (skirtBaseDiameter > 0.0001)
            {
                // A frustum from the skirt base diameter at floor level up to the shell diameter
                // at z=0.
                Cylindrical skirt = new Cylindrical(skirtBaseDiameter, diameter, surveyToBase, 0.0, point, vector);              
                list.AddRange(skirt.Create3DElements());               
            }

            // Same cap as in Setup, applied again to the field before the angle division.
            if (nLegs > 36)  // legs around in a circle can't look good anyway with too many
                nLegs = 0;

            if (nLegs > 0)
            {
                double legAngleSpacing = 2.0 * System.Math.PI / nLegs;
                // Even counts start half a spacing off the x axis and odd counts start at 45
                // degrees. With 4 legs the spacing is 90 degrees and legs sit at 45, 135, 225 and
                // 315; with 3 legs they sit at 45, 165 and 285.
                double legAngle = (nLegs % 2 == 0 ? legAngleSpacing / 2.0 : System.Math.PI / 4);

                for (int legIndex = 0; legIndex < nLegs; ++legIndex)
                {
                    double legCos = System.Math.Cos(legAngle);
                    double legSin = System.Math.Sin(legAngle);

                    if ("Round" == legType)
                    {
                        // Round legs have diameter legDepth, so putting their axis at half of
                        // diameter + legDepth places them just touching the outside of the shell.
                        double radius = (diameter + legDepth) / 2.0;
                        point = DPoint3d.FromXYZ(legCos * radius,
                                                 legSin * radius, elevation);

                        // Each leg runs from the floor to legShellOverlap above z=0, so it
                        // overlaps the shell by that amount.
                        SolidCylinder leg = new SolidCylinder(legDepth, legDepth,
                            surveyToBase + legShellOverlap, 0.0, point, vector);
                        
                        list.AddRange(leg.Create3DElements());                        
                    }
                    else if ("Rectangular" == legType)
                    {
                        double radius = diameter / 2.0;
                        DVector3d legVector = DVector3d.FromXYZ(legCos, legSin, 0.0);
                        // The plate is centred on the shell surface, at the mid height between the
                        // floor at -surveyToBase and the top at legShellOverlap, and legVector
                        // points radially outward.
                        point = DPoint3d.FromXYZ(legCos * radius,
                                                 legSin * radius,
                                                 (legShellOverlap - surveyToBase) / 2.0);
                        Plate leg = new Plate(legDepth, legWidth,
                            surveyToBase + legShellOverlap, 0.0, point, legVector);  

                        list.AddRange(leg.Create3DElements());                      
                    }
                   
                    // Advanced for every leg, even for a leg type that draws nothing.
                    legAngle += legAngleSpacing;
                }
            }

            // Mark all of the 3d elements in list starting at modelBeginsAt as model elements,
            // then send symbology for the geometry we created.
            MarkAsModel(list, modelBeginsAt);
            // The datum elements added below come after this call and MarkAsModel, so neither call
            // sees them.
            BaseGeometry.SetSymbologyForElementTypes(list, 0, -1, BMSymbolBasisType.VESSEL, _bmECObject);          

            this._placementPoints.Clear();

            // First the "extra" no port placement point, if any
            if (surveyToBase > 0.0001)
            {
                // Added first when the vessel stands above the floor, which shifts the indices of
                // the two shell-end points by one.
                PlacementPoint foo = new PlacementPoint(DPoint3d.FromXYZ(0, 0, -surveyToBase));
                foo.IsPort = false;
                this._placementPoints.Add(foo);
            }

            // Now the placement points at both ends of the shell
            PlacementPoint p1 = new PlacementPoint(DPoint3d.FromXYZ(0, 0, 0));
            p1.IsPort = false;
            this._placementPoints.Add(p1);

            PlacementPoint p2 = new PlacementPoint(DPoint3d.FromXYZ(0, 0, height));
            p2.IsPort = false;
            this._placementPoints.Add(p2);

            // Equipment Datum for Orientation
            EquipDatum.Origin = DPoint3d.FromXYZ(0,0,0);
            // The shell datum points Z up the shell axis and its Y axis point at the shell radius
            // along x.
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0,0,height);
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(diameter/2, 0,0);
            EquipDatum.DatumName = "shell";
            EquipmentDatum eqDatum = new EquipmentDatum(this.EquipDatum);
            list.AddRange(eqDatum.Create3DElements());

            // A flat end has no head height, so diameter / 20 gives the end datum a nonzero axis
            // length; for diameter 2 that is 0.1.
            double zhead = ("None" != lowerHeadType) ? lowerHeadHeight : diameter / 20;

            // EquipDatum is mutated in place, so lowerEnd reuses the shell datum's origin and Y
            // axis point and only reverses Z; the datums must be built in this order.
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0,0,-zhead);
            EquipDatum.DatumName = "lowerEnd";
            EquipmentDatum eqDatumLower = new EquipmentDatum(this.EquipDatum);
            list.AddRange(eqDatumLower.Create3DElements());

            zhead = ("None" != upperHeadType)?upperHeadHeight: diameter/20;
            // The upper datum moves its origin to the shell top and puts its Y axis point along y;
            // EquipDatum keeps these values after the method returns.
            EquipDatum.Origin = DPoint3d.FromXYZ(0,0,height);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(0,0,height+zhead);
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(0,diameter/2,height);
            EquipDatum.DatumName = "upperEnd";
            EquipmentDatum eqDatumUpper = new EquipmentDatum(this.EquipDatum);
            list.AddRange(eqDatumUpper.Create3DElements());


    return list;
        }

        /// <summary>
        /// Retrieve ECProperties and do validation
        /// </summary>
    public override void Setup ()
			{
                        if (!this._initialized)
            {
                            this._initialized = true;
                        }

                        // Properties are reread on every call, so changes made since the last
                        // build take effect.
                        this.insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);
                        this.diameter = GetPropertyAsDouble("DIAMETER", true);
                        this.height = GetPropertyAsDouble("HEIGHT", true);
                        this.upperHeadType = GetPropertyAsString("HEAD_TYPE", true);
                        this.upperHeadHeight = GetPropertyAsDouble("HEAD_HEIGHT", true);
                        this.lowerHeadType = GetPropertyAsString("HEAD2_TYPE", true);
                        this.lowerHeadHeight = GetPropertyAsDouble("LOWER_HEAD_HEIGHT", true);

                        this.surveyToBase = GetPropertyAsDouble("LENGTH_SURVEY_TO_FLOOR", true);
                        this.skirtBaseDiameter = GetPropertyAsDouble("SKIRT_BASE_DIAMETER", true);
                        this.legShellOverlap = GetPropertyAsDouble("SHELL_LEG_OVERLAP", true);
                        this.nLegs = GetPropertyAsInt("NUMBER_OF_LEGS", true);
                        // Values above 36 are written back as 0 so the stored property matches
                        // what is drawn.
                        if (this.nLegs > 36)   // More than this is not reasonable and causes problems later.
                        {
                            this.nLegs = 0;
                            this.SetPropertyAsInt("NUMBER_OF_LEGS", nLegs, false);
                        }
                        this.legType = GetPropertyAsString("LEG_TYPE", true);
                        this.legWidth = GetPropertyAsDouble("LEG_WIDTH", true);
                        this.legDepth = GetPropertyAsDouble("LEG_DEPTH", true);
                       
                        // Dynamic dimensions for heads
                        if ("Semi-elliptical" == upperHeadType)
                        {
                            if (System.Math.Abs(upperHeadHeight) < 0.0001)
                                this.upperHeadHeight = diameter / 4.0;
                            else if (this.upperHeadHeight < 0.0)
                                this.upperHeadHeight = -(this.upperHeadHeight);
                        }
                        else if ("Hemispherical" == upperHeadType)
                            this.upperHeadHeight = diameter / 2.0;
                        else if ("Cone" == upperHeadType)
                        {
                            // Any cone height below 0.0001, negative included, defaults to a third
                            // of the diameter.
                            if (this.upperHeadHeight < 0.0001)
                                this.upperHeadHeight = diameter / 3.0;
                        }
                        else
                        {	// No upper head, it's "Flat"
                            this.upperHeadHeight = 0.0;
                            this.upperHeadType = "None";
                        }

                        if ("Semi-elliptical" == lowerHeadType)
                        {
                            if (System.Math.Abs(lowerHeadHeight) < 0.0001)
                                this.lowerHeadHeight = diameter / 4.0;
                            else if (this.lowerHeadHeight < 0.0)
                                this.lowerHeadHeight = -(this.lowerHeadHeight);
                        }
                        else if ("Hemispherical" == lowerHeadType)
                            this.lowerHeadHeight = diameter / 2.0;
                        else if ("Cone" == lowerHeadType)
                        {
                            if (this.lowerHeadHeight < 0.0001)
                                this.lowerHeadHeight = diameter / 3.0;
                        }
                        else
                        {	// No lower head, it's "Flat"
                            this.lowerHeadHeight = 0.0;
                            this.lowerHeadType = "None";
                        }

                        // The normalized head heights are written back so the properties show the
                        // values actually drawn.
                        SetPropertyAsDouble("HEAD_HEIGHT", upperHeadHeight, false);
                        SetPropertyAsDouble("LOWER_HEAD_HEIGHT", lowerHeadHeight, false);

                        // Records the floor point below the origin, at the same depth where the
                        // skirt and legs start.
                        this.basePoint.x = 0.0;
                        this.basePoint.y = 0.0;
                        this.basePoint.z = -surveyToBase;
            }

        
    }
}
