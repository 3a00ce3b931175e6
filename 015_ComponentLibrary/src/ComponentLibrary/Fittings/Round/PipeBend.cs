/*
 * Builds a pipe bend from the instance's straight tangent lengths before and after the arc, its
 * angle and its bend radius. Setup reads these values and raises any tangent shorter than its end
 * prep. It then computes the center-to-end distances and the largest angle the tangents allow. The
 * angle is clamped, derived lengths are written back to writable instances, and the ports are
 * initialized. Create3DElements calls Setup, then uses one DrawElbow to draw the body, centerline
 * and optional insulation, and finishes with the center point, female end-prep adjustment, end
 * preps and symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using OPMCommon;
using Bentley.Building.Mechanical.ComponentLibrary;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeBend : TwoPortPipingComponent
    {
        // Component Input Parameters
        protected double angle = 0;
        /// <summary>
        /// Actual bend radius: the BEND_POINT_RADIUS multiple times the main port's nominal
        /// diameter. It stays 0 when mainPort is null.
        /// </summary>
        protected double radius = 0;
        /// <summary>
        /// Straight length before the arc. Setup raises it to at least the main port's end-prep
        /// length.
        /// </summary>
        protected double LengthToBend = 0;
        /// <summary>
        /// Straight length after the arc. Setup raises it to at least the run port's end-prep
        /// length.
        /// </summary>
        protected double LengthAfterBend = 0;

        /// <summary>
        /// default constructor
        /// </summary>
        public PipeBend() : base() { }

        /// <summary>
        /// Draws the 3D geometry for pipe bend
        /// </summary>
        /// <returns>List of elements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            BMApplication _BMApp = new BMApplication();

            Setup();

            // The computed radius is passed explicitly, and this one DrawElbow supplies the body,
            // centerline and insulation.
            DrawElbow bend = new DrawElbow(mainPort, runPort, _mainLength, _runLength, angle, radius);

            // Create Pipe
            List<ElementHolder> elems = bend.Create3DElements();

            if (elems != null)
            {
                foreach (ElementHolder holder in elems)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Geometric, false);
                }

                elements.AddRange(elems);
            }

            // Create centerline graphics
            elems = bend.CreateCenterLineElements();

            if (elems != null)
            {
                foreach (ElementHolder holder in elems)
                {
                    holder.SetGraphicsType(BMdGraphicsType.Centerline, false);
                }

                elements.AddRange(elems);
            }

            // Create Insulation
            if (insulationThickness > 0.001)
            {
                elems = bend.CreateInsulation(insulationThickness);

                if (elems != null)
                {
                    foreach (ElementHolder holder in elems)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.PBGInsulation, false);
                    }

                    elements.AddRange(elems);
                }
            }

            // Add Center Point.
            AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0, 0));

            AdjustGeometryForFemaleEndPreps(mainPort);

            // Create EndPreps
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySize, _bmECObject);

            return elements;
        }

        /// <summary>
        /// Setup method.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            BMECApi bmAPi = BMECApi.Instance;

            LengthToBend = _bmECObject.GetDoubleValue("LENGTH_TO_BEND");
            LengthAfterBend = _bmECObject.GetDoubleValue("LENGTH_AFTER_BEND");
            angle = _bmECObject.GetDoubleValue("ANGLE");

            double pointOne_x_value = 0;
            double pointTwo_z_value = 0;
            double endOffsetMain = 0;
            double endOffsetRun = 0;
            double fixedOffset = 0;

            if (mainPort != null)
            {
                radius = _bmECObject.GetDoubleValue("BEND_POINT_RADIUS") * mainPort.NominalDiameter * BMEndPrepHelper.NDConversionFactor();
                // The radius is copied to BEND_RADIUS only when the class defines that property
                // and a value is found for it.
                if (_bmECObject.Instance.ClassDefinition["BEND_RADIUS"] != null)
                {
                    IECPropertyValue radiusValue = _bmECObject.Instance.FindPropertyValue("BEND_RADIUS", true, false, false);
                    if (radiusValue != null)
                    {
                        radiusValue.DoubleValue = radius;
                    }
                }
                
                endOffsetMain = BMEndPrepHelper.GetEndPrepLength(mainPort);
                endOffsetRun = BMEndPrepHelper.GetEndPrepLength(runPort);

                // Change values if user value is smaller than endOffset.
                if (LengthToBend < endOffsetMain)
                {
                    // A tangent shorter than its end prep is always raised in memory. The Info
                    // message and the write-back happen only for writable instances.
                    LengthToBend = endOffsetMain;

                    if (!_bmECObject.Instance.IsReadOnly)
                    {
                        bmAPi.SendToMessageCenter(MessageCenterAction.Info, CommonLocalized.PROMPT_LENGTH_TO_BEND_LESS + " " + LengthToBend.ToString());
                        _bmECObject.SetDoubleValue("LENGTH_TO_BEND", LengthToBend);
                    }
                }
                if (LengthAfterBend < endOffsetRun)
                {
                    LengthAfterBend = endOffsetRun;

                    if (!_bmECObject.Instance.IsReadOnly)
                    {
                        bmAPi.SendToMessageCenter(MessageCenterAction.Info, CommonLocalized.PROMPT_LENGTH_AFTER_BEND_LESS + " " + LengthAfterBend.ToString());
                        _bmECObject.SetDoubleValue("LENGTH_AFTER_BEND", LengthAfterBend);
                    }
                }

                // Inner and outer radii of the bend: the centerline radius minus and plus half the
                // port diameter. Both are used only in the maximum-angle calculation below.
                double bottomRadius = radius - mainPort.Diameter / 2;
                double topRadius = radius + mainPort.Diameter / 2;

                // At exactly 180°, tan(90°) is unbounded, so each distance adds the plain radius
                // and fixedOffset is 2 × radius. Otherwise each distance is tangent + radius ×
                // tan(angle/2); for example, 100 + 200 × tan 45° = 300 for a 90° bend.
                if (angle == 180)
                {
                    pointOne_x_value = LengthToBend + radius;
                    pointTwo_z_value = LengthAfterBend + radius;
                    fixedOffset = radius * 2;
                }
                else
                {
                    pointOne_x_value = LengthToBend + radius * (Math.Tan(Angle.DegreesToRadians(angle / 2)));
                    pointTwo_z_value = LengthAfterBend + radius * (Math.Tan(Angle.DegreesToRadians(angle / 2)));
                }

                // A zero run distance falls back to the main distance.
                if (pointTwo_z_value == 0)
                {
                    pointTwo_z_value = pointOne_x_value;
                }

                if (!_bmECObject.Instance.IsReadOnly)
                {
                    // LENGTH is the sum of both center-to-end distances. Both values are written
                    // only for writable instances.
                    _bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", pointOne_x_value);
                    _bmECObject.SetDoubleValue("LENGTH", pointOne_x_value + pointTwo_z_value);
                }

                // smallLength and bigLength are the shorter and longer tangents, whichever end
                // each belongs to.
                double smallLength = LengthToBend;
                double bigLength = LengthAfterBend;

                if (LengthToBend > LengthAfterBend)
                {
                    smallLength = LengthAfterBend;
                    bigLength = LengthToBend;
                }

                // The minimum angle defaults to 1° when OPM_SUPPORTED_MIN_ANGLE is missing or not
                // a number, because a failed TryParse leaves 0.
                double SupportedMinAngle = 1;
                string minAngleFromVar = BMECInstanceManager.FindConfigVariableName("OPM_SUPPORTED_MIN_ANGLE");
                if (!double.TryParse(minAngleFromVar, out SupportedMinAngle))
                {
                    SupportedMinAngle = 1;
                }

                // First estimate of the largest angle: 2 × (180° − atan(smallLength /
                // bottomRadius)). When smallLength equals bottomRadius this gives 2 × (180° − 45°)
                // = 270°. Shorter tangents push it toward 360°.
                double maxAngle = Angle.RadiansToDegrees(2 * (Math.PI - Math.Atan(smallLength / bottomRadius)));

                // Above 270° with unequal tangents, the estimate is replaced. If the longer
                // tangent reaches sqrt(smallLength² + topRadius²), the limit is 360° minus the
                // angles whose cosines are topRadius and bottomRadius over that distance.
                // Otherwise the distance sqrt(bigLength² + bottomRadius²) is used with an acos and
                // an asin term.
                if (maxAngle > 270 && bigLength != smallLength)
                {
                    double potentialRadius = Math.Pow(Math.Pow(smallLength, 2) + Math.Pow(topRadius, 2), 0.5);
                    double potentialPipeBendAngle = 360 - Angle.RadiansToDegrees(Math.Acos(topRadius / (potentialRadius)) + Math.Acos(bottomRadius / (potentialRadius)));

                    if (bigLength >= Math.Pow(Math.Pow(smallLength, 2) + Math.Pow(topRadius, 2), 0.5))
                    {
                        maxAngle = potentialPipeBendAngle;
                    }
                    else
                    {
                        potentialRadius = Math.Pow(Math.Pow(bigLength, 2) + Math.Pow(bottomRadius, 2), 0.5);
                        maxAngle = 360 - Angle.RadiansToDegrees(Math.Acos((bottomRadius) / (potentialRadius)) + Math.Asin(smallLength / potentialRadius));
                    }
                }

                // The limit is capped at 350°, then rounded to three decimals before it is
                // compared and reported.
                if (maxAngle > 350)
                {
                    maxAngle = 350;
                }

                maxAngle = Math.Round(maxAngle, 3);

                // An angle outside the range is clamped to the nearer bound, reported, and written
                // to ANGLE. The distances, fixedOffset and stored lengths are then recomputed. At
                // 180°, bendFactor 1 gives the same radius-only distances as the branch above.
                if (SupportedMinAngle > angle || maxAngle < angle)
                {
                    if (angle < SupportedMinAngle)
                        angle = SupportedMinAngle;
                    else
                        angle = maxAngle;

                    bmAPi.SendToMessageCenter(MessageCenterAction.Info, CommonLocalized.PROMPT_BEND_ANGLE_RANGE + " " + SupportedMinAngle + "° " + CommonLocalized.PROMPT_AND + " " + maxAngle + "°");
                    _bmECObject.SetDoubleValue("ANGLE", angle);

                    double bendFactor = (angle == 180) ? 1 : Math.Tan(Angle.DegreesToRadians(angle / 2));
                    pointOne_x_value = LengthToBend + radius * bendFactor;
                    pointTwo_z_value = LengthAfterBend + radius * bendFactor;
                    fixedOffset = (angle == 180) ? radius * 2 : 0;
                    if (pointTwo_z_value == 0)
                    {
                        pointTwo_z_value = pointOne_x_value;
                    }
                    if (!_bmECObject.Instance.IsReadOnly)
                    {
                        _bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", pointOne_x_value);
                        _bmECObject.SetDoubleValue("LENGTH", pointOne_x_value + pointTwo_z_value);
                    }
                }
            }

            // When mainPort is null, both distances and fixedOffset are still 0, so the ports are
            // initialized with zero legs.
            portInitializationSetup(pointOne_x_value, pointTwo_z_value, angle, fixedOffset);


            // An extra placement point on X at the main center-to-end distance is added and
            // flagged as not a port.
            PlacementPoint point2 = new PlacementPoint(DPoint3d.FromXYZ(pointOne_x_value, 0, 0));
            point2.IsPort = false;
            _placementPoints.Add(point2);
        }
    }
}
