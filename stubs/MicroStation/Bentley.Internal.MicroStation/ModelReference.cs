// Stand-in for Bentley.Internal.MicroStation.ModelReference (MicroStation host API): a model of the open design
// file; Active is the host stand-in's active model.
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public partial class ModelReference
    {
        public ModelRecord Model { get; }

        public ModelReference(ModelRecord model) { Model = model; ModelHandle.Model = model; }

        public static ModelReference Active => new ModelReference(HostStandIn.Session.ActiveModel);

        /// <summary>The element of this model with that ID, or null.</summary>
        public Elements.Element FindElementByID(long elementId) => Elements.Element.FromRecord(Model?.Find(elementId));

        /// <summary>Units of resolution per meter: the stand-in's design files are in millimetres.</summary>
        public double UORsPerMeter => 1000.0;

        /// <summary>Storage units per meter: the stand-in stores in UORs.</summary>
        public double StorageUnitsPerMeter => UORsPerMeter;

        /// <summary>The model's insertion base (UORs), kept as the design file's variable "MODEL.INSBASE" = "x,y,z".</summary>
        public Bentley.Geometry.DPoint3d InsertionBase
        {
            get
            {
                var point = new Bentley.Geometry.DPoint3d();
                if (Model?.File != null && Model.File.ConfigVariables.TryGetValue(Model.Name + ".INSBASE", out var text))
                {
                    var xyz = text.Split(',');
                    point.Init(double.Parse(xyz[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(xyz[1], System.Globalization.CultureInfo.InvariantCulture),
                        xyz.Length > 2 ? double.Parse(xyz[2], System.Globalization.CultureInfo.InvariantCulture) : 0.0);
                }
                return point;
            }
            set
            {
                Model.File.ConfigVariables[Model.Name + ".INSBASE"] =
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", value.X, value.Y, value.Z);
            }
        }

        /// <summary>Units of resolution per master unit: master units are metres unless config MASTER_UNIT_UORS says otherwise.</summary>
        public double UORsPerMasterUnit => Model?.File != null && Model.File.ConfigVariables.TryGetValue("MASTER_UNIT_UORS", out var uors)
            ? double.Parse(uors, System.Globalization.CultureInfo.InvariantCulture) : UORsPerMeter;

        /// <summary>3D unless the design file says "config MODEL_3D = false".</summary>
        public bool Is3D => !(Model?.File != null && Model.File.ConfigVariables.TryGetValue("MODEL_3D", out var is3d) && is3d.Trim().ToLowerInvariant() == "false");

        /// <summary>Read-only when the design file says "config READONLY = true".</summary>
        public bool IsReadOnly => Model?.File != null && Model.File.ConfigVariables.TryGetValue("READONLY", out var ro) && ro.Trim().ToLowerInvariant() == "true";

        /// <summary>Whether the model's annotation scale is given to its annotations: "config <model>.PROPAGATEANNOTATIONSCALE = true".</summary>
        public bool IsPropagateAnnotationScale
        {
            get { return Model?.File != null && Model.File.ConfigVariables.TryGetValue(Model.Name + ".PROPAGATEANNOTATIONSCALE", out var on) && on.Trim().ToLowerInvariant() == "true"; }
            set { Model.File.ConfigVariables[Model.Name + ".PROPAGATEANNOTATIONSCALE"] = value ? "true" : "false"; }
        }

        public bool IsActive => Model != null && Model == HostStandIn.Session.ActiveModel;
        public bool IsSelfAttachmentToActive => false;
        public bool IsNonModel => false;
        /// <summary>
        /// Always zero in this stub, unlike the host, which gives the native design file of the
        /// model.
        /// </summary>
        public System.IntPtr MSDgnFileIntPtr => System.IntPtr.Zero;
        public ModelHandle ModelHandle { get; set; } = new ModelHandle();

        /// <summary>The native model reference the host hands out for this model.</summary>
        public unsafe Bentley.Ustn.DgnModelRef* DgnModelRefPtr => Model == null ? null : Bentley.DgnCache.ModelRefFor(Model);
    }
}
