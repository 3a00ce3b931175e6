// Stand-in for Bentley.Internal.MicroStation.Elements.OleElement (MicroStation host API): an embedded/linked OLE object, a cell-typed element here (record properties size,
// scale, transparent, aspectlocked, rotationmode).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class OleElement : Cell
    {
        internal OleElement(ElementRecord record) : base(record) { }

        public enum OleViewRotationMode { Free = 0, ViewIndependent = 0, ViewDependent = 1, AutoCAD = 2 }

        public void GetSize(ref DPoint3d size) { size = Record.GetPoint("size", new DPoint3d(1, 1, 0)); }
        public void GetScale(ref DPoint2d scale) { var s = Record.GetPoint("olescale", new DPoint3d(1, 1, 0)); scale = new DPoint2d(s.X, s.Y); }
        public void SetScale(ref DPoint2d scale) => Record.SetPoint("olescale", new DPoint3d(scale.X, scale.Y, 0));
        public bool IsAspectRatioLocked { get { return Record.GetBool("aspectlocked", true); } set { Record.SetBool("aspectlocked", value); } }
        public bool IsTransparent { get { return Record.GetBool("transparent"); } set { Record.SetBool("transparent", value); } }
        public OleViewRotationMode RotationMode { get { return (OleViewRotationMode)Record.GetInt("rotationmode"); } set { Record.SetInt("rotationmode", (int)value); } }

    }
}
