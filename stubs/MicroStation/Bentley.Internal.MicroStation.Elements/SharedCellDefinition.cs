// Stand-in for Bentley.Internal.MicroStation.Elements.SharedCellDefinition (MicroStation host API): a shared-cell definition (record properties name, description).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class SharedCellDefinition : ComplexElement
    {
        internal SharedCellDefinition(ElementRecord record) : base(record) { }

        public string Name => Record.Get("name", string.Empty);
        public new string Description => Record.Get("description", string.Empty);

    }
}
