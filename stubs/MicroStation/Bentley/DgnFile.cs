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
    }
}
