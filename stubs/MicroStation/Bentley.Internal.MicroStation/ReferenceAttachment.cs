// Stand-in for Bentley.Internal.MicroStation.ReferenceAttachment (MicroStation host API): a reference attached to the
// active model: its attach name and the model it shows. Its settings are kept as the active design file's variables
// "REF.<attach name>.<setting>" (e.g. "config REF.site.DISPLAY = false", "config REF.site.OFFSET = 1000,0,0");
// unset ones have the host's defaults.
using System;
using System.Globalization;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class ReferenceAttachment : ModelReference
    {
        public ReferenceAttachment(ModelRecord model, string attachName) : base(model) { AttachName = attachName; }

        public string AttachName { get; }

        public enum RefGlobalLineStyleScale { None = 0, Master = 1, Reference = 2, Both = 3 }
        public enum RefNestMode { None = 0, Live = 1, Cell = 2, Dynamic = 3 }
        public enum RefNestOverride { AsRequired = 0, Always = 1, Never = 2 }
        public enum RefNewLevelDisplay { FromConfig = 0, Always = 1, Never = 2 }
        public enum RefVisibleEdgeDisplay { Dynamic = 0, Cached = 1, Legacy = 2 }
        public enum RefActivateStatus { ReadOnly = 0, Activated = 1, WriteLocked = 2 }

        string Get(string key, string unset) =>
            HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("REF." + AttachName + "." + key, out var value) ? value : unset;
        void Set(string key, object value) =>
            HostStandIn.Session.ActiveFile.ConfigVariables["REF." + AttachName + "." + key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        bool Flag(string key, bool unset) => bool.Parse(Get(key, unset.ToString()));
        int Number(string key) => int.Parse(Get(key, "0"), CultureInfo.InvariantCulture);
        double Real(string key, double unset) => double.Parse(Get(key, unset.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        T Kind<T>(string key) where T : struct => (T)Enum.Parse(typeof(T), Get(key, "0"), true);

        public string LogicalName { get { return Get("LOGICAL", string.Empty); } set { Set("LOGICAL", value); } }
        public new string Description { get { return Get("DESCRIPTION", string.Empty); } set { Set("DESCRIPTION", value); } }
        public string NamedGroup { get { return Get("NAMEDGROUP", string.Empty); } set { Set("NAMEDGROUP", value); } }
        public string Presentation => Get("PRESENTATION", string.Empty);
        public string Revision => Get("REVISION", string.Empty);
        public string GCSName => Get("GCS", string.Empty);
        /// <summary>The full path of the referenced file.</summary>
        public string FileName => Model?.File?.Path ?? string.Empty;
        public IntPtr DgnFileIntPtr { get { unsafe { return Model?.File == null ? IntPtr.Zero : (IntPtr)Bentley.DgnFile.For(Model.File); } } }

        /// <summary>Symbology templates need a display style capable reference: settable unless "SYMBOLOGYTEMPLATES = false".</summary>
        public bool IsSymbologyTemplateSupported => Flag("SYMBOLOGYTEMPLATES", true);
        public string SymbologyTemplate { get { return Get("SYMBOLOGYTEMPLATE", string.Empty); } set { Set("SYMBOLOGYTEMPLATE", value); } }

        public int Slot => Number("SLOT");
        public int DisplayPriority => Number("PRIORITY");
        public uint Level { get { return (uint)Number("LEVEL"); } set { Set("LEVEL", value); } }
        public int NestDepth { get { return Number("NESTDEPTH"); } set { Set("NESTDEPTH", value); } }
        public RefNestMode NestMode { get { return Kind<RefNestMode>("NESTMODE"); } set { Set("NESTMODE", value); } }
        public RefNestOverride NestOverride { get { return Kind<RefNestOverride>("NESTOVERRIDE"); } set { Set("NESTOVERRIDE", value); } }
        public RefNewLevelDisplay NewLevelDisplay { get { return Kind<RefNewLevelDisplay>("NEWLEVELDISPLAY"); } set { Set("NEWLEVELDISPLAY", value); } }
        public RefGlobalLineStyleScale GlobalLineStyleScale { get { return Kind<RefGlobalLineStyleScale>("LINESTYLESCALE"); } set { Set("LINESTYLESCALE", value); } }
        public RefVisibleEdgeDisplay VisibleEdgeDisplay { get { return Kind<RefVisibleEdgeDisplay>("VISIBLEEDGES"); } set { Set("VISIBLEEDGES", value); } }
        public RefActivateStatus ActivateStatus => Kind<RefActivateStatus>("ACTIVATE");
        /// <summary>Visible edges can be set for 3D references only.</summary>
        public bool IsVisibleEdgeDisplayAllowed => Is3D;

        public bool Display { get { return Flag("DISPLAY", true); } set { Set("DISPLAY", value); } }
        public bool Snap { get { return Flag("SNAP", true); } set { Set("SNAP", value); } }
        public bool Locate { get { return Flag("LOCATE", true); } set { Set("LOCATE", value); } }
        public bool DisplayRasterRefs { get { return Flag("RASTERREFS", true); } set { Set("RASTERREFS", value); } }
        public bool UseLights { get { return Flag("USELIGHTS", false); } set { Set("USELIGHTS", value); } }
        public bool ScaleLineStyles { get { return Flag("SCALELINESTYLES", true); } set { Set("SCALELINESTYLES", value); } }
        public bool TreatAsElement { get { return Flag("TREATASELEMENT", false); } set { Set("TREATASELEMENT", value); } }
        public bool TrueScale { get { return Flag("TRUESCALE", true); } set { Set("TRUESCALE", value); } }
        public bool ClipFront { get { return Flag("CLIPFRONT", false); } set { Set("CLIPFRONT", value); } }
        public bool ClipBack { get { return Flag("CLIPBACK", false); } set { Set("CLIPBACK", value); } }
        public bool PlotAs3D { get { return Flag("PLOTAS3D", false); } set { Set("PLOTAS3D", value); } }
        public bool UseActiveAnnotationScale { get { return Flag("ACTIVEANNOTATIONSCALE", false); } set { Set("ACTIVEANNOTATIONSCALE", value); } }
        public bool IgnoreWhenLiveNesting { get { return Flag("IGNORELIVENEST", false); } set { Set("IGNORELIVENEST", value); } }
        public bool Anonymous => Flag("ANONYMOUS", false);
        /// <summary>Changeable unless the design file says "REF.<name>.MODIFIABLE = false" or the master file is read-only.</summary>
        public bool Modifiable => Flag("MODIFIABLE", true) && !Active.IsReadOnly;

        /// <summary>Master units per reference unit.</summary>
        public double DisplayScale => Real("SCALE", 1.0);
        /// <summary>0 (opaque) to 1 (invisible).</summary>
        public double Transparency { get { return Real("TRANSPARENCY", 0.0); } set { Set("TRANSPARENCY", value); } }

        /// <summary>The detail scale of the attachment (a named scale), 1:1 when unset.</summary>
        public Scale DetailScale => Scale.FindByFactor(Real("DETAILSCALE", 1.0));

        /// <summary>The reference's offset (UORs of the master): "x,y,z".</summary>
        public DPoint3d Offset
        {
            get
            {
                var xyz = Get("OFFSET", "0,0,0").Split(',');
                return new DPoint3d(double.Parse(xyz[0], CultureInfo.InvariantCulture), double.Parse(xyz[1], CultureInfo.InvariantCulture),
                    xyz.Length > 2 ? double.Parse(xyz[2], CultureInfo.InvariantCulture) : 0.0);
            }
        }

        /// <summary>The attachment's rotation: about the z axis by "REF.<name>.ROTATION" degrees.</summary>
        public void GetRotation(ref DMatrix3d rotation)
        {
            // Only a turn about the z axis can be expressed here. A MicroStation attachment in a
            // 3D model can carry any rotation.
            rotation.InitRotation(2, Angle.FromDegrees(Real("ROTATION", 0.0)));
        }
    }
}
