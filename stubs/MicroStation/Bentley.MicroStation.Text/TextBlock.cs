// Stand-in for Bentley.MicroStation.Text.TextBlock (MicroStation text API): the document of a text element: its runs
// (string and character properties), paragraphs, origin, vertical flag and annotation scale. Changes stay in the block
// until the element commits it (Text.CommitDocumentChanges); the stand-in has no layout, so Reprocess keeps the origin.
using System.Collections.Generic;
using Bentley.Geometry;

namespace Bentley.MicroStation.Text
{
    public class TextBlock
    {
        internal readonly List<RunProperties> Runs = new List<RunProperties>();
        internal readonly List<string> RunStrings = new List<string>();
        internal readonly List<Paragraph> Paragraphs = new List<Paragraph>();
        internal RunProperties NodeRunProperties;
        internal DPoint3d Origin;
        internal bool Vertical;
        internal double AnnotationScale = 1.0;

        public string GetString() => string.Concat(RunStrings);

        public RunProperties GetFirstRunProperties() => Runs.Count > 0 ? Runs[0].Clone() : null;
        public RunProperties GetTextNodeRunProperties() => NodeRunProperties?.Clone();
        public uint GetRunPropertiesCount() => (uint)Runs.Count;
        public RunProperties GetRunProperties(uint index) => Runs[(int)index].Clone();

        /// <summary>The run at the caret, the caret moving to the next one; null at the end.</summary>
        public RunProperties GetNextRunProperties(Caret caret) => caret.Run < Runs.Count ? Runs[caret.Run++].Clone() : null;

        /// <summary>Gives run index the properties (index stays the run's index: the stand-in never splits runs).</summary>
        public void ReplaceRunProperties(RunProperties properties, ref uint index) => Runs[(int)index] = properties.Clone();

        public Caret Beginning() => new Caret(this, 0, 0);
        public Caret End() => new Caret(this, Runs.Count, Paragraphs.Count);

        public double GetAnnotationScale() => AnnotationScale;

        // Without layout the user origin (the justification point) and the origin are one point.
        public void GetTextUserOrigin(out DPoint3d origin) => origin = Origin;
        public void SetTextUserOrigin(ref DPoint3d origin) => Origin = origin;
        public void GetTextOrigin(out DPoint3d origin) => origin = Origin;
        public void SetTextOrigin(ref DPoint3d origin) => Origin = origin;

        public bool IsVertical() => Vertical;
        public void SetVertical(bool vertical, bool applyToNode) => Vertical = vertical;

        IEnumerable<Paragraph> Between(Caret from, Caret to)
        {
            for (int i = from.ParagraphIndex; i < System.Math.Max(to.ParagraphIndex, from.ParagraphIndex + 1) && i < Paragraphs.Count; i++)
                yield return Paragraphs[i];
        }

        public void SetJustification(Caret from, Caret to, Justification justification, bool applyToNode)
        {
            foreach (var paragraph in Between(from, to)) paragraph.Justification = justification;
        }

        public void SetLineSpacingType(Caret from, Caret to, LineSpacingType type, bool applyToNode)
        {
            foreach (var paragraph in Between(from, to)) paragraph.LineSpacingType = type;
        }

        public void SetLineSpacing(Caret from, Caret to, double spacing, bool applyToNode)
        {
            foreach (var paragraph in Between(from, to)) paragraph.LineSpacing = spacing;
        }

        /// <summary>Lays the text out again: the stand-in keeps no glyph layout, so nothing moves.</summary>
        public void Reprocess() { }
    }
}
