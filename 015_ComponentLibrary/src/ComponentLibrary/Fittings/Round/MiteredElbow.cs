/*
 * Builds the 3D body and insulation of a round elbow from the instance's angle, bend-point radius
 * and miter cut count. Setup reads these values, clamps the angle to a configured range and
 * derives each leg length from the radius and half the angle before initializing the ports.
 * Create3DElements calls Setup first because both drawing paths use the fields it fills. A
 * positive cut count draws a segmented mitered body, while zero or less draws a plain elbow from
 * the two leg lengths. The center point, female end-prep adjustment, end preps and size-based
 * symbology are then applied to the collected elements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using OPMCommon;
using Bentley.Building.Mechanical.ComponentLibrary;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// Defines a miterd elbow.
    /// </summary>
    public class MiteredElbow : TwoPortPipingComponent
    {
        /// <summary>
        /// Angle
        /// </summary>
        protected double angle = 0;
        /// <summary>
        /// Radius
        /// </summary>
        protected double radius = 0;
        /// <summary>
        /// Mitre Cuts
        /// </summary>
        protected int mitercuts = 0;
        /// <summary>
        /// Length of the main Port
        /// </summary>
        protected double mainLength = 0;
        /// <summary>
        /// Length of the Run port
        /// </summary>
        protected double runLength = 0;

        /// <summary>
        /// default constructor
        /// </summary>
        public MiteredElbow() : base() { }

        /// <summary>
        /// Draws the 3D geometry for elbow
        /// </summary>
        /// <returns>List of elements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The list is recreated on each call, so a second call does not keep elements from an
            // earlier draw.
            elements = new List<ElementHolder>();
            BMApplication _BMApp = new BMApplication();

            // Setup fills angle, radius, mitercuts, mainLength and runLength and initializes the
            // ports that the drawing classes receive, so it has to run before any of them is read.
            Setup();

            // End-prep lengths are looked up by port ID, 1 for the start and 2 for the end, and
            // trimmed off _mainLength and _runLength; for example a _mainLength of 150 with a 25
            // end prep becomes 125, and the center point below uses that trimmed value.
            double startEndPrep = BMEndPrepHelper.GetEndPrepLength(BMEndPrepHelper.GetPortByID(_ports, 1));
            double endEndPrep = BMEndPrepHelper.GetEndPrepLength(BMEndPrepHelper.GetPortByID(_ports, 2));

            _mainLength = _mainLength - startEndPrep;
            _runLength = _runLength - endEndPrep;

            List<ElementHolder> listElements = null;

            // Any positive MITER_CUTS value draws a segmented elbow from the radius and cut count;
            // no leg lengths are passed on this path.
            if (mitercuts > 0)
            {
                DrawMiteredElbow miteredElbow = new DrawMiteredElbow(mainPort, runPort, angle, radius, mitercuts);
                // Create Pipe
                listElements = miteredElbow.Create3DElements();

                if (listElements != null)
                {
                    foreach (ElementHolder holder in listElements)
                    {
                        // Body elements are tagged Geometric so they stay distinct from the
                        // insulation elements added to the same list.
                        holder.SetGraphicsType(BMdGraphicsType.Geometric, false);
                    }

                    elements.AddRange(listElements);
                }

                // Create Insulation
                if (insulationThickness > 0.001)
                {
                    // Insulation is drawn only when the thickness exceeds 0.001, so a zero or
                    // near-zero thickness adds nothing, and its elements are tagged PBGInsulation.
                    listElements = miteredElbow.CreateInsulation(insulationThickness);

                    if (listElements != null)
                    {
                        foreach (ElementHolder holder in listElements)
                        {
                            holder.SetGraphicsType(BMdGraphicsType.PBGInsulation, false);
                        }

                        elements.AddRange(listElements);
                    }
                }
            }
            else
            {
                // With no miter cuts, a standard elbow is drawn from the mainLength and runLength
                // that Setup derived from radius and angle.
                DrawElbow elbow = new DrawElbow(mainPort, runPort, mainLength, runLength, angle);
                // Create Pipe
                listElements = elbow.Create3DElements();

                if (listElements != null)
                {
                    foreach (ElementHolder holder in listElements)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Geometric, false);
                    }

                    elements.AddRange(listElements);
                }

                // Create Insulation
                if (insulationThickness > 0.001)
                {
                    listElements = elbow.CreateInsulation(insulationThickness);

                    if (listElements != null)
                    {
                        foreach (ElementHolder holder in listElements)
                        {
                            holder.SetGraphicsType(BMdGraphicsType.PBGInsulation, false);
                        }

                        elements.AddRange(listElements);
                    }
                }
            }

            // Add Center Point.
            AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0, 0));

            // Runs only after all body and insulation elements have been added, and before
            // CreateEndPreps.
            AdjustGeometryForFemaleEndPreps(mainPort);

            // Create EndPreps
            CreateEndPreps();

            // Size-based symbology is applied to every element gathered so far, as the last step
            // before returning.
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySize, _bmECObject);

            return elements;
        }

        /// <summary>
        /// Setup method.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            angle = _bmECObject.GetDoubleValue("ANGLE");

            // The defaults of 90° and 30° apply when the configuration variables are missing or
            // not numbers. A failed double.TryParse writes 0 to its out argument, so each default
            // has to be assigned again.
            double MAX_MITERED_ELBOW_ANGLE = 90;
            double MIN_MITERED_ELBOW_ANGLE = 30;
            string maxAngleForMiteredElbow = BMECInstanceManager.FindConfigVariableName("OPM_MAX_ANGLE_FOR_MITERED_ELBOWS");
            string minAngleForMiteredElbow = BMECInstanceManager.FindConfigVariableName("OPM_MIN_ANGLE_FOR_MITERED_ELBOWS");

            if (!double.TryParse(maxAngleForMiteredElbow, out MAX_MITERED_ELBOW_ANGLE))
            {
                MAX_MITERED_ELBOW_ANGLE = 90;
            }
            if (!double.TryParse(minAngleForMiteredElbow, out MIN_MITERED_ELBOW_ANGLE))
            {
                MIN_MITERED_ELBOW_ANGLE = 30;
            }

            // An out-of-range angle is clamped to the nearer bound. With the defaults, 120 becomes
            // 90 and 15 becomes 30. A Fail message reports the allowed range, and the clamped
            // value is written back only when the instance is writable.
            if (angle < MIN_MITERED_ELBOW_ANGLE || angle > MAX_MITERED_ELBOW_ANGLE)
            {
                if (angle < MIN_MITERED_ELBOW_ANGLE)
                    angle = MIN_MITERED_ELBOW_ANGLE;
                else
                    angle = MAX_MITERED_ELBOW_ANGLE;

                BMECApi.Instance.SendToMessageCenter(MessageCenterAction.Fail, CommonLocalized.PROMPT_MITERED_ELBOW_ANGLE_RANGE + " " + MIN_MITERED_ELBOW_ANGLE + "° " + CommonLocalized.PROMPT_AND + " " + MAX_MITERED_ELBOW_ANGLE + "°");

                if (!_bmECObject.Instance.IsReadOnly)
                    _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            /////// Setup the Geoemtry for Point 0 ///////////
            if (mainPort != null)
            {
                IECPropertyValue bend_points_radius = _bmECObject.Instance["BEND_POINT_RADIUS"];

                if (bend_points_radius != null && !bend_points_radius.IsNull)
                {
                    // A radius stored with an R suffix, such as "1.5R", is rewritten as "1.5"
                    // before it is read as a number. This rewrite is skipped for read-only
                    // instances.
                    if (!_bmECObject.Instance.IsReadOnly && _bmECObject.Instance["BEND_POINT_RADIUS"].StringValue.Contains("R"))
                    {
                        _bmECObject.Instance["BEND_POINT_RADIUS"].NativeValue = _bmECObject.Instance["BEND_POINT_RADIUS"].StringValue.Replace("R", "").Trim();
                    }
                    // BEND_POINT_RADIUS is a multiple of the main port's nominal diameter and is
                    // converted by the nominal-diameter factor. If mainPort is null or the
                    // property is null, radius keeps its previous value, which starts at 0.
                    radius = _bmECObject.GetDoubleValue("BEND_POINT_RADIUS") * mainPort.NominalDiameter * BMEndPrepHelper.NDConversionFactor();
                }
            }

            mitercuts = _bmECObject.GetIntValue("MITER_CUTS");

            // Each leg is radius × tan(angle/2). For a 90° elbow tan 45° = 1, so a radius of 150
            // gives two legs of 150.
            mainLength = (radius * Math.Tan(Angle.DegreesToRadians(angle / 2.0)));
            runLength = (mainLength);

            portInitializationSetup(mainLength, runLength, angle);

            // An extra placement point on X at the main leg length is added and flagged as not a
            // port.
            PlacementPoint point2 = new PlacementPoint(DPoint3d.FromXYZ(mainLength, 0, 0));
            point2.IsPort = false;
            _placementPoints.Add(point2);
        }
    }
}
