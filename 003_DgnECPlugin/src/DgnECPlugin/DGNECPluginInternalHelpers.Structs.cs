using System.Runtime.InteropServices;

namespace DGNECPlugin.DGNECPluginInternalHelpers
    {
    /// <summary>
    /// A gcroot of the plugin's native module (decompiler name bc): the GCHandle, as a pointer, of a DgnECRepository.
    /// </summary>
    internal unsafe struct RepositoryRoot
        {
        /// <summary>
        /// A GCHandle keeps its target from being collected until the handle is freed.
        /// </summary>
        internal void* m_handle;
        }
    }

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// The plugin's native app data on a model's cache that drops the cache's index when MicroStation empties the cache
    /// (IndexerDgnCacheTracker_attach); 4 bytes, freed to the cache's heap zone. Used only through pointers.
    /// </summary>
    [StructLayout (LayoutKind.Sequential, Size = 4)]
    internal struct IndexerDgnCacheTracker
        {
        }

    /// <summary>
    /// The plugin's native XAttribute handler of the XAttributes that mark an instance as owner of its element; MicroStation
    /// calls its callbacks. Used only through pointers.
    /// </summary>
    internal struct ECInstanceIsOwnerXAttributeHandler
        {
        }
    }
