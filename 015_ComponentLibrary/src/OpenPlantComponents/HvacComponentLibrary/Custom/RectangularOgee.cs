/*
 * Builds the 3D casing and insulation for a two-port rectangular duct offset fitting (ogee), where
 * the two end faces may differ in height and be shifted vertically. Setup loads and clamps the
 * parameters through setFittingDefaults, then places the main port at the origin facing -X and the
 * run port at x = m_length facing +X. calculateOgee sorts the shape into plain transition (0),
 * mitred (1) or radiused (2) and fills shared fields for the mitre lengths and bend angles; it may
 * also lengthen m_length. Create3DElements and CreateInsulation trace a side profile from those
 * fields and project it across the width, so each of them calls calculateOgee before reading the
 * fields.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Builds on HvacComponent members that are used here but not declared: _ports,
    /// _placementPoints, _app, _bmECObject, _insulationThickness, _addcenterline and surfaceArea.
    /// </summary>
    public class RectangularOgee : HvacComponent
    {

        /// PORT 1 : MAIN
        /// PORT 2 : RUN

        #region Fields

        bool m_initialized = false;

        /// <summary>
        /// Main face size; these initialisers are replaced by the object's MAIN_WIDTH and
        /// MAIN_HEIGHT values whenever setFittingDefaults runs.
        /// </summary>
        double m_main_Width = 12;
        double m_main_Height = 12;
        /// <summary>
        /// Run face size; setFittingDefaults always makes the run width equal to the main width, so
        /// only the heights can differ.
        /// </summary>
        double m_run_Width = 12;
        double m_run_Height = 12;
        /// <summary>
        /// Distance along X between the two faces; calculateOgee may raise it to the minimum that
        /// the radiused bends need.
        /// </summary>
        double m_length = 10;
        /// <summary>
        /// Vertical shift of the run face's top edge relative to the main face's top edge: the run
        /// top sits at z = m_main_Height/2 + m_rise and the run bottom sits m_run_Height below
        /// that.
        /// </summary>
        double m_rise = 0;
        /// <summary>
        /// Bend radii: _11 and _21 belong to the bottom edge (main end, then run end), _12 and _22
        /// to the top edge (main end, then run end), matching the mitre length fields of the same
        /// suffix.
        /// </summary>
        double m_radius_11 = 2;
        double m_radius_12 = 2;
        double m_radius_21 = 2;
        double m_radius_22 = 2;
        /// <summary>
        /// Bend angles in radians of the bottom and top profile edges; calculateOgee resets both to
        /// 0 and only the radiused path sets them.
        /// </summary>
        double m_b_Angle;
        double m_t_Angle;

        /// <summary>
        /// Shape class chosen by calculateOgee: 0 plain transition, 1 mitre, 2 radial; it selects
        /// the branch in Create3DElements and CreateInsulation.
        /// </summary>
        int    m_frontType = 0;
        /// <summary>
        /// Straight lengths along X at each end of an edge before the edge bends: bottom at main
        /// end (_11), top at main end (_12), bottom at run end (_21), top at run end (_22).
        /// calculateOgee zeroes all four before filling them.
        /// </summary>
        double m_mitreL_11;
        double m_mitreL_12;
        double m_mitreL_21;
        double m_mitreL_22;

        /// <summary>
        /// Typed handles to _ports[0] and _ports[1]; Setup re-reads them from the list on each
        /// call.
        /// </summary>
        RectangularGasPort mainPort = null;
        RectangularGasPort runPort = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Registers the main port (ID 1) and then the run port (ID 2), in that order; Setup and
        /// CreateCenterLine rely on index 0 being main and index 1 being run.
        /// </summary>
        public RectangularOgee()
        {
            this._discipline = (ushort)BMdDiscipline.HVAC;
            this.mainPort = new RectangularGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";
            this.runPort = new RectangularGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";
            this._ports.Add(mainPort);
            this._ports.Add(runPort);
        }
        #endregion

        #region Override Methods

        public override void Setup()
        {
            // m_initialized is set here but not read anywhere in this class.
            if (!m_initialized) { m_initialized = true; }
            base.Setup();
            // Must run before the ports are sized, because it reloads every dimension from the
            // object and may lengthen m_length, which sets the run port's X position below.
            setFittingDefaults();
            // The as cast yields null for a port of another type, which is why the blocks below
            // check for null before touching the port.
            mainPort = this._ports[0] as RectangularGasPort;
            if (this._ports.Count > 1)
            {
                runPort = this._ports[1] as RectangularGasPort;
            }
            
            DVector3d ZAxis = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                ZAxis = DVector3d.FromXYZ(0, 0, 1);
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = ZAxis;
                // The main face looks back along -X while the run face looks along +X, so the two
                // ports face away from each other along the fitting's axis.
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = m_main_Width;
                mainPort.Height = m_main_Height;
            }
            // Centre height of the run face: its top at m_main_Height/2 + m_rise minus half its
            // height. Example: main 12, run 8, rise -2 gives 6 - 2 - 4 = 0, so both centres sit on
            // the axis.
            double run_Height = m_main_Height * 0.5 + m_rise - m_run_Height * 0.5;
            DPoint3d OriginB = DPoint3d.FromXYZ(m_length, 0, run_Height);
            DVector3d DirectionB = DVector3d.FromXYZ(1, 0, 0);
            if (runPort != null)
            {
                runPort.Location = OriginB;
                // The run port shares the +Z orientation set for the main port.
                runPort.Orientation = ZAxis;
                runPort.Direction = DirectionB;
                runPort.Width = m_run_Width;
                runPort.Height = m_run_Height;
            }

            PlacementPoint pp;
            // Adds one placement point flagged as a port for each port in the list; the foreach
            // cast throws if any entry is not a RectangularGasPort.
            foreach (RectangularGasPort port in this._ports)
            {
                pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /** When insulation is required, CreateInsulation method must be overriden like this, else the method in HvacComponent will be called
         *  and the 3D solid corresponding to the insulation will not be added
         **/
        public override List<ElementHolder> CreateInsulation()
        {
            // Each insulation shape is the casing shape grown outward by _insulationThickness on
            // every side.
            List<ElementHolder> elements = new List<ElementHolder>();
            BMGatheredElement Gelement = _app.CreateGatheredElement();
            double z;
            // Refreshes m_frontType, the mitre lengths and the angles from the current fields
            // before any of them is read.
            calculateOgee();
            // Plain transition: one surface joins two end rectangles, each widened and deepened by
            // twice the thickness, over m_length.
            if (m_frontType == 0)
            {
                //rectangular reducer and offset
                BMechEndData end = new BMechEndData();
                end.Width = m_main_Width + (2D * _insulationThickness);
                end.Depth = m_main_Height + (2d * _insulationThickness);
                end.Shape = BMdEndShape.Rectangle;
                BMechEndData end1 = new BMechEndData();
                end1.Width = m_run_Width + (2D * _insulationThickness);
                end1.Depth = m_run_Height + (2d * _insulationThickness);
                end1.Shape = BMdEndShape.Rectangle;
                // Equals the run face's centre height from Setup. Example: main 12, run 8, rise 0
                // gives (12 - 8)/2 + 0 = 2.
                z = (m_main_Height - m_run_Height) * 0.5 + m_rise;
                var origin = DPoint3d.FromXYZ(0, 0, z);
                Gelement.AddSurface(end, end1, origin, BMdGraphicsType.Insulation, BMdComponentType.Other, m_length);
            }
            else
            {
                //rectangular bottom offset and top offset
                //rectangular mitre
                double elementLength;
                // These doubles and ints act as on/off flags: line*_count includes a straight
                // piece, *_pointer includes an arc, and each is set to 1 only when that piece has
                // length.
                double line1_count = 0;
                double line2_count = 0;
                double line3_count = 0;
                double line4_count = 0;
                int bArc_pointer = 0;
                int mL2_pointer = 0;
                int tArc_pointer = 0;
                int tArc_t1_pointer = 0;

                // Profile slots: 0 main bottom, 1-3 bottom bend near main, 4-6 bottom bend near
                // run, 7 run bottom, 8 run top, 9-11 top bend near run, 12-14 top bend near main,
                // 15 main top. In each bend, the middle slot written is the arc centre.
                DPoint3d[] points = new DPoint3d[20];
                double x, y, x1, y1, dis1, dis2, dis3;
                double eps = 0.001;
                // Positive when the run face's bottom sits below the main face's bottom. Example:
                // main 12, run 8, rise -6 gives 8 - 12 + 6 = 2, and the run bottom at -8 is lower
                // than the main bottom at -6.
                double run_bm_Height = m_run_Height - m_main_Height - m_rise;
                double x_val = 0;

                // Despite its name, z_val is the Y coordinate of the profile plane, pushed out by
                // the thickness so the later projection covers the full insulated width.
                double z_val = -m_main_Width * 0.5 - _insulationThickness;
                z = m_main_Height * 0.5 + _insulationThickness;
                double RR;

                // On the mitre path calculateOgee leaves both angles at 0, so they are derived
                // here from the step each edge makes over its sloped middle length. Example: main
                // 12, run 8, rise 2, no mitre lengths, length 10 gives m_b_Angle = atan2(|2 + 12 -
                // 8|, 10) ≈ 0.54 rad.
                if (m_frontType == 1)
                {
                    //mitre; consider reducer is mitre as mL_11 = 0 and mL_21 = 0
                    RR = Math.Abs(m_rise + m_main_Height - m_run_Height);
                    elementLength = m_length - m_mitreL_11 - m_mitreL_21;
                    m_b_Angle = Math.Atan2(RR, elementLength);
                    elementLength = m_length - m_mitreL_22 - m_mitreL_12;
                    m_t_Angle = Math.Atan2(Math.Abs(m_rise), elementLength);
                }

                // Point 15 is the top of the insulated main face; negating z then gives point 0 at
                // its bottom.
                points[15] = DPoint3d.FromXYZ(x_val, z_val, z);
                z *= -1;
                points[0] = DPoint3d.FromXYZ(x_val, z_val, z);
                // L11
                if (m_mitreL_11 > eps)
                {
                    line1_count = 1;
                    if (run_bm_Height > 0)
                    {
                        x_val = m_mitreL_11 - _insulationThickness * Math.Tan(0.5 * m_b_Angle);
                    }
                    else
                    {
                        x_val = m_mitreL_11 + _insulationThickness * Math.Tan(0.5 * m_b_Angle);
                    }

                    if (x_val < 0)
                        x_val = 0.1;
                }
                points[1] = DPoint3d.FromXYZ(x_val, z_val, z);
                // dis1 is the tangent length of the bend, radius·tan(half angle); no arc is drawn
                // when it or the bottom step is within 0.001 of zero.
                dis1 = m_radius_11 * Math.Tan(0.5 * m_b_Angle);
                if (dis1 > eps && Math.Abs(run_bm_Height) > eps)
                {
                    // Arc 11;
                    if (run_bm_Height > 0)
                    {
                        // On the insulation shell the bend radius shrinks or grows by the
                        // thickness depending on which side of the bend the shell lies; a negative
                        // radius is clamped to 0.1.
                        dis2 = m_radius_11 - _insulationThickness;
                    }
                    else
                    {
                        dis2 = m_radius_11 + _insulationThickness;
                    }
                    if (dis2 < 0)
                        dis2 = 0.1;

                    dis1 = dis2 * Math.Tan(0.5 * m_b_Angle);
                    dis3 = Math.Abs(dis1 - x_val);
                    // When the arc's tangent length uses up the whole straight piece, that piece
                    // has no length, so its line is dropped.
                    if (dis3 < eps)
                    {
                        line1_count = 0;
                    }
                    bArc_pointer = 1;

                    if (run_bm_Height > 0)
                    {
                        // Point 1 is the tangent start, dis1 before the corner; point 2 is dis2
                        // perpendicular to the edge from point 1, which is the arc centre; point 3
                        // is dis1 past the corner along the sloped direction at m_b_Angle.
                        points[1] = DPoint3d.FromXYZ(x_val - dis1, z_val, z);
                        points[2] = DPoint3d.FromXYZ(x_val - dis1, z_val, z - dis2);
                        x1 = dis1 * Math.Cos(m_b_Angle);
                        y1 = dis1 * Math.Sin(m_b_Angle);
                        points[3] = DPoint3d.FromXYZ(x_val + x1, z_val, z - y1);
                    }
                    else
                    {
                        points[1] = DPoint3d.FromXYZ(x_val - dis1, z_val, z);
                        points[2] = DPoint3d.FromXYZ(x_val - dis1, z_val, z + dis2);
                        x1 = dis1 * Math.Cos(m_b_Angle);
                        y1 = dis1 * Math.Sin(m_b_Angle);
                        points[3] = DPoint3d.FromXYZ(x_val + x1, z_val, z + y1);
                    }
                }
                else
                {
                    // Without a bend, points 1-3 collapse onto the corner so the sloped line still
                    // starts at the right place.
                    points[1] = DPoint3d.FromXYZ(x_val, z_val, z);
                    points[2] = DPoint3d.FromXYZ(x_val, z_val, z);
                    points[3] = DPoint3d.FromXYZ(x_val, z_val, z);
                }

                // Bottom of the run face lowered by the thickness: m_main_Height/2 + m_rise -
                // m_run_Height - t.
                z = m_main_Height * 0.5 + m_rise - m_run_Height - _insulationThickness;
                points[7] = DPoint3d.FromXYZ(m_length, z_val, z);

                // x_val is now measured back from the run end, not forward from the main end.
                x_val = 0;
                // L12;
                if (m_mitreL_21 > eps)
                {
                    line4_count = 1;
                    if (run_bm_Height > 0)
                    {
                        // The thickness correction has the opposite sign from the main end,
                        // because at the run end the bottom edge turns the other way.
                        x_val = m_mitreL_21 + _insulationThickness * Math.Tan(0.5 * m_b_Angle);
                    }
                    else
                    {
                        x_val = m_mitreL_21 - _insulationThickness * Math.Tan(0.5 * m_b_Angle);
                    }
                    if (x_val < 0)
                        x_val = 0.1;
                }

                // The end of the bottom straight at the run end, which becomes point 5 when there
                // is no bend.
                x = m_length - x_val;
                points[5] = DPoint3d.FromXYZ(x, z_val, z);
                //Arc
                y1 = m_radius_21 * Math.Tan(0.5 * m_b_Angle);
                if (y1 > eps && Math.Abs(run_bm_Height) > eps)
                {
                    if (run_bm_Height > 0)
                    {
                        dis2 = m_radius_21 + _insulationThickness;
                    }
                    else
                    {
                        dis2 = m_radius_21 - _insulationThickness;
                    }
                    if (dis2 < 0)
                        dis2 = 0.1;

                    // The tangent length is recomputed with the thickness-adjusted radius dis2,
                    // mirroring the main-end bend.
                    y1 = dis2 * Math.Tan(0.5 * m_b_Angle);
                    dis3 = Math.Abs(y1 - x_val);
                    if (dis3 < eps)
                    {
                        line4_count = 0;
                    }
                    mL2_pointer = 1;
                    if (run_bm_Height > 0)
                    {
                        // Point 5 is the tangent point on the run-end straight, point 6 the arc
                        // centre dis2 above or below it, and point 4 the tangent point back on the
                        // sloped edge.
                        points[5] = DPoint3d.FromXYZ(m_length - x_val + y1, z_val, z);
                        points[6] = DPoint3d.FromXYZ(m_length - x_val + y1, z_val, z + dis2);
                        x1 = y1 * Math.Cos(m_b_Angle);
                        y = y1 * Math.Sin(m_b_Angle);
                        points[4] = DPoint3d.FromXYZ(m_length - x_val - x1, z_val, z + y);
                    }
                    else
                    {
                        points[5] = DPoint3d.FromXYZ(m_length - x_val + y1, z_val, z);
                        points[6] = DPoint3d.FromXYZ(m_length - x_val + y1, z_val, z - dis2);
                        x1 = y1 * Math.Cos(m_b_Angle);
                        y = y1 * Math.Sin(m_b_Angle);
                        points[4] = DPoint3d.FromXYZ(m_length - x_val - x1, z_val, z - y);
                    }
                }
                else
                {
                    points[4] = DPoint3d.FromXYZ(x, z_val, z);
                    points[5] = DPoint3d.FromXYZ(x, z_val, z);
                    points[6] = DPoint3d.FromXYZ(x, z_val, z);
                }
                // Top of the run face raised by the thickness, which is where the top edge starts
                // at the run end (point 8).
                z = m_main_Height * 0.5 + m_rise + _insulationThickness;

                points[8] = DPoint3d.FromXYZ((m_length), z_val, z);
                x_val = 0;
                if (m_mitreL_22 > eps)
                {
                    line3_count = 1;
                    // The top edge uses m_rise and m_t_Angle where the bottom edge used
                    // run_bm_Height and m_b_Angle.
                    if (m_rise > 0)
                    {
                        x_val = m_mitreL_22 + _insulationThickness * Math.Tan(0.5 * m_t_Angle);
                    }
                    else
                    {
                        x_val = m_mitreL_22 - _insulationThickness * Math.Tan(0.5 * m_t_Angle);
                    }
                    if (x_val < 0)
                        x_val = 0.1;
                }
                x = m_length - x_val;
                points[9] = DPoint3d.FromXYZ(x, z_val, z);
                y = m_radius_22 * Math.Tan(0.5 * m_t_Angle);

                // The top bend near the run end is drawn only when both its tangent length and
                // m_rise are larger than 0.001.
                if (y > eps && Math.Abs(m_rise) > eps)
                {
                    if (m_rise > 0)
                    {
                        dis2 = m_radius_22 + _insulationThickness;
                    }
                    else
                    {
                        dis2 = m_radius_22 - _insulationThickness;
                    }
                    if (dis2 < 0)
                        dis2 = 0.1;

                    y = dis2 * Math.Tan(0.5 * m_t_Angle);
                    dis3 = Math.Abs(y - x_val);
                    if (dis3 < eps)
                        line3_count = 0;

                    tArc_pointer = 1;
                    if (m_rise > 0)
                    {
                        // Point 9 is the tangent point on the run-end straight, point 10 the arc
                        // centre and point 11 the tangent point on the sloped top edge.
                        points[9] = DPoint3d.FromXYZ(m_length - x_val + y, z_val, z);
                        points[10] = DPoint3d.FromXYZ(m_length - x_val + y, z_val, z - dis2);
                        x1 = y * Math.Cos(m_t_Angle);
                        y1 = y * Math.Sin(m_t_Angle);
                        points[11] = DPoint3d.FromXYZ(m_length - x_val - x1, z_val, z - y1);
                    }
                    else
                    {
                        points[9] = DPoint3d.FromXYZ(m_length - x_val + y, z_val, z);
                        points[10] = DPoint3d.FromXYZ(m_length - x_val + y, z_val, z + dis2);
                        x1 = y * Math.Cos(m_t_Angle);
                        y1 = y * Math.Sin(m_t_Angle);
                        points[11] = DPoint3d.FromXYZ(m_length - x_val - x1, z_val, z + y1);
                    }
                }
                else
                {
                    points[9] = DPoint3d.FromXYZ(x, z_val, z);
                    points[10] = DPoint3d.FromXYZ(x, z_val, z);
                    points[11] = DPoint3d.FromXYZ(x, z_val, z);
                }

                // Point 15 is reassigned the same insulated main-top value it received before the
                // bottom edge was built.
                x_val = 0;
                z = m_main_Height * 0.5 + _insulationThickness;
                points[15] = DPoint3d.FromXYZ(x_val, z_val, z);

                x_val = 0;
                if (m_mitreL_12 > eps)
                {
                    line2_count = 1;
                    if (m_rise > 0)
                    {
                        // The main-end top straight takes the opposite thickness correction from
                        // the run-end top straight, matching the reversed turn.
                        x_val = m_mitreL_12 - _insulationThickness * Math.Tan(0.5 * m_t_Angle);
                    }
                    else
                    {
                        x_val = m_mitreL_12 + _insulationThickness * Math.Tan(0.5 * m_t_Angle);
                    }
                    if (x_val < 0)
                        x_val = 0.1;
                }
                x = x_val;
                points[13] = DPoint3d.FromXYZ(x, z_val, z);
                // The top bend at the main end uses m_radius_12, adjusted by the thickness the
                // same way as the other three bends.
                y1 = m_radius_12 * Math.Tan(0.5 * m_t_Angle);

                if (y1 > eps && Math.Abs(m_rise) > eps)
                {
                    if (m_rise > 0)
                    {
                        dis2 = m_radius_12 - _insulationThickness;
                    }
                    else
                    {
                        dis2 = m_radius_12 + _insulationThickness;
                    }
                    if (dis2 < 0)
                        dis2 = 0.1;

                    y1 = dis2 * Math.Tan(0.5 * m_t_Angle);
                    dis3 = Math.Abs(y1 - x_val);
                    if (dis3 < eps)
                        line2_count = 0;

                    tArc_t1_pointer = 1;
                    if (m_rise > 0)
                    {
                        // Point 13 is the tangent point on the main-end top straight, point 14 the
                        // arc centre and point 12 the tangent point on the sloped top edge.
                        points[13] = DPoint3d.FromXYZ(x_val - y1, z_val, z);
                        points[14] = DPoint3d.FromXYZ(x_val - y1, z_val, z + dis2);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[12] = DPoint3d.FromXYZ(x_val + x1, z_val, z + y);
                    }
                    else
                    {
                        points[13] = DPoint3d.FromXYZ(x_val - y1, z_val, z);
                        points[14] = DPoint3d.FromXYZ(x_val - y1, z_val, z - dis2);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[12] = DPoint3d.FromXYZ(x_val + x1, z_val, z - y);
                    }
                }
                else
                {
                    points[12] = DPoint3d.FromXYZ(x, z_val, z);
                    points[13] = DPoint3d.FromXYZ(x, z_val, z);
                    points[14] = DPoint3d.FromXYZ(x, z_val, z);
                }
                // Chains the pieces in slot order 0→15→0 into one closed loop. The sloped bottom
                // (3-4), the run end face (7-8), the sloped top (11-12) and the main end face
                // (15-0) are always present; the other straights and arcs appear only when
                // flagged.
                List<ElementHolder> Leelement = new List<ElementHolder>();
                if (line1_count > 0)
                {
                    Leelement.Add(_app.CreateLineElement(points[0], points[1]));
                }
                if (bArc_pointer > 0)
                {
                    Leelement.Add(_app.CreateArcElement(points[1], points[2], points[3]));
                }
                Leelement.Add(_app.CreateLineElement(points[3], points[4]));
                if (mL2_pointer > 0)
                {
                    // The arcs near the run end pass their points as 4,6,5 and 9,10,11, so every
                    // arc runs in the loop's travel direction with its centre as the middle
                    // argument.
                    Leelement.Add(_app.CreateArcElement(points[4], points[6], points[5]));
                }
                if (line4_count > 0)
                {
                    Leelement.Add(_app.CreateLineElement(points[5], points[7]));
                }
                Leelement.Add(_app.CreateLineElement(points[7], points[8]));
                if (line3_count > 0)
                {
                    Leelement.Add(_app.CreateLineElement(points[8], points[9]));
                }
                if (tArc_pointer > 0)
                {
                    Leelement.Add(_app.CreateArcElement(points[9], points[10], points[11]));
                }
                Leelement.Add(_app.CreateLineElement(points[11], points[12]));
                if (tArc_t1_pointer > 0)
                {
                    Leelement.Add(_app.CreateArcElement(points[12], points[14], points[13]));
                }
                if (line2_count > 0)
                {
                    Leelement.Add(_app.CreateLineElement(points[13], points[15]));
                }
                Leelement.Add(_app.CreateLineElement(points[15], points[0]));
                ElementHolder[] ppelement = Leelement.ToArray();


                // The segment array becomes one complex shape that serves as the profile for the
                // projection below.
                ElementHolder cp = _app.CreateComplexShapeElement(ppelement, 0);
                DPoint3d[] arrayb = new DPoint3d[2];
                // One slot per port location; the constructor registers two ports.
                int index = 0;
                foreach (RectangularGasPort port in this._ports)
                {
                    arrayb[index++] = port.Location;
                }

                // The profile sits at y = -W/2 - t, and projecting it W + 2t along +Y reaches y =
                // W/2 + t. Example: W 12, t 1 puts the profile at y = -7 with a depth of 14.
                double RRR = m_main_Width + 2 * _insulationThickness;
                Gelement.AddProjectedSurfaceWithFaceRemoval(cp, arrayb, BMdGraphicsType.Insulation, default(BMdComponentType), RRR, DPoint3d.FromXYZ(0, 1, 0));
            }
            elements.Add(Gelement.Create());
            // Tags everything in the list as insulation graphics before it is returned to
            // Create3DElements.
            SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);
            return elements;
        }

        /// <summary>
        /// Returns one line from the first port's location to the second's, tagged as centre line,
        /// or an empty list when there are fewer than two ports; since Setup puts the run port at
        /// the run centre height, the line slopes whenever the centres differ.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            if (this._ports.Count > 1)
                elements.Add(_app.CreateLineElement(this._ports[0].Location, this._ports[1].Location));
            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.CenterLine);
            return elements;
        }
        /// <summary>
        /// Rebuilds the fitting: Setup, then classification, then one casing branch chosen by
        /// m_frontType, followed by insulation when a thickness is set, HVAC end preps and an
        /// optional centre line.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Cleared so each build starts the outside area from zero before the chosen branch
            // reports its surface.
            surfaceArea = 0;
            List<ElementHolder> elements = new List<ElementHolder>();
            // Setup reloads parameters and can lengthen m_length; the ports it places are also
            // read later by the projection branches.
            Setup();
            // Runs again because setFittingDefaults may clamp m_rise after its own calculateOgee
            // call. On a length that has already grown, the helpers find nothing larger to demand,
            // so only the derived fields change.
            calculateOgee();
            // Plain transition: a single surface between the two end rectangles, the same
            // construction as the insulation version but with no thickness.
            if (m_frontType == 0)
            {
                BMechEndData end = new BMechEndData();
                BMechEndData end1 = new BMechEndData();
                end.Width = m_main_Width;
                end.Depth = m_main_Height;
                end.Shape = BMdEndShape.Rectangle;
                end1.Width = m_run_Width;
                end1.Depth = m_run_Height;
                end1.Shape = BMdEndShape.Rectangle;
                // Equals the run face's centre height from Setup.
                double offset = (m_main_Height - m_run_Height) * 0.5 + m_rise;
                var origin = DPoint3d.FromXYZ(0, 0, offset);
                var g = _app.CreateGatheredElement();
                g.isHVAC = true;
                g.AddSurface(end, end1, origin, BMdGraphicsType.Casing, BMdComponentType.Other, m_length);
                elements.Add(g.Create());
                CalculateOutsideSurfaceArea(g.SurfaceArea);
            }
            else if (m_frontType == 1)
            {
                // Mitre profile made of straight lines only. pointer counts the points written,
                // and each optional corner is added only when its mitre length exceeds 0.001.
                // Example: main 12, run 8, rise 2, length 10 gives L22 ≈ 0.87 and the loop
                // (0,6)→(0,-6)→(10,0)→(10,8)→(9.13,8)→(0,6).
                int pointer = 0;
                List<ElementHolder> elementHolder = new List<ElementHolder>();
                double eps = 0.001;
                DPoint3d[] points = new DPoint3d[15];
                double x = 0;
                double y = -m_main_Width * 0.5;
                double z = m_main_Height * 0.5;

                points[pointer] = DPoint3d.FromXYZ(x, y, z);
                pointer++;
                points[pointer] = DPoint3d.FromXYZ(x, y, -z);
                pointer++;
                if (m_mitreL_11 > eps)
                {
                    points[pointer++] = DPoint3d.FromXYZ(m_mitreL_11, y, -z);
                }
                x = m_length - m_mitreL_21;
                z = m_main_Height * 0.5 + m_rise - m_run_Height;
                // With no run-end bottom mitre this point already lies at x = m_length, so the
                // optional extra point below is skipped.
                points[pointer++] = DPoint3d.FromXYZ(x, y, z);
                if (m_mitreL_21 > eps)
                {
                    x = m_length;
                    points[pointer++] = DPoint3d.FromXYZ(x, y, z);
                }
                z = z + m_run_Height;
                points[pointer++] = DPoint3d.FromXYZ(x, y, z);
                if (m_mitreL_22 > eps)
                {
                    x = m_length - m_mitreL_22;
                    points[pointer++] = DPoint3d.FromXYZ(x, y, z);
                }
                z = m_main_Height * 0.5;
                x = m_mitreL_12;
                // This point is written without advancing pointer; if L12 is longer than 0.001, a
                // further point at x = 0 closes the loop back to point 0 instead.
                points[pointer] = DPoint3d.FromXYZ(x, y, z);
                if (m_mitreL_12 > eps)
                {
                    x = 0;
                    points[++pointer] = DPoint3d.FromXYZ(x, y, z);
                }
                // Connects points[0] through points[pointer] in order; the last point written
                // coincides with or lies next to points[0], so no separate closing segment is
                // added.
                for (int i = 0; i < pointer; i++)
                {
                    elementHolder.Add(_app.CreateLineElement(points[i], points[i + 1]));
                }

                ElementHolder[] element = elementHolder.ToArray();
                ElementHolder cp = _app.CreateComplexShapeElement(element, 0);

                var g = _app.CreateGatheredElement();
                g.isHVAC = true;
                DPoint3d[] array = new DPoint3d[2];
                int index = 0;
                foreach (RectangularGasPort port in this._ports)
                {
                    array[index++] = port.Location;
                }
                // The profile at y = -W/2 is projected by the main width along +Y, so the casing
                // spans -W/2 to W/2.
                g.AddProjectedSurfaceWithFaceRemoval(cp, array, BMdGraphicsType.Casing, default(BMdComponentType), m_main_Width, DPoint3d.FromXYZ(0, 1, 0));
                elements.Add(g.Create());
                CalculateOutsideSurfaceArea(g.SurfaceArea);
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Casing);
            }
            else if (m_frontType == 2)
            {
                //rectangular bottom offset and top offset
                //rectangular mitre
                int line1_count = 0;
                // Here the line*_count flags mark arcs and the mL*_pointer flags mark straight
                // pieces, the reverse of the naming in CreateInsulation.
                int line2_count = 0;
                int line3_count = 0;
                int line4_count = 0;
                int mL1_pointer = 0;
                int mL2_pointer = 0;
                int mL3_pointer = 0;
                int mL4_pointer = 0;

                // Uses the same 16-slot layout as the insulation profile, but with no thickness
                // offsets and the radii used directly.
                DPoint3d[] points = new DPoint3d[20];
                double x, y, x1, y1, dis1, dis3;
                double eps = 0.001;
                // Positive when the run bottom sits below the main bottom, which decides whether
                // the bottom bends curve downward or upward.
                double run_bm_Height = m_run_Height - m_main_Height - m_rise;
                double x_val = 0;
                double y_val = -m_main_Width * 0.5;
                double z_val = -m_main_Height * 0.5;
                points[15] = DPoint3d.FromXYZ(x_val, y_val, m_main_Height * 0.5);
                points[0] = DPoint3d.FromXYZ(x_val, y_val, z_val);
                // L11
                points[1] = DPoint3d.FromXYZ(m_mitreL_11, y_val, z_val);
                if (m_mitreL_11 > eps)
                {
                    mL1_pointer = 1;
                }
                // Tangent length of the bottom bend near main: radius·tan(half angle). In the
                // radial example later in this class, 2·tan(0.30) ≈ 0.62.
                dis1 = m_radius_11 * Math.Tan(0.5 * m_b_Angle);
                if (dis1 > eps && Math.Abs(run_bm_Height) > eps)
                {
                    // If the tangent length equals the mitre length, the straight before the arc
                    // has zero length and is dropped.
                    dis3 = Math.Abs(dis1 - m_mitreL_11);
                    if (dis3 < eps)
                    {
                        mL1_pointer = 0;
                    }
                    line1_count++;
                    if (run_bm_Height > 0)
                    {
                        // Point 1 is the tangent start, point 2 the arc centre one radius
                        // perpendicular to the edge, and point 3 the tangent end along the sloped
                        // edge.
                        points[1] = DPoint3d.FromXYZ(m_mitreL_11 - dis1, y_val, z_val);
                        points[2] = DPoint3d.FromXYZ(m_mitreL_11 - dis1, y_val, z_val - m_radius_11);
                        x1 = dis1 * Math.Cos(m_b_Angle);
                        y1 = dis1 * Math.Sin(m_b_Angle);
                        points[3] = DPoint3d.FromXYZ(m_mitreL_11 + x1, y_val, z_val - y1);
                    }
                    else
                    {
                        points[1] = DPoint3d.FromXYZ(m_mitreL_11 - dis1, y_val, z_val);
                        points[2] = DPoint3d.FromXYZ(m_mitreL_11 - dis1, y_val, z_val + m_radius_11);
                        x1 = dis1 * Math.Cos(m_b_Angle);
                        y1 = dis1 * Math.Sin(m_b_Angle);
                        points[3] = DPoint3d.FromXYZ(m_mitreL_11 + x1, y_val, z_val + y1);
                    }
                }
                else
                {
                    // Without a bend, all three slots sit at the end of the straight so the sloped
                    // line starts there.
                    points[1] = DPoint3d.FromXYZ(m_mitreL_11, y_val, z_val);
                    points[2] = DPoint3d.FromXYZ(m_mitreL_11, y_val, z_val);
                    points[3] = DPoint3d.FromXYZ(m_mitreL_11, y_val, z_val);
                }
                // L12;
                y1 = m_radius_21 * Math.Tan(0.5 * m_b_Angle);
                x = m_length - m_mitreL_21;
                // Height of the run face's bottom edge: m_main_Height/2 + m_rise - m_run_Height.
                z_val = m_main_Height * 0.5 + m_rise - m_run_Height;
                points[5] = DPoint3d.FromXYZ(x, y_val, z_val);
                if (m_mitreL_21 > eps)
                {
                    mL2_pointer = 1;
                }
                // Point 7 is the bottom corner of the run face, where the run end face line
                // starts.
                points[7] = DPoint3d.FromXYZ(m_length, y_val, z_val);
                if (y1 > eps && Math.Abs(run_bm_Height) > eps)
                {
                    dis3 = Math.Abs(y1 - m_mitreL_21);
                    if (dis3 < eps)
                    {
                        mL2_pointer = 0;
                    }
                    line2_count++;
                    if (run_bm_Height > 0)
                    {
                        // The run-end bottom bend mirrors the main-end one: point 5 lies on the
                        // straight, point 6 is the centre and point 4 lies on the sloped edge.
                        points[5] = DPoint3d.FromXYZ(m_length - m_mitreL_21 + y1, y_val, z_val);
                        points[6] = DPoint3d.FromXYZ(m_length - m_mitreL_21 + y1, y_val, z_val + m_radius_21);
                        x1 = y1 * Math.Cos(m_b_Angle);
                        y = y1 * Math.Sin(m_b_Angle);
                        points[4] = DPoint3d.FromXYZ(m_length - m_mitreL_21 - x1, y_val, z_val + y);
                    }
                    else
                    {
                        points[5] = DPoint3d.FromXYZ(m_length - m_mitreL_21 + y1, y_val, z_val);
                        points[6] = DPoint3d.FromXYZ(m_length - m_mitreL_21 + y1, y_val, z_val - m_radius_21);
                        x1 = y1 * Math.Cos(m_b_Angle);
                        y = y1 * Math.Sin(m_b_Angle);
                        points[4] = DPoint3d.FromXYZ(m_length - m_mitreL_21 - x1, y_val, z_val - y);
                    }
                }
                else
                {
                    points[4] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[5] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[6] = DPoint3d.FromXYZ(x, y_val, z_val);
                }

                y1 = m_radius_22 * Math.Tan(0.5 * m_t_Angle);
                // Height of the run face's top edge; the top edge's two bends use m_t_Angle and
                // switch direction on the sign of m_rise.
                z_val = m_main_Height * 0.5 + m_rise;
                points[8] = DPoint3d.FromXYZ(m_length, y_val, z_val);
                x = m_length - m_mitreL_22;
                points[9] = DPoint3d.FromXYZ(x, y_val, z_val);
                if (m_mitreL_22 > eps)
                {
                    mL3_pointer = 1;
                }
                //Arc12;
                if (y1 > eps && Math.Abs(m_rise) > eps)
                {
                    dis3 = Math.Abs(y1 - m_mitreL_22);
                    if (dis3 < eps)
                    {
                        mL3_pointer = 0;
                    }
                    line3_count++;
                    if (m_rise > 0)
                    {
                        // Point 9 is the tangent point on the run-end top straight, point 10 the
                        // arc centre and point 11 the tangent point on the sloped top edge.
                        points[9] = DPoint3d.FromXYZ(m_length - m_mitreL_22 + y1, y_val, z_val);
                        points[10] = DPoint3d.FromXYZ(m_length - m_mitreL_22 + y1, y_val, z_val - m_radius_22);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[11] = DPoint3d.FromXYZ(m_length - m_mitreL_22 - x1, y_val, z_val - y);
                    }
                    else
                    {
                        points[9] = DPoint3d.FromXYZ(m_length - m_mitreL_22 + y1, y_val, z_val);
                        points[10] = DPoint3d.FromXYZ(m_length - m_mitreL_22 + y1, y_val, z_val + m_radius_22);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[11] = DPoint3d.FromXYZ(m_length - m_mitreL_22 - x1, y_val, z_val + y);
                    }
                }
                else
                {
                    points[9] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[10] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[11] = DPoint3d.FromXYZ(x, y_val, z_val);
                }

                // Tangent length of the top bend at the main end, using m_radius_12.
                y1 = m_radius_12 * Math.Tan(0.5 * m_t_Angle);
                x = 0;
                z_val = m_main_Height * 0.5;
                // Main face top corner, which closes the loop back to point 0.
                points[15] = DPoint3d.FromXYZ(x, y_val, z_val);
                x = m_mitreL_12;
                points[13] = DPoint3d.FromXYZ(x, y_val, z_val);
                if (m_mitreL_12 > eps)
                {
                    mL4_pointer = 1;
                }
                if (y1 > eps && Math.Abs(m_rise) > eps)
                {
                    dis3 = Math.Abs(y1 - m_mitreL_12);
                    if (dis3 < eps)
                    {
                        mL4_pointer = 0;
                    }
                    line4_count++;
                    if (m_rise > 0)
                    {
                        // Point 13 lies on the main-end top straight, point 14 is the arc centre
                        // and point 12 lies on the sloped top edge.
                        points[13] = DPoint3d.FromXYZ(m_mitreL_12 - y1, y_val, z_val);
                        points[14] = DPoint3d.FromXYZ(m_mitreL_12 - y1, y_val, z_val + m_radius_12);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[12] = DPoint3d.FromXYZ(m_mitreL_12 + x1, y_val, z_val + y);
                    }
                    else
                    {
                        points[13] = DPoint3d.FromXYZ(m_mitreL_12 - y1, y_val, z_val);
                        points[14] = DPoint3d.FromXYZ(m_mitreL_12 - y1, y_val, z_val - m_radius_12);
                        x1 = y1 * Math.Cos(m_t_Angle);
                        y = y1 * Math.Sin(m_t_Angle);
                        points[12] = DPoint3d.FromXYZ(m_mitreL_12 + x1, y_val, z_val - y);
                    }
                }
                else
                {
                    points[12] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[13] = DPoint3d.FromXYZ(x, y_val, z_val);
                    points[14] = DPoint3d.FromXYZ(x, y_val, z_val);
                }
                // Same closed loop order as the insulation profile; the four always-present lines
                // keep it closed even when every optional piece is dropped.
                List<ElementHolder> element = new List<ElementHolder>();
                if (mL1_pointer > 0)
                    element.Add(_app.CreateLineElement(points[0], points[1]));
                if (line1_count > 0)
                    element.Add(_app.CreateArcElement(points[1], points[2], points[3]));
                element.Add(_app.CreateLineElement(points[3], points[4]));
                if (line2_count > 0)
                    element.Add(_app.CreateArcElement(points[4], points[6], points[5]));
                if (mL2_pointer > 0)
                    element.Add(_app.CreateLineElement(points[5], points[7]));
                element.Add(_app.CreateLineElement(points[7], points[8]));
                if (mL3_pointer > 0)
                    element.Add(_app.CreateLineElement(points[8], points[9]));
                if (line3_count > 0)
                    element.Add(_app.CreateArcElement(points[9], points[10], points[11]));
                element.Add(_app.CreateLineElement(points[11], points[12]));
                if (line4_count > 0)
                    element.Add(_app.CreateArcElement(points[12], points[14], points[13]));
                if (mL4_pointer > 0)
                    element.Add(_app.CreateLineElement(points[13], points[15]));
                element.Add(_app.CreateLineElement(points[15], points[0]));

                ElementHolder[] ppElement = element.ToArray();
                ElementHolder cp = _app.CreateComplexShapeElement(ppElement, 0);

                var g = _app.CreateGatheredElement();
                g.isHVAC = true;
                DPoint3d[] arrayb = new DPoint3d[2];
                int index = 0;
                foreach (RectangularGasPort port in this._ports)
                {
                    arrayb[index++] = port.Location;
                }
                // Projected by the bare main width from y = -W/2.
                g.AddProjectedSurfaceWithFaceRemoval(cp, arrayb, BMdGraphicsType.Casing, default(BMdComponentType), m_main_Width, DPoint3d.FromXYZ(0, 1, 0));
                elements.Add(g.Create());
                CalculateOutsideSurfaceArea(g.SurfaceArea);
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Casing);
            }
            // Tags the casing list; for the plain transition this is the only call that does so.
            SetTypeAndSymbology(ref elements, BMdGraphicsType.Casing);

            // Any nonzero thickness adds the insulation solids built by CreateInsulation.
            if (_insulationThickness != 0)
            {
                List<ElementHolder> temp = CreateInsulation();
                elements.AddRange(temp);
            }
            elements.AddRange(CreateHvacEndPreps());
            if (this._addcenterline)
            {
                elements.AddRange(this.CreateCenterLine());
            }
            return elements;
        }
        /// <summary>
        /// Chooses m_frontType and computes the mitre lengths and angles. m_length can only grow
        /// here, and only through the radial helpers.
        /// </summary>
        public void calculateOgee()
        {
            // Sum of the four radii; below 0.001 the fitting is treated as mitred, otherwise as
            // radiused.
            double R_Out = m_radius_11 + m_radius_12 + m_radius_21 + m_radius_22;
            // The helpers write their outputs only on some paths, so these resets keep values from
            // an earlier call from carrying over.
            m_mitreL_11 = 0;
            m_mitreL_12 = 0;
            m_mitreL_21 = 0;
            m_mitreL_22 = 0;
            m_t_Angle = 0;
            m_b_Angle = 0;
            // Any start value above 0 sends the shape to the detailed classification below unless
            // one of the next tests sets it to 0.
            m_frontType = 9;

            // Equal heights with no rise describe a straight duct, which takes the plain
            // transition.
            if (Math.Abs(m_main_Height - m_run_Height) < 0.001 && Math.Abs(m_rise) < 0.001)
            {
                m_frontType = 0;// 0：no Ogee; 1: Mitre; 2: Radial
            }
            else if (R_Out < 0.001)
            {
                // Mitred, but if the smaller face lies wholly within the larger face's vertical
                // span, a plain transition is used. Example: main 12, run 8 gives offset = 4 +
                // rise, which lies in [0,4] for any rise from -4 to 0.
                m_frontType = 1;
                double offset;
                if (m_main_Height > m_run_Height)
                {
                    offset = m_main_Height - m_run_Height + m_rise;
                    if (offset >= 0 && offset <= (m_main_Height - m_run_Height))
                        m_frontType = 0;// 0：no Ogee; 1: Mitre; 2: Radial
                }
                else if (m_main_Height < m_run_Height)
                {
                    offset = m_run_Height - m_main_Height - m_rise;
                    if (offset >= 0 && offset <= (m_run_Height - m_main_Height))
                        m_frontType = 0;// 0：no Ogee; 1: Mitre; 2: Radial
                }

            }
            if (m_frontType > 0)
            {
                double offset = m_run_Height - m_main_Height - m_rise; // the center of rect1 - the center of rect2 > 0 : means rect1 is top aligned with rect2(rect2 center is larger);  < 0 : means rect1 is bottom aligned with rect2.
                // Starts as mitre; the radius branches below switch it to 2.
                m_frontType = 1;
                if (m_main_Height >= m_run_Height)
                {
                    if (R_Out < 0.001)
                    {
                        // Main face at least as tall: a positive rise means the run top rises
                        // above the main top, so the top edge carries the mitre (L22) and the
                        // bottom edge at the main end carries L11.
                        if (m_rise > 0)
                        {
                            //compFromTop mitre
                            calculateOgeeMitre(m_rise, m_main_Height, m_run_Height, ref m_mitreL_22, ref m_mitreL_11);
                        }
                        else if (offset > 0)
                        {
                            // compFromBottom mitre 
                            calculateOgeeMitre(offset, m_main_Height, m_run_Height, ref m_mitreL_21, ref m_mitreL_12);
                        }
                        else
                        {
                            // compFromMid mitre 
                            calculateOgeeMitre(m_rise, m_main_Height, m_run_Height, ref m_mitreL_22, ref m_mitreL_11);
                        }
                    }
                    else
                    {
                        // temp carries the length into the radial helper and returns the possibly
                        // larger minimum.
                        m_frontType = 2;
                        double temp = m_length;
                        // radial
                        if (m_rise >= 0)
                        {
                            //compFromTop 
                            calculateOgeeRaialTop(ref temp, m_rise, m_main_Height, m_run_Height, m_radius_11, m_radius_12, m_radius_21, m_radius_22, ref m_mitreL_11, ref m_mitreL_12, ref m_mitreL_21, ref m_mitreL_22, ref m_t_Angle, ref m_b_Angle);

                            // The length is adopted only when the helper changed it by more than
                            // 0.001; the helpers never shrink it.
                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else if (offset < 0)
                        {
                            // compFromMid
                            calculateOgeeRaialMid(ref temp, m_rise, m_main_Height, m_run_Height, m_radius_11, m_radius_12, m_radius_21, m_radius_22, ref m_mitreL_11, ref m_mitreL_12, ref m_mitreL_21, ref m_mitreL_22, ref m_t_Angle, ref m_b_Angle);
                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else if (offset >= 0)
                        {
                            // compFromBottom
                            calculateOgeeRaialTop(ref temp, offset, m_main_Height, m_run_Height, m_radius_12, m_radius_11, m_radius_22, m_radius_21, ref m_mitreL_12, ref m_mitreL_11, ref m_mitreL_22, ref m_mitreL_21, ref m_b_Angle, ref m_t_Angle);

                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else
                        {
                            calculateOgeeMitre(m_rise, m_main_Height, m_run_Height, ref m_mitreL_22, ref m_mitreL_11);
                        }
                    }
                }
                else
                {
                    if (R_Out < 0.001)
                    {
                        if (-offset > 0)
                        {
                            //compFromTop mitre
                            calculateOgeeMitre(-offset, m_run_Height, m_main_Height, ref m_mitreL_11, ref m_mitreL_22);
                        }
                        else if (-m_rise > 0)
                        {
                            // compFromBottom mitre 
                            calculateOgeeMitre(-m_rise, m_run_Height, m_main_Height, ref m_mitreL_12, ref m_mitreL_21);
                        }
                        else
                        {
                            // compFromMid mitre 
                            calculateOgeeMitre(-offset, m_run_Height, m_main_Height, ref m_mitreL_11, ref m_mitreL_22);
                        }
                    }
                    else
                    {
                        m_frontType = 2;
                        double temp = m_length;
                        // radial
                        if (-offset >= 0)
                        {
                            //compFromTop
                            calculateOgeeRaialTop(ref temp, -offset, m_run_Height, m_main_Height, m_radius_22, m_radius_21, m_radius_12, m_radius_11, ref m_mitreL_22, ref m_mitreL_21, ref m_mitreL_12, ref m_mitreL_11, ref m_b_Angle, ref m_t_Angle);

                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else if (-m_rise < 0)
                        {
                            // compFromMid
                            calculateOgeeRaialMid(ref temp, -offset, m_run_Height, m_main_Height, m_radius_11, m_radius_12, m_radius_21, m_radius_22, ref m_mitreL_11, ref m_mitreL_12, ref m_mitreL_21, ref m_mitreL_22, ref m_b_Angle, ref m_t_Angle);

                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else if (-m_rise >= 0)
                        {
                            // compFromBottom
                            calculateOgeeRaialTop(ref temp, -m_rise, m_run_Height, m_main_Height, m_radius_21, m_radius_22, m_radius_11, m_radius_12, ref m_mitreL_21, ref m_mitreL_22, ref m_mitreL_11, ref m_mitreL_12, ref m_t_Angle, ref m_b_Angle);

                            if (Math.Abs(temp - m_length) > 0.001)
                            {
                                m_length = temp;
                            }
                        }
                        else
                        {
                            calculateOgeeMitre(m_rise, m_main_Height, m_run_Height, ref m_mitreL_11, ref m_mitreL_22);
                        }
                    }
                }
            }
        }

        /* --------------------------------关于遵标异形件的计算封装-------------------------------
        *  input:  d_Offset -> the offset of rect between rect1 and rect2(the center of rect1 - the center of rect2)
        *          d_Height-> height of input rect , height1 is the one from the higher port, and height2 is from the lower port
        *  output: d_L1, d_L2-> Middle length of of adjusting board(set as Mitre defult)
        -------------------------------------------------------------------------------------*/
        public void calculateOgeeMitre(double d_Offset, double d_Height1, double d_Height2, ref double d_L1, ref double d_L2)
        {
            // Writes its outputs only when d_Offset > 0 and the resulting angle is positive;
            // otherwise the caller's zeros stay. It reads m_length into a local and never writes
            // it back, so the mitre path leaves the fitting length unchanged.
            double height_offset;
            double Rad;

            if (d_Offset > 0)
            {
                double d_Len = m_length;
                double TanL;
                double TanR;
                double TanThe;
                double TheAngle;
                double TheYes;
                double H;

                // Minimum working length: d_Height2 when the offset reaches the smaller height,
                // otherwise √(H2² - (H2 - offset)²). Example: H2 8, offset 2 gives √(64 - 36) ≈
                // 5.29.
                if (d_Offset >= d_Height2)
                {
                    if (d_Len < d_Height2)
                    {
                        d_Len = d_Height2;
                    }
                }
                else
                {
                    height_offset = d_Height2 - d_Offset;
                    Rad = Math.Sqrt(d_Height2 * d_Height2 - height_offset * height_offset);
                    if (d_Len < Rad)
                    {
                        d_Len = Rad;
                    }
                }
                height_offset = d_Height2 - d_Offset;
                // Hypotenuse over the working length and the remaining height. Example: length 10,
                // height_offset 6 gives √136 ≈ 11.66.
                H = Math.Sqrt(d_Len * d_Len + height_offset * height_offset);
                if (H * H - d_Height2 * d_Height2 > 0)
                {
                    // Tangent leg from that hypotenuse and d_Height2, set to 0 when the square
                    // would not be positive; in the example √(136 - 64) ≈ 8.49.
                    TanL = Math.Sqrt(H * H - d_Height2 * d_Height2);
                }
                else
                {
                    TanL = 0;
                }
                if (Math.Abs(height_offset) < 0.001)
                {
                    TanR = 0;
                }
                else
                {
                    TanR = Math.Atan(height_offset / d_Len);
                }

                TanThe = Math.Atan(TanL / d_Height2);
                // Angle left after the two leg angles. Example: atan(6/10) ≈ 0.540 plus
                // atan(8.49/8) ≈ 0.815 leaves 1.571 - 1.355 ≈ 0.216 rad.
                TheAngle = Math.PI * 0.5 - (TanR + TanThe);
                if (TheAngle > 0)
                {
                    // First mitre length is H2·tan(half angle); in the example 8·tan(0.108) ≈
                    // 0.87.
                    d_L1 = d_Height2 * Math.Tan((TheAngle) * 0.5);
                    if (TheAngle <= 1.5519467708733579)
                    {
                        // Up to the limit in the condition, d_L2 is set only when the height
                        // difference is below TheYes. In the example TheYes ≈ 0.87·tan(0.216) ≈
                        // 0.19, which is less than 12 - 8 = 4, so d_L2 stays 0.
                        TheYes = d_L1 * Math.Tan(TheAngle);
                        height_offset = d_Height1 - d_Height2;
                        if (height_offset < TheYes)
                        {
                            d_L2 = (TheYes - height_offset) / Math.Tan(TheAngle);
                        }
                    }
                    else
                    {
                        // Above that limit, both mitre lengths are equal.
                        d_L2 = d_L1;
                    }
                }
            }
        }

        /* --------------------------------关于遵标异形件的计算封装-------------------------------
        *  input : 
        *          d_Offset-> the offset between rect1 and rect2(the center of rect1 - the center of rect2)
        *          d_H1-> height of rect , height1 is the one from the higher port, and height2 is from the lower port
        *          d_R11-> radius bottom1
        *          d_R12-> radius bottom2
        *          d_R21-> radius top1
        *          d_R22-> radius top22
        *  output: 
        *          d_Len-> object length
        *          d_L11-> Middle length of the larger adjusting board
        *          d_L12-> Middle length of the larger adjusting board
        *          d_L21-> Middle length of the smaller adjusting board
        *          d_L22-> Middle length of the smaller adjusting board
        *          d_tAng-> top angle
        *          d_bAng-> bottom angle
        -------------------------------------------------------------------------------------*/
        public void calculateOgeeRaialTop(ref double d_Len, double d_Offset, double d_H1, double d_H2, double d_R11, double d_R12, double d_R21, double d_R22, ref double d_L11, ref double d_L12, ref double d_L21, ref double d_L22, ref double d_tAng, ref double d_bAng)
        {
            double H;
            double Rad;
            // Effective top radius at the far end: the larger of d_R22 and d_R21 + d_H2. Example:
            // radii 2, H2 8 gives max(2, 10) = 10.
            double TempHeight = d_R22;
            double bottomRadius = d_R11;

            if (TempHeight < d_R21 + d_H2)
            {
                TempHeight = d_R21 + d_H2;
            }
            // Two tangent arcs whose radii sum to H and which drop by d_Offset need a horizontal
            // span of √(H² - (H - offset)²), or H when the drop reaches H. Example: H = 12, offset
            // 2 gives √(144 - 100) ≈ 6.63.
            H = d_R12 + TempHeight;

            Rad = TempHeight + d_R12 - d_Offset;
            double LEN;

            if (Rad <= 0)
            {
                LEN = H;
            }
            else
            {
                LEN = Math.Sqrt(H * H - Rad * Rad);
            }

            // The length is only ever raised to meet the minimum, never reduced.
            if (d_Len < LEN)
            {
                d_Len = LEN;
            }
            H = d_R11 + d_R21;
            // Step of the bottom edge; in the example 8 - 12 - 2 = -6, so bottomHeight = 2 + 2 - 6
            // = -2 ≤ 0 and the bottom bends need a span of H = 4.
            double heightDiff = d_H2 - d_H1 - d_Offset;
            double bottomHeight = d_R21 + d_R11 + heightDiff;
            if (bottomHeight <= 0)
            {
                LEN = H;
            }
            else
            {
                LEN = Math.Sqrt(H * H - bottomHeight * bottomHeight);
            }
            if (d_Len < LEN)
            {
                d_Len = LEN;
            }

            double A;
            double B;
            double C;
            // Quadratic B·t² + A·t + C = 0 in t = tan(half top angle). Example with length 10: A =
            // 20, B = 2 - 2·12 = -22, C = -2.
            B = d_Offset - 2 * (TempHeight + d_R12);
            A = 2 * d_Len;
            C = -d_Offset;

            // When B is near zero the equation is linear and t = -C/A.
            if (A > 0.001 && Math.Abs(B) < 0.001)
            {
                d_tAng = -C / A;
            }
            else
            {
                // Discriminant in the example: 400 - 4·(-22)·(-2) = 224, so t = (-20 +
                // 14.97)/(-44) ≈ 0.114.
                H = A * A - 4.0 * B * C;
                if (H < 0)
                {
                    // No real root: -1 is stored so the check below turns the angle into 0.
                    d_tAng = -1.0;
                }
                else if (Math.Abs(H) < 0.00001)
                {
                    d_tAng = -A / (2.0 * B);
                }
                else
                {
                    d_tAng = (-A + Math.Sqrt(H)) / (2.0 * B);
                }
            }

            if (d_tAng > 0)
            {
                // Root converted to an angle: 2·atan(0.114) ≈ 0.228 rad.
                d_tAng = Math.Atan(d_tAng) * 2;
            }
            else
            {
                d_tAng = 0;
            }

            // Tangent length of the run-end bottom arc: 2·tan(0.114) ≈ 0.23 in the example.
            double arcLength = d_R21 * Math.Tan(d_tAng * 0.5);
            double straightLength;
            if (Math.Abs(d_tAng) > 0)
            {
                // Horizontal run of the bottom step at the top angle. Example: 6/tan(0.228) ≈
                // 25.9, leaving a straight length of 10 - 25.9 - 0.23 ≈ -16.1.
                LEN = Math.Abs(heightDiff) / Math.Tan(d_tAng);
                straightLength = (d_Len - LEN - arcLength);
            }
            else
            {
                straightLength = 0;
            }
            if (d_tAng > 0)
            {
                // A straight length below zero gives a negative radius here, and the check below
                // then restores d_R11.
                bottomRadius = straightLength / Math.Tan(d_tAng * 0.5);
            }
            if (d_R11 > bottomRadius)
            {
                bottomRadius = d_R11;
            }

            // Same quadratic for the bottom edge using bottomRadius. Example: B = 6 - 2·(2 + 2) =
            // -2, C = -6, discriminant 352, t ≈ 0.31, giving an angle of about 0.60 rad.
            B = -heightDiff - 2 * (bottomRadius + d_R21);
            C = heightDiff;

            if (A > 0.001 && Math.Abs(B) < 0.001)
            {
                d_bAng = -C / A;
            }
            else
            {
                Rad = A * A - 4.0 * B * C;
                if (Rad < 0)
                {
                    d_bAng = -1.0;
                }
                else if (Math.Abs(Rad) < 0.00001)
                {
                    d_bAng = -A / (2.0 * B);
                }
                else
                {
                    d_bAng = (-A + Math.Sqrt(Rad)) / (2.0 * B);
                }
            }

            if (d_bAng > 0)
            {
                d_bAng = Math.Atan(d_bAng) * 2;
            }
            else
            {
                d_bAng = 0;
            }

            // Each mitre length is its radius times tan(half angle). Example: L22 = 10·0.114 ≈
            // 1.14, L12 ≈ 0.23, L11 = L21 = 2·0.31 ≈ 0.62.
            d_L22 = TempHeight * Math.Tan(d_tAng * 0.5);
            d_L12 = d_R12 * Math.Tan(d_tAng * 0.5);
            d_L11 = bottomRadius * Math.Tan(d_bAng * 0.5);
            d_L21 = d_R21 * Math.Tan(d_bAng * 0.5);
        }

        /* --------------------------------关于遵标异形件的计算封装-------------------------------
        *  input  ：d_Offset-> the offset between rect1 and rect2
        *           d_H1, d_H2-> 高度
        *  output ：d_Len-> 管件的长度
        *           d_L11-> Middle length of the larger adjusting board
        *           d_L12-> Middle length of the larger adjusting board
        *           d_L21-> Middle length of the smaller adjusting board
        *           d_L22-> Middle length of the smaller adjusting board
        *           d_tAng-> top angle
        *           d_bAng-> bottom angle
        -------------------------------------------------------------------------------------*/
        public void calculateOgeeRaialMid(ref double d_Len, double d_Offset, double d_H1, double d_H2, double d_R11, double d_R12, double d_R21, double d_R22, ref double d_L11, ref double d_L12, ref double d_L21, ref double d_L22, ref double d_tAng, ref double d_bAng)
        {
            double Rad, LEN;
            double H; //是弧线与水平线的勾股
            // Both top arcs must span the rise: when 0 < R12 + offset + R22 < R12 + R22 the span
            // is Pythagorean, otherwise it is the radius sum. Example: radii 2, offset -2 gives
            // Rad 2, H 4, span √12 ≈ 3.46.
            Rad = d_R12 + d_Offset + d_R22;
            H = d_R12 + d_R22;

            if (Rad > 0 && Rad < H)
            {
                H = Math.Sqrt(H * H - Rad * Rad);
            }

            if (d_Len < H)
            {
                d_Len = H;
            }

            // Bottom edge step; in the mid case example, main 12, run 8, rise -2 gives 8 - 12 + 2
            // = -2, and the bottom span is also √12.
            Rad = d_H2 - d_H1 - d_Offset;
            H = d_R11 + Rad + d_R21;
            LEN = d_R11 + d_R21;

            if (H > 0 && H < LEN)
            {
                LEN = Math.Sqrt(LEN * LEN - H * H);
            }
            if (d_Len < LEN)
            {
                d_Len = LEN;
            }

            double A;
            double B;
            double C;
            // Quadratic in tan(half top angle), as in the top routine but with the sign of the
            // offset reversed. Example, length 10: A = 20, B = 2 - 8 = -6, C = -2.
            B = -d_Offset - 2.0 * (d_R12 + d_R22);
            A = 2 * d_Len;
            C = d_Offset;
            if (A > 0.001 && Math.Abs(B) < 0.001)
            {
                d_tAng = -C / A;
            }
            else
            {
                // Discriminant 400 - 48 = 352 gives t = (-20 + 18.76)/(-12) ≈ 0.103, so the top
                // angle is about 0.206 rad.
                H = A * A - 4.0 * B * C;
                if (H < 0)
                {
                    d_tAng = -1.0;
                }
                else if (Math.Abs(H) < 0.00001)
                {
                    d_tAng = -A / (2.0 * B);
                }
                else
                {
                    d_tAng = (-A + Math.Sqrt(H)) / (2.0 * B);
                }
            }
            if (d_tAng > 0)
            {
                d_tAng = Math.Atan(d_tAng) * 2;
            }
            else
            {
                d_tAng = 0;
            }

            // The bottom edge uses its own step Rad; in the example B = -6 and C = -2 again, so
            // the bottom angle equals the top angle.
            B = -Rad - 2.0 * (d_R11 + d_R21);
            C = Rad;

            if (A > 0.001 && Math.Abs(B) < 0.001)
            {
                d_bAng = -C / A;
            }
            else
            {
                H = A * A - 4.0 * B * C;

                if (H < 0)
                {
                    d_bAng = -1.0;
                }
                else if (Math.Abs(H) < 0.00001)
                {
                    d_bAng = -A / (2.0 * B);
                }
                else
                {
                    d_bAng = (-A + Math.Sqrt(H)) / (2.0 * B);
                }
            }
            if (d_bAng > 0)
            {
                d_bAng = Math.Atan(d_bAng) * 2;
            }
            else
            {
                d_bAng = 0;
            }

            // Each mitre length is radius·tan(half angle): 2·0.103 ≈ 0.21 for all four in the
            // example.
            d_L22 = d_R22 * Math.Tan(d_tAng * 0.5);
            d_L12 = d_R12 * Math.Tan(d_tAng * 0.5);
            d_L11 = d_R11 * Math.Tan(d_bAng * 0.5);
            d_L21 = d_R21 * Math.Tan(d_bAng * 0.5);
        }

        public void setFittingDefaults()
        {
            // need to recompute the values to make sure they are in the limits, else the parameters will be assigned preferred min and max values as per rules (base_23079)
            double hMin = 1;        // min value for height/diameter
            // Reads all ten parameters from the backing object; every value clamped below is
            // written back so the object matches what gets drawn.
            this.m_main_Width = this._bmECObject.GetDoubleValue("MAIN_WIDTH");
            this.m_main_Height = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.m_run_Width = this._bmECObject.GetDoubleValue("RUN_WIDTH");
            this.m_run_Height = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
            this.m_length = this._bmECObject.GetDoubleValue("LENGTH");
            this.m_rise = this._bmECObject.GetDoubleValue("RISE_OFFSET");
            this.m_radius_11 = this._bmECObject.GetDoubleValue("RADIUS1_1");
            this.m_radius_12 = this._bmECObject.GetDoubleValue("RADIUS1_2");
            this.m_radius_21 = this._bmECObject.GetDoubleValue("RADIUS2_1");
            this.m_radius_22 = this._bmECObject.GetDoubleValue("RADIUS2_2");

            // Heights and the main width below 1 are raised to 1.
            if (this.m_main_Height < hMin) // min height/diameter
            {
                this.m_main_Height = hMin;
                this._bmECObject.SetDoubleValue("MAIN_HEIGHT", this.m_main_Height);
            }

            if (this.m_main_Width < hMin) // min height/diameter
            {
                this.m_main_Width = hMin;
                this._bmECObject.SetDoubleValue("MAIN_WIDTH", this.m_main_Width);
            }

            // Any difference between the widths makes the run width equal to the main width,
            // because the projected profile uses a single width.
            if (Math.Abs(this.m_main_Width - this.m_run_Width) > 0) 
            {
                this.m_run_Width = this.m_main_Width;
                this._bmECObject.SetDoubleValue("RUN_WIDTH", this.m_run_Width);
            }

            if (this.m_run_Height < hMin) // min height/diameter
            {
                this.m_run_Height = hMin;
                this._bmECObject.SetDoubleValue("RUN_HEIGHT", this.m_run_Height);
            }

            // calculateOgee may lengthen m_length for radiused bends; LENGTH is written back only
            // when it grew.
            double origLen = m_length;
            calculateOgee();

            if (this.m_length > origLen)
            {
                this._bmECObject.SetDoubleValue("LENGTH", this.m_length);
            }

            // Limits the rise to the fitting length while keeping its sign. Example: rise -15 with
            // length 10 becomes -10.
            if (Math.Abs(this.m_rise) > this.m_length )
            {
                this.m_rise = Math.Sign(this.m_rise) * m_length;
                this._bmECObject.SetDoubleValue("RISE_OFFSET", this.m_rise);
            }
            // Negative radii are stored back as 0; the other three radii follow the same rule.
            if (this.m_radius_11 < 0)
            {
                this.m_radius_11 = 0;
                this._bmECObject.SetDoubleValue("RADIUS1_1", this.m_radius_11);
            }

            if (this.m_radius_12 < 0)
            {
                this.m_radius_12 = 0;
                this._bmECObject.SetDoubleValue("RADIUS1_2", this.m_radius_12);
            }
            if (this.m_radius_21 < 0)
            {
                this.m_radius_21 = 0;
                this._bmECObject.SetDoubleValue("RADIUS2_1", this.m_radius_21);
            }

            if (this.m_radius_22 < 0)
            {
                this.m_radius_22 = 0;
                this._bmECObject.SetDoubleValue("RADIUS2_2", this.m_radius_22);
            }
        }

        #endregion
    }

}
