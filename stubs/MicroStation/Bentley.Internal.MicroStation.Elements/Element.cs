// Stand-in for Bentley.Internal.MicroStation.Elements.Element (MicroStation host API): an element of a model, here a
// HostStandIn.ElementRecord of the design-file stand-in; its type is the record's type word, its class (Arc, Cell, ...)
// follows the type (a Cell record's property kind=brep|hatch|note|ole picks Brep, HatchRegion, Note or OleElement).
using System;
using System.Collections.Generic;
using System.Linq;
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
            SharedCellDefinition = 34, SharedCell = 34,
            SharedCellRef = 35, SharedCellInstance = 35,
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
            if (TypeOf(record.Type) == ElementType.TableEntry)
                return record.Properties.TryGetValue("levelid", out var table) && table == ((uint)LevelIDs.Tables.Level).ToString()
                    ? new LevelEntryElement(record) : new TableEntry(record);
            if (TypeOf(record.Type) == ElementType.Text || TypeOf(record.Type) == ElementType.TextNode) return new Text(record);
            switch (TypeOf(record.Type))
            {
                case ElementType.View: return new View(record);
                case ElementType.Line: case ElementType.LineString: case ElementType.PointString: return new PointStringBase(record);
                case ElementType.Shape: return new Shape(record);
                case ElementType.Arc: return new Arc(record);
                case ElementType.Ellipse: return new Ellipse(record);
                case ElementType.Cone: return new Cone(record);
                case ElementType.Text: return new Text(record);
                case ElementType.Tag: return new Tag(record);
                case ElementType.Dimension: return new Dimension(record);
                case ElementType.Multiline: return new Multiline(record);
                case ElementType.Mesh: return new Mesh(record);
                case ElementType.BsplineCurve: return new BSplineCurve(record);
                case ElementType.BsplineSurface: return new BSplineSurface(record);
                case ElementType.ComplexShape: return new ComplexShape(record);
                case ElementType.ComplexString: return new ComplexString(record);
                case ElementType.Surface: case ElementType.Solid: return new Surface(record);
                case ElementType.SharedCellDefinition: return new SharedCellDefinition(record);
                case ElementType.SharedCellRef: return new SharedCellInstance(record);
                case ElementType.Section_Clip: case ElementType.ClipPlane: return new SectionClip(record);
                case ElementType.RasterComponent: case ElementType.ReferenceAttachment: return new Attachment(record);
                case ElementType.TextNode: return new ComplexElement(record);
                case ElementType.Cell:
                    // a cell-typed element: record property kind=brep|hatch|note|ole says which
                    switch (record.Get("kind", string.Empty).ToLowerInvariant())
                    {
                        case "brep": return new Brep(record);
                        case "hatch": return new HatchRegion(record);
                        case "note": return new Note(record);
                        case "ole": return new OleElement(record);
                        default: return new Cell(record);
                    }
                default: return new Element(record);
            }
        }

        static ElementType TypeOf(string word)
        {
            if (string.Equals(word, "Circle", StringComparison.OrdinalIgnoreCase)) return ElementType.Ellipse;
            return Enum.TryParse(word, true, out ElementType type) ? type : ElementType.UNKNOWN;
        }

        public ElementRecord Record { get; }

        /// <summary>The element an element ref (IElementRef*) names, or null; the model ref (DgnModelRef*) is the model it
        /// is read through.</summary>
        public static unsafe Element ElementFactory(IntPtr elementRef, IntPtr modelRef) => FromRecord(Bentley.IElementRef.Element((Bentley.IElementRef*)elementRef));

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
            set
            {
                var names = Settings.LevelNames();
                if ((int)value < 1 || (int)value > names.Count) throw new ArgumentOutOfRangeException(nameof(value));
                Record.Properties.Remove("levelid");
                Record.Level = names[(int)value - 1];
            }
        }

        /// <summary>The signature of an application element (type 66): record property signature=N, else 0.</summary>
        public int AppElemSignature => Record.Properties.TryGetValue("signature", out var signature) ? int.Parse(signature) : 0;

        /// <summary>The native pointer of the element's design file (see ModelReference.MSDgnFileIntPtr).</summary>
        public IntPtr DgnFile => GetModelReference().MSDgnFileIntPtr;

        public ModelReference GetModelReference() => new ModelReference(Record.Model ?? HostStandIn.Session.ActiveModel);

        /// <summary>The number of linkages with that id (record property linkages=ID,ID,...).</summary>
        public int GetLinkagesCount(int linkageId)
        {
            if (!Record.Properties.TryGetValue("linkages", out var list)) return 0;
            int count = 0;
            foreach (var word in list.Split(',')) if (word.Trim() == linkageId.ToString()) count++;
            return count;
        }


        // Symbology and header values, kept in the record (writes go back to it).
        public uint Color { get { return (uint)Record.Color; } set { Record.Color = (int)value; } }
        public uint Weight { get { return (uint)Record.Weight; } set { Record.Weight = (int)value; } }
        public int Style { get { return Record.Style; } set { Record.Style = value; } }
        public int GraphicGroup { get { return Record.GetInt("graphicgroup"); } set { Record.SetInt("graphicgroup", value); } }
        public int Priority { get { return Record.GetInt("priority"); } set { Record.SetInt("priority", value); } }
        /// <summary>Transparency 0..1 (record property transparency).</summary>
        public double Transparency { get { return Record.GetDouble("transparency"); } set { Record.SetDouble("transparency", value); } }
        public double Thickness { get { return Record.GetDouble("thickness"); } set { Record.SetDouble("thickness", value); } }
        public string Description => Record.Get("description", Type.ToString());
        /// <summary>The path of the element template the element refers to ("" for none): its template-reference
        /// XAttribute (handler 22832:1) holds the id of the template's data-node element, whose path is its name
        /// ("ecx:name") under its parents' ("ecx:parent"), separated by a backslash.</summary>
        public string ReferencedTemplate
        {
            get
            {
                var path = string.Empty;
                var id = Record.Properties.TryGetValue("xattr:22832:1:0", out var data) ? BitConverter.ToInt64(Convert.FromBase64String(data), 0) : 0;
                ElementRecord node;
                while (id != 0 && (node = Record.Model?.File.Models.Select(m => m.Find(id)).FirstOrDefault(e => e != null)) != null)
                {
                    path = node.Get("ecx:name", string.Empty) + (path.Length == 0 ? "" : "\\" + path);
                    id = node.GetInt("ecx:parent");
                }
                return path;
            }
        }
        /// <summary>The display style the element (or view) is shown with (record property displaystyle), "" for none.</summary>
        public string DisplayStyle { get { return Record.Get("displaystyle", string.Empty); } set { Record.Set("displaystyle", value); } }
        /// <summary>The element's size in bytes: a header of 36 words plus 12 words a point.</summary>
        public uint Size => (uint)(72 + 24 * Record.Points.Count);
        public int FilePosition => Record.Model == null ? 0 : Record.Model.Elements.IndexOf(Record);
        /// <summary>Milliseconds since 1 Jan 1970 (record property lastmodified, a date).</summary>
        public double LastModified =>
            Record.Properties.TryGetValue("lastmodified", out var date) ? (DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1)).TotalMilliseconds : 0.0;
        public bool IsHidden { get { return Record.GetBool("hidden"); } set { Record.SetBool("hidden", value); } }
        public bool IsLocked { get { return IsEffectivelyLocked; } set { Record.SetBool("locked", value); } }
        public bool IsModified { get { return Record.GetBool("modified"); } set { Record.SetBool("modified", value); } }
        public bool IsNew { get { return Record.GetBool("new"); } set { Record.SetBool("new", value); } }
        public bool IsSnappable { get { return !Record.GetBool("nonsnappable"); } set { Record.SetBool("nonsnappable", !value); } }
        public bool IsSolid { get { return !Record.GetBool("hole"); } set { Record.SetBool("hole", !value); } }
        public bool IsViewDependent { get { return Record.GetBool("viewdependent"); } set { Record.SetBool("viewdependent", value); } }
        public bool IsInActiveFile => Record.Model == null || Record.Model.File == HostStandIn.Session.ActiveFile;
        public Level Level => new Level(GetModelReference(), LevelID);

        public ElementColor ElementColor
        {
            get { var color = new ElementColor(); color.SetIndex(Record.Color, GetModelReference()); return color; }
            set { Record.Color = value.Source == ColorSource.ByLevel ? -1 : value.Source == ColorSource.ByCell ? -2 : value.Index; }
        }

        /// <summary>The fill colour: record property fill=INDEX, or a gradient: gradient=LOCATION:R/G/B;... (its keys) with
        /// gradientmode (Linear, Curved, ...), gradientangle (radians), gradientshift, gradienttint, gradientflags; of type
        /// None when the element is not filled.</summary>
        public ElementFillColor FillColor
        {
            get
            {
                var color = new ElementFillColor();
                if (Record.Properties.TryGetValue("gradient", out var gradient))
                {
                    var keys = gradient.Split(';').Select(k => k.Split(':', '/').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                        .Select(k => new GradientKeyColor(k[0], (byte)k[1], (byte)k[2], (byte)k[3])).ToArray();
                    color.SetGradientKeyColors(keys.Length, keys);
                    color.Type = ColorType.FillColor;
                    color.GradientMode = (GradientMode)Enum.Parse(typeof(GradientMode), Record.Get("gradientmode", "Linear"), true);
                    (color.GradientAngle, color.GradientShift, color.GradientTint) = (Record.GetDouble("gradientangle"), Record.GetDouble("gradientshift"), Record.GetDouble("gradienttint"));
                    color.GradientFlags = (GradientFlags)Record.GetInt("gradientflags");
                }
                else if (Record.Properties.ContainsKey("fill")) color.SetIndex(Record.GetInt("fill"), GetModelReference());
                else color.Type = ColorType.None;
                return color;
            }
            set
            {
                foreach (var key in new[] { "fill", "gradient", "gradientmode", "gradientangle", "gradientshift", "gradienttint", "gradientflags" }) Record.Properties.Remove(key);
                if (value.Type == ColorType.None) return;
                if (value.Type != ColorType.FillColor) { Record.SetInt("fill", value.Index); return; }
                Record.Set("gradient", string.Join(";", Enumerable.Range(0, value.NumGradientKeys).Select(value.GetGradientKeyColor)
                    .Select(k => FormattableString.Invariant($"{k.Location:0.###}:{k.Red}/{k.Green}/{k.Blue}"))));
                Record.Set("gradientmode", value.GradientMode.ToString());
                Record.SetDouble("gradientangle", value.GradientAngle);
                Record.SetDouble("gradientshift", value.GradientShift);
                Record.SetDouble("gradienttint", value.GradientTint);
                Record.SetInt("gradientflags", (int)value.GradientFlags);
            }
        }

        /// <summary>The line-style modifiers (record properties lsmodifiers, lsscale, ...).</summary>
        public LineStyleParams LineStyleParams
        {
            get
            {
                return new LineStyleParams
                {
                    modifiers = (uint)Record.GetInt("lsmodifiers"), scale = Record.GetDouble("lsscale", 1.0), dashScale = Record.GetDouble("lsdashscale", 1.0),
                    gapScale = Record.GetDouble("lsgapscale", 1.0), startWidth = Record.GetDouble("lsstartwidth"), endWidth = Record.GetDouble("lsendwidth"),
                    distPhase = Record.GetDouble("lsdistphase"), fractPhase = Record.GetDouble("lsfractphase"),
                };
            }
            set
            {
                Record.SetInt("lsmodifiers", (int)value.modifiers); Record.SetDouble("lsscale", value.scale); Record.SetDouble("lsdashscale", value.dashScale);
                Record.SetDouble("lsgapscale", value.gapScale); Record.SetDouble("lsstartwidth", value.startWidth); Record.SetDouble("lsendwidth", value.endWidth);
                Record.SetDouble("lsdistphase", value.distPhase); Record.SetDouble("lsfractphase", value.fractPhase);
            }
        }

        /// <summary>The element's range: its points' box (and its components'); an arc's is its curve's (Arc).</summary>
        public virtual Bentley.Geometry.DRange3d Range
        {
            get
            {
                var range = Bentley.Geometry.DRange3d.NullRange;
                foreach (var point in Record.Points) range.Extend(new Bentley.Geometry.DPoint3d(point[0], point[1], point[2]));
                if (Record.Model != null)
                    foreach (var child in Record.Model.Elements)
                        if (child.Get("parent") == Record.Id.ToString()) { var r = FromRecord(child).Range; if (!r.IsNull) { range.Extend(r.low); range.Extend(r.high); } }
                return range;
            }
        }

        public int GetXAttributesCount(int handlerId, int xAttrId) => Record.GetInt("xattributes");

        /// <summary>Linkage N with that id (record property linkage&lt;ID&gt;_&lt;N&gt;, hex bytes), or null.</summary>
        public Linkage GetLinkage(int index, int linkageId) =>
            Record.Properties.TryGetValue("linkage" + linkageId + "_" + index, out var hex) ? new Linkage(Linkage.FromHex(hex)) : null;

        /// <summary>Whether a property of a handler is null on this element (record property null_&lt;class&gt;_&lt;property&gt;).</summary>
        public bool IsNullProperty(string schemaName, string className, string accessString) => Record.GetBool("null_" + className + "_" + accessString);

        // Materials: record properties material=NAME, palette=NAME, and the projection (materialprojection=MODE, ...).
        public bool IsRenderable => IsGraphics && Type != ElementType.Text && Type != ElementType.TextNode && Type != ElementType.Dimension;
        public bool CanHaveMaterialAttachment => IsRenderable;
        public bool CanHaveMaterialAssignment => IsRenderable;

        /// <summary>0 when the element has a material attached.</summary>
        public int GetMaterialInfo(ref string material, ref string palette)
        {
            if (!Record.Properties.TryGetValue("material", out var name)) return 1;
            material = name;
            palette = Record.Get("palette", string.Empty);
            return 0;
        }

        public void SetMaterial(string material, string palette) { Record.Set("material", material); Record.Set("palette", palette); }

        /// <summary>The materials assigned by level/colour (record property assignments=PALETTE:MATERIAL;...).</summary>
        public int GetAssignmentsCount() => Record.Get("assignments", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length;

        /// <summary>Assignment N; the outputs stay as they are when there is no such assignment.</summary>
        public void GetMaterialAssignment(ref string palette, ref string material, int index)
        {
            if (index < 0 || index >= GetAssignmentsCount()) return;
            var entry = Record.Get("assignments", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)[index].Split(':');
            palette = entry[0];
            material = entry.Length > 1 ? entry[1] : string.Empty;
        }

        /// <summary>0 when the element has a material projection.</summary>
        public int GetMaterialProjectionInfo(ref int mode, ref Bentley.Geometry.DPoint3d origin, ref Bentley.Geometry.DPoint3d size, ref Bentley.Geometry.DMatrix3d matrix, ref int flags, ref int attachment)
        {
            if (!Record.Properties.ContainsKey("materialprojection")) return 1;
            mode = Record.GetInt("materialprojection");
            origin = Record.GetPoint("projectionorigin", Bentley.Geometry.DPoint3d.Zero);
            size = Record.GetPoint("projectionsize", new Bentley.Geometry.DPoint3d(1, 1, 1));
            var angles = Record.GetPoint("projectionangles", Bentley.Geometry.DPoint3d.Zero);
            matrix = Bentley.Geometry.DMatrix3d.Identity;
            matrix.InitXRotationYRotationZRotationScale(angles.X, angles.Y, angles.Z, 1.0);
            flags = Record.GetInt("projectionflags");
            attachment = Record.GetInt("projectionunits");
            return 0;
        }

        public void SetMaterialProjectionInfo(int mode, ref Bentley.Geometry.DPoint3d origin, ref Bentley.Geometry.DPoint3d size, ref Bentley.Geometry.DMatrix3d matrix, int flags, int attachment)
        {
            Record.SetInt("materialprojection", mode);
            Record.SetPoint("projectionorigin", origin);
            Record.SetPoint("projectionsize", size);
            double x = 0, y = 0, z = 0, scale = 1;
            if (matrix.IsXRotationYRotationZRotationScale(out x, out y, out z, out scale)) Record.SetPoint("projectionangles", new Bentley.Geometry.DPoint3d(x, y, z));
            Record.SetInt("projectionflags", flags);
            Record.SetInt("projectionunits", attachment);
        }

        public void GetMaterialProjectionGroupName(ref string name) { name = Record.Get("projectiongroup", string.Empty); }
        public void SetMaterialProjectionGroupName(string name) => Record.Set("projectiongroup", name);

        /// <summary>The rotation kept in record property rotation=x,y,z (radians about X, Y, Z).</summary>
        protected void RecordRotation(ref Bentley.Geometry.DMatrix3d rotation)
        {
            var angles = Record.GetPoint("rotation", Bentley.Geometry.DPoint3d.Zero);
            rotation.InitXRotationYRotationZRotationScale(angles.X, angles.Y, angles.Z, 1.0);
        }

        protected void SetRecordRotation(ref Bentley.Geometry.DMatrix3d rotation)
        {
            if (!rotation.IsXRotationYRotationZRotationScale(out double x, out double y, out double z, out double scale)) throw new ArgumentException("not a rotation");
            Record.SetPoint("rotation", new Bentley.Geometry.DPoint3d(x, y, z));
        }

        public override bool Equals(object obj) => obj is Element other && ReferenceEquals(other.Record, Record);
        public override int GetHashCode() => Record.GetHashCode();
        public static bool operator ==(Element a, Element b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(Element a, Element b) => !(a == b);
    }
}
