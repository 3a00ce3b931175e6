// Stand-in for Bentley.Internal.MicroStation.Elements.Attachment (MicroStation host API): a reference (or raster) attachment element (record properties attachname, model,
// logical, description, display, snap, locate, ...; offset point 0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Attachment : Element
    {
        internal Attachment(ElementRecord record) : base(record) { }

        public enum AttachmentMethod { Coincident = 0, CoincidentWorld = 1, GeographicReproject = 2, GeographicTransform = 3 }

        public string AttachName => Record.Get("attachname", string.Empty);
        public string ModelName => Record.Get("modelname", "Default");
        public string LogicalName { get { return Record.Get("logical", string.Empty); } set { Record.Set("logical", value); } }
        public new string Description { get { return Record.Get("description", string.Empty); } set { Record.Set("description", value); } }
        public bool IsSymbologyTemplateSupported => true;
        public string SymbologyTemplate { get { return Record.Get("symbologytemplate", string.Empty); } set { Record.Set("symbologytemplate", value); } }
        public bool Display { get { return Record.GetBool("display", true); } set { Record.SetBool("display", value); } }
        public bool Snap { get { return Record.GetBool("snap", true); } set { Record.SetBool("snap", value); } }
        public bool Locate { get { return Record.GetBool("locate", true); } set { Record.SetBool("locate", value); } }
        public bool ScaleLineStyles { get { return Record.GetBool("scalelinestyles", true); } set { Record.SetBool("scalelinestyles", value); } }
        public bool DisplayRasterReferences { get { return Record.GetBool("displayraster", true); } set { Record.SetBool("displayraster", value); } }
        public bool UseLights { get { return Record.GetBool("uselights"); } set { Record.SetBool("uselights", value); } }
        public bool UseAnnotationScale { get { return Record.GetBool("useannotationscale"); } set { Record.SetBool("useannotationscale", value); } }
        public double DisplayScale => Record.GetDouble("displayscale", 1.0);
        public DPoint3d Offset => Record.PointAt(0);
        /// <summary>Geographic attachment needs geographic coordinate systems on both files (config GCS).</summary>
        public bool CanGeographicProject => HostStandIn.Session.ActiveFile.ConfigVariables.ContainsKey("GCS");
        public AttachmentMethod AttachMethod { get { return (AttachmentMethod)Record.GetInt("attachmethod"); } set { Record.SetInt("attachmethod", (int)value); } }

    }
}
