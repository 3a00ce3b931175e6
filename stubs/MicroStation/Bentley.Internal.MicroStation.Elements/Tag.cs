// Stand-in for Bentley.Internal.MicroStation.Elements.Tag (MicroStation host API): a tag element: a value of a tag set attached to an element (record properties tagset,
// tagname, value, type, font, height, width, justification); origin point 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Tag : Element, IElementRotation
    {
        internal Tag(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        public string TagSetName => Record.Get("tagset", string.Empty);
        public string TagDefinitionName => Record.Get("tagname", string.Empty);
        public string StringValue { get { return Record.Get("value", string.Empty); } set { Record.Set("value", value); } }
        /// <summary>1 string, 3 integer, 4 double (the tag definition's type).</summary>
        public int TagType => Record.GetInt("tagtype", 1);
        /// <summary>The font number (record property font).</summary>
        public int Font => Record.GetInt("font");
        public double Height => Record.GetDouble("height", 1.0);
        public double Width => Record.GetDouble("width", 1.0);
        public int Justification => Record.GetInt("justification");
        public DPoint3d Origin => Record.PointAt(0);
        public DPoint3d UserOrigin => Record.GetPoint("userorigin", Origin);
        public bool IsAnnotation => Record.GetBool("annotation");
        public double AnnotationScale => Record.GetDouble("annotationscale", 1.0);

    }
}
