// Stand-in for Bentley.Internal.MicroStation.Elements.Element (MicroStation host API): an element of a model, here a
// HostStandIn.ElementRecord of the design-file stand-in; its type is the record's type word.
using System;
using System.Collections.Generic;
using Bentley.Internal.MicroStation;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Element
    {
        public enum ElementType
        {
            UNKNOWN = 0, Unknown = 0,
            CellHeader = 2, Cell = 2, PointCell = 2, CommentCell = 2,
            Line = 3, LINE = 3,
            LineString = 4, LINE_STRING = 4,
            Shape = 6, SHAPE = 6,
            TextNode = 7,
            CurveElm = 11, CURVE = 11,
            ComplexString = 12, COMPLEX_CHAIN = 12,
            ComplexShape = 14, COMPLEX_SHAPE = 14,
            Ellipse = 15, ELLIPSE = 15,
            Arc = 16, ARC = 16,
            Text = 17,
            Surface = 18,
            Solid = 19,
            PointString = 22,
            Cone = 23,
            BsplineSurface = 24,
            BsplineCurve = 27, BSplineCurve = 27, BSPLINE_CURVE = 27,
            Dimension = 33,
            SharedCellDefinition = 34,
            SharedCell = 35, SharedCellRef = 35,
            MultiLine = 36, Multiline = 36, MULTILINE = 36,
            Tag = 37,
            Note = 38,
            TableEntry = 95,
            View = 96,
            ReferenceAttachment = 97,
            RasterFrame = 94,
            RasterComponent = 87,
            ApplicationElement = 66,
            Mesh = 105,
            SmartSolid = 110,
            SmartSurface = 111,
            Section_Clip = 112, ClipPlane = 113,
            Annotation3DRelative = 114,
            RENODE = 115,
        }

        protected Element(ElementRecord record) { Record = record; }

        /// <summary>The element for a design-file record (View for a "View" record).</summary>
        public static Element FromRecord(ElementRecord record)
        {
            if (record == null) return null;
            return TypeOf(record.Type) == ElementType.View ? new View(record) : new Element(record);
        }

        static ElementType TypeOf(string word)
        {
            if (string.Equals(word, "Circle", StringComparison.OrdinalIgnoreCase)) return ElementType.Ellipse;
            return Enum.TryParse(word, true, out ElementType type) ? type : ElementType.UNKNOWN;
        }

        public ElementRecord Record { get; }

        /// <summary>The element reference (IElementRef*) and model reference (DgnModelRef*) as pointers.</summary>
        public IntPtr ElementRef => Bentley.IElementRef.For(Record);
        public unsafe IntPtr ModelRef => (IntPtr)DgnModelRefP;
        public ElementType Type => TypeOf(Record.Type);
        public long ElementID => Record.Id;
        /// <summary>The native element reference and model ref the host hands out for the element.</summary>
        public unsafe Bentley.IElementRef* ElemRef => (Bentley.IElementRef*)Bentley.IElementRef.For(Record);
        public unsafe Bentley.Ustn.DgnModelRef* DgnModelRefP => Mdl.ModelRefOf(Record.Model ?? HostStandIn.Session.ActiveModel);

        /// <summary>The element class (0 primary, 1 pattern component, 2 construction, 3 dimension, 4 primary rule,
        /// 5 linear patterned, 6 construction rule): record property class=N, else primary.</summary>
        public int ElementClass
        {
            get { return Record.Properties.TryGetValue("class", out var value) ? int.Parse(value) : 0; }
            set { Record.Properties["class"] = value.ToString(); }
        }

        /// <summary>Graphic unless a table entry, view or application element.</summary>
        public bool IsGraphics => Type != ElementType.TableEntry && Type != ElementType.View && Type != ElementType.ApplicationElement;
        public bool Is3d => GetModelReference().Is3D;
        public bool IsEffectivelyLocked => Record.Properties.TryGetValue("locked", out var locked) && bool.TryParse(locked, out var value) && value;

        /// <summary>The element this one is a component of (record property parent=ID), or null.</summary>
        public Element Parent =>
            Record.Properties.TryGetValue("parent", out var id) && Record.Model != null ? FromRecord(Record.Model.Find(long.Parse(id))) : null;

        public Element Root
        {
            get
            {
                var root = this;
                for (var parent = Parent; parent != null; parent = parent.Parent) root = parent;
                return root;
            }
        }

        /// <summary>The element's level: record property levelid=N (table entries: their table's id, see LevelIDs),
        /// else the position of its level name in the level table, from 1.</summary>
        public LevelID LevelID
        {
            get
            {
                if (Record.Properties.TryGetValue("levelid", out var id)) return (LevelID)uint.Parse(id);
                return (LevelID)(uint)(Settings.LevelNames().IndexOf(Record.Level) + 1);
            }
        }

        public ModelReference GetModelReference() => new ModelReference(Record.Model ?? HostStandIn.Session.ActiveModel);

        /// <summary>The number of linkages with that id (record property linkages=ID,ID,...).</summary>
        public int GetLinkagesCount(int linkageId)
        {
            if (!Record.Properties.TryGetValue("linkages", out var list)) return 0;
            int count = 0;
            foreach (var word in list.Split(',')) if (word.Trim() == linkageId.ToString()) count++;
            return count;
        }

        public override bool Equals(object obj) => obj is Element other && ReferenceEquals(other.Record, Record);
        public override int GetHashCode() => Record.GetHashCode();
        public static bool operator ==(Element a, Element b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(Element a, Element b) => !(a == b);
    }
}
