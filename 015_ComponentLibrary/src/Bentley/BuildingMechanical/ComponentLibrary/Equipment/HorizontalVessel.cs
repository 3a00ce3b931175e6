/*
 * Builds the 3D graphics of a horizontal vessel whose shell runs along +X from x = 0 to the
 * tangent-to-tangent length. The first head caps x = 0 toward -X and the second head caps x =
 * length toward +X. Create3DElements first calls Setup, which reads the component properties into
 * the protected fields and normalizes the head types and heights, so all drawing works from those
 * fields. When the insulation thickness is nonzero, insulation solids are added to the list first.
 * The bare vessel, the saddles and three datums ("shell", "end1", "end2") follow in the same list,
 * and the placement points are rebuilt alongside.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Api = Bentley.Building;
using MS = Bentley.Building.Mechanical;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Horizontal vessel equipment; Setup reloads every dimension below from the component's
    /// properties on each Create3DElements call.
    /// </summary>
    public class HorizontalVessel : BaseEquipment
    {
        #region Local Parameters

        /// <summary>
        /// Shell length between the two head tangent lines, read from LENGTH_TAN_TAN.
        /// </summary>
        protected double length;
        /// <summary>
        /// After Setup this is one of "Semi-elliptical", "Hemispherical", "Cone" or "None"; any
        /// other value read from HEAD_TYPE becomes "None".
        /// </summary>
        protected string head1Type;
        /// <summary>
        /// Same rules as head1Type, for the head at x = length, read from HEAD2_TYPE.
        /// </summary>
        protected string head2Type;
        /// <summary>
        /// Vertical distance from the shell axis down to the base plane; saddles are drawn only
        /// when it exceeds the shell radius.
        /// </summary>
        protected double centerLineToBase;
        /// <summary>
        /// X position of the first saddle, measured from the first tangent line at x = 0.
        /// </summary>
        protected double tangentToSaddleCl;
        /// <summary>
        /// Spacing between successive saddles; a value of 0.0001 or less draws a single saddle.
        /// </summary>
        protected double saddleToSaddle;
        protected double saddleThickness;
        protected double saddleWidth;
        /// <summary>
        /// Head depth along X; Setup replaces it with a type-based default, or with 0 for "None".
        /// </summary>
        protected double head1Height;
        protected double head2Height;
        /// <summary>
        /// Height of each saddle plate, derived in Setup so the plate's top corners meet the shell
        /// surface.
        /// </summary>
        protected double saddleHeight;

        /// <summary>
        /// Point on the base plane directly below the origin, (0, 0, -centerLineToBase), set by
        /// Setup.
        /// </summary>
        protected DPoint3d basePoint;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the inherited application object and empty port and placement point lists.
        /// </summary>
        public HorizontalVessel()
        {
            _app = new BMApplication();
            _fluidPorts = new List<Port>();
            _placementPoints = new List<PlacementPoint>();
        }

        #endregion

        #region Overriden Methods

        #region Create3DElements

        /// <summary>
        /// Returns insulation elements first, then the bare vessel and saddles, then the datums;
        /// the two marking calls below depend on that order.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();
            // Setup must run first, since every dimension and head type used below comes from it.
            Setup();
            _app.CreateGatheredElement();
            double xPos = 0.0;
            double zPos = 0.0;
            DVector3d plusXdir = DVector3d.FromXYZ(1.0, 0.0, 0.0);
            DVector3d minusXdir = DVector3d.FromXYZ(-1.0, 0.0, 0.0);

            DPoint3d currentLocation;

            // Insulation is an outer skin: each head and the shell grow by insulationThickness,
            // and thisHeadLength collects how far the insulated shell must reach past each tangent
            // line to meet the insulated heads.
            bool drawInsulation = (insulationThickness > 0.0001);
            if (drawInsulation)
            {
                double thisHeadLength = 0.0;
                double zOffset = 0.0;

                if ("Cone" == head1Type)
                {
                    double zIncrement;
                    // coneInsulationValues yields the insulating cone's length and how far its
                    // base sits beyond the tangent line. The offset is added to the shell
                    // extension and then negated, because this head lies toward -X.
                    coneInsulationValues(out zIncrement, out zOffset, head1Height, diameter / 2.0, insulationThickness);
                    thisHeadLength += zOffset;
                    zOffset = -zOffset;
                    currentLocation = DPoint3d.FromXYZ(xPos + zOffset, 0.0, zPos);
                    // The second diameter is 0, so the insulating cone closes to a point like the
                    // bare cone.
                    Cylindrical head1 = new Cylindrical(diameter + 2 * insulationThickness, 0.0, zIncrement, 0.0, 
                        currentLocation, minusXdir);
                    graphics.AddRange(head1.Create3DElements());
                }
                else if (!"None".Equals(head1Type))
                {
                    currentLocation = DPoint3d.FromXYZ(xPos, 0.0, zPos);
                    // An elliptical head keeps its base at the tangent line, so the insulated
                    // shell needs no extension on this side.
                    Elliptical head1 = new Elliptical(head1Height + insulationThickness,
                        diameter / 2.0 + insulationThickness,
                        diameter / 2.0 + insulationThickness,
                        Angle.FromDegrees(180.0), currentLocation, minusXdir);
                    graphics.AddRange(head1.Create3DElements());
                }
                else
                {
                    // A flat end gets a disc one insulation thickness outside the tangent line,
                    // and the shell is lengthened to reach it. Example: length 10 and thickness
                    // 0.1 with both ends "None" give a shell insulation from x = -0.1 to 10.1,
                    // with caps at both points.
                    thisHeadLength += insulationThickness;
                    zOffset = -insulationThickness;
                    DPoint3d endLocation = DPoint3d.FromXYZ(xPos + zOffset, 0.0, zPos);
                    Ellipse endCap = new Ellipse(diameter / 2.0 + insulationThickness,
                        diameter / 2.0 + insulationThickness, endLocation, minusXdir);
                    graphics.AddRange(endCap.Create3DElements());
                }

                // Head2
                if ("Cone" == head2Type)
                {
                    double zIncrement;
                    double endOffset;
                    // This offset stays positive because the head lies toward +X. It is kept in
                    // endOffset so that zOffset still holds the first head's offset for the shell
                    // start.
                    coneInsulationValues(out zIncrement, out endOffset, head2Height, diameter / 2.0, insulationThickness);
                    thisHeadLength += endOffset;
                    currentLocation = DPoint3d.FromXYZ(xPos + length + endOffset, 0.0, zPos);
                    Cylindrical head2 = new Cylindrical(diameter + 2 * insulationThickness, 0.0, zIncrement, 0.0,
                        currentLocation, plusXdir);
                    graphics.AddRange(head2.Create3DElements());
                }
                else if (!"None".Equals(head2Type))
                {
                    currentLocation = DPoint3d.FromXYZ(xPos + length, 0.0, zPos);
                    Elliptical head2 = new Elliptical(head2Height + insulationThickness,
                        diameter / 2.0 + insulationThickness, diameter / 2.0 + insulationThickness,
                        Angle.FromDegrees(180.0), currentLocation, plusXdir);
                    graphics.AddRange(head2.Create3DElements());
                }
                else
                {
                    // Mirrors the first flat end, with its disc at x = length +
                    // insulationThickness.
                    thisHeadLength += insulationThickness;
                    DPoint3d endLocation = DPoint3d.FromXYZ(xPos + length + insulationThickness, 0.0, zPos);
                    Ellipse endCap = new Ellipse(diameter / 2.0 + insulationThickness,
                        diameter / 2.0 + insulationThickness, endLocation, plusXdir);
                    graphics.AddRange(endCap.Create3DElements());
                }

                // Shell
                currentLocation = DPoint3d.FromXYZ(xPos + zOffset, 0.0, zPos);
                // The insulated shell starts at the first head's offset, which is zero or
                // negative. Its length adds both extensions, so its far end lands at the second
                // head's offset.
                Cylindrical shell = new Cylindrical(diameter + 2 * insulationThickness, diameter + 2 * insulationThickness,
                    length + thisHeadLength, 0.0, currentLocation, plusXdir);
                graphics.AddRange(shell.Create3DElements());

                // Only insulation elements exist at this point, so every element in the list is
                // marked as insulation.
                MarkAsInsulation(graphics);
            }

            // Index where the bare vessel elements begin; it is passed to MarkAsModel below.
            int graphicsCount = graphics.Count;

            // Starting Head.
            currentLocation = DPoint3d.FromXYZ(xPos, 0.0, zPos);
            if ("Cone" == head1Type)
            {
                // A cone head uses a second diameter of 0, tapering to a point head1Height beyond
                // x = 0.
                Cylindrical lhead = new Cylindrical(diameter, 0.0, head1Height, 0.0, currentLocation, minusXdir);
                graphics.AddRange(lhead.Create3DElements());
            }
            else if (!"None".Equals(head1Type))
            {
                // Semi-elliptical and hemispherical heads both use the elliptical solid; only the
                // depth set in Setup differs.
                Elliptical lhead = new Elliptical(head1Height, diameter / 2.0, diameter / 2.0,
                    Angle.FromDegrees(180.0), currentLocation, minusXdir);
                graphics.AddRange(lhead.Create3DElements());
            }
            else
            {
                // A "None" head still closes the shell, with a flat disc at the tangent line.
                Ellipse lhead = new Ellipse(diameter / 2.0, diameter / 2.0, currentLocation, minusXdir);
                graphics.AddRange(lhead.Create3DElements());
            }

            // Main body.
            currentLocation = DPoint3d.FromXYZ(xPos, 0.0, zPos);
            Cylindrical mainBody = new Cylindrical(diameter, diameter, length, 0.0,
                currentLocation, plusXdir);
            graphics.AddRange(mainBody.Create3DElements());

            // Ending Head.
            xPos += length;
            // xPos now holds the second tangent line, x = length.
            currentLocation = DPoint3d.FromXYZ(xPos, 0.0, zPos);
            if ("Cone" == head2Type)
            {
                Cylindrical rhead = new Cylindrical(diameter, 0.0, head2Height, 0.0, currentLocation, plusXdir);
                graphics.AddRange(rhead.Create3DElements());
            }
            else if (!"None".Equals(head2Type))
            {
                Elliptical rhead = new Elliptical(head2Height, diameter / 2.0, diameter / 2.0,
                    Angle.FromDegrees(180.0), currentLocation, plusXdir);
                graphics.AddRange(rhead.Create3DElements());
            }
            else
            {
                Ellipse rhead = new Ellipse(diameter / 2.0, diameter / 2.0, currentLocation, plusXdir);
                graphics.AddRange(rhead.Create3DElements());
            }

            // Supports.
            if (saddleThickness > 0.0001 && saddleWidth > 0.0001 &&
                centerLineToBase > (diameter / 2.0 + 0.0001))
            {
                // Saddles need positive thickness and width and a base below the shell bottom. The
                // plates stand on the base plane z = -centerLineToBase and point up.
                zPos -= centerLineToBase;
                DVector3d plusZdir = DVector3d.FromXYZ(0.0, 0.0, 1.0);

                xPos = tangentToSaddleCl;
                // Saddles repeat every saddleToSaddle while a plate's far face stays inside the
                // shell length. Example: length 10, tangentToSaddleCl 2, spacing 6 and thickness
                // 0.2 place plates at x = 2 and x = 8, and the loop stops at 14.
                while (xPos + (saddleThickness / 2.0) < length)
                {
                    currentLocation = DPoint3d.FromXYZ(xPos, 0.0, zPos);
                    Plate plate = new Plate(saddleHeight, saddleWidth, saddleThickness, 0.0, currentLocation, plusZdir);
                    graphics.AddRange(plate.Create3DElements());
                    // A zero or negative spacing would never advance xPos, so the loop stops after
                    // the first plate.
                    if (saddleToSaddle <= 0.0001)
                        break;

                    xPos += saddleToSaddle;
                }
            }

            // Runs after the saddles, so the saddles are marked together with the vessel body.
            MarkAsModel(graphics, graphicsCount);

            BaseGeometry.SetSymbologyForElementTypes(graphics, 0, -1,
                BMSymbolBasisType.ByElement, _bmECObject);

            #region Setup Placement Points
            // The list is rebuilt on each call, so repeated calls do not pile up points.
            this._placementPoints.Clear();

            // A point on the base plane under the first saddle is offered only when the base lies
            // below the shell.
            if (centerLineToBase > (diameter / 2.0 + 0.0001))
            {
                PlacementPoint pp = new PlacementPoint(DPoint3d.FromXYZ(tangentToSaddleCl, 0.0, -centerLineToBase));
                pp.IsPort = false;
                this._placementPoints.Add(pp);
            }

            // The axis origin and the shell bottom at z = -diameter / 2 are always added, and
            // every point here is a non-port point.
            PlacementPoint pp1 = new PlacementPoint(DPoint3d.FromXYZ(0.0, 0.0, 0.0));
            pp1.IsPort = false;
            this._placementPoints.Add(pp1);

            PlacementPoint pp2 = new PlacementPoint(DPoint3d.FromXYZ(0.0, 0.0, -diameter / 2.0));
            pp2.IsPort = false;
            this._placementPoints.Add(pp2); 
            #endregion

            #region Datum origin placements
            // EquipDatum is one shared object whose fields are overwritten between datums, so each
            // later datum keeps any field not reset; end1 reuses the shell datum's Origin and
            // YAxisPt.
            EquipDatum.Origin = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(length, 0.0, 0.0);
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(0.0, 0.0, diameter / 2.0);
            EquipDatum.DatumName = "shell";
            EquipmentDatum shellDatum = new EquipmentDatum(EquipDatum);
            graphics.AddRange(shellDatum.Create3DElements());

            // A "None" head has zero height, so a twentieth of the diameter keeps the end datum's
            // axis nonzero; for diameter 2 that is 0.1.
            double headHeight = "None" != head1Type ? head1Height : (diameter / 20.0);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(-headHeight, 0.0, 0.0);
            EquipDatum.DatumName = "end1";
            EquipmentDatum end1Datum = new EquipmentDatum(EquipDatum);
            graphics.AddRange(end1Datum.Create3DElements());

            headHeight = "None" != head2Type ? head2Height : (diameter / 20.0);
            // end2 moves all three points to the second tangent line and points its axis toward
            // +X.
            EquipDatum.Origin = DPoint3d.FromXYZ(length, 0.0, 0.0);
            EquipDatum.ZAxisPt = DPoint3d.FromXYZ(length + headHeight, 0.0, 0.0);
            EquipDatum.YAxisPt = DPoint3d.FromXYZ(length, 0.0, diameter / 2.0);
            EquipDatum.DatumName = "end2";
            EquipmentDatum end2Datum = new EquipmentDatum(EquipDatum);
            graphics.AddRange(end2Datum.Create3DElements());

            #endregion

            return graphics;
        }

        #endregion

        #region Setup

        /// <summary>
        /// Loads every dimension and head type from the properties, replaces missing or invalid
        /// head heights with defaults, and writes the heights back so the properties show the
        /// values used.
        /// </summary>
        public override void Setup()
        {
            // This method is called before indivial Create3DElements methods.
            if (!this._initialized)
            {
                // _initialized only changes here; the properties are read on every call whatever
                // its value.
                _initialized = true;
            }

            // Read Component data.
            insulationThickness = GetPropertyAsDouble("EQUIPMENT_INSULATION_THICKNESS", true);

            diameter = GetPropertyAsDouble("DIAMETER", true);
            length = GetPropertyAsDouble("LENGTH_TAN_TAN", true);
            centerLineToBase = GetPropertyAsDouble("LENGTH_BASE_TO_CENTRELINE", true);
            tangentToSaddleCl = GetPropertyAsDouble("LENGTH_TAN_TO_SADDLE", true);
            saddleToSaddle = GetPropertyAsDouble("LENGTH_SADDLE_TO_SADDLE", true);

            head1Type = GetPropertyAsString("HEAD_TYPE", true);
            head1Height = GetPropertyAsDouble("HEAD_LENGTH", true);

            head2Type = GetPropertyAsString("HEAD2_TYPE", true);
            head2Height = GetPropertyAsDouble("HEAD2_LENGTH", true);

            saddleWidth = GetPropertyAsDouble("SADDLE_WIDTH", true);
            saddleThickness = GetPropertyAsDouble("SADDLE_THICKNESS", true);

            // Head heights are normalized per type. With diameter 2, a semi-elliptical head of
            // zero height gets 0.5, a hemisphere gets 1 whatever was entered, and a cone below
            // 0.0001 gets about 0.667.
            if ("Semi-elliptical".Equals(head1Type))
            {
                if (Math.Abs(head1Height) < 0.0001)
                    head1Height = diameter / 4.0;
                else if (head1Height < 0)
                    head1Height = -head1Height; // Possible for user to enter a negative value for head height, correct it if so.
            }
            else if ("Hemispherical".Equals(head1Type))
            {
                // A hemisphere's depth is its radius, so any entered height is overridden.
                head1Height = diameter / 2.0;
            }
            else if ("Cone".Equals(head1Type))
            {
                // A negative cone height also falls under this test and is replaced, not negated.
                if (head1Height < 0.0001)
                    head1Height = diameter / 3.0;
            }
            else
            {
                // Any other type, including an empty or null string, is treated as no head, which
                // leaves the drawing code four cases to test.
                head1Height = 0.0;
                head1Type = "None";
            }

            if ("Semi-elliptical".Equals(head2Type))
            {
                if (Math.Abs(head2Height) < 0.0001)
                    head2Height = diameter / 4.0;
                else if (head2Height < 0)
                    head2Height = -head2Height; // Possible for user to enter a negative value for head height, correct it if so.
            }
            else if ("Hemispherical".Equals(head2Type))
            {
                head2Height = diameter / 2.0;
            }
            else if ("Cone".Equals(head2Type))
            {
                if (head2Height < 0.0001)
                    head2Height = diameter / 3.0;
            }
            else
            {
                head2Height = 0.0;
                head2Type = "None";
            }

            // The normalized heights are stored back, so any default chosen above becomes the
            // property value.
            SetPropertyAsDouble("HEAD_LENGTH", head1Height, false);
            SetPropertyAsDouble("HEAD2_LENGTH", head2Height, false);

            // The saddle rises from the base to where the plate's top corners touch the shell, and
            // sqrt(d² - w²) / 2 is the distance from the axis to a chord of width w. Example: d 2,
            // w 1.2 and centerLineToBase 1.5 give 1.5 - 0.8 = 0.7. A saddle as wide as the shell
            // or wider uses the full centreline height.
            saddleHeight = (saddleWidth < diameter) ?
                (centerLineToBase - (Math.Sqrt(diameter * diameter - saddleWidth * saddleWidth) / 2.0)) : centerLineToBase;

            basePoint.x = 0.0;
            basePoint.y = 0.0;
            basePoint.z = -centerLineToBase;
        }

        #endregion

        #endregion
    }
}
