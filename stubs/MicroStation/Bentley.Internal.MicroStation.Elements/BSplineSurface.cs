// Stand-in for Bentley.Internal.MicroStation.Elements.BSplineSurface (MicroStation host API): a B-spline surface: its poles are the record's points, row by row (record property
// upoles=N poles a row); record properties uorder, vorder, weights=w;..., uclosed, vclosed, urules, vrules,
// boundaries=u,v;u,v|... (trim loops in parameter space); the row, column and boundary the pane looks at are kept in
// polerow, polecolumn, boundary. Knots are uniform and clamped; a boundary's trim curve is linear through its points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class BSplineSurface : Element
    {
        internal BSplineSurface(ElementRecord record) : base(record) { }

        List<double> Weights => Record.Get("weights", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
        List<List<DPoint2d>> Boundaries => Record.Get("boundaries", string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(loop => loop.Split(';').Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .Select(v => new DPoint2d(v[0], v[1])).ToList()).ToList();

        public int UPolesCount => Record.GetInt("upoles", Record.Points.Count);
        public int VPolesCount => UPolesCount == 0 ? 0 : Record.Points.Count / UPolesCount;
        public int UOrder => Record.GetInt("uorder", System.Math.Min(4, System.Math.Max(2, UPolesCount)));
        public int VOrder => Record.GetInt("vorder", System.Math.Min(4, System.Math.Max(2, VPolesCount)));
        public bool UIsClosed => Record.GetBool("uclosed");
        public bool VIsClosed => Record.GetBool("vclosed");
        public bool IsRational => Record.Properties.ContainsKey("weights");
        public bool IsPlanar => Planarity.IsPlanar(Enumerable.Range(0, Record.Points.Count).Select(Record.PointAt).ToList(), 1e-9);
        public bool IsControlNetDisplayed { get { return Record.GetBool("netdisplay"); } set { Record.SetBool("netdisplay", value); } }
        public bool IsControlNetFrozen => Record.GetBool("frozen");

        DPoint3d Pole(int u, int v) => Record.PointAt(v * UPolesCount + u);
        public bool UIsPhysicallyClosedHomogeneous => VPolesCount > 0 && Enumerable.Range(0, VPolesCount).All(v => Pole(0, v) == Pole(UPolesCount - 1, v));
        public bool VIsPhysicallyClosedHomogeneous => UPolesCount > 0 && VPolesCount > 0 && Enumerable.Range(0, UPolesCount).All(u => Pole(u, 0) == Pole(u, VPolesCount - 1));
        public bool EnclosesVolume => UIsClosed && VIsClosed;

        /// <summary>The area of the control net (its quads split in two triangles).</summary>
        public double SurfaceArea
        {
            get
            {
                // The real element measures the surface itself, while this sums triangles of the
                // control net, so a curved surface generally gets a different value; a flat 2 by 2
                // net of order 2 gives the same quad area either way.
                double area = 0;
                for (int v = 0; v + 1 < VPolesCount; v++)
                    for (int u = 0; u + 1 < UPolesCount; u++)
                        area += Planarity.Area(new List<DPoint3d> { Pole(u, v), Pole(u + 1, v), Pole(u + 1, v + 1) }) +
                                Planarity.Area(new List<DPoint3d> { Pole(u, v), Pole(u + 1, v + 1), Pole(u, v + 1) });
                return area;
            }
        }

        // Rule lines shown (1 .. 256).
        public int MinRulesCount => 1;
        public int MaxRulesCount => 256;
        public int URulesCount { get { return Record.GetInt("urules", 10); } set { Record.SetInt("urules", value); } }
        public int VRulesCount { get { return Record.GetInt("vrules", 10); } set { Record.SetInt("vrules", value); } }

        // Knots
        static List<double> Knots(int poles, int order)
        {
            int spans = System.Math.Max(1, poles - order + 1);
            var knots = new List<double>();
            for (int i = 0; i < order; i++) knots.Add(0.0);
            for (int i = 1; i < spans; i++) knots.Add((double)i / spans);
            for (int i = 0; i < order; i++) knots.Add(1.0);
            return knots;
        }

        public int UFullKnotsCount => UPolesCount + UOrder;
        public int VFullKnotsCount => VPolesCount + VOrder;
        public double GetUKnot(int index) => Knots(UPolesCount, UOrder)[index];
        public double GetVKnot(int index) => Knots(VPolesCount, VOrder)[index];
        /// <summary>
        /// Both always true, because the knots come from pole count and order only, whereas a real
        /// surface may hold non-uniform knots in either direction.
        /// </summary>
        public bool UKnotsAreUniform => true;
        public bool VKnotsAreUniform => true;

        // Pole rows (fixed v) and columns (fixed u).
        public int PoleRowsCount => VPolesCount;
        public int PoleColumnsCount => UPolesCount;
        public int PoleRowIndex { get { return Record.GetInt("polerow"); } set { Record.SetInt("polerow", value); } }
        public int PoleColumnIndex { get { return Record.GetInt("polecolumn"); } set { Record.SetInt("polecolumn", value); } }
        public int PoleRowSize => UPolesCount;
        public int PoleColumnSize => VPolesCount;
        public DPoint3d GetPointInCurrentPoleRow(int index) => Pole(index, PoleRowIndex);
        public void SetPointInCurrentPoleRow(DPoint3d point, int index) => Record.SetPointAt(PoleRowIndex * UPolesCount + index, point);
        public DPoint3d GetPointInCurrentPoleColumn(int index) => Pole(PoleColumnIndex, index);
        public void SetPointInCurrentPoleColumn(DPoint3d point, int index) => Record.SetPointAt(index * UPolesCount + PoleColumnIndex, point);
        double Weight(int poleIndex) => IsRational ? Weights[poleIndex] : 1.0;

        void SetWeight(int poleIndex, double weight)
        {
            var weights = IsRational ? Weights : Enumerable.Repeat(1.0, Record.Points.Count).ToList();
            weights[poleIndex] = weight;
            Record.Set("weights", string.Join(";", weights.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
        }

        public double GetWeightInCurrentPoleRow(int index) => Weight(PoleRowIndex * UPolesCount + index);
        public void SetWeightInCurrentPoleRow(double weight, int index) => SetWeight(PoleRowIndex * UPolesCount + index, weight);
        public double GetWeightInCurrentPoleColumn(int index) => Weight(index * UPolesCount + PoleColumnIndex);
        public void SetWeightInCurrentPoleColumn(double weight, int index) => SetWeight(index * UPolesCount + PoleColumnIndex, weight);

        // Boundaries (trim loops in parameter space) and their trim curves.
        public int BoundariesCount => Boundaries.Count;
        public int BoundaryIndex { get { return Record.GetInt("boundary"); } set { Record.SetInt("boundary", value); } }
        public bool ClockwiseBoundariesAreHoles { get { return Record.GetBool("clockwiseholes", true); } set { Record.SetBool("clockwiseholes", value); } }
        List<DPoint2d> CurrentBoundary => Boundaries.Count == 0 ? new List<DPoint2d>() : Boundaries[System.Math.Min(BoundaryIndex, Boundaries.Count - 1)];
        public int CurrentBoundaryPointCount => CurrentBoundary.Count;
        public DPoint2d GetPointInCurrentBoundary(int index) => CurrentBoundary[index];

        /// <summary>Precise trim curves: one a boundary when record property precisetrim is set.</summary>
        public int PreciseTrimCount => Record.GetBool("precisetrim") ? BoundariesCount : 0;
        /// <summary>
        /// Nothing in this class reads the stored trim index back: the current trim curve is always
        /// the whole current boundary, so the trim argument changes no result here.
        /// </summary>
        public void setBoundaryTrimIndex(int boundary, int trim) { BoundaryIndex = boundary; Record.SetInt("trim", trim); }
        /// <summary>
        /// Fixed at 2, so each trim curve is the boundary's polyline; real precise trim curves may
        /// be of higher order and rational, while here every trim weight is 1.
        /// </summary>
        public int CurrentTrimOrder => 2;
        public bool CurrentTrimIsClosed => CurrentBoundary.Count > 2 && CurrentBoundary[0].X == CurrentBoundary[CurrentBoundary.Count - 1].X && CurrentBoundary[0].Y == CurrentBoundary[CurrentBoundary.Count - 1].Y;
        public int TrimPoleCount => CurrentBoundary.Count;
        public int TrimKnotCount => CurrentBoundary.Count + CurrentTrimOrder;
        public DPoint2d GetPoleInCurrentTrimCurve(int index) => CurrentBoundary[index];
        public double GetKnotInCurrentTrimCurve(int index) => Knots(CurrentBoundary.Count, CurrentTrimOrder)[index];
        public double GetWeightInCurrentTrimCurve(int index) => 1.0;

        // DWG polygrid mesh form (record properties gridtype, gridrows, gridcolumns, ...).
        public int DwgPolygridMeshType => Record.GetInt("gridtype");
        public int DwgPolygridMeshRowCount => Record.GetInt("gridrows", VPolesCount);
        public int DwgPolygridMeshColumnCount => Record.GetInt("gridcolumns", UPolesCount);
        public int DwgPolygridMeshRowDensity => Record.GetInt("gridrowdensity", 6);
        public int DwgPolygridMeshColumnDensity => Record.GetInt("gridcolumndensity", 6);
        public bool DwgPolygridMeshRowsClosed => VIsClosed;
        public bool DwgPolygridMeshColumnsClosed => UIsClosed;

    }
}
