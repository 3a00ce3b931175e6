// Stand-in for Bentley.Internal.MicroStation.Elements.Dimension (MicroStation host API): a dimension element (record properties dimstyle, textstyle, annotation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Dimension : Element
    {
        internal Dimension(ElementRecord record) : base(record) { }

        public string StyleName => Record.Get("dimstyle", string.Empty);
        public string TextStyleName => Record.Get("textstyle", string.Empty);
        public bool IsAnnotation { get { return Record.GetBool("annotation"); } set { Record.SetBool("annotation", value); } }
        public Scale AnnotationScale { get { return Scale.FindByFactor(Record.GetDouble("annotationscale", 1.0)); } set { Record.SetDouble("annotationscale", value.ScaleFactor); } }

    }
}
