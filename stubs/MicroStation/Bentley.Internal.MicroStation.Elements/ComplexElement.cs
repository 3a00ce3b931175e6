// Stand-in for Bentley.Internal.MicroStation.Elements.ComplexElement (MicroStation host API): an element with component elements (the records whose property parent= names it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class ComplexElement : Element
    {
        internal ComplexElement(ElementRecord record) : base(record) { }

        /// <summary>The component elements.</summary>
        public IEnumerable<Element> Children =>
            Record.Model == null ? Enumerable.Empty<Element>() : Record.Model.Elements.Where(e => e.Get("parent") == Record.Id.ToString(CultureInfo.InvariantCulture)).Select(FromRecord);

        public int ChildCount => Children.Count();

    }
}
