// Stand-in for Bentley.Interop.MicroStationDGN.Element (MicroStation COM automation): an element of the host stand-in's
// design file (HostStandIn.ElementRecord); its kind comes from the record's type, its range from its points.
using System.Linq;
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class Element
    {
        public Element(ElementRecord record) { Record = record; }

        public ElementRecord Record { get; }
        public long ID => Record.Id;

        public Range3d Range
        {
            get
            {
                var range = new Range3d();
                if (Record.Points.Count == 0) return range;
                range.Low = new Point3d { X = Record.Points.Min(p => p[0]), Y = Record.Points.Min(p => p[1]), Z = Record.Points.Min(p => p[2]) };
                range.High = new Point3d { X = Record.Points.Max(p => p[0]), Y = Record.Points.Max(p => p[1]), Z = Record.Points.Max(p => p[2]) };
                return range;
            }
        }

        bool Is(params string[] types) => types.Any(t => string.Equals(Record.Type, t, System.StringComparison.OrdinalIgnoreCase));

        public bool IsApplicationElement() => Is("application");
        public bool IsComplexElement() => Is("cell", "complexchain", "complexshape", "sharedcell");
        /// <summary>A component of a complex element; the stand-in's records stand alone.</summary>
        public bool IsComponentElement => false;
        public bool IsDimensionElement() => Is("dimension");
        public bool IsPointStringElement() => Is("pointstring");
        public bool IsTextElement() => Is("text", "textnode");
        public bool IsLineElement() => Is("line");
        public bool IsCellElement() => Is("cell", "sharedcell");

        /// <summary>Writes the changed element back; the record in the model is the element itself.</summary>
        public void Rewrite() { }

        /// <summary>Draws the element; the stand-in host has no views.</summary>
        public void Redraw(MsdDrawingMode drawingMode) { }
    }
}
