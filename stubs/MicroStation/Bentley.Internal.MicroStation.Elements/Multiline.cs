// Stand-in for Bentley.Internal.MicroStation.Elements.Multiline (MicroStation host API): a multi-line: points are its work line; record properties style, profiles (offset
// distances d;d;...), per component N (profiles, then start cap, end cap, joints) compcolor_N, complevel_N, compstyle_N,
// compweight_N, and the caps' shapes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Multiline : PointStringBase
    {
        internal Multiline(ElementRecord record) : base(record) { }

        /// <summary>The start cap, the end cap, or the joints (middle caps).</summary>
        public enum MultilineCap { StartCap = 0, Start = 0, EndCap = 1, End = 1, Top = 2, Joints = 2 }

        List<double> Profiles => Record.Get("profiles", "0").Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();

        public string StyleName => Record.Get("mlstyle", string.Empty);
        public int ProfileCount => Profiles.Count;
        public double GetProfileDistance(int index) => Profiles[index];

        public void SetProfileDistance(int index, double distance)
        {
            var profiles = Profiles;
            profiles[index] = distance;
            Record.Set("profiles", string.Join(";", profiles.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
        }

        public double GetProfileLineStyleScale(int index) => Record.GetDouble("compscale_" + index, 1.0);
        public void SetProfileLineStyleScale(int index, double value) => Record.SetDouble("compscale_" + index, value);
        public double GetProfileLineStyleWidth(int index) => Record.GetDouble("compwidth_" + index);
        public void SetProfileLineStyleWidth(int index, double value) => Record.SetDouble("compwidth_" + index, value);

        // Component symbology; a component without its own takes the element's.
        public ElementColor GetComponentColor(int index)
        {
            var color = new ElementColor();
            color.SetIndex(Record.GetInt("compcolor_" + index, Record.Color), GetModelReference());
            return color;
        }

        public void SetComponentColor(int index, ElementColor color) => Record.SetInt("compcolor_" + index, color.Index);
        public int GetComponentLevel(int index) => Record.GetInt("complevel_" + index, (int)LevelID);
        public void SetComponentLevel(int index, int level) => Record.SetInt("complevel_" + index, level);
        public int GetComponentStyle(int index) => Record.GetInt("compstyle_" + index, Record.Style);
        public void SetComponentStyle(int index, int style) => Record.SetInt("compstyle_" + index, style);
        public int GetComponentWeight(int index) => Record.GetInt("compweight_" + index, Record.Weight);
        public void SetComponentWeight(int index, int weight) => Record.SetInt("compweight_" + index, weight);

        // The caps: which parts are drawn, and the angle (radians).
        public bool StartCapLine { get { return Record.GetBool("startcapline"); } set { Record.SetBool("startcapline", value); } }
        public bool StartCapInnerArcs { get { return Record.GetBool("startcapinnerarcs"); } set { Record.SetBool("startcapinnerarcs", value); } }
        public bool StartCapOuterArc { get { return Record.GetBool("startcapouterarc"); } set { Record.SetBool("startcapouterarc", value); } }
        public double StartCapAngle { get { return Record.GetDouble("startcapangle", System.Math.PI / 2); } set { Record.SetDouble("startcapangle", value); } }
        public bool EndCapLine { get { return Record.GetBool("endcapline"); } set { Record.SetBool("endcapline", value); } }
        public bool EndCapInnerArcs { get { return Record.GetBool("endcapinnerarcs"); } set { Record.SetBool("endcapinnerarcs", value); } }
        public bool EndCapOuterArc { get { return Record.GetBool("endcapouterarc"); } set { Record.SetBool("endcapouterarc", value); } }
        public double EndCapAngle { get { return Record.GetDouble("endcapangle", System.Math.PI / 2); } set { Record.SetDouble("endcapangle", value); } }
        public bool JointsLine { get { return Record.GetBool("jointsline"); } set { Record.SetBool("jointsline", value); } }

    }
}
