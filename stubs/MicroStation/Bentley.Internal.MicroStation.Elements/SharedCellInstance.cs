// Stand-in for Bentley.Internal.MicroStation.Elements.SharedCellInstance (MicroStation host API): an instance of a shared cell: origin point 0, record properties name,
// description (else the definition's), pointdisplay, annotation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class SharedCellInstance : Element, IElementRotation, IElementScale
    {
        internal SharedCellInstance(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        // IElementScale: record property scale=x,y,z (1,1,1 when not set).
        public void GetScale(ref DPoint3d scale) { scale = Record.GetPoint("scale", new DPoint3d(1, 1, 1)); }
        public void SetScale(ref DPoint3d scale) => Record.SetPoint("scale", scale);

        SharedCellDefinition Definition =>
            Record.Model?.Elements.Where(e => string.Equals(e.Type, "SharedCellDefinition", StringComparison.OrdinalIgnoreCase) && e.Get("name") == Record.Get("name"))
                .Select(e => (SharedCellDefinition)FromRecord(e)).FirstOrDefault();

        public string Name => Record.Get("name", string.Empty);
        public new string Description => Record.Get("description", Definition?.Description ?? string.Empty);
        public DPoint3d Origin { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        public bool IsPointDisplay => Record.GetBool("pointdisplay");
        public bool CanBeAnnotation => true;
        public bool IsAnnotation { get { return Record.GetBool("annotation"); } set { Record.SetBool("annotation", value); } }
        public double AnnotationScale { get { return Record.GetDouble("annotationscale", 1.0); } set { Record.SetDouble("annotationscale", value); } }

    }
}
