// Stand-in for the native struct Bentley.DgnCache (MicroStation native API) and its static functions, used through
// pointers: the element cache of a model of the host stand-in's design file, holding that model. Read-only is kept
// per design file.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HostStandIn;

namespace Bentley
{
    public unsafe struct DgnCache
    {
        static readonly Dictionary<ModelRecord, IntPtr> caches = new Dictionary<ModelRecord, IntPtr>();
        static readonly Dictionary<ModelRecord, IntPtr> modelRefs = new Dictionary<ModelRecord, IntPtr>();
        static readonly HashSet<HostStandIn.DesignFile> readOnlyFiles = new HashSet<HostStandIn.DesignFile>();

        /// <summary>GCHandle of the host stand-in's HostStandIn.ModelRecord.</summary>
        public IntPtr model;

        public static ModelRecord ModelOf(DgnCache* cache) => cache == null ? null : (ModelRecord)GCHandle.FromIntPtr(cache->model).Target;

        /// <summary>Stand-in host: the cache of a model.</summary>
        public static DgnCache* For(ModelRecord model)
        {
            if (!caches.TryGetValue(model, out var pointer))
            {
                pointer = Marshal.AllocHGlobal(sizeof(DgnCache));
                ((DgnCache*)pointer)->model = GCHandle.ToIntPtr(GCHandle.Alloc(model));
                caches[model] = pointer;
            }
            return (DgnCache*)pointer;
        }

        /// <summary>Stand-in host: a model reference to a model.</summary>
        public static Bentley.Ustn.DgnModelRef* ModelRefFor(ModelRecord model)
        {
            if (!modelRefs.TryGetValue(model, out var pointer))
            {
                pointer = Marshal.AllocHGlobal(sizeof(Bentley.Ustn.DgnModelRef));
                ((Bentley.Ustn.DgnModelRef*)pointer)->model = GCHandle.ToIntPtr(GCHandle.Alloc(model));
                modelRefs[model] = pointer;
            }
            return (Bentley.Ustn.DgnModelRef*)pointer;
        }

        internal static bool IsFileReadOnly(HostStandIn.DesignFile file) => readOnlyFiles.Contains(file);

        public static int IsReadOnly(DgnCache* cache) => isReadOnly(cache);

        public static int isReadOnly(DgnCache* cache) => ModelOf(cache) != null && readOnlyFiles.Contains(ModelOf(cache).File) ? 1 : 0;

        public static void setReadOnly(DgnCache* cache, int readOnly)
        {
            var file = ModelOf(cache)?.File;
            if (file == null) return;
            if (readOnly != 0) readOnlyFiles.Add(file); else readOnlyFiles.Remove(file);
        }

        /// <summary>Units of resolution per master unit: the stand-in's master unit is the meter, at 1000 UORs.</summary>
        public static double dgnCache_getUorPerMaster(DgnCache* cache) => 1000.0;

        /// <summary>
        /// Fixed here for every model. MicroStation derives UORs per meter from each model's own
        /// working units.
        /// </summary>
        public static double dgnCache_getUorPerMeter(DgnCache* cache) => 1000.0;
    }
}
