// Stand-in for Bentley.Internal.MicroStation.Elements.SectionClip (MicroStation host API): a section-clip (clip volume) element: origin point 0, record properties width, front,
// back, top, bottom and the crop flags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class SectionClip : Element
    {
        internal SectionClip(ElementRecord record) : base(record) { }

        public DPoint3d ClipOrigin { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public double ClipWidth { get { return Record.GetDouble("clipwidth"); } set { Record.SetDouble("clipwidth", value); } }
        public double FrontDepth { get { return Record.GetDouble("frontdepth"); } set { Record.SetDouble("frontdepth", value); } }
        public double BackDepth { get { return Record.GetDouble("backdepth"); } set { Record.SetDouble("backdepth", value); } }
        public double TopHeight { get { return Record.GetDouble("topheight"); } set { Record.SetDouble("topheight", value); } }
        public double BottomHeight { get { return Record.GetDouble("bottomheight"); } set { Record.SetDouble("bottomheight", value); } }
        public bool FrontCrop { get { return Record.GetBool("frontcrop"); } set { Record.SetBool("frontcrop", value); } }
        public bool BackCrop { get { return Record.GetBool("backcrop"); } set { Record.SetBool("backcrop", value); } }
        public bool TopCrop { get { return Record.GetBool("topcrop"); } set { Record.SetBool("topcrop", value); } }
        public bool BottomCrop { get { return Record.GetBool("bottomcrop"); } set { Record.SetBool("bottomcrop", value); } }
        public bool LeftCrop { get { return Record.GetBool("leftcrop"); } set { Record.SetBool("leftcrop", value); } }
        public bool RightCrop { get { return Record.GetBool("rightcrop"); } set { Record.SetBool("rightcrop", value); } }
        public bool PreserveUp { get { return Record.GetBool("preserveup"); } set { Record.SetBool("preserveup", value); } }

    }
}
