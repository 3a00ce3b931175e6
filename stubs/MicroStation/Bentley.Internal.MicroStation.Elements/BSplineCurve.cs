// Stand-in for Bentley.Internal.MicroStation.Elements.BSplineCurve (MicroStation host API): a B-spline curve: its poles are the record's points; record properties order,
// weights=w;w;..., closed, fitpoints=x,y,z;..., starttangent/endtangent=x,y,z, besseltangents, polygondisplay, frozen.
// Knots are uniform and clamped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class BSplineCurve : Element
    {
        internal BSplineCurve(ElementRecord record) : base(record) { }

        List<double> Weights => Record.Get("weights", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
        List<DPoint3d> FitPoints => Record.Get("fitpoints", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).Select(v => new DPoint3d(v[0], v[1], v.Length > 2 ? v[2] : 0)).ToList();

        public int PolesCount => Record.Points.Count;
        public int Order => Record.GetInt("order", System.Math.Min(4, System.Math.Max(2, PolesCount)));
        public int Degree => Order - 1;
        public DPoint3d GetPole(int index) => Record.PointAt(index);
        public void SetPole(DPoint3d point, int index) => Record.SetPointAt(index, point);
        public bool IsRational => Record.Properties.ContainsKey("weights");
        public double GetWeight(int index) => IsRational ? Weights[index] : 1.0;

        public void SetWeight(double weight, int index)
        {
            var weights = IsRational ? Weights : Enumerable.Repeat(1.0, PolesCount).ToList();
            weights[index] = weight;
            Record.Set("weights", string.Join(";", weights.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// The closed flag is only read here: knots and evaluation stay clamped, whereas a real
        /// closed B-spline curve is periodic.
        /// </summary>
        public bool IsClosed => Record.GetBool("closed");
        public bool IsPhysicallyClosedHomogeneous => PolesCount > 1 && GetPole(0) == GetPole(PolesCount - 1);
        public bool IsPlanar => Planarity.IsPlanar(Enumerable.Range(0, PolesCount).Select(GetPole).ToList(), 1e-9);

        // Knots: the clamped uniform vector of PolesCount + Order values, 0 .. 1.
        List<double> FullKnots
        {
            get
            {
                int spans = System.Math.Max(1, PolesCount - Order + 1);
                var knots = new List<double>();
                for (int i = 0; i < Order; i++) knots.Add(0.0);
                for (int i = 1; i < spans; i++) knots.Add((double)i / spans);
                for (int i = 0; i < Order; i++) knots.Add(1.0);
                return knots;
            }
        }

        /// <summary>
        /// Always true, since the knots are built from pole count and order alone; a real B-spline
        /// curve can carry non-uniform knots, which this stub cannot hold.
        /// </summary>
        public bool KnotsAreUniform => true;
        public int UniqueKnotsCount => FullKnots.Distinct().Count();
        public double GetKnotValue(int index) => FullKnots.Distinct().ElementAt(index);
        public int GetKnotMultiplicity(int index) { var k = GetKnotValue(index); return FullKnots.Count(v => v == k); }

        /// <summary>The point at parameter u (0..1), by de Boor's algorithm on the homogeneous poles.</summary>
        public DPoint3d Evaluate(double u)
        {
            var knots = FullKnots; int p = Order - 1;
            int span = p;
            while (span < PolesCount - 1 && u >= knots[span + 1]) span++;
            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++)
            {
                var pole = GetPole(span - p + j); var w = GetWeight(span - p + j);
                d[j] = new[] { pole.X * w, pole.Y * w, pole.Z * w, w };
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    int i = span - p + j;
                    double denominator = knots[i + p + 1 - r] - knots[i];
                    double alpha = denominator == 0 ? 0 : (u - knots[i]) / denominator;
                    for (int c = 0; c < 4; c++) d[j][c] = (1 - alpha) * d[j - 1][c] + alpha * d[j][c];
                }
            return new DPoint3d(d[p][0] / d[p][3], d[p][1] / d[p][3], d[p][2] / d[p][3]);
        }

        List<DPoint3d> Samples => Enumerable.Range(0, 201).Select(i => Evaluate(i / 200.0)).ToList();

        /// <summary>The curve's ends are its end poles (clamped knots): setting one moves that pole.</summary>
        public DPoint3d StartPoint { get { return PolesCount == 0 ? DPoint3d.Zero : Evaluate(0.0); } set { SetPole(value, 0); } }
        public DPoint3d EndPoint { get { return PolesCount == 0 ? DPoint3d.Zero : Evaluate(1.0); } set { SetPole(value, PolesCount - 1); } }

        /// <summary>The length (summed over 200 steps).</summary>
        public double Length { get { var s = Samples; double length = 0; for (int i = 1; i < s.Count; i++) length += s[i].Distance(s[i - 1]); return length; } }
        public bool EnclosesArea => IsClosed || IsPhysicallyClosedHomogeneous;
        public double Area => EnclosesArea ? Planarity.Area(Samples) : 0.0;

        public DVector3d ComputedStartTangent => PolesCount < 2 ? DVector3d.Zero : (GetPole(1) - GetPole(0)).Normalize();
        public DVector3d ComputedEndTangent => PolesCount < 2 ? DVector3d.Zero : (GetPole(PolesCount - 1) - GetPole(PolesCount - 2)).Normalize();
        public DVector3d StoredStartTangent { get { var p = Record.GetPoint("starttangent", DPoint3d.Zero); return new DVector3d(p.X, p.Y, p.Z); } set { Record.SetPoint("starttangent", value); } }
        public DVector3d StoredEndTangent { get { var p = Record.GetPoint("endtangent", DPoint3d.Zero); return new DVector3d(p.X, p.Y, p.Z); } set { Record.SetPoint("endtangent", value); } }
        public bool IsStoredStartTangentRelevant { get { return FitPointsCount > 0 && Record.GetBool("usestarttangent", Record.Properties.ContainsKey("starttangent")); } set { Record.SetBool("usestarttangent", value); } }
        public bool IsStoredEndTangentRelevant { get { return FitPointsCount > 0 && Record.GetBool("useendtangent", Record.Properties.ContainsKey("endtangent")); } set { Record.SetBool("useendtangent", value); } }
        public bool HasBesselTangents { get { return Record.GetBool("besseltangents"); } set { Record.SetBool("besseltangents", value); } }

        public int FitPointsCount => FitPoints.Count;
        public DPoint3d GetFitPoint(int index) => FitPoints[index];

        public void SetFitPoint(DPoint3d point, int index)
        {
            var points = FitPoints;
            points[index] = point;
            Record.Set("fitpoints", string.Join(";", points.Select(p => string.Join(",", new[] { p.X, p.Y, p.Z }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))))));
        }

        public bool IsStartPointInterpolated => FitPointsCount > 0;
        public bool IsEndPointInterpolated => FitPointsCount > 0;
        public bool IsControlPolygonDisplayed { get { return Record.GetBool("polygondisplay"); } set { Record.SetBool("polygondisplay", value); } }
        public bool IsControlPolygonFrozen => Record.GetBool("frozen");

    }
}
