// Stand-in for Bentley.Internal.MicroStation.Elements.Text (MicroStation host API): a text or text node element: origin
// point 0, record properties text, font (name of the font table), height and width (UORs, default 1000), italics=true,
// slant (radians), textstyle=ID, just and spacingtype (Justification and LineSpacingType names or numbers), spacing,
// vertical=true, annotation=true, annoscale=FACTOR; its colour the record's colour. Document is a TextBlock of one
// paragraph and one run read from the record; CommitDocumentChanges writes the block back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Text : Element, IElementRotation
    {
        internal Text(ElementRecord record) : base(record) { }

        // IElementRotation: the rotation angles (radians, about X, Y, Z) in record property rotation=x,y,z.
        public void GetRotation(ref DMatrix3d rotation) => RecordRotation(ref rotation);
        public void SetRotation(ref DMatrix3d rotation) => SetRecordRotation(ref rotation);

        Bentley.MicroStation.Text.TextBlock document;

        /// <summary>The text (the document's, once it is read).</summary>
        public string TextString
        {
            get { return document != null ? document.GetString() : Record.Get("text", string.Empty); }
            set
            {
                Record.Set("text", value);
                if (document == null) return;
                document.RunStrings.Clear();
                document.RunStrings.Add(value);
            }
        }

        /// <summary>The text's document, read from the element on first use.</summary>
        public Bentley.MicroStation.Text.TextBlock Document
        {
            get
            {
                if (document != null) return document;
                var fonts = new List<MstnFont>();
                MstnFonts.GetFontList(fonts, DgnFile);
                var run = new Bentley.MicroStation.Text.RunProperties(fonts.Find(f => f.Name == Record.Get("font", "")) ?? fonts[0],
                    Record.GetDouble("width", 1000.0), Record.GetDouble("height", 1000.0))
                {
                    Italics = Record.GetBool("italics"),
                    slantangle = Record.GetDouble("slant"),
                    color = Record.Color,
                    TextStyleID = Record.GetInt("textstyle"),
                };
                document = new Bentley.MicroStation.Text.TextBlock { NodeRunProperties = run.Clone(), Vertical = Record.GetBool("vertical"),
                    AnnotationScale = IsAnnotation ? Record.GetDouble("annoscale", 1.0) : 1.0, Origin = Origin };
                document.Runs.Add(run);
                document.RunStrings.Add(Record.Get("text", string.Empty));
                document.Paragraphs.Add(new Bentley.MicroStation.Text.Paragraph
                {
                    Justification = (Bentley.MicroStation.Text.Justification)Enum.Parse(typeof(Bentley.MicroStation.Text.Justification), Record.Get("just", "LeftTop"), true),
                    LineSpacingType = (Bentley.MicroStation.Text.LineSpacingType)Enum.Parse(typeof(Bentley.MicroStation.Text.LineSpacingType), Record.Get("spacingtype", "Exact"), true),
                    LineSpacing = Record.GetDouble("spacing", 0.5),
                });
                return document;
            }
        }

        /// <summary>Writes the document back to the element.</summary>
        public void CommitDocumentChanges()
        {
            var block = Document;
            var run = block.Runs[0];
            var scale = new DPoint2d();
            run.GetScale(ref scale);
            Record.Set("text", block.GetString());
            Record.Set("font", run.font.GetName());
            Record.SetDouble("width", scale.X);
            Record.SetDouble("height", scale.Y);
            Record.SetBool("italics", run.Italics);
            Record.SetDouble("slant", run.slantangle);
            Record.SetInt("textstyle", run.TextStyleID);
            Record.Color = run.color;
            Record.Set("just", block.Paragraphs[0].Justification.ToString());
            Record.Set("spacingtype", block.Paragraphs[0].LineSpacingType.ToString());
            Record.SetDouble("spacing", block.Paragraphs[0].LineSpacing);
            Record.SetBool("vertical", block.Vertical);
            Origin = block.Origin;
        }

        /// <summary>A simple string: one run in one paragraph.</summary>
        public bool IsSimpleString => Document.Runs.Count == 1 && Document.Paragraphs.Count == 1;

        /// <summary>The text style of the first run (0: none).</summary>
        public int TextStyleID => Document.Runs[0].TextStyleID;

        /// <summary>Gives every run the style and the style's height, width, font and italics.</summary>
        public void SetTextStyleByID(uint styleId)
        {
            var style = TextStyle.GetByIDInFile(styleId, DgnFile);
            foreach (var run in Document.Runs)
            {
                run.TextStyleID = (int)styleId;
                if (style == null) continue;
                var scale = new DPoint2d(style.Height, style.Height);
                run.SetScale(ref scale);
                run.Italics = style.Italics;
                if (style.Font != null) run.font = style.Font;
            }
        }

        public bool IsAnnotation { get { return Record.GetBool("annotation"); } set { Record.SetBool("annotation", value); } }

        /// <summary>The annotation scale (record property annoscale), null when none is set.</summary>
        public Scale AnnotationScale
        {
            get
            {
                return Record.Properties.ContainsKey("annoscale") ? Scale.FindByFactor(Record.GetDouble("annoscale", 1.0)) : null;
            }
            set
            {
                if (value == null) { Record.Properties.Remove("annoscale"); return; }
                Record.SetDouble("annoscale", value.ScaleFactor);
                Document.AnnotationScale = IsAnnotation ? value.ScaleFactor : 1.0;
            }
        }
        public DPoint3d Origin { get { return Record.PointAt(0); } set { Record.SetPointAt(0, value); } }
        /// <summary>The user origin (record property insertion=x,y,z; else the origin).</summary>
        public DPoint3d InsertionPoint => Record.GetPoint("insertion", Origin);

    }
}
