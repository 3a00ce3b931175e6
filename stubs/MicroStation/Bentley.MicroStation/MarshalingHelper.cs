// Stand-in for the host's Bentley.MicroStation.MarshalingHelper: allocates and frees zeroed native memory for structs.
using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation
{
    public static class MarshalingHelper
    {
        public static unsafe void* AllocateNativeStruct(int size)
        {
            var memory = Marshal.AllocHGlobal(size);
            for (var i = 0; i < size; i++) ((byte*)memory)[i] = 0;
            return (void*)memory;
        }

        public static unsafe void FreeNativeStruct(void* memory)
        {
            if (memory != null) Marshal.FreeHGlobal((IntPtr)memory);
        }
    }
}
