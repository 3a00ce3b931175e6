/*
 * Builds the geometry of a rectangular HVAC nested tee: a main inlet at the origin facing -X
 * splits across its width into three side-by-side legs, run1 on the +Y side, an optional straight
 * run2 in the middle and run3 on the -Y side, and run1 and run3 may each be straight, a mitred
 * throat or a radiused bend. Create3DElements drives the build, and Setup runs first: through
 * setFittingDefaults and validateProperties it reads and repairs the EC properties, derives each
 * run's shape type, converts the angles to radians and places the four ports. The solid, vane,
 * centreline and insulation builders then all read those shared fields. Every body and insulation
 * outline is drawn in the XY plane at z = -height/2 and projected by the height along +Z. The
 * insulation builder changes height and the run radii in place, so it must run after the other
 * builders and before the next Setup.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using BM = Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Ports are created once in the constructor and repositioned on every Setup call. Every other
    /// field is reloaded or re-derived from the properties by each Setup, so values left by an
    /// earlier build never carry over.
    /// </summary>
    public class RectangularNestedTee : HvacComponent
    {
        #region Fields
        /// <summary>
        /// Duct height shared by all legs and ports. create3DInsulationProfile enlarges it in place
        /// by twice the insulation thickness.
        /// </summary>
        private double height;
        /// <summary>
        /// Total main width, the sum of the three leg widths. It is written back to the WIDTH
        /// property and used as the main port width.
        /// </summary>
        private double mainwidth;
        /// <summary>
        /// Width of run1, the leg on the +Y side. validateProperties turns a negative value into
        /// its absolute value.
        /// </summary>
        private double mainWidth1;
        /// <summary>
        /// Width of the middle straight leg. Zero means there is no middle leg, and it is forced to
        /// zero when RUN2_CONNECTION_LENGTH is zero.
        /// </summary>
        private double mainWidth2;
        /// <summary>
        /// Width of run3, the leg on the -Y side, repaired the same way as run1's width.
        /// </summary>
        private double mainWidth3;
        /// <summary>
        /// Bend angle of run1. It is read in degrees, reset to 90 when outside 0..90, then
        /// converted to radians for all later geometry.
        /// </summary>
        private double run1Angle;
        /// <summary>
        /// Bend radius of run1, measured to the leg's inner (throat-side) edge. A positive value
        /// makes run1 a Radius bend whatever its angle.
        /// </summary>
        private double run1Radius;
        /// <summary>
        /// Straight length of run1 before its bend. The Throat and Radius shapes both use it to
        /// place the start of the bend.
        /// </summary>
        private double run1ThroatLength1;
        /// <summary>
        /// Straight length of run1 after its bend, measured along the bend direction up to the port
        /// face.
        /// </summary>
        private double run1ThroatLength2;
        /// <summary>
        /// Length of run1 when it is Straight. Bent shapes ignore it.
        /// </summary>
        private double run1ConnectionLength;
        /// <summary>
        /// Length of the middle straight leg. Zero removes the middle leg during validation.
        /// </summary>
        private double run2ConnectionLength;
        /// <summary>
        /// Bend angle of run3, handled like run1Angle but turning toward -Y.
        /// </summary>
        private double run3Angle;
        /// <summary>
        /// Bend radius of run3 to its inner edge. A positive value makes run3 a Radius bend.
        /// </summary>
        private double run3Radius;
        /// <summary>
        /// Straight length of run3 before its bend.
        /// </summary>
        private double run3ThroatLength1;
        /// <summary>
        /// Straight length of run3 after its bend, up to the port face.
        /// </summary>
        private double run3ThroatLength2;
        /// <summary>
        /// Length of run3 when it is Straight.
        /// </summary>
        private double run3ConnectionLength;
        /// <summary>
        /// Vane count for run1. validateProperties keeps it equal to the size of run1VaneSizeList
        /// and writes it back.
        /// </summary>
        private int run1NumberOfVanes;
        private int run3NumberOfVanes;
        /// <summary>
        /// Vane shape name compared in createVanes against SHORT_RADIUS, LONG_RADIUS, SHORT_ANGLE
        /// and LONG_ANGLE. Any other value produces no vanes, because neither pass has a branch for
        /// it.
        /// </summary>
        private string run1VaneType;
        /// <summary>
        /// Raw RUN1_VANE_SIZES text, which getVaneSizesFromSymbol parses as a single number.
        /// </summary>
        private string run1VaneSizes;
        private string run3VaneType;
        private string run3VaneSizes;
        /// <summary>
        /// One size per run1 vane; every entry holds the same parsed RUN1_VANE_SIZES value.
        /// </summary>
        List<double> run1VaneSizeList;
        List<double> run3VaneSizeList;
        /// <summary>
        /// Y of the boundary between run1 and run2, equal to W/2 - w1. Run1 spans upward from it,
        /// while run2 and run3 stack downward, so the legs together are centred on the main port.
        /// For w1=10, w2=8, w3=12, W=30 it is 5, giving bands 5..15, -3..5 and -15..-3.
        /// </summary>
        private double distanceToLocalOrigin;
        /// <summary>
        /// Shared shape of both bent runs, or Combination when run1 and run3 differ. Straight skips
        /// vanes and selects the separate-box insulation path.
        /// </summary>
        private string nestedType;
        /// <summary>
        /// Straight, Throat or Radius, derived in setFittingDefaults from radius and angle. Every
        /// run1 geometry branch switches on it.
        /// </summary>
        private string run1Type;
        private string run3Type;
        /// <summary>
        /// Each port is held both in these fields and in _ports. Setup re-reads them from _ports by
        /// position, so the constructor's add order must stay main, run2, run1, run3.
        /// </summary>
        private RectangularGasPort mainPort;
        private RectangularGasPort run1Port;
        private RectangularGasPort run2Port;
        private RectangularGasPort run3Port;
        #endregion
        /// <summary>
        /// Method creates and attaches ports to the fitting
        /// </summary>
        public RectangularNestedTee()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;

            mainPort = new RectangularGasPort();
            // Port IDs do not follow list position: run1 has ID 3 and run2 has ID 2. Setup finds
            // ports by position in _ports, not by ID.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            run1Port = new RectangularGasPort();
            run1Port.ID = 3;
            run1Port.Name = "RUN1_PORT";

            run2Port = new RectangularGasPort();
            run2Port.ID = 2;
            run2Port.Name = "RUN2_PORT";

            run3Port = new RectangularGasPort();
            run3Port.ID = 4;
            run3Port.Name = "RUN3_PORT";
            
            // This add order fixes the indices Setup relies on: 0 is main, 1 is run2, 2 is run1
            // and 3 is run3.
            _ports.Add(mainPort);
            _ports.Add(run2Port);
            _ports.Add(run1Port);
            _ports.Add(run3Port);
        }

        #region Private Methods
        /// <summary>
        /// Method attempts to correct invalid property values by resetting to a valid value.
        /// 
        /// In the case of unpredictable property values, however, it would be preferable to 
        /// throw exception to notify user of invalid property setup.
        /// </summary>
        private void validateProperties()
        {
            //Widths should be positive values
            if (mainWidth1 < 0)
            {
                // A negative width becomes its absolute value and is reported through the message
                // center. It is also written back, so the property sheet shows the value actually
                // used.
                mainWidth1 = Math.Abs(mainWidth1);
                IECPropertyValue propertyValue = _bmECObject.Instance.GetPropertyValue("MAIN_WIDTH1");
                MicroStation.Application.MessageCenter.ShowErrorMessage(propertyValue.Property.DisplayLabel + CommonLocalized.VALUE_SET_IS_INVALID + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, null, false);
                SetPropertyAsDouble("MAIN_WIDTH1", mainWidth1);
            }

            if (mainWidth2 < 0)
            {
                mainWidth2 = Math.Abs(mainWidth2);
                IECPropertyValue propertyValue = _bmECObject.Instance.GetPropertyValue("MAIN_WIDTH2");
                MicroStation.Application.MessageCenter.ShowErrorMessage(propertyValue.Property.DisplayLabel + CommonLocalized.VALUE_SET_IS_INVALID + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, null, false);
                SetPropertyAsDouble("MAIN_WIDTH2", mainWidth2);
            }

            if (mainWidth3 < 0)
            {
                mainWidth3 = Math.Abs(mainWidth3);
                IECPropertyValue propertyValue = _bmECObject.Instance.GetPropertyValue("MAIN_WIDTH3");
                MicroStation.Application.MessageCenter.ShowErrorMessage(propertyValue.Property.DisplayLabel + CommonLocalized.VALUE_SET_IS_INVALID + CommonLocalized.ADJUSTED_TO_SUITABLE_VALUE, null, false);
                SetPropertyAsDouble("MAIN_WIDTH3", mainWidth3);
            }

            // A zero middle-leg length removes the middle leg. Its width becomes 0, which drops
            // run2 from the solids, insulation, centreline and placement points. This runs after
            // the sign check, so it overrides any repaired width.
            if (run2ConnectionLength == 0)
            {
                mainWidth2 = 0;
                SetPropertyAsDouble("MAIN_WIDTH2", mainWidth2);
            }

            //Run angle must be positive and smaller than 90 degrees
            if (run1Angle > 90.0 || run1Angle < 0.0)
            {
                // Angles outside 0..90 degrees, including negative ones, are reset to 90 rather
                // than to the nearer limit. This check runs while the angles are still in degrees,
                // before setFittingDefaults converts them.
                run1Angle = 90.0;
                SetPropertyAsDouble("RUN1_ANGLE", run1Angle);
            }
            if (run3Angle > 90.0 || run3Angle < 0.0)
            {
                run3Angle = 90.0;
                SetPropertyAsDouble("RUN3_ANGLE", run3Angle);
            }

            //Protect from bad values
            if (run1Radius < 0.0)
            {
                // A negative radius becomes 0. setFittingDefaults then classes the run as Throat
                // or Straight depending on its angle.
                run1Radius = 0.0;
                SetPropertyAsDouble("RUN1_RADIUS", run1Radius);
            }
            // With no radius, both throat lengths become 6.0 unless both are already positive; for
            // example 0 and 4 become 6 and 6. These defaults exist only in the fields and are not
            // written back to the properties.
            if (run1Radius == 0.0 && !(run1ThroatLength1 > 0.0 && run1ThroatLength2 > 0.0))
            {
                run1ThroatLength1 = run1ThroatLength2 = 6.0;
            }

            if (run3Radius < 0.0)
            {
                run3Radius = 0.0;
                SetPropertyAsDouble("RUN3_RADIUS", run3Radius);
            }
            if (run3Radius == 0.0 && !(run3ThroatLength1 > 0.0 && run3ThroatLength2 > 0.0))
            {
                run3ThroatLength1 = run3ThroatLength2 = 6.0;
            }

            //Protect against 'bad data'
            if (run1VaneSizeList.Count == 0)
            {
                run1NumberOfVanes = 0;
                SetPropertyAsInt("RUN1_NUMBER_OF_VANES", run1NumberOfVanes);
            }
            else if (run1VaneSizeList.Count != run1NumberOfVanes)
            {
                run1NumberOfVanes = run1VaneSizeList.Count;
                SetPropertyAsInt("RUN1_NUMBER_OF_VANES", run1NumberOfVanes);
            }

            if (run3VaneSizeList.Count == 0)
            {
                run3NumberOfVanes = 0;
                SetPropertyAsInt("RUN3_NUMBER_OF_VANES", run3NumberOfVanes);
            }
            else if (run3VaneSizeList.Count != run3NumberOfVanes)
            {
                run3NumberOfVanes = run3VaneSizeList.Count;
                SetPropertyAsInt("RUN3_NUMBER_OF_VANES", run3NumberOfVanes);
            }
        }

        /// <summary>
        /// Method populates local variables from values set in properties
        /// </summary>
        private void setFittingDefaults()
        {
            // Every field is reloaded from the EC properties on each Setup. This also undoes the
            // in-place height and radius changes left by the previous insulation build.
            height = GetPropertyAsDouble("HEIGHT");
            mainWidth1 = GetPropertyAsDouble("MAIN_WIDTH1");
            mainWidth2 = GetPropertyAsDouble("MAIN_WIDTH2");
            mainWidth3 = GetPropertyAsDouble("MAIN_WIDTH3");
            run1Angle =  GetPropertyAsDouble("RUN1_ANGLE");
            run1Radius =  GetPropertyAsDouble("RUN1_RADIUS");
            run1ConnectionLength = GetPropertyAsDouble("RUN1_CONNECTION_LENGTH");
            run1ThroatLength1 = GetPropertyAsDouble("RUN1_THROAT_LENGTH1");
            run1ThroatLength2 = GetPropertyAsDouble("RUN1_THROAT_LENGTH2");
            run2ConnectionLength = GetPropertyAsDouble("RUN2_CONNECTION_LENGTH");
            run3Angle = GetPropertyAsDouble("RUN3_ANGLE");
            run3Radius =  GetPropertyAsDouble("RUN3_RADIUS");
            run3ConnectionLength = GetPropertyAsDouble("RUN3_CONNECTION_LENGTH");
            run3ThroatLength1 = GetPropertyAsDouble("RUN3_THROAT_LENGTH1");
            run3ThroatLength2 = GetPropertyAsDouble("RUN3_THROAT_LENGTH2");
            nestedType = GetPropertyAsString("NESTED_TYPE");
            run1NumberOfVanes = GetPropertyAsInt("RUN1_NUMBER_OF_VANES");
            run1VaneType = GetPropertyAsString("RUN1_VANE_TYPE");
            run1VaneSizes = GetPropertyAsString("RUN1_VANE_SIZES");
            // The size text is parsed here, before validation. With a positive count, a
            // non-numeric value throws out of Setup, and Create3DElements' catch then returns an
            // empty element list.
            run1VaneSizeList = getVaneSizesFromSymbol(run1VaneSizes, run1NumberOfVanes);
            run3NumberOfVanes = GetPropertyAsInt("RUN3_NUMBER_OF_VANES");
            run3VaneType = GetPropertyAsString("RUN3_VANE_TYPE");
            run3VaneSizes = GetPropertyAsString("RUN3_VANE_SIZES");
            run3VaneSizeList = getVaneSizesFromSymbol(run3VaneSizes, run3NumberOfVanes);

            // Validation must come after every field is loaded and before the derived values
            // below. Those values rely on non-negative widths, a zeroed middle leg and angles in
            // 0..90 degrees.
            validateProperties();

            // The total width is recomputed after validation so it reflects repaired widths; for
            // example 10 + 0 + 12 gives 22 once the middle leg is dropped.
            mainwidth = mainWidth1 + mainWidth2 + mainWidth3;
            SetPropertyAsDouble("WIDTH", mainwidth);

            // A positive radius always gives Radius, even at angle 0. With no radius, any angle
            // above 0 gives a mitred Throat and exactly 0 gives Straight; for example radius 0 and
            // 45 degrees gives Throat.
            if (run1Radius == 0.0)
            {
                if (run1Angle > 0.0)
                {
                    run1Type = "Throat";
                }
                else
                {
                    run1Type = "Straight";
                }
            }
            else
            {
                run1Type = "Radius";
            }

            if (run3Radius == 0.0)
            {
                if (run3Angle > 0.0)
                {
                    run3Type = "Throat";
                }
                else
                {
                    run3Type = "Straight";
                }
            }
            else
            {
                run3Type = "Radius";
            }

            // When both runs have the same shape, that shape becomes the nested type; otherwise it
            // is Combination. The result is written back to NESTED_TYPE, replacing the value read
            // from the properties.
            if (run1Type.Equals(run3Type))
            {
                nestedType = run1Type;
                SetPropertyAsString("NESTED_TYPE", run1Type);
            }
            else
            {
                nestedType = "Combination";
                SetPropertyAsString("NESTED_TYPE", "Combination");
            }

            // From here on the angles are in radians, and every Sin, Cos and Tan call in the
            // geometry builders depends on this. The conversion must follow the degree-based
            // validation; 90 degrees becomes about 1.5708.
            run1Angle = run1Angle * (Math.PI / 180.0);
            run3Angle = run3Angle * (Math.PI / 180.0);

            // create3DProfile, Setup and the insulation builder each compute this value again with
            // the same W/2 - w1 formula.
            distanceToLocalOrigin = mainwidth / 2.0 - mainWidth1;
        }

        /// <summary>
        /// Method reads VaneSizes property symbol and generate numbers from readout
        /// </summary>
        /// <param name="vaneSizesSymbol">value read from property</param>
        /// <param name="numberOfVanes">numberOfVanes on this side</param>
        /// <returns>list containing Vane sizes</returns>
        private List<double> getVaneSizesFromSymbol(string vaneSizesSymbol, int numberOfVanes)
        {
            // The whole trimmed string is parsed as one number, using the current culture, and
            // repeated numberOfVanes times; text 2.5 with 3 vanes gives [2.5, 2.5, 2.5]. A zero or
            // negative count returns an empty list without parsing.
            List<double> _vaneSizeList = new List<double>();
            vaneSizesSymbol = vaneSizesSymbol.Trim();

            for (int i = 0; i < numberOfVanes; i++)
            {
                _vaneSizeList.Add(double.Parse(vaneSizesSymbol));
            }

            return _vaneSizeList;
        }

        /// <summary>
        /// Method creates the horizontal path of the main leg of the nested Tee
        /// </summary>
        /// <param name="length">length of the leg</param>
        /// <param name="width">width of the leg</param>
        /// <param name="offset">local coordinate offset for leg</param>
        /// <returns></returns>
        private ElementHolder createStraightProfile(double length, double width, double offset)
        {
            BM.ElementHolder profileLine = null;
            // Corners go counter-clockwise from the local origin: (0,0), (length,0),
            // (length,width), (0,width). They are then shifted up by offset and lowered to the
            // bottom face at z = -height/2, so projecting by height centres the solid on z = 0.
            DPoint3d[] points = new DPoint3d[4];
            points[0] = DPoint3d.Zero;
            points[1] = DPoint3d.FromXYZ(length, 0, 0);
            points[2] = DPoint3d.FromXYZ(length, width, 0);
            points[3] = DPoint3d.FromXYZ(0, width, 0);
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Y += offset;
                points[i].Z = -height / 2;
            }
            profileLine = _app.CreateShapeElement(points);
            return profileLine;
        }

        /// <summary>
        /// Method creates run1 profile as a throat
        /// </summary>
        /// <param name="width">profile width</param>
        /// <param name="throat1">first throat section length</param>
        /// <param name="throat2">second throat section length</param>
        /// <param name="angle">angle of throat</param>
        /// <param name="offset">local coordinate offset along from origin</param>
        /// <returns>element holder for profile</returns>
        private ElementHolder createThroatRun1Profile(double width, double throat1, double throat2, double angle, double offset)
        {
            DPoint3d[] points = new DPoint3d[6];
            //Start from flow inlet origin and draw across to outer most run (center 2D)
            points[0] = DPoint3d.FromXYZ(0, width, 0);
            // The run1 throat is a six-sided outline turning toward +Y. The inner edge runs along
            // y = width for throat1, then along the bend for throat2, and points[3] steps across
            // the width to the outer port corner. For width 10, throat lengths 6 and 45 degrees
            // this gives (0,10), (6,10), (10.24,14.24), (17.31,7.17), (10.14,0), (0,0).
            points[1] = DPoint3d.FromXYZ(throat1, width, 0);
            points[2] = DPoint3d.FromXYZ(throat1 + Math.Cos(angle) * throat2, width + Math.Sin(angle) * throat2, 0);
            points[3] = DPoint3d.FromXYZ(points[2].X + Math.Sin(angle) * width, points[2].Y - Math.Cos(angle) * width, 0);
            // The heel of the miter is where the outer edge, run back along the bend direction,
            // meets y = 0. The Throat branch only runs for angles above 0, since a zero angle is
            // classed Straight, and at 90 degrees the tangent is huge, putting the heel under
            // points[3].
            points[4] = DPoint3d.FromXYZ(points[3].X - points[3].Y / Math.Tan(angle), 0, 0);
            points[5] = DPoint3d.Zero;
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Y += offset;
                points[i].Z = -height / 2;
            }
            return _app.CreateShapeElement(points);
        }

        /// <summary>
        /// Method creates run3 profile as a throat
        /// </summary>
        /// <param name="width">profile width</param>
        /// <param name="throat1">first throat section length</param>
        /// <param name="throat2">second throat section length</param>
        /// <param name="angle">angle of throat</param>
        /// <param name="offset">local coordinate offset along from origin</param>
        /// <returns>element holder for profile</returns>
        private ElementHolder createThroatRun3Profile(double width, double throat1, double throat2, double angle, double offset)
        {
            DPoint3d[] points = new DPoint3d[6];
            //Start from flow inlet origin and draw across to outer most run (center 2D)
            points[0] = DPoint3d.Zero;
            // The run3 throat mirrors run1's for a bend toward -Y. Its inner edge is y = 0, the
            // angled segment descends, points[3] climbs back across the width, and points[4]
            // follows the outer edge up to y = width. For width 10, lengths 6 and 45 degrees this
            // gives (0,0), (6,0), (10.24,-4.24), (17.31,2.83), (10.14,10), (0,10).
            points[1] = DPoint3d.FromXYZ(throat1, 0, 0);
            points[2] = DPoint3d.FromXYZ(throat1 + Math.Cos(angle) * throat2, -Math.Sin(angle) * throat2, 0);
            points[3] = DPoint3d.FromXYZ(points[2].X + Math.Sin(angle) * width, points[2].Y + Math.Cos(angle) * width, 0);
            points[4] = DPoint3d.FromXYZ(points[3].X - (width - points[3].Y) / Math.Tan(angle), width, 0);
            points[5] = DPoint3d.FromXYZ(0, width, 0);
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Y += offset;
                points[i].Z = -height / 2;
            }
            return _app.CreateShapeElement(points);
        }

        /// <summary>
        /// Method creates run1 profile as a radius
        /// </summary>
        /// <param name="width">profile width</param>
        /// <param name="ext1">extension 1 after leg</param>
        /// <param name="radius">radius of curve</param>
        /// <param name="angle">angle of radius</param>
        /// <param name="ext2">extension 2 after radius</param>
        /// <param name="offset">local coordinate offset along from origin</param>
        /// <returns>element holder for profile</returns>
        private ElementHolder createRadiusRun1Profile(double width, double ext1, double radius, double angle, double ext2, double offset)
        {
            DPoint3d[] points = new DPoint3d[9];
            ElementHolder[] element = new ElementHolder[8];
            //Start from flow inlet origin and draw across to outer most run (center 2D)
            points[0] = DPoint3d.Zero;
            points[1] = DPoint3d.FromXYZ(ext1, 0, 0);
            // points[2] is the bend centre, radius + width above the leg's lower edge. So the
            // lower (outer) edge bends on radius + width and the upper (inner) edge on radius.
            // points[3] and points[6] are the arc ends at the bend angle, and points[4] and
            // points[5] are the outer and inner ends of the ext2 straight.
            points[2] = DPoint3d.FromXYZ(ext1, radius + width, 0);
            points[3] = DPoint3d.FromXYZ(ext1 + Math.Sin(angle) * radius + Math.Sin(angle) * width,
                                         points[2].Y - Math.Cos(angle) * radius - Math.Cos(angle) * width, 0);
            points[4] = DPoint3d.FromXYZ(points[3].X + Math.Cos(angle) * ext2, points[3].Y + Math.Sin(angle) * ext2, 0);
            points[5] = DPoint3d.FromXYZ(points[2].X + Math.Sin(angle) * radius + Math.Cos(angle) * ext2,
                                         points[2].Y - Math.Cos(angle) * radius + Math.Sin(angle) * ext2, 0);
            points[6] = DPoint3d.FromXYZ(points[2].X + Math.Sin(angle) * radius, points[2].Y - Math.Cos(angle) * radius, 0);
            points[7] = DPoint3d.FromXYZ(ext1, width, 0);
            points[8] = DPoint3d.FromXYZ(0, width, 0);
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Y += offset;
                points[i].Z = -height / 2;
            }
            // The closed outline is chained in order: inlet line, outer arc, outer ext2 straight,
            // port face, inner ext2 straight, inner arc back to points[7], and the inlet side;
            // CreateArcElement takes start, centre and end here. For width 10, ext1 6, radius 12
            // and ext2 6 at 90 degrees, the centre is (6,22), the outer arc ends at (28,22) and
            // the port face runs from (28,28) to (18,28).
            element[0] = _app.CreateLineElement(points[0], points[1]);
            element[1] = _app.CreateArcElement(points[1], points[2], points[3]);
            element[2] = _app.CreateLineElement(points[3], points[4]);
            element[3] = _app.CreateLineElement(points[4], points[5]);
            element[4] = _app.CreateLineElement(points[5], points[6]);
            element[5] = _app.CreateArcElement(points[6], points[2], points[7]);
            element[6] = _app.CreateLineElement(points[7], points[8]);
            element[7] = _app.CreateLineElement(points[8], points[0]);
            return _app.CreateComplexShapeElement(element);
        }

        /// <summary>
        /// Method creates run3 profile as a radius
        /// </summary>
        /// <param name="width">profile width</param>
        /// <param name="ext1">extension 1 after leg</param>
        /// <param name="radius">radius of curve</param>
        /// <param name="angle">angle of radius</param>
        /// <param name="ext2">extension 2 after radius</param>
        /// <param name="offset">local coordinate offset along from origin</param>
        /// <returns>element holder for profile</returns>
        private ElementHolder createRadiusRun3Profile(double width, double ext1, double radius, double angle, double ext2, double offset)
        {
            DPoint3d[] points = new DPoint3d[9];
            ElementHolder[] element = new ElementHolder[8];
            //Start from flow inlet origin and draw across to outer most run (center 2D)
            points[0] = DPoint3d.Zero;
            points[1] = DPoint3d.FromXYZ(ext1, 0, 0);
            // For a bend toward -Y the centre sits radius below the leg's lower edge. So the lower
            // (inner) edge bends on radius and the upper edge on radius + width, and points[5] and
            // points[6] are offset across the width from points[4] and points[3].
            points[2] = DPoint3d.FromXYZ(ext1, -radius, 0);
            points[3] = DPoint3d.FromXYZ(ext1 + Math.Sin(angle) * radius, points[2].Y + Math.Cos(angle) * radius, 0);
            points[4] = DPoint3d.FromXYZ(points[3].X + Math.Cos(angle) * ext2, points[3].Y - Math.Sin(angle) * ext2, 0);
            points[5] = DPoint3d.FromXYZ(points[4].X + Math.Sin(angle) * width, points[4].Y + Math.Cos(angle) * width, 0);
            points[6] = DPoint3d.FromXYZ(points[3].X + Math.Sin(angle) * width, points[3].Y + Math.Cos(angle) * width, 0);
            points[7] = DPoint3d.FromXYZ(ext1, width, 0);
            points[8] = DPoint3d.FromXYZ(0, width, 0);
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Y += offset;
                points[i].Z = -height / 2;
            }
            // The chain follows the run1 radius profile's order, but here the first arc is the
            // inner one and the arc from points[6] back to points[7] is the outer one.
            element[0] = _app.CreateLineElement(points[0], points[1]);
            element[1] = _app.CreateArcElement(points[1], points[2], points[3]);
            element[2] = _app.CreateLineElement(points[3], points[4]);
            element[3] = _app.CreateLineElement(points[4], points[5]);
            element[4] = _app.CreateLineElement(points[5], points[6]);
            element[5] = _app.CreateArcElement(points[6], points[2], points[7]);
            element[6] = _app.CreateLineElement(points[7], points[8]);
            element[7] = _app.CreateLineElement(points[8], points[0]);
            return _app.CreateComplexShapeElement(element);
        }

        /// <summary>
        /// Method creates the solids of the fitting components
        /// </summary>
        /// <returns>list of element holders containing solids</returns>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> _solidElements = new List<ElementHolder>();

            try
            {
                DPoint3d[] shapeVertex = new DPoint3d[2];
                DPoint3d[] shapeVertex1 = new DPoint3d[2];
                DPoint3d[] shapeVertex3 = new DPoint3d[2];
                ElementHolder shapeElement = null;
                ElementHolder shapeElement1 = null;
                ElementHolder shapeElement3 = null;

                // Each leg's outline is paired with a two-point path from the centre of its inlet
                // face at x = 0 to the centre of its port face. These end points match the port
                // locations Setup computes.
                distanceToLocalOrigin = mainwidth / 2.0 - mainWidth1;

                if (run1Type.Equals("Straight"))
                {
                    // Run1's band starts at distanceToLocalOrigin, so its straight box and centre
                    // path are offset by that amount plus half its width.
                    shapeElement = createStraightProfile(run1ConnectionLength, mainWidth1, distanceToLocalOrigin);
                    shapeVertex[0] = shapeVertex[1] = DPoint3d.FromXYZ(0, distanceToLocalOrigin + mainWidth1 / 2.0, 0);
                    shapeVertex[1].X = run1ConnectionLength;
                }
                else if (run1Type.Equals("Throat"))
                {
                    shapeElement = createThroatRun1Profile(mainWidth1, run1ThroatLength1, run1ThroatLength2,
                        run1Angle, distanceToLocalOrigin);
                    shapeVertex[0] = DPoint3d.FromXYZ(0, distanceToLocalOrigin + mainWidth1 / 2.0, 0);
                    // x and y are the midpoint of the throat's port face, from points[2] to
                    // points[3], using the same formula Setup uses for run1Port. For width 10,
                    // lengths 6 and 45 degrees this gives (13.78, 10.71) before the band offset.
                    double x = run1ThroatLength1 + Math.Cos(run1Angle) * run1ThroatLength2 + Math.Sin(run1Angle) * (mainWidth1 / 2.0);
                    double y = mainWidth1 + Math.Sin(run1Angle) * run1ThroatLength2 - Math.Cos(run1Angle) * (mainWidth1 / 2.0);
                    shapeVertex[1] = DPoint3d.FromXYZ(x, distanceToLocalOrigin + y, 0);
                }
                else if (run1Type.Equals("Radius"))
                {
                    shapeElement = createRadiusRun1Profile(mainWidth1, run1ThroatLength1, run1Radius, run1Angle, run1ThroatLength2, distanceToLocalOrigin);
                    shapeVertex[0] = DPoint3d.FromXYZ(0, distanceToLocalOrigin + mainWidth1 / 2.0, 0);
                    // This is the midpoint of the radius profile's port face: the first straight,
                    // the inner arc end, the ext2 straight and half the width across. For width
                    // 10, ext1 6, radius 12 and ext2 6 at 90 degrees it gives (23, 28), halfway
                    // between (28,28) and (18,28).
                    double x = run1ThroatLength1 + Math.Sin(run1Angle) * run1Radius + Math.Cos(run1Angle) * run1ThroatLength2 + Math.Sin(run1Angle) * (mainWidth1 / 2.0);
                    double y = mainWidth1 + run1Radius - Math.Cos(run1Angle) * run1Radius + Math.Sin(run1Angle) * run1ThroatLength2 - Math.Cos(run1Angle) * (mainWidth1 / 2.0);
                    shapeVertex[1] = DPoint3d.FromXYZ(x, distanceToLocalOrigin + y, 0);
                }

                if (run3Type.Equals("Straight"))
                {
                    // Run3's band starts at distanceToLocalOrigin - w2 - w3, which equals -W/2,
                    // and its path runs along the band's mid-width.
                    shapeElement3 = createStraightProfile(run3ConnectionLength, mainWidth3, distanceToLocalOrigin - mainWidth2 - mainWidth3);
                    shapeVertex3[0] = shapeVertex3[1] = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 - mainWidth3 / 2.0, 0);
                    shapeVertex3[1].X = run3ConnectionLength;
                }
                else if (run3Type.Equals("Throat"))
                {
                    shapeElement3 = createThroatRun3Profile(mainWidth3, run3ThroatLength1, run3ThroatLength2, run3Angle, 
                        distanceToLocalOrigin - mainWidth2 - mainWidth3);
                    shapeVertex3[0] = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 - mainWidth3 / 2.0, 0);
                    double x = run3ThroatLength1 + Math.Cos(run3Angle) * run3ThroatLength2 + Math.Sin(run3Angle) * (mainWidth3 / 2.0);
                    double y = Math.Sin(run3Angle) * run3ThroatLength2 - Math.Cos(run3Angle) * (mainWidth3 / 2.0);
                    // For run3, y is measured downward from the band's lower edge and so is
                    // subtracted. The result is the port-face midpoint of createThroatRun3Profile.
                    shapeVertex3[1] = DPoint3d.FromXYZ(x, distanceToLocalOrigin - mainWidth2 - mainWidth3 - y, 0);
                }
                else if (run3Type.Equals("Radius"))
                {
                    shapeElement3 = createRadiusRun3Profile(mainWidth3, run3ThroatLength1, run3Radius, run3Angle, run3ThroatLength2, 
                        distanceToLocalOrigin - mainWidth2 - mainWidth3);
                    shapeVertex3[0] = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 - mainWidth3 / 2.0, 0);
                    double x = run3ThroatLength1 + Math.Sin(run3Angle) * run3Radius + 
                               Math.Cos(run3Angle) * run3ThroatLength2 + Math.Sin(run3Angle) * (mainWidth3 / 2.0);
                    double y = run3Radius - Math.Cos(run3Angle) * run3Radius + 
                               Math.Sin(run3Angle) * run3ThroatLength2 - Math.Cos(run3Angle) * (mainWidth3 / 2.0);
                    shapeVertex3[1] = DPoint3d.FromXYZ(x, distanceToLocalOrigin - mainWidth2 - mainWidth3 - y, 0);
                }

                // All legs go into one gathered element, so this method produces a single solid
                // and reports a single surface area.
                BMGatheredElement gatheredElement = _app.CreateGatheredElement();
                gatheredElement.isHVAC = true;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;

                //orientation in FORWARD Direction
                gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement, shapeVertex, BMdGraphicsType.Surface,
                                                                  BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                // The middle leg is built only when it has width. Its path runs along the centre
                // of its band from x = 0 to run2ConnectionLength.
                if (mainWidth2 > 0.0)
                {
                    shapeElement1 = createStraightProfile(run2ConnectionLength, mainWidth2, distanceToLocalOrigin - mainWidth2);
                    shapeVertex1[0] = shapeVertex1[1] = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 / 2.0, 0);
                    shapeVertex1[1].X = run2ConnectionLength;
                    gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement1, shapeVertex1, BMdGraphicsType.Surface,
                                                                  BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                }

                //orientation in FORWARD direction
                gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement3, shapeVertex3, BMdGraphicsType.Surface,
                                                               BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                // Create combines the projected legs. Its surface area is then passed to
                // CalculateOutsideSurfaceArea, as the vane and insulation areas are later.
                _solidElements.Add(gatheredElement.Create());

                //Update the surface area property
                CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
                SetTypeAndSymbology(ref _solidElements, BMdGraphicsType.Surface);
            }
            catch (Exception)
            {
            }

            // Any exception in the try is swallowed, so a failure yields an empty or partly filled
            // list instead of an error.
            return _solidElements;
        }

        /// <summary>
        /// Method creates the solids of the fitting components
        /// </summary>
        /// <returns>list of element holders containing insulation</returns>
        private List<ElementHolder> create3DInsulationProfile()
        {
            List<ElementHolder> _solidElements = new List<ElementHolder>();
            try
            {
                // There is an array for each possible leg shape. Only those matching run1Type,
                // run3Type and a non-zero middle width get filled, and the outline code below
                // selects them with the same type tests.
                DPoint3d[] shapePoints = new DPoint3d[4];
                DPoint3d[] shapePoints1 = new DPoint3d[4];
                DPoint3d[] shapePoints3 = new DPoint3d[4];
                DPoint3d[] shapePoints_run1_throat = new DPoint3d[6];
                DPoint3d[] shapePoints_run1_radius = new DPoint3d[9];
                DPoint3d[] shapePoints_run3_throat = new DPoint3d[6];
                DPoint3d[] shapePoints_run3_radius = new DPoint3d[9];
                List<DPoint3d> portLocations = new List<DPoint3d>();
                List<ElementHolder> centerElements = new List<ElementHolder>();
                ElementHolder shapeElement = null;

                // These shared fields change in place. The height grows by twice the thickness so
                // the projected shell covers top and bottom, and the radii shrink by the thickness
                // so each inner arc sits one thickness outside the duct; for example height 10 and
                // thickness 1 give 12, and radius 12 gives 11. Nothing restores them until the
                // next Setup.
                height = height + 2 * _insulationThickness;
                run1Radius = run1Radius - _insulationThickness;
                run3Radius = run3Radius - _insulationThickness;

                // Recomputed from the three widths, which this method leaves unchanged.
                mainwidth = mainWidth1 + mainWidth2 + mainWidth3;
                distanceToLocalOrigin = mainwidth / 2.0 - mainWidth1;

                if (run1Type.Equals("Straight"))
                {
                    // The straight run1 box is widened by one thickness on its +Y side only. Its
                    // lower side, shared with run2, stays on the band boundary.
                    double run1LineWidth = mainWidth1 + _insulationThickness;
                    shapePoints[0] = DPoint3d.Zero;
                    shapePoints[1] = DPoint3d.FromXYZ(run1ConnectionLength, 0, 0);
                    shapePoints[2] = DPoint3d.FromXYZ(run1ConnectionLength, run1LineWidth, 0);
                    shapePoints[3] = DPoint3d.FromXYZ(0, run1LineWidth, 0);

                    for (int i = 0; i < shapePoints.Length; i++)
                    {
                        shapePoints[i].Y = shapePoints[i].Y + distanceToLocalOrigin;
                        shapePoints[i].Z = -height / 2;
                    }
                }
                else if (run1Type.Equals("Throat"))
                {
                    // These are the same six points as createThroatRun1Profile, not yet shifted
                    // into the band, so the throat-side edges can be offset before the band offset
                    // is applied.
                    shapePoints_run1_throat[0] = DPoint3d.FromXYZ(0, mainWidth1, 0);
                    shapePoints_run1_throat[1] = DPoint3d.FromXYZ(run1ThroatLength1, mainWidth1, 0);
                    shapePoints_run1_throat[2] = DPoint3d.FromXYZ(run1ThroatLength1 + Math.Cos(run1Angle) * run1ThroatLength2,
                                                                    mainWidth1 + Math.Sin(run1Angle) * run1ThroatLength2, 0);
                    shapePoints_run1_throat[3] = DPoint3d.FromXYZ(shapePoints_run1_throat[2].X + Math.Sin(run1Angle) * mainWidth1,
                                                            shapePoints_run1_throat[2].Y - Math.Cos(run1Angle) * mainWidth1, 0);
                    shapePoints_run1_throat[4] = DPoint3d.FromXYZ(shapePoints_run1_throat[3].X - shapePoints_run1_throat[3].Y / Math.Tan(run1Angle), 0, 0);
                    shapePoints_run1_throat[5] = DPoint3d.Zero;

                    //Adjust insulation bottom
                    DPoint3d ptIntersect = new DPoint3d();

                    ElementHolder[] lineHolder = new ElementHolder[2];

                    // The inlet straight is moved one thickness outward in +Y, and the angled
                    // throat segment is moved one thickness perpendicular to itself. The crossing
                    // of the two offset lines becomes the new throat corner.
                    DPoint3d pt1 = shapePoints_run1_throat[0];
                    pt1.Y += _insulationThickness;
                    DPoint3d pt2 = shapePoints_run1_throat[1];
                    pt2.Y += _insulationThickness;

                    //Store bottom line
                    lineHolder[0] = _app.CreateLineElement(pt1, pt2);

                    //get top line
                    pt2 = DPoint3d.FromXYZ((shapePoints_run1_throat[1].X - Math.Sin(run1Angle) * _insulationThickness),
                                           (shapePoints_run1_throat[1].Y + Math.Cos(run1Angle) * _insulationThickness), 0);
                    DPoint3d ptb2 = DPoint3d.FromXYZ((shapePoints_run1_throat[2].X - Math.Sin(run1Angle) * _insulationThickness),
                                           (shapePoints_run1_throat[2].Y + Math.Cos(run1Angle) * _insulationThickness), 0);
                    lineHolder[1] = _app.CreateLineElement(ptb2, pt2);

                    //Path intersect for shapPt2 and pt2
                    if (_app.PathIntersect(ref ptIntersect, lineHolder[0], lineHolder[1], 1) == 0)
                    {
                        shapePoints_run1_throat[0] = pt1;
                        shapePoints_run1_throat[1] = ptIntersect;
                        shapePoints_run1_throat[2] = ptb2;
                    }

                    // Same value as distanceToLocalOrigin; it shifts the outline into run1's band.
                    double centerOffsetDistance = mainwidth / 2.0 - mainWidth1;

                    for (int i = 0; i < shapePoints_run1_throat.Length; i++)
                    {
                        shapePoints_run1_throat[i].Y = shapePoints_run1_throat[i].Y + centerOffsetDistance;
                        shapePoints_run1_throat[i].Z = -height / 2;
                    }
                }
                else if (run1Type.Equals("Radius"))
                {
                    // rectDistance widens the leg by one thickness. Because run1Radius is already
                    // one thickness smaller, the bend centre stays where the solid has it and the
                    // outer arc keeps its radius, while the inner arc shrinks. For radius 12,
                    // width 10 and thickness 1 the centre height is 11 + 11 = 22, the same as 12 +
                    // 10.
                    double rectDistance = mainWidth1 + _insulationThickness;
                    shapePoints_run1_radius[0] = DPoint3d.Zero;
                    shapePoints_run1_radius[1] = DPoint3d.FromXYZ(run1ThroatLength1, 0, 0);
                    shapePoints_run1_radius[2] = DPoint3d.FromXYZ(run1ThroatLength1, run1Radius + rectDistance, 0);
                    shapePoints_run1_radius[3] = DPoint3d.FromXYZ(run1ThroatLength1 + Math.Sin(run1Angle) * run1Radius + Math.Sin(run1Angle) * rectDistance,
                                                 shapePoints_run1_radius[2].Y - Math.Cos(run1Angle) * run1Radius - Math.Cos(run1Angle) * rectDistance, 0);
                    shapePoints_run1_radius[4] = DPoint3d.FromXYZ(shapePoints_run1_radius[3].X + Math.Cos(run1Angle) * run1ThroatLength2,
                                                shapePoints_run1_radius[3].Y + Math.Sin(run1Angle) * run1ThroatLength2, 0);
                    shapePoints_run1_radius[5] = DPoint3d.FromXYZ(shapePoints_run1_radius[2].X + Math.Sin(run1Angle) * run1Radius + Math.Cos(run1Angle) * run1ThroatLength2,
                                                shapePoints_run1_radius[2].Y - Math.Cos(run1Angle) * run1Radius + Math.Sin(run1Angle) * run1ThroatLength2, 0);
                    shapePoints_run1_radius[6] = DPoint3d.FromXYZ(shapePoints_run1_radius[2].X + Math.Sin(run1Angle) * run1Radius,
                                                shapePoints_run1_radius[2].Y - Math.Cos(run1Angle) * run1Radius, 0);
                    shapePoints_run1_radius[7] = DPoint3d.FromXYZ(run1ThroatLength1, rectDistance, 0);
                    shapePoints_run1_radius[8] = DPoint3d.FromXYZ(0, rectDistance, 0);

                    for (int i = 0; i < shapePoints_run1_radius.Length; i++)
                    {
                        shapePoints_run1_radius[i].Y = shapePoints_run1_radius[i].Y + distanceToLocalOrigin;
                        shapePoints_run1_radius[i].Z = -height / 2;

                    }
                }
                if (run3Type.Equals("Straight"))
                {
                    // Run3 widens downward. The band offset subtracts the widened width, so the
                    // box reaches one thickness below -W/2 while its top stays on the run2
                    // boundary.
                    double run3LineWidth = mainWidth3 + _insulationThickness;
                    shapePoints3[0] = DPoint3d.Zero;
                    shapePoints3[1] = DPoint3d.FromXYZ(run3ConnectionLength, 0, 0);
                    shapePoints3[2] = DPoint3d.FromXYZ(run3ConnectionLength, run3LineWidth, 0);
                    shapePoints3[3] = DPoint3d.FromXYZ(0, run3LineWidth, 0);

                    double centerOffsetDistance = distanceToLocalOrigin - mainWidth2 - run3LineWidth;

                    for (int i = 0; i < shapePoints3.Length; i++)
                    {
                        shapePoints3[i].Y = shapePoints3[i].Y + centerOffsetDistance;
                        shapePoints3[i].Z = -height / 2;
                    }
                }
                else if (run3Type.Equals("Throat"))
                {
                    // This mirrors the run1 throat. The throat-side edge is y = 0 here, so the
                    // offsets below go in -Y.
                    shapePoints_run3_throat[0] = DPoint3d.FromXYZ(0, 0, 0);
                    shapePoints_run3_throat[1] = DPoint3d.FromXYZ(run3ThroatLength1, 0, 0);
                    shapePoints_run3_throat[2] = DPoint3d.FromXYZ(run3ThroatLength1 + Math.Cos(run3Angle) * run3ThroatLength2,
                                                 -(Math.Sin(run3Angle) * run3ThroatLength2), 0);
                    shapePoints_run3_throat[3] = DPoint3d.FromXYZ(shapePoints_run3_throat[2].X + Math.Sin(run3Angle) * mainWidth3,
                                                 shapePoints_run3_throat[2].Y + Math.Cos(run3Angle) * mainWidth3, 0);
                    shapePoints_run3_throat[4] = DPoint3d.FromXYZ(shapePoints_run3_throat[3].X - (mainWidth3 - shapePoints_run3_throat[3].Y) / Math.Tan(run3Angle), (mainWidth3), 0);
                    shapePoints_run3_throat[5] = DPoint3d.FromXYZ(0, mainWidth3, 0);

                    //Adjust insulation bottom
                    DPoint3d ptIntersect = new DPoint3d();
                    ElementHolder[] lineHolder = new ElementHolder[2];

                    DPoint3d pt1 = shapePoints_run3_throat[0];
                    pt1.Y -= _insulationThickness;
                    DPoint3d pt2 = shapePoints_run3_throat[1];
                    pt2.Y -= _insulationThickness;

                    //Store bottom line
                    lineHolder[0] = _app.CreateLineElement(pt1, pt2);

                    //get top line
                    pt2 = DPoint3d.FromXYZ((shapePoints_run3_throat[1].X - Math.Sin(run3Angle) * _insulationThickness),
                                           (shapePoints_run3_throat[1].Y - Math.Cos(run3Angle) * _insulationThickness), 0);
                    DPoint3d pt3 = DPoint3d.FromXYZ((shapePoints_run3_throat[2].X - Math.Sin(run3Angle) * _insulationThickness),
                                           (shapePoints_run3_throat[2].Y - Math.Cos(run3Angle) * _insulationThickness), 0);
                    lineHolder[1] = _app.CreateLineElement(pt3, pt2);

                    // If the offset lines do not cross, the uninsulated throat corner is kept, as
                    // for run1.
                    if (_app.PathIntersect(ref ptIntersect, lineHolder[0], lineHolder[1], 1) == 0)
                    {
                        shapePoints_run3_throat[0] = pt1;
                        shapePoints_run3_throat[1] = ptIntersect;
                        shapePoints_run3_throat[2] = pt3;
                    }

                    double centerOffsetDistance = distanceToLocalOrigin - mainWidth2 - mainWidth3;

                    for (int i = 0; i < shapePoints_run3_throat.Length; i++)
                    {
                        shapePoints_run3_throat[i].Y = shapePoints_run3_throat[i].Y + centerOffsetDistance;
                        shapePoints_run3_throat[i].Z = -height / 2;
                    }
                }
                else if (run3Type.Equals("Radius"))
                {
                    // The run3 bend centre stays where the solid has it. The band offset drops by
                    // the extra thickness while run3Radius was reduced by it, so the two changes
                    // cancel.
                    double rectDistance = mainWidth3 + _insulationThickness;
                    shapePoints_run3_radius = new DPoint3d[9];
                    shapePoints_run3_radius[0] = DPoint3d.Zero;
                    shapePoints_run3_radius[1] = DPoint3d.FromXYZ(run3ThroatLength1, 0, 0);
                    shapePoints_run3_radius[2] = DPoint3d.FromXYZ(run3ThroatLength1, -run3Radius, 0);
                    shapePoints_run3_radius[3] = DPoint3d.FromXYZ(run3ThroatLength1 + Math.Sin(run3Angle) * run3Radius,
                                                 shapePoints_run3_radius[2].Y + Math.Cos(run3Angle) * run3Radius, 0);
                    shapePoints_run3_radius[4] = DPoint3d.FromXYZ(shapePoints_run3_radius[3].X + Math.Cos(run3Angle) * run3ThroatLength2,
                                                shapePoints_run3_radius[3].Y - Math.Sin(run3Angle) * run3ThroatLength2, 0);
                    shapePoints_run3_radius[5] = DPoint3d.FromXYZ(shapePoints_run3_radius[4].X + Math.Sin(run3Angle) * rectDistance,
                                                shapePoints_run3_radius[4].Y + Math.Cos(run3Angle) * rectDistance, 0);
                    shapePoints_run3_radius[6] = DPoint3d.FromXYZ(shapePoints_run3_radius[3].X + Math.Sin(run3Angle) * rectDistance,
                                                shapePoints_run3_radius[3].Y + Math.Cos(run3Angle) * rectDistance, 0);
                    shapePoints_run3_radius[7] = DPoint3d.FromXYZ(run3ThroatLength1, rectDistance, 0);
                    shapePoints_run3_radius[8] = DPoint3d.FromXYZ(0, rectDistance, 0);

                    double centerOffsetDistance = distanceToLocalOrigin - mainWidth2 - rectDistance;

                    for (int i = 0; i < shapePoints_run3_radius.Length; i++)
                    {
                        shapePoints_run3_radius[i].Y = shapePoints_run3_radius[i].Y + centerOffsetDistance;
                        shapePoints_run3_radius[i].Z = -height / 2;
                    }
                }
                if (mainWidth2 > 0.0)
                {
                    // The middle leg gets no extra width; only the two outer legs carry side
                    // insulation.
                    double rectDistance = mainWidth2;
                    shapePoints1 = new DPoint3d[4];
                    shapePoints1[0] = DPoint3d.Zero;
                    shapePoints1[1] = DPoint3d.FromXYZ(run2ConnectionLength, 0, 0);
                    shapePoints1[2] = DPoint3d.FromXYZ(run2ConnectionLength, rectDistance, 0);
                    shapePoints1[3] = DPoint3d.FromXYZ(0, rectDistance, 0);

                    double centerOffsetDistance = distanceToLocalOrigin - mainWidth2;

                    for (int i = 0; i < shapePoints1.Length; i++)
                    {
                        shapePoints1[i].Y = shapePoints1[i].Y + centerOffsetDistance;
                        shapePoints1[i].Z = -height / 2;
                    }
                }

                //Begin Creating 3D Profile Elements

                BMGatheredElement gatheredElement = _app.CreateGatheredElement();
                gatheredElement.isHVAC = true;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = DPoint3d.Zero;

                //DirectContour
                if (nestedType.Equals("Straight"))
                {
                    // When both runs are straight, the shell is three separate boxes. Each is
                    // projected with the main port and its own port location.
                    DPoint3d[] shapefinalPoints = new DPoint3d[2];
                    shapefinalPoints[0] = mainPort.Location;
                    shapefinalPoints[1] = run1Port.Location;

                    shapeElement = _app.CreateShapeElement(shapePoints);

                    gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement, shapefinalPoints, BMdGraphicsType.Surface,
                                                                                   BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));

                    if (mainWidth2 > 0.0)
                    {
                        shapefinalPoints[1] = run2Port.Location;
                        shapeElement = _app.CreateShapeElement(shapePoints1);
                        gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement, shapefinalPoints, BMdGraphicsType.Surface,
                                                                                       BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                    }

                    shapefinalPoints[1] = run3Port.Location;
                    shapeElement = _app.CreateShapeElement(shapePoints3);
                    gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement, shapefinalPoints, BMdGraphicsType.Surface,
                                                                                   BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                  }
                else
                {
                    // For bent runs, the whole cross-section is traced as one closed outline:
                    // run1's +Y side and port face, across to run2's port face, then run3's port
                    // face and far side, and back along x = 0. Each port location joins
                    // portLocations; run2's joins only when its corner is found.
                    portLocations.Add(mainPort.Location);
                    portLocations.Add(run1Port.Location);
                    portLocations.Add(run3Port.Location);

                    // Each fighPlane array holds a pair of cutting curves, and their crossing
                    // gives the corner where two neighbouring legs' outlines meet. p1 carries the
                    // current end of the outline from one leg to the next, and p2 is the run1
                    // point at x = 0 that closes it.
                    DPoint3d intersectPt = new DPoint3d();
                    ElementHolder[] fighPlaneElements = new ElementHolder[2];
                    ElementHolder[] fighPlaneElements2 = new ElementHolder[2];
                    DPoint3d p1 = DPoint3d.Zero;
                    DPoint3d p2 = DPoint3d.Zero;
                    DPoint3d p3 = DPoint3d.Zero;

                    if (run1Type.Equals("Straight"))
                    {
                        // p2 is run1's +Y corner at x = 0, where the outline starts and finally
                        // closes.
                        p2 = shapePoints[3];

                        // With a middle leg, the cutting line is run1's lower edge stretched by
                        // run2ConnectionLength so it reaches any run2 cutting line. p1 is then
                        // moved back onto run1's port corner.
                        if (mainWidth2 > 0.0)
                        {
                            p1 = shapePoints[1];
                            p1.X = p1.X + run2ConnectionLength;
                            p3 = shapePoints[0];
                            fighPlaneElements[0] = fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);
                            p1.X = p1.X - run2ConnectionLength;
                        }
                        else
                        {
                            // Without a middle leg, the cutting line is run1's lower edge moved
                            // down one thickness.
                            p1 = shapePoints[1];
                            p1.Y -= _insulationThickness;
                            p3 = shapePoints[0];
                            p3.Y -= _insulationThickness;
                            fighPlaneElements[0] = fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);
                        }

                        //Top cap
                        centerElements.Add(_app.CreateLineElement(shapePoints[3], shapePoints[2]));

                        //Nested Connecting Flow Line
                        centerElements.Add(_app.CreateLineElement(shapePoints[2], p1));
                    }
                    else if (run1Type.Equals("Throat"))
                    {
                        // p1 and p3 are the port corner and heel of the throat's outer edge, each
                        // moved one thickness outward perpendicular to the bend. The cutting line
                        // is therefore the insulated outer edge.
                        p2 = shapePoints_run1_throat[0];
                        p1 = shapePoints_run1_throat[3];
                        p1.X = shapePoints_run1_throat[3].X + Math.Sin(run1Angle) * _insulationThickness;
                        p1.Y = shapePoints_run1_throat[3].Y - Math.Cos(run1Angle) * _insulationThickness;
                        p3 = shapePoints_run1_throat[4];
                        p3.X = shapePoints_run1_throat[4].X + Math.Sin(run1Angle) * _insulationThickness;
                        p3.Y = shapePoints_run1_throat[4].Y - Math.Cos(run1Angle) * _insulationThickness;
                        fighPlaneElements[0] = fighPlaneElements2[0] = fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);

                        //Top cap
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_throat[0], shapePoints_run1_throat[1]));

                        //Throat1
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_throat[1], shapePoints_run1_throat[2]));

                        //Nested Connecting Flow Line
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_throat[2], p1));
                    }
                    else if (run1Type.Equals("Radius"))
                    {
                        // For a radius run1, the cutting curve is an arc about the bend centre
                        // from the offset outer corner p1 to one thickness below the arc start. It
                        // lies one thickness outside the outer arc.
                        p2 = shapePoints_run1_radius[8];
                        p1 = shapePoints_run1_radius[3];
                        p1.X = shapePoints_run1_radius[3].X + Math.Sin(run1Angle) * _insulationThickness;
                        p1.Y = shapePoints_run1_radius[3].Y - Math.Cos(run1Angle) * _insulationThickness;
                        p3 = shapePoints_run1_radius[1];
                        p3.Y -= _insulationThickness;
                        fighPlaneElements[0] = fighPlaneElements2[0] = _app.CreateArcElement(p1, shapePoints_run1_radius[2], p3);
                        //Top cap
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_radius[8], shapePoints_run1_radius[7]));

                        //Radius
                        centerElements.Add(_app.CreateArcElement(shapePoints_run1_radius[7], shapePoints_run1_radius[2], shapePoints_run1_radius[6]));
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_radius[6], shapePoints_run1_radius[5]));

                        //Nested Connecting Flow Line
                        DPoint3d con2 = shapePoints_run1_radius[4];
                        con2.X = shapePoints_run1_radius[4].X + Math.Sin(run1Angle) * _insulationThickness;
                        con2.Y = shapePoints_run1_radius[4].Y - Math.Cos(run1Angle) * _insulationThickness;
                        centerElements.Add(_app.CreateLineElement(shapePoints_run1_radius[5], con2));
                        centerElements.Add(_app.CreateLineElement(con2, p1));
                     }

                    // With a middle leg, run1's cutting curve is met by a line tied to run2 to
                    // find the run1-run2 corner.
                    if (mainWidth2 > 0.0)
                    {
                        DPoint3d run2Pt1 = DPoint3d.Zero;
                        DPoint3d run2Pt3 = DPoint3d.Zero;

                        if (run1Type.Equals("Straight"))
                        {
                            // For two straight legs the shorter one decides the corner. If run1 is
                            // shorter, the vertical through run1's port face is used; otherwise it
                            // is the vertical through run2's port face raised one thickness.
                            // Lengths 20 and 30 pick run1's face at x = 20.
                            if (run1ConnectionLength < run2ConnectionLength)
                            {
                                run2Pt1 = shapePoints[2];
                                run2Pt3 = shapePoints[1];
                                run2Pt3.Y = run2Pt3.Y - _insulationThickness;
                                fighPlaneElements[1] = _app.CreateLineElement(run2Pt1, run2Pt3);
                            }
                            else
                            {
                                run2Pt1 = shapePoints1[1];
                                run2Pt3 = shapePoints1[2];
                                run2Pt3.Y = run2Pt3.Y + _insulationThickness;
                                fighPlaneElements[1] = _app.CreateLineElement(run2Pt1, run2Pt3);
                            }
                        }
                        else
                        {
                            // For a bent run1, the cutting line is run2's top edge raised one
                            // thickness and stretched by run2ConnectionLength. run2Pt1 is then
                            // moved back to run2's port end.
                            run2Pt1 = shapePoints1[2];
                            run2Pt1.X = run2Pt1.X + run2ConnectionLength;
                            run2Pt1.Y = run2Pt1.Y + _insulationThickness;
                            run2Pt3 = shapePoints1[3];
                            run2Pt3.Y = run2Pt3.Y + _insulationThickness;
                            fighPlaneElements[1] = _app.CreateLineElement(run2Pt1, run2Pt3);
                            run2Pt1.X = run2Pt1.X - run2ConnectionLength;
                        }

                        //Path intersect for fighPlaneElements[0] and fighPlaneElements[1]
                        if (_app.PathIntersect(ref intersectPt, fighPlaneElements[0], fighPlaneElements[1], 1) == 0)
                        {
                            if (run1Type.Equals("Straight"))
                            {
                                // For a straight run1, the outline drops to the crossing and then
                                // continues from run2's top port corner.
                                centerElements.Add(_app.CreateLineElement(p1, intersectPt));
                                run2Pt1 = shapePoints1[2];
                            }
                            else if (run1Type.Equals("Throat"))
                            {
                                centerElements.Add(_app.CreateLineElement(p1, intersectPt));
                            }
                            else if (run1Type.Equals("Radius"))
                            {
                                // A radius run1 follows its enlarged outer arc to the crossing
                                // instead of a straight line.
                                centerElements.Add(_app.CreateArcElement(p1, shapePoints_run1_radius[2], intersectPt));
                            }
                          
                            // The outline then runs to run2's port corner and down its port face.
                            centerElements.Add(_app.CreateLineElement(intersectPt, run2Pt1));
                            centerElements.Add(_app.CreateLineElement(run2Pt1, shapePoints1[1]));
                            portLocations.Add(run2Port.Location);
                        }

                        //Run3 Intersection
                        if (run3Type.Equals("Straight"))
                        {
                            if (run3ConnectionLength < run2ConnectionLength)
                            {   
                                p1 = shapePoints[1];
                                p1.Y = p1.Y - _insulationThickness;
                                p3 = shapePoints[2];
                                fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);
                                p1.Y = p1.Y + _insulationThickness;
                            }
                            else
                            {
                                p1 = shapePoints1[1];
                                p1.Y = p1.Y - _insulationThickness;
                                p3 = shapePoints1[2];
                                fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);
                                p1.Y = p1.Y + _insulationThickness;
                            }
                        }
                        else
                        {
                            // For a bent run3, the cutting line is run2's bottom edge lowered one
                            // thickness and stretched by run2ConnectionLength. p1 ends at run2's
                            // lower port corner, one thickness down.
                            p1 = shapePoints1[1];
                            p1.X = p1.X + run2ConnectionLength;
                            p1.Y = p1.Y - _insulationThickness;
                            p3 = shapePoints1[0];
                            p3.Y = p3.Y - _insulationThickness;
                            fighPlaneElements2[0] = _app.CreateLineElement(p1, p3);
                            p1.X = p1.X - run2ConnectionLength;
                        }
                    }

                    // Run3 is closed last. Its cutting curve is met with fighPlaneElements2[0],
                    // which without a middle leg is still run1's cutting curve.
                    if (run3Type.Equals("Straight"))
                    {
                        DPoint3d p4 = shapePoints3[2];
                        DPoint3d p5 = shapePoints3[3];
                        fighPlaneElements2[1] = _app.CreateLineElement(p4, p5);

                        //Path intersect for fighPlaneElements2[0] and fighPlaneElements2[1]
                        if (_app.PathIntersect(ref intersectPt, fighPlaneElements2[0], fighPlaneElements2[1], 1) == 0)
                        {
                            centerElements.Add(_app.CreateLineElement(p1, intersectPt));
                            centerElements.Add(_app.CreateLineElement(intersectPt, p4));
                            centerElements.Add(_app.CreateLineElement(p4, shapePoints3[1]));
                            centerElements.Add(_app.CreateLineElement(shapePoints3[1], shapePoints3[0]));
                            centerElements.Add(_app.CreateLineElement(shapePoints3[0], p2));
                        }
                    }
                    else if (run3Type.Equals("Throat"))
                    {
                        // The run3 outer edge, from port corner points[3] to heel points[4], is
                        // moved one thickness outward.
                        DPoint3d shapIntersectPt2 = shapePoints_run3_throat[3];
                        shapIntersectPt2.X = shapePoints_run3_throat[3].X + Math.Sin(run3Angle) * _insulationThickness;
                        shapIntersectPt2.Y = shapePoints_run3_throat[3].Y + Math.Cos(run3Angle) * _insulationThickness;
                        DPoint3d shapIntersectPt3 = shapePoints_run3_throat[4];
                        shapIntersectPt3.X = shapePoints_run3_throat[4].X + Math.Sin(run3Angle) * _insulationThickness;
                        shapIntersectPt3.Y = shapePoints_run3_throat[4].Y + Math.Cos(run3Angle) * _insulationThickness;
                        //tangent
                        DVector3d tangentPath = DVector3d.Zero;
                        tangentPath.X = shapIntersectPt3.X - shapIntersectPt2.X;
                        tangentPath.Y = shapIntersectPt3.Y - shapIntersectPt2.Y;
                        tangentPath.Z = shapIntersectPt3.Z - shapIntersectPt2.Z;
                        tangentPath.Normalize(ref tangentPath);

                        // The end point is pushed 2 units past the heel along the edge direction
                        // so the cutting line extends beyond the heel.
                        DPoint3d shapIntersectPt4 = DPoint3d.Zero;
                        shapIntersectPt4.X = shapIntersectPt3.X + tangentPath.X * 2;
                        shapIntersectPt4.Y = shapIntersectPt3.Y + tangentPath.Y * 2;
                        shapIntersectPt4.Z = shapIntersectPt3.Z + tangentPath.Z * 2;

                        fighPlaneElements2[1] = _app.CreateLineElement(shapIntersectPt2, shapIntersectPt4);

                        //Path intersect for fighPlaneElements2[0] and fighPlaneElements2[1]
                        if (_app.PathIntersect(ref intersectPt, fighPlaneElements2[0], fighPlaneElements2[1], 1) == 0)
                        {
                            // A straight connector is used when the previous corner comes from
                            // run2 or from a throat run1. A radius run1 with no middle leg follows
                            // its enlarged arc instead.
                            if (mainWidth2 > 0.0 || run1Type.Equals("Throat"))
                            {
                                centerElements.Add(_app.CreateLineElement(p1, intersectPt));
                            }
                            else if (run1Type.Equals("Radius"))
                            {
                                centerElements.Add(_app.CreateArcElement(p1, shapePoints_run1_radius[2], intersectPt));
                            }
                            
                            // From the crossing, the outline follows the offset outer edge to the
                            // port, goes down the port face, runs back along run3's throat side to
                            // x = 0, and closes at p2.
                            centerElements.Add(_app.CreateLineElement(intersectPt, shapIntersectPt2));
                            centerElements.Add(_app.CreateLineElement(shapIntersectPt2, shapePoints_run3_throat[2]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_throat[2], shapePoints_run3_throat[1]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_throat[1], shapePoints_run3_throat[0]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_throat[0], p2));
                        }
                    }
                    else if (run3Type.Equals("Radius"))
                    {
                        // shapIntersectPt2 is the outer arc end moved one thickness outward. The
                        // cutting curve is an arc about the run3 bend centre with radius
                        // run3Radius + width + 2 * thickness; since run3Radius was already reduced
                        // by one thickness, that is one thickness outside the solid's outer arc.
                        DPoint3d shapIntersectPt2 = shapePoints_run3_radius[6];
                        shapIntersectPt2.X = shapePoints_run3_radius[6].X + Math.Sin(run3Angle) * _insulationThickness;
                        shapIntersectPt2.Y = shapePoints_run3_radius[6].Y + Math.Cos(run3Angle) * _insulationThickness;
                        DPoint3d shapIntersectPt3 = shapePoints_run3_radius[7];
                        shapIntersectPt3.Y = shapIntersectPt3.Y + _insulationThickness;
                        //tangent
                        DMatrix3d matrix = DMatrix3d.Identity;
                        fighPlaneElements2[1] = _app.CreateArcElement(shapePoints_run3_radius[2], run3Radius + mainWidth3 + 2 * _insulationThickness,
                                                run3Radius + mainWidth3 + 2 * _insulationThickness,
                                                matrix, 30, Bentley.Geometry.Angle.DegreesToRadians(180));

                        //Path intersect                        
                        if (_app.PathIntersect(ref intersectPt, fighPlaneElements2[0], fighPlaneElements2[1], 1) == 0)
                        {
                            if (mainWidth2 > 0.0 || run1Type.Equals("Throat"))
                            {
                                centerElements.Add(_app.CreateLineElement(p1, intersectPt));
                            }
                            else if (run1Type.Equals("Radius"))
                            {
                                centerElements.Add(_app.CreateArcElement(p1, shapePoints_run1_radius[2], intersectPt));
                            }

                            shapIntersectPt2.Distance(ref intersectPt);

                            //Add curve only if it is greater than 0
                            if (shapIntersectPt2.Y < intersectPt.Y)              
                                centerElements.Add(_app.CreateArcElement(intersectPt, shapePoints_run3_radius[2], shapIntersectPt2));
                            else
                                shapIntersectPt2 = intersectPt;

                            // The outline continues one thickness outside the outer straight, down
                            // the port face, back along the inner straight and inner arc, along
                            // the inlet straight to x = 0, and up to p2.
                            DPoint3d cntinf4Pt = shapePoints_run3_radius[5];
                            cntinf4Pt.X = shapePoints_run3_radius[5].X + Math.Sin(run3Angle) * _insulationThickness;
                            cntinf4Pt.Y = shapePoints_run3_radius[5].Y + Math.Cos(run3Angle) * _insulationThickness;
                            centerElements.Add(_app.CreateLineElement(shapIntersectPt2, cntinf4Pt));
                            centerElements.Add(_app.CreateLineElement(cntinf4Pt, shapePoints_run3_radius[4]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_radius[4], shapePoints_run3_radius[3]));
                            centerElements.Add(_app.CreateArcElement(shapePoints_run3_radius[3], shapePoints_run3_radius[2], shapePoints_run3_radius[1]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_radius[1], shapePoints_run3_radius[0]));
                            centerElements.Add(_app.CreateLineElement(shapePoints_run3_radius[0], p2));
                        }
                    }

                    // The collected curves become one closed complex shape, projected once with
                    // every collected port location.
                    ElementHolder[] centerElementHolder = centerElements.ToArray();
                    shapeElement = _app.CreateComplexShapeElement(centerElementHolder);
                    DPoint3d[] locations = portLocations.ToArray();
                    gatheredElement.AddProjectedSurfaceWithFaceRemoval(shapeElement, locations, BMdGraphicsType.Surface,
                                                                   BMdComponentType.Solid, height, DPoint3d.FromXYZ(0, 0, 1));
                }

                // As in create3DProfile, the area is passed to CalculateOutsideSurfaceArea, and
                // any exception leaves an empty or partial list.
                _solidElements.Add(gatheredElement.Create());

                //Update the surface area property
                CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
                SetTypeAndSymbology(ref _solidElements, BMdGraphicsType.Surface);

            }
            catch (Exception)
            {
            }
            return _solidElements;
        }

        /// <summary>
        /// Method creates vanes
        /// </summary>
        /// <param name="width">width of profile segment</param>
        /// <param name="radius">radius if segment is curve</param>
        /// <param name="angle">angle of segment</param>
        /// <param name="xOffset">local coordinate x-offset from origin</param>
        /// <param name="throatLength2">the length of the throat in run1 or run 3</param>
        /// <param name="yOffset">local coordinate y-offset from origin</param>
        /// <param name="numberOfVanes">number of vanes in segment</param>
        /// <param name="vaneType">vane type for segment</param>
        /// <param name="vaneSizeList">list of vane sizes to add to segment</param>
        /// <returns>List of elemnent holders containing vanes and associated profiles</returns>
        private List<ElementHolder> createVanes(double width, double radius, double angle, double xOffset, double throatLength2, double yOffset, 
                                     int numberOfVanes, string vaneType, List<double> vaneSizeList)
        {
            // Vanes are placed evenly along a straight line that crosses the bend at half the bend
            // angle. A first pass checks them against limits set by vaneType and may move the
            // line's start. A second pass builds each vane from top and bottom profiles lofted
            // into surfaces.
            List<ElementHolder> vaneSurfaceElements = new List<ElementHolder>();
            List<ElementHolder> vaneProfileElements = new List<ElementHolder>();
            // No sizes means no vanes. validateProperties keeps the count equal to this list's
            // size.
            if (vaneSizeList.Count == 0)
                return vaneSurfaceElements;

            DPoint3d startPt;
            DPoint3d endPt;
            double edgeOffset = 0.1;
            // Vanes stop edgeOffset short of the top and bottom faces.
            double zOffset = height / 2 - edgeOffset;
            double tempPoint;
            double insideRadius;

            // For a radius bend, the line runs radially at half the bend angle from the inner arc
            // (radius) to the outer arc (radius + width). yOffset is the band's inner edge,
            // positive for run1 and negative for run3, which flips the Y terms. With inner edge
            // 15, radius 12, width 10, 90 degrees and xOffset 6, it runs from (14.49, 18.51) to
            // (21.56, 11.44).
            if (radius > 0)
            {
                tempPoint = insideRadius = radius * Math.Cos(angle / 2.0);
                if (yOffset > 0)
                {
                    tempPoint = yOffset + radius - insideRadius;
                }
                else if (yOffset < 0)
                {
                    tempPoint = yOffset - radius + insideRadius;
                }
                startPt = DPoint3d.FromXYZ(radius * Math.Sin(angle / 2) + xOffset, tempPoint, zOffset);

                double endRadius = radius + width;
                tempPoint = insideRadius = endRadius * Math.Cos(angle / 2.0);
                if (yOffset > 0)
                {
                    tempPoint = yOffset + radius - insideRadius;
                }
                else if (yOffset < 0)
                {
                    tempPoint = yOffset - radius + insideRadius;
                }

                endPt = DPoint3d.FromXYZ(endRadius * Math.Sin(angle / 2) + xOffset, tempPoint, zOffset);
            }
            else
            {
                // For a throat, the line runs from the inner corner where the bend starts, across
                // the width along the miter bisector. At 90 degrees with width 10 and start (6,
                // 15), the end is (16, 5).
                startPt = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                double tempX = xOffset + width * Math.Tan(angle / 2.0);
                if (yOffset > 0)
                {
                    tempPoint = yOffset - width;
                }
                else if (yOffset < 0)
                {
                    tempPoint = yOffset + width;
                }
                else
                {
                    tempPoint = yOffset;
                }
                endPt = DPoint3d.FromXYZ(tempX, tempPoint, zOffset);
            }

            // n vanes split the line into n + 1 equal gaps. A length of 14.14 with 3 vanes gives
            // gaps of 3.54, so vanes sit 3.54, 7.07 and 10.61 from the start.
            double distance = startPt.Distance(ref endPt);

            double gapInvt = distance / (numberOfVanes + 1);

            // Unit direction from start to end; every slot and vane size is measured along it.
            DVector3d vecPath = DVector3d.FromXYZ(endPt.X - startPt.X, endPt.Y - startPt.Y, endPt.Z - startPt.Z);
            vecPath.NormalizeInPlace();

            DVector3d tangentaPath = vecPath;

            // The first pass stops at the first vane found outside its limit. That vane moves
            // startPt to the previous slot and triggers a new gap from there.
            bool isOutsideLimit = false;
            for (int i = 0; i < numberOfVanes; i++)
            {
                DPoint3d innerPoint1 = new DPoint3d();
                DPoint3d outerPoint1 = new DPoint3d();
                DPoint3d profileVane = new DPoint3d();

                // For this check only, the size is capped at radius plus the vane's distance along
                // the line. The second pass reads the uncapped size again.
                double length = vaneSizeList[i];
                double maxLength = radius + (i + 1) * gapInvt;
                if (length > maxLength)
                {
                    length = maxLength;
                }

                DVector3d tempPath = tangentaPath;
                // innerPoint1 is the vane's slot on the line, outerPoint1 is the slot before it,
                // and profileVane lies one vane size back toward the start.
                innerPoint1.Init(ref startPt);
                tempPath.ScaleInPlace((i + 1) * gapInvt);
                innerPoint1.AddInPlace(ref tempPath);

                tempPath = tangentaPath;
                outerPoint1.Init(ref startPt);
                tempPath.ScaleInPlace((i) * gapInvt);
                outerPoint1.AddInPlace(ref tempPath);

                tempPath = tangentaPath;
                profileVane.Init(ref innerPoint1);
                tempPath.ScaleInPlace(-length);
                profileVane.AddInPlace(ref tempPath);

                DPoint3d profileVane2 = DPoint3d.Zero;
                DPoint3d outerPoint2 = DPoint3d.Zero;

                // profileVane is the centre of the vane arc. profileVane2 is one size away across
                // the band, away from the inner edge, and outerPoint2 is the same distance rotated
                // by the bend angle, so the arc between them turns through the bend.
                if (yOffset > 0)
                {
                    profileVane2 = DPoint3d.FromXYZ(profileVane.X, profileVane.Y - length, profileVane.Z);
                    outerPoint2 = DPoint3d.FromXYZ(length * Math.Sin(angle) + profileVane.X, -length * Math.Cos(angle) + profileVane.Y, profileVane2.Z);
                }
                else if (yOffset < 0)
                {
                    profileVane2 = DPoint3d.FromXYZ(profileVane.X, profileVane.Y + length, profileVane.Z);
                    outerPoint2 = DPoint3d.FromXYZ(length * Math.Sin(angle) + profileVane.X, length * Math.Cos(angle) + profileVane.Y, profileVane2.Z);
                }

                // SHORT_RADIUS: the vane arc is tested against a reference arc. A non-zero result
                // (no crossing) marks the vane as outside.
                if ("SHORT_RADIUS" == vaneType)
                { 
                    ElementHolder[] planeVane = new ElementHolder[2];
                    planeVane[0] = _app.CreateArcElement(profileVane2, profileVane, outerPoint2);

                    DPoint3d[] pointsVane = new DPoint3d[3];
                    pointsVane[0] = DPoint3d.FromXYZ(0, width / 2, zOffset);
                    pointsVane[1] = DPoint3d.FromXYZ(0, yOffset, zOffset);
                    pointsVane[2] = DPoint3d.FromXYZ(radius * Math.Sin(angle) + xOffset, radius * Math.Cos(angle) + yOffset, zOffset);

                    planeVane[1] = _app.CreateArcElement(pointsVane[0], pointsVane[1], pointsVane[2]);
                    DPoint3d intersectionPoint = new DPoint3d();

                    if (_app.PathIntersect(ref intersectionPoint, planeVane[0], planeVane[1], 1) != 0)
                    {
                        isOutsideLimit = true;
                    }
                }
                else if ("LONG_RADIUS" == vaneType)
                {

                    // LONG_RADIUS: the vane is outside when its start passes beyond the band's
                    // inner edge at yOffset.
                    if (yOffset > 0)
                    {
                        if (profileVane2.Y > yOffset)
                        {
                            isOutsideLimit = true;
                        }
                    }
                    else if (yOffset < 0)
                    {
                        if (profileVane2.Y < yOffset)
                        {
                            isOutsideLimit = true;
                        }
                    }
                }
                else if ("SHORT_ANGLE" == vaneType)
                {
                    // SHORT_ANGLE: the straight from the vane start to its slot is tested against
                    // a reference arc. A non-zero result marks the vane as outside.
                    ElementHolder[] planeVane1 = new ElementHolder[2];
                    planeVane1[0] = _app.CreateLineElement(profileVane2, innerPoint1);
                    DPoint3d[] pointsVane = new DPoint3d[3];
                    pointsVane[0] = DPoint3d.FromXYZ(0, width / 2, zOffset);
                    pointsVane[1] = DPoint3d.FromXYZ(0, yOffset, zOffset);
                    pointsVane[2] = DPoint3d.FromXYZ(radius * Math.Sin(angle), -radius * Math.Cos(angle) + yOffset, zOffset);

                    planeVane1[1] = _app.CreateArcElement(pointsVane[0], pointsVane[1], pointsVane[2]);

                    DPoint3d intersectionPoint = new DPoint3d();
                    if (_app.PathIntersect(ref intersectionPoint, planeVane1[0], planeVane1[1], 1) != 0)
                    {
                        isOutsideLimit = true;
                    }
                }
                else if ("LONG_ANGLE" == vaneType && radius > 0)
                {
                    // LONG_ANGLE with a radius: a line from the slot through the vane start,
                    // lengthened by width + radius, is tested against the inner arc and then the
                    // outer arc. Here a found crossing (zero result) marks the vane as outside.
                    ElementHolder[] planeVane1 = new ElementHolder[2];
                    DPoint3d innerPoint = new DPoint3d();
                    DVector3d innerPath = DVector3d.FromXYZ(profileVane2.X - innerPoint1.X, profileVane2.Y - innerPoint1.Y, profileVane2.Z - innerPoint1.Z);
                    innerPath.NormalizeInPlace();
                    innerPath.ScaleInPlace(width + radius);
                    innerPoint.Init(ref profileVane2);
                    innerPoint.AddInPlace(ref innerPath);
                    planeVane1[0] = _app.CreateLineElement(innerPoint1, innerPoint);

                    DPoint3d[] pointsVane = new DPoint3d[3];

                    double outerRadius = 0;
                    double currentRadius = 0;
                    if (yOffset > 0)
                    {
                        outerRadius = yOffset + radius;
                        currentRadius = outerRadius - radius * Math.Cos(angle);
                    }
                    else if (yOffset < 0)
                    {
                        outerRadius = yOffset - radius;
                        currentRadius = outerRadius - (-radius) * Math.Cos(angle);
                    }

                    // pointsVane holds the start, centre and end of the inner arc. The centre lies
                    // radius beyond the inner edge at x = xOffset, and the end lies at the bend
                    // angle.
                    pointsVane[0] = DPoint3d.FromXYZ(xOffset, yOffset, zOffset);
                    pointsVane[1] = DPoint3d.FromXYZ(xOffset, outerRadius, zOffset);
                    pointsVane[2] = DPoint3d.FromXYZ(xOffset + radius * Math.Sin(angle), currentRadius, zOffset);

                    planeVane1[1] = _app.CreateArcElement(pointsVane[0], pointsVane[1], pointsVane[2]);

                    DPoint3d intersectionPoint = new DPoint3d();

                    //Inner Point
                    if (_app.PathIntersect(ref intersectionPoint, planeVane1[0], planeVane1[1], 1) == 0)
                    {
                        isOutsideLimit = true;
                    }

                    //Outer Point
                    currentRadius = 0;
                    outerRadius = 0;
                    double outerRadius2 = 0;
                    if (yOffset > 0)
                    {
                        outerRadius2 = yOffset - width;
                        outerRadius = yOffset + radius;
                        currentRadius = outerRadius - (radius + width) * Math.Cos(angle);
                    }
                    else if (yOffset < 0)
                    {
                        outerRadius2 = yOffset + width;
                        outerRadius = yOffset - radius;
                        currentRadius = outerRadius - (-(radius + width)) * Math.Cos(angle);
                    }

                    // The second arc is the outer arc, radius + width from the same centre,
                    // starting at the band's far edge.
                    pointsVane[0] = DPoint3d.FromXYZ(xOffset, outerRadius2, zOffset);
                    pointsVane[1] = DPoint3d.FromXYZ(xOffset, outerRadius, zOffset);
                    pointsVane[2] = DPoint3d.FromXYZ(xOffset + (radius + width) * Math.Sin(angle), currentRadius, zOffset);

                    planeVane1[1] = _app.CreateArcElement(pointsVane[0], pointsVane[1], pointsVane[2]);


                    if (_app.PathIntersect(ref intersectionPoint, planeVane1[0], planeVane1[1], 1) == 0)
                    {
                        isOutsideLimit = true;
                    }
                }

                // The start moves to the last slot checked before this vane, and the remaining
                // line is divided into n + 1 gaps again. That squeezes all vanes into the shorter
                // span.
                if (isOutsideLimit)
                {
                    startPt = outerPoint1;
                    distance = startPt.Distance(ref endPt);

                    gapInvt = distance / (numberOfVanes + 1);
                    break;
                }
            }

            // The second pass builds vanes from the possibly moved start and the original sizes.
            // Each type adds a fixed number of profiles per vane, and the lofts index
            // vaneProfileElements by that number.
            for (int i = 0; i < numberOfVanes; i++)
            {
                DPoint3d innerPoint1 = new DPoint3d();
                DPoint3d profileVane = new DPoint3d();

                double length = vaneSizeList[i];

                DVector3d tempPath = tangentaPath;
                innerPoint1.Init(ref startPt);
                tempPath.ScaleInPlace((i + 1) * gapInvt);
                innerPoint1.AddInPlace(ref tempPath);

                tempPath = tangentaPath;
                profileVane.Init(ref innerPoint1);
                tempPath.ScaleInPlace(-length);
                profileVane.AddInPlace(ref tempPath);

                DPoint3d profileVane2 = DPoint3d.Zero;
                DPoint3d outerPoint2 = DPoint3d.Zero;

                if (yOffset > 0)
                {
                    profileVane2 = DPoint3d.FromXYZ(profileVane.X, profileVane.Y - length, profileVane.Z);
                    outerPoint2 = DPoint3d.FromXYZ(length * Math.Sin(angle) + profileVane.X, -length * Math.Cos(angle) + profileVane.Y, profileVane2.Z);
                }
                else if (yOffset < 0)
                {
                    profileVane2 = DPoint3d.FromXYZ(profileVane.X, profileVane.Y + length, profileVane.Z);
                    outerPoint2 = DPoint3d.FromXYZ(length * Math.Sin(angle) + profileVane.X, length * Math.Cos(angle) + profileVane.Y, profileVane2.Z);
                }
                
                //Create vane profiles and store the lofting surface
                if ("SHORT_RADIUS" == vaneType)
                {
                    // One arc at the top and the same arc at the bottom (z negated) are lofted
                    // into one surface. Indices i * 2 and i * 2 + 1 are this vane's two arcs.
                    vaneProfileElements.Add(_app.CreateArcElement(profileVane2, profileVane, outerPoint2));
                    profileVane2.Z = -zOffset;
                    profileVane.Z = -zOffset;
                    outerPoint2.Z = -zOffset;
                    vaneProfileElements.Add(_app.CreateArcElement(profileVane2, profileVane, outerPoint2));

                    BMGatheredElement surfaceElement = _app.CreateGatheredElement();
                    surfaceElement.isHVAC = true;
                    surfaceElement.AddLoftingSurface(vaneProfileElements[i * 2], vaneProfileElements[(i * 2) + 1],BMdGraphicsType.Surface);
                    vaneSurfaceElements.Add(surfaceElement.Create());

                    //Update the surface area property
                    CalculateOutsideSurfaceArea(surfaceElement.SurfaceArea);
                }
                else if ("LONG_RADIUS" == vaneType)
                {
                    // LONG_RADIUS adds the arc plus two straight tails: one back to the inlet face
                    // at x = 0, and one from the arc end to the port face, each as a top and
                    // bottom pair. profileCounter counts the pairs, and the vane is lofted only
                    // when all three exist.
                    int profileCounter = 0;
                    vaneProfileElements.Add(_app.CreateArcElement(profileVane2, profileVane, outerPoint2));
                    profileVane2.Z = -zOffset;
                    profileVane.Z = -zOffset;
                    outerPoint2.Z = -zOffset;
                    vaneProfileElements.Add(_app.CreateArcElement(profileVane2, profileVane, outerPoint2));
                    // Z flips back to the top face before the inlet tail is built.
                    profileVane2.Z = -profileVane2.Z;
                    profileVane.Z = -profileVane.Z;
                    outerPoint2.Z = -outerPoint2.Z;
                    profileCounter++;

                    DPoint3d pt2 = DPoint3d.FromXYZ(0, profileVane2.Y, profileVane2.Z);
                    vaneProfileElements.Add(_app.CreateLineElement(profileVane2, pt2));

                    profileVane2.Z = -profileVane2.Z;
                    pt2.Z = -pt2.Z;
                    vaneProfileElements.Add(_app.CreateLineElement(profileVane2, pt2));
                    profileCounter++;

                    DPoint3d ptIntersect = new DPoint3d();
                    DPoint3d tangentPt = new DPoint3d();
                    DPoint3d normalPath = new DPoint3d();

                    // pt1 and pt3 are the inner and outer corners of the port face, so the
                    // projection finds the foot of the perpendicular from the arc end onto that
                    // face.
                    double xDistance = xOffset + radius * Math.Sin(angle) + throatLength2 * Math.Cos(angle);
                    if (yOffset > 0)
                    {
                        tempPoint = yOffset + radius - radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);
                    }
                    else if (yOffset < 0)
                    {
                        tempPoint = yOffset - radius + radius * Math.Cos(angle) - throatLength2 * Math.Sin(angle);   
                    }
                    else
                    {
                        tempPoint = radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);
                    }

                    DPoint3d pt1 = DPoint3d.FromXYZ(xDistance, tempPoint, zOffset);
                    xDistance = pt1.X + width * Math.Sin(angle);

                    if (yOffset > 0)
                    {
                        tempPoint = pt1.Y - width * Math.Cos(angle);
                    }
                    else if (yOffset < 0)
                    {
                        tempPoint = pt1.Y + width * Math.Cos(angle);
                    }

                    DPoint3d pt3 = DPoint3d.FromXYZ(xDistance, tempPoint, zOffset);

                    if (_app.ProjectPerpendicular(ref tangentPt, ref ptIntersect, ref normalPath, _app.CreateLineElement(pt1, pt3), ref outerPoint2, 1) == 0)
                    {
                        vaneProfileElements.Add(_app.CreateLineElement(outerPoint2, tangentPt));
                        outerPoint2.Z = -outerPoint2.Z;
                        tangentPt.Z = -tangentPt.Z;
                        vaneProfileElements.Add(_app.CreateLineElement(outerPoint2, tangentPt));
                        profileCounter++;
                    }

                    // The i * 6 indexing holds while every earlier vane added all six profiles.
                    if (3 == profileCounter)
                    {
                        BMGatheredElement surfaceElement = _app.CreateGatheredElement();
                        surfaceElement.isHVAC = true;
                        surfaceElement.AddLoftingSurface(vaneProfileElements[i * 6], vaneProfileElements[i * 6 + 1], BMdGraphicsType.Surface);
                        surfaceElement.AddLoftingSurface(vaneProfileElements[i * 6 + 2], vaneProfileElements[i * 6 + 3], BMdGraphicsType.Surface);
                        surfaceElement.AddLoftingSurface(vaneProfileElements[i * 6 + 4], vaneProfileElements[i * 6 + 5], BMdGraphicsType.Surface);
                        
                        vaneSurfaceElements.Add(surfaceElement.Create());

                        //Update the surface area property
                        CalculateOutsideSurfaceArea(surfaceElement.SurfaceArea);
                    }
                }
                else if ("SHORT_ANGLE" == vaneType)
                {
                    // SHORT_ANGLE: two straights meet at the slot, one from the vane start and one
                    // from the rotated end. Each is lofted between top and bottom copies, so every
                    // vane adds four profiles.
                    vaneProfileElements.Add(_app.CreateLineElement(profileVane2, innerPoint1));
                    vaneProfileElements.Add(_app.CreateLineElement(outerPoint2, innerPoint1));
                    profileVane2.Z = -zOffset;
                    innerPoint1.Z = -zOffset;
                    outerPoint2.Z = -zOffset;
                    vaneProfileElements.Add(_app.CreateLineElement(profileVane2, innerPoint1));
                    vaneProfileElements.Add(_app.CreateLineElement(outerPoint2, innerPoint1));
                    BMGatheredElement surfaceElement = _app.CreateGatheredElement();
                    surfaceElement.isHVAC = true;
                    surfaceElement.AddLoftingSurface(vaneProfileElements[i * 4], vaneProfileElements[i * 4 + 2], BMdGraphicsType.Surface);
                    surfaceElement.AddLoftingSurface(vaneProfileElements[i * 4 + 1], vaneProfileElements[i * 4 + 3], BMdGraphicsType.Surface);
                    vaneSurfaceElements.Add(surfaceElement.Create());

                    //Update the surface area property
                    CalculateOutsideSurfaceArea(surfaceElement.SurfaceArea);
                }
                else if ("LONG_ANGLE" == vaneType)
                {
                    int profileCounter = 0;

                    // LONG_ANGLE in a throat: perpendiculars from the slot to the inlet face at x
                    // = 0 and to the port face form the vane's two straight legs.
                    if (radius == 0.0)
                    {
                        // pt2 to pt3 spans the inlet face across the band width.
                        DPoint3d pt2 = DPoint3d.FromXYZ(0, yOffset, zOffset);

                        if (yOffset > 0)
                        {
                            tempPoint = pt2.Y - width;
                        }
                        else if (yOffset < 0)
                        {
                            tempPoint = pt2.Y + width;
                        }

                        DPoint3d pt3 = DPoint3d.FromXYZ(0, tempPoint, zOffset);
                        // With radius 0, pt4 is the inner corner at the end of the throat
                        // straight. pt4 to pt5 spans the port face.
                        double xDistance = xOffset + radius * Math.Sin(angle) + throatLength2 * Math.Cos(angle);
                        if (yOffset > 0)
                        {
                            tempPoint = yOffset + radius - radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);
                        }
                        else if (yOffset < 0)
                        {
                            tempPoint = yOffset - radius + radius * Math.Cos(angle) - throatLength2 * Math.Sin(angle);
                        }
                        else
                        {
                            tempPoint = radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);
                        }

                        DPoint3d pt4 = DPoint3d.FromXYZ(xDistance, tempPoint, zOffset);
                        xDistance = pt4.X + width * Math.Sin(angle);

                        if (yOffset > 0)
                        {
                            tempPoint = pt4.Y - width * Math.Cos(angle);
                        }
                        else if (yOffset < 0)
                        {
                            tempPoint = pt4.Y + width * Math.Cos(angle);
                        }
                        DPoint3d pt5 = DPoint3d.FromXYZ(xDistance, tempPoint, zOffset);
                        DPoint3d ptIntersect = new DPoint3d();
                        DPoint3d tangentPt = new DPoint3d();
                        DPoint3d normalPath = new DPoint3d();

                        if (_app.ProjectPerpendicular(ref tangentPt, ref ptIntersect, ref normalPath, _app.CreateLineElement(pt2, pt3), ref innerPoint1, 1) == 0)
                        {
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, tangentPt));
                            innerPoint1.Z = -innerPoint1.Z;
                            tangentPt.Z = -tangentPt.Z;
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, tangentPt));
                            profileCounter++;
                        }

                        // Restores the top Z before the second projection.
                        innerPoint1.Z = -innerPoint1.Z;

                        if (_app.ProjectPerpendicular(ref tangentPt, ref ptIntersect, ref normalPath, _app.CreateLineElement(pt4, pt5), ref innerPoint1, 1) == 0)
                        {
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, tangentPt));
                            innerPoint1.Z = -innerPoint1.Z;
                            tangentPt.Z = -tangentPt.Z;
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, tangentPt));
                            profileCounter++;
                        }
                    }
                    else
                    {
                        // With a radius, the slot is joined to the inlet face along the line
                        // through the vane start, and to the port face along the line through the
                        // rotated end. Both lines are lengthened by width + radius so they reach
                        // the faces.
                        ElementHolder[] planeVane1 = new ElementHolder[2];
                        DPoint3d ptint1 = new DPoint3d();
                        DPoint3d newPt = new DPoint3d();
                        DVector3d innerPath = DVector3d.FromXYZ(profileVane2.X - innerPoint1.X, profileVane2.Y - innerPoint1.Y, profileVane2.Z - innerPoint1.Z);
                        innerPath.NormalizeInPlace();
                        innerPath.ScaleInPlace(width + radius);
                        ptint1.Init(ref profileVane2);
                        ptint1.AddInPlace(ref innerPath);
                        planeVane1[0] = _app.CreateLineElement(innerPoint1, ptint1);

                        if (yOffset > 0)
                        {
                            tempPoint = yOffset;
                        }
                        else if (yOffset < 0)
                        {
                            tempPoint = yOffset;
                        }

                        // radiusPtPivot to radiusPt2 spans the inlet face at x = 0.
                        DPoint3d radiusPtPivot = DPoint3d.FromXYZ(0, tempPoint, zOffset);
                        if (yOffset > 0)
                        {
                            tempPoint = yOffset - width;
                        }
                        else if (yOffset < 0)
                        {
                            tempPoint = yOffset + width;
                        }

                        DPoint3d radiusPt2 = DPoint3d.FromXYZ(0, tempPoint, zOffset);
                        planeVane1[1] = _app.CreateLineElement(radiusPtPivot, radiusPt2);

                        DPoint3d intersectionPt = new DPoint3d();
                        //INNER POINT
                        if (_app.PathIntersect(ref intersectionPt, planeVane1[0], planeVane1[1], 1) == 0)
                        {
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, intersectionPt));
                            profileVane2.Z = -profileVane2.Z;
                            intersectionPt.Z = -intersectionPt.Z;
                            innerPoint1.Z = -innerPoint1.Z;
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, intersectionPt));
                            innerPoint1.Z = -innerPoint1.Z;
                            profileCounter++;
                        }

                        //OUTER POINT
                        DPoint3d innerPoint3 = new DPoint3d();
                        innerPath = DVector3d.FromXYZ(outerPoint2.X - innerPoint1.X, outerPoint2.Y - innerPoint1.Y, outerPoint2.Z - innerPoint1.Z);
                        innerPath.NormalizeInPlace();
                        innerPath.ScaleInPlace(width + radius);
                        innerPoint3.Init(ref outerPoint2);
                        innerPoint3.AddInPlace(ref innerPath);
                        planeVane1[0] = _app.CreateLineElement(innerPoint1, innerPoint3);
                        // tempPt2 and newStartingPoint are the inner and outer port-face corners,
                        // found as in LONG_RADIUS.
                        double xDistance = xOffset + radius * Math.Sin(angle) + throatLength2 * Math.Cos(angle);
                        double tempYOffset;
                        if (yOffset > 0)
                          tempYOffset = yOffset + radius - radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);
                        else if (yOffset < 0)
                          tempYOffset = yOffset - radius + radius * Math.Cos(angle) - throatLength2 * Math.Sin(angle);
                        else
                          tempYOffset = radius * Math.Cos(angle) + throatLength2 * Math.Sin(angle);

                        DPoint3d tempPt2 = DPoint3d.FromXYZ(xDistance, tempYOffset, zOffset);
                        xDistance = tempPt2.X + width * Math.Sin(angle);
                        if (yOffset > 0)
                            tempPoint = tempPt2.Y - width * Math.Cos(angle);
                        else if (yOffset < 0)
                            tempPoint = tempPt2.Y + width * Math.Cos(angle);

                        DPoint3d newStartingPoint = DPoint3d.FromXYZ(xDistance, tempPoint, zOffset);
                        planeVane1[1] = _app.CreateLineElement(tempPt2, newStartingPoint);

                        if (_app.PathIntersect(ref newPt, planeVane1[0], planeVane1[1], 1) == 0)
                        {
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, newPt));
                            outerPoint2.Z = -outerPoint2.Z;
                            newPt.Z = -newPt.Z;
                            innerPoint1.Z = -innerPoint1.Z;
                            vaneProfileElements.Add(_app.CreateLineElement(innerPoint1, newPt));
                            profileCounter++;
                        }
                    }

                    // Only vanes with both legs found are lofted. The i * 4 indices assume four
                    // profiles from every earlier vane.
                    if (2 == profileCounter)
                    {
                        BMGatheredElement surfaceElement = _app.CreateGatheredElement();
                        surfaceElement.isHVAC = true;
                        surfaceElement.AddLoftingSurface(vaneProfileElements[i * 4], vaneProfileElements[i * 4 + 1], BMdGraphicsType.Surface);
                        surfaceElement.AddLoftingSurface(vaneProfileElements[i * 4 + 2], vaneProfileElements[i * 4 + 3], BMdGraphicsType.Surface);
                        vaneSurfaceElements.Add(surfaceElement.Create());

                        //Update the surface area property
                        CalculateOutsideSurfaceArea(surfaceElement.SurfaceArea);
                    }
                }
            }
            // All vane surfaces get surface symbology; each one's area was passed on as it was
            // built.
            SetTypeAndSymbology(ref vaneSurfaceElements, BMdGraphicsType.Surface);

            return vaneSurfaceElements;
        }

        /// <summary>
        /// Creates the elements of the fitting
        /// </summary>
        /// <returns>returns a list of element holders</returns>
        private List<BM.ElementHolder> createCenterLine()
        {
            // Control lines run along each leg's mid-width from x = 0 to its port. They use the
            // port locations placed by Setup, so Setup must run first.
            List<BM.ElementHolder> elementList = new List<BM.ElementHolder>();
            DPoint3d startPoint;
            startPoint = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 / 2, 0);
            if (mainWidth2 > 0.0)
            {
                elementList.Add(_app.CreateLineElement(startPoint, run2Port.Location));
            }

            startPoint = DPoint3d.FromXYZ(0, distanceToLocalOrigin + mainWidth1/2, 0);
            if (run1Type.Equals("Straight"))
            {
                elementList.Add(_app.CreateLineElement(startPoint, run1Port.Location));
            }
            else if (run1Type.Equals("Throat"))
            {
                // For a throat, two lines are intersected to find the centreline corner. One runs
                // from the inlet centre for twice the first straight, and the other from the port
                // back along the bend for twice the second straight. With lengths 6 both lines are
                // 12 long.
                DPoint3d newAddedPt = startPoint;
                newAddedPt.X = newAddedPt.X + 2 * run1ThroatLength1;
                DPoint3d intersectionPt = new DPoint3d();

                ElementHolder[] fighPlaneElements2 = new ElementHolder[2];
                //FIRST LIMB
                fighPlaneElements2[0] = _app.CreateLineElement(startPoint, newAddedPt);

                //SECOND LIMB
                DPoint3d run1Pt2 = run1Port.Location;
                newAddedPt = DPoint3d.FromXYZ(run1Pt2.X - Math.Cos(run1Angle) * (2.0 * run1ThroatLength2),
                                              run1Port.Location.Y - Math.Sin(run1Angle) * (2.0 * run1ThroatLength2), 0);
                fighPlaneElements2[1] = _app.CreateLineElement(run1Port.Location, newAddedPt);

                // If the two lines do not meet, run1 gets no centreline.
                if (_app.PathIntersect(ref intersectionPt, fighPlaneElements2[0], fighPlaneElements2[1], 1) == 0)
                {
                    newAddedPt = intersectionPt;
                    
                    elementList.Add(_app.CreateLineElement(startPoint, newAddedPt));
                    elementList.Add(_app.CreateLineElement(newAddedPt, run1Port.Location));
                }
            }
            else if (run1Type.Equals("Radius"))
            {
                // For a radius, the centreline bends about the same centre as the profile, on
                // radius + width/2. It runs straight to x = run1ThroatLength1, follows the arc to
                // the bend angle, then goes straight to the port.
                DPoint3d startArc = startPoint;
                startArc.X = run1ThroatLength1;
                elementList.Add(_app.CreateLineElement(startPoint, startArc));
                DPoint3d pt2 = DPoint3d.FromXYZ(run1ThroatLength1, startPoint.Y + mainWidth1 / 2 + run1Radius, 0);
                DPoint3d pt3 = DPoint3d.FromXYZ(pt2.X + Math.Sin(run1Angle) * run1Radius + Math.Sin(run1Angle) * mainWidth1 / 2, 
                                                pt2.Y - Math.Cos(run1Angle) * run1Radius - Math.Cos(run1Angle) * mainWidth1 / 2, 0);
                elementList.Add(_app.CreateArcElement(startArc, pt2, pt3));
                elementList.Add(_app.CreateLineElement(pt3, run1Port.Location));
            }

            startPoint = DPoint3d.FromXYZ(0, distanceToLocalOrigin - mainWidth2 - mainWidth3 /2.0, 0);

            if (run3Type.Equals("Straight"))
            {
                elementList.Add(_app.CreateLineElement(startPoint, run3Port.Location));
            }
            else if (run3Type.Equals("Throat"))
            {

                // This mirrors run1's construction, except the second line climbs back in +Y from
                // the port.
                DPoint3d newAddedPt = startPoint;
                newAddedPt.X = newAddedPt.X + 2 * run3ThroatLength1;
                DPoint3d intersectionPt = new DPoint3d();

                ElementHolder[] fighPlaneElements2 = new ElementHolder[2];
                //FIRST LIMB
                fighPlaneElements2[0] = _app.CreateLineElement(startPoint, newAddedPt);

                //SECOND LIMB
                DPoint3d run2Pt2 = run3Port.Location;
                newAddedPt = DPoint3d.FromXYZ(run2Pt2.X - Math.Cos(run3Angle) * (2.0 * run3ThroatLength2),
                                              run3Port.Location.Y + Math.Sin(run3Angle) * (2.0 * run3ThroatLength2), 0);
                fighPlaneElements2[1] = _app.CreateLineElement(run3Port.Location, newAddedPt);

                if (_app.PathIntersect(ref intersectionPt, fighPlaneElements2[0], fighPlaneElements2[1], 1) == 0)
                {
                    newAddedPt = intersectionPt;
                    elementList.Add(_app.CreateLineElement(startPoint, newAddedPt));
                    elementList.Add(_app.CreateLineElement(newAddedPt, run3Port.Location));
                }
            }
            else if (run3Type.Equals("Radius"))
            {
                // The run3 bend centre lies below the band, radius + width/2 from the mid-width
                // line.
                DPoint3d startArc = startPoint;
                startArc.X = run3ThroatLength1;
                elementList.Add(_app.CreateLineElement(startPoint, startArc));
                DPoint3d pt2 = DPoint3d.FromXYZ(run3ThroatLength1, startPoint.Y - mainWidth3 / 2 - run3Radius , 0);
                DPoint3d pt3 = DPoint3d.FromXYZ(pt2.X + Math.Sin(run3Angle) * run3Radius + Math.Sin(run3Angle) * mainWidth3 / 2,
                                                pt2.Y + Math.Cos(run3Angle) * run3Radius + Math.Cos(run3Angle) * mainWidth3 / 2, 0);
                elementList.Add(_app.CreateArcElement(startArc, pt2, pt3));
                elementList.Add(_app.CreateLineElement(pt3, run3Port.Location));
            }
            // All centrelines get control-line symbology.
            if (elementList != null)
                SetTypeAndSymbology(ref elementList, BMdGraphicsType.ControlLine);
            return elementList;
        }
        
        #endregion

        #region Public Members
        /// <summary>
        /// Method creates solids of components
        /// </summary>
        /// <returns>returns a list of element holders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            //reset the value to 0 for calculating new surface area and volume.
            surfaceArea = 0;
            // Each call rebuilds from scratch. surfaceArea is reset before the builders below pass
            // their areas to CalculateOutsideSurfaceArea.
            _elements = new List<ElementHolder>();
            try
            {
                // Setup must come first. It reloads the properties, restores the fields the last
                // insulation build changed, and places the ports that every builder reads.
                Setup();
                List<ElementHolder> mainElements = create3DProfile();
                if (mainElements != null)
                    _elements.AddRange(mainElements);

                // Vanes are made only for bent runs; a Straight nested type means both runs are
                // straight.
                if (!nestedType.Equals("Straight"))
                {
                    List<ElementHolder> vaneElements = null;
                    if (!run1Type.Equals("Straight"))
                    {
                        // Run1's inner edge is at W/2 (distanceToLocalOrigin + w1). This positive
                        // yOffset tells createVanes the bend turns toward +Y.
                        vaneElements = createVanes(mainWidth1, run1Radius, run1Angle, run1ThroatLength1, run1ThroatLength2, mainWidth1 + distanceToLocalOrigin,
                                                   run1NumberOfVanes, run1VaneType, run1VaneSizeList);
                        if (vaneElements != null)
                            _elements.AddRange(vaneElements);

                        //clear the list for re-usage
                        vaneElements.Clear();
                    }
                    if (!run3Type.Equals("Straight"))
                    {
                        // Run3's inner edge is at -W/2; the negative yOffset makes createVanes
                        // mirror every Y term.
                        vaneElements = createVanes(mainWidth3, run3Radius, run3Angle, run3ThroatLength1, run3ThroatLength2, distanceToLocalOrigin - mainWidth2 - mainWidth3,
                                                   run3NumberOfVanes, run3VaneType, run3VaneSizeList);
                        if (vaneElements != null)
                            _elements.AddRange(vaneElements);
                    }
                }

                // End preparations come from the base class and are added after the body and
                // vanes.
                _elements.AddRange(this.CreateHvacEndPreps());

                if (_addcenterline)
                {
                    _elements.AddRange(createCenterLine());
                }
                // Insulation is built last because it changes height and the run radii that the
                // builders above read.
                if (_insulationThickness != 0.0)
                {
                    _elements.AddRange(this.CreateInsulation());
                }

            }
            catch (Exception)
            {
            }
            // A failure anywhere above is swallowed, and the elements built so far are returned.
            return _elements;
        }  
        
        public override void Setup()
        {
            base.Setup();
            // setFittingDefaults supplies the repaired widths, the shape types, the radian angles
            // and distanceToLocalOrigin that every port placement below depends on.
            setFittingDefaults();

            // These indices follow the constructor's add order, not the port IDs.
            mainPort = _ports[0] as RectangularGasPort;
            run1Port = _ports[2] as RectangularGasPort;
            run2Port = _ports[1] as RectangularGasPort;
            run3Port = _ports[3] as RectangularGasPort;
           
            DVector3d D3Orientation = DVector3d.FromXYZ(0, 0, 1);           
            //Main Port
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = D3Orientation;
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0); //left to right is the "forward" direction -- port points left
            mainPort.Width = mainwidth;
            mainPort.Height = height;

            distanceToLocalOrigin = mainwidth / 2.0 - mainWidth1;

            //Run1 Port
            run1Port.Orientation = D3Orientation;
            run1Port.Width = mainWidth1;
            run1Port.Height = height;

            if (run1Type.Equals("Straight"))
            {
                // A straight run1 port sits at the end of its box on the band's mid-width, facing
                // +X.
                run1Port.Location = DPoint3d.FromXYZ(run1ConnectionLength, mainWidth1 / 2.0 + distanceToLocalOrigin, 0);
                run1Port.Direction = DVector3d.FromXYZ(1, 0, 0);
            }
            else if (run1Type.Equals("Throat"))
            {
                // Throat and radius ports use the same port-face midpoints as create3DProfile and
                // face along the bend direction (cos, sin).
                double x = run1ThroatLength1 + Math.Cos(run1Angle) * run1ThroatLength2 + Math.Sin(run1Angle) * (mainWidth1 / 2.0);
                double y = mainWidth1 + Math.Sin(run1Angle) * run1ThroatLength2 - Math.Cos(run1Angle) * (mainWidth1 / 2.0);
                run1Port.Location = DPoint3d.FromXYZ(x, distanceToLocalOrigin + y, 0);
                run1Port.Direction = DVector3d.FromXYZ(Math.Cos(run1Angle), Math.Sin(run1Angle), 0);
            }
            else if (run1Type.Equals("Radius"))
            {
                double x = run1ThroatLength1 + Math.Sin(run1Angle) * run1Radius + Math.Cos(run1Angle) * run1ThroatLength2 + Math.Sin(run1Angle) * (mainWidth1 / 2.0);
                double y = mainWidth1 + run1Radius - Math.Cos(run1Angle) * run1Radius + Math.Sin(run1Angle) * run1ThroatLength2 - Math.Cos(run1Angle) * (mainWidth1 / 2.0);
                run1Port.Location = DPoint3d.FromXYZ(x, distanceToLocalOrigin + y, 0);
                run1Port.Direction = DVector3d.FromXYZ(Math.Cos(run1Angle), Math.Sin(run1Angle), 0);
            }

            //Run3 Port
            run3Port.Orientation = D3Orientation;
            run3Port.Width = mainWidth3;
            run3Port.Height = height;

            if (run3Type.Equals("Straight"))
            {
                // A straight run3 port sits on the mid-width of the lowest band at
                // run3ConnectionLength.
                run3Port.Location = DPoint3d.FromXYZ(run3ConnectionLength, distanceToLocalOrigin - mainWidth2 - mainWidth3 / 2, 0);
                run3Port.Direction = DVector3d.FromXYZ(1, 0, 0);
            }
            else if (run3Type.Equals("Throat"))
            {
                double x = run3ThroatLength1 + Math.Cos(run3Angle) * run3ThroatLength2 + Math.Sin(run3Angle) * (mainWidth3 / 2.0);
                // Here y is measured up from run3's lower band edge. For width 10, lengths 6 and
                // 45 degrees it is -4.24 + 3.54 = -0.71, so the port lies just below that edge.
                double y = -(Math.Sin(run3Angle) * run3ThroatLength2) + Math.Cos(run3Angle) * (mainWidth3 / 2.0);
                run3Port.Location = DPoint3d.FromXYZ(x, distanceToLocalOrigin - mainWidth2 - mainWidth3 + y, 0);
                // Run3 ports face (cos, -sin), turning toward -Y.
                run3Port.Direction = DVector3d.FromXYZ(Math.Cos(run3Angle), -Math.Sin(run3Angle), 0);
            }
            else if (run3Type.Equals("Radius"))
            {
                double x = run3ThroatLength1 + Math.Sin(run3Angle) * run3Radius + Math.Cos(run3Angle) * run3ThroatLength2 + Math.Sin(run3Angle) * (mainWidth3 / 2.0);
                double y = run3Radius - Math.Cos(run3Angle) * run3Radius + Math.Sin(run3Angle) * run3ThroatLength2 - Math.Cos(run3Angle) * (mainWidth3 / 2.0);
                run3Port.Location = DPoint3d.FromXYZ(x, distanceToLocalOrigin - mainWidth2 - mainWidth3 - y, 0);
                run3Port.Direction = DVector3d.FromXYZ(Math.Cos(run3Angle), -Math.Sin(run3Angle), 0);
            }

            //Run2 Port
            if (mainWidth2 > 0.0)
            {
                // Without a middle leg, run2Port keeps its previous values and gets no placement
                // point below.
                run2Port.Location = DPoint3d.FromXYZ(run2ConnectionLength, distanceToLocalOrigin - mainWidth2 / 2, 0);
                run2Port.Orientation = D3Orientation;
                run2Port.Direction = DVector3d.FromXYZ(1, 0, 0);
                run2Port.Width = mainWidth2;
                run2Port.Height = height;
            }

            // Every port gets a placement point except RUN2_PORT when the middle leg has no width.
            foreach (RectangularGasPort port in _ports)
            {
                if (port.Name.Equals("RUN2_PORT") && mainWidth2 == 0.0)
                    continue;

                PlacementPoint pt = new PlacementPoint(port);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }
        }

        /// <summary>
        /// method creates insulation elements for components
        /// </summary>
        /// <returns>list of element holders containing insulation</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elementList = new List<ElementHolder>();
            // create3DInsulationProfile changes height and the run radii in place, so this relies
            // on a fresh Setup before it. Its elements are then re-tagged as insulation, replacing
            // the surface type it set.
            elementList.AddRange(create3DInsulationProfile());
            if (elementList != null)
                SetTypeAndSymbology(ref elementList, BMdGraphicsType.Insulation);
            return elementList;
        }       
        #endregion
    }
}
