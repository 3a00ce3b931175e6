// Stand-in for the native struct Bentley.DgnFile (MicroStation native API) and its static functions, used through
// pointers: the host stand-in hands out one per open design file (HostStandIn.DesignFile), holding that file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HostStandIn;

namespace Bentley
{
    public unsafe struct DgnFile
    {
        static readonly Dictionary<HostStandIn.DesignFile, IntPtr> files = new Dictionary<HostStandIn.DesignFile, IntPtr>();

        /// <summary>GCHandle of the host stand-in's HostStandIn.DesignFile.</summary>
        public IntPtr file;

        /// <summary>Stand-in host: the native file pointer of an open design file.</summary>
        public static DgnFile* For(HostStandIn.DesignFile designFile)
        {
            if (!files.TryGetValue(designFile, out var pointer))
            {
                pointer = Marshal.AllocHGlobal(sizeof(DgnFile));
                ((DgnFile*)pointer)->file = GCHandle.ToIntPtr(GCHandle.Alloc(designFile));
                files[designFile] = pointer;
            }
            return (DgnFile*)pointer;
        }

        /// <summary>Stand-in host: the design file a native file pointer holds.</summary>
        public static HostStandIn.DesignFile FileOf(DgnFile* dgnFile) =>
            dgnFile == null ? null : (HostStandIn.DesignFile)GCHandle.FromIntPtr(dgnFile->file).Target;

        /// <summary>The element with that id in any model of the file, or null.</summary>
        public static IElementRef* FindElementByID(DgnFile* dgnFile, ulong elementId, int searchAllModels)
        {
            var element = FileOf(dgnFile)?.Models.Select(m => m.Find((long)elementId)).FirstOrDefault(e => e != null);
            return element == null ? null : (IElementRef*)IElementRef.For(element);
        }

        /// <summary>The file's first model (its default model).</summary>
        public static Bentley.Ustn.DgnModelRef* GetFirstModelRef(DgnFile* dgnFile)
        {
            var model = FileOf(dgnFile)?.Models.FirstOrDefault();
            return model == null ? null : DgnCache.ModelRefFor(model);
        }

        /// <summary>The element cache of a model.</summary>
        public static DgnCache* GetCache(Bentley.Ustn.DgnModelRef* modelRef) =>
            modelRef == null ? null : DgnCache.For((ModelRecord)GCHandle.FromIntPtr(modelRef->model).Target);

        /// <summary>The cache of the file's first model.</summary>
        public static DgnCache* dgnFileObj_getFirstLoadedCache(DgnFile* dgnFile) => GetCache(GetFirstModelRef(dgnFile));

        /// <summary>The cache that holds the file's non-model data (here: the first model's cache).</summary>
        public static DgnCache* GetNonModelCache(DgnFile* dgnFile) => dgnFileObj_getFirstLoadedCache(dgnFile);

        /// <summary>1 unless the file is read-only.</summary>
        public static int IsWriteable(DgnFile* dgnFile) => FileOf(dgnFile) != null && !DgnCache.IsFileReadOnly(FileOf(dgnFile)) ? 1 : 0;

        /// <summary>0 when the file grants the rights asked for (the stand-in's files grant every right unless read-only).</summary>
        public static int CheckRights(DgnFile* dgnFile, int rights, MessageDestination destination) => IsWriteable(dgnFile) == 1 ? 0 : 1;

        /// <summary>The file's format: the stand-in's design files are V8 files (format 3).</summary>
        public static int GetTargetFormat(DgnFile* dgnFile) => FileOf(dgnFile) == null ? 0 : 3;
    }
}
