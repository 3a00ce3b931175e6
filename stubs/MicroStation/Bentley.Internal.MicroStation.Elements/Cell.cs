// Stand-in for Bentley.Internal.MicroStation.Elements.Cell (MicroStation host API): a cell header: a named group of component elements with an origin (point 0), rotation
// and scale.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Cell : ComplexElement, IElementRotation, IElementScale
    {
        internal Cell(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        // IElementScale: record property scale=x,y,z (1,1,1 when not set).
        public void GetScale(ref DPoint3d scale) { scale = Record.GetPoint("scale", new DPoint3d(1, 1, 1)); }
        public void SetScale(ref DPoint3d scale) => Record.SetPoint("scale", scale);

        public enum CellDisplayType { CellDisplayTypeGraphic = 0, CellDisplayTypePoint = 1 }

        public string CellName { get { return Record.Get("name", string.Empty); } set { Record.Set("name", value); } }
        public CellDisplayType CellType { get { return Record.GetBool("pointcell") ? CellDisplayType.CellDisplayTypePoint : CellDisplayType.CellDisplayTypeGraphic; } set { Record.SetBool("pointcell", value == CellDisplayType.CellDisplayTypePoint); } }
        public DPoint3d Origin { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public bool IsNoteCell => Record.GetBool("notecell");
        public bool CanBeAnnotation => true;
        public bool IsAnnotation { get { return Record.GetBool("annotation"); } set { Record.SetBool("annotation", value); } }
        /// <summary>The named scale of the factor in record property annotationscale (1 when not set).</summary>
        public Scale AnnotationScale { get { return Scale.FindByFactor(Record.GetDouble("annotationscale", 1.0)); } set { Record.SetDouble("annotationscale", value.ScaleFactor); } }

        /// <summary>Closed when all its components are shapes.</summary>
        public bool EnclosesArea => Children.Any() && Children.All(c => c is Shape);
        public double Area => Children.OfType<Shape>().Sum(s => s.Area);
        public double Perimeter => Children.OfType<Shape>().Sum(s => s.Perimeter);

    }
}
