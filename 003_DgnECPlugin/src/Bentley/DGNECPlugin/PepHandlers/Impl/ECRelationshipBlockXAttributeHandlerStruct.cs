using System;
using System.Runtime.InteropServices;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// The plugin's native XAttribute handler of the relationship blocks (MicroStation calls its callbacks, PluginModule.g_*
    /// and Module1.On*); the managed code sees it only through pointers. The layout is the one Module1's offsets read: the
    /// dependency handler, the transaction handler at 8, the parsed blocks (a GCHandle) at 20, the removed paths
    /// (PepListRoot) at 24, the "master instance" flag at 28 and the block cache (CacheRoot) at 32; then the GCHandles
    /// PluginModule keeps (the block cache and the paths it held before a change, pending undo and redo) and the
    /// undo-pending flag.
    /// </summary>
    [StructLayout (LayoutKind.Explicit)]
    internal struct ECRelationshipBlockXAttributeHandler
        {
        [FieldOffset (0)] internal IDependencyHandler m_dependencyHandler;
        [FieldOffset (8)] internal IXAttributeTransactionHandler m_transactionHandler;
        [FieldOffset (20)] internal int m_parsedBlocks;
        [FieldOffset (24)] internal PepListRoot m_oldPeps;
        [FieldOffset (28)] internal byte m_isMasterInstance;
        [FieldOffset (32)] internal CacheRoot m_cache;
        [FieldOffset (40)] internal IntPtr m_relationBlockCache;
        [FieldOffset (48)] internal IntPtr m_attachedPepCache;
        [FieldOffset (56)] internal IntPtr m_undoPepCache;
        [FieldOffset (64)] internal IntPtr m_redoPepCache;
        [FieldOffset (72)] internal bool m_undoPending;

        /// <summary>
        /// The context of MicroStation's search for why an element path does not resolve: whether the element is missing
        /// from a filled cache.
        /// </summary>
        internal struct UnresolvedReasonFinder
            {
            internal bool m_elementMissing;
            }
        }

    /// <summary>
    /// A gcroot&lt;RelationBlockCache&gt; of the native handler: the GCHandle (as a 32-bit value) of the block cache.
    /// </summary>
    internal struct CacheRoot
        {
        internal int m_handle;
        }

    /// <summary>
    /// A gcroot&lt;List&lt;PepDescriptor&gt;&gt; of the native handler: the GCHandle (as a 32-bit value) of the paths.
    /// </summary>
    internal struct PepListRoot
        {
        internal int m_handle;
        }

    /// <summary>
    /// A gcroot&lt;RelationBlockSetCacheRegistry&gt; of the element's relationship data.
    /// </summary>
    internal struct RegistryRoot
        {
        internal int m_handle;
        }

    /// <summary>
    /// The element app data (ElementRefAppData) the plugin attaches to an element with relationship blocks: after the app
    /// data's own 4 bytes, the registry of the element's relationship sets (RegistryRoot). 8 bytes, freed to the cache's
    /// heap zone.
    /// </summary>
    [StructLayout (LayoutKind.Explicit, Size = 8)]
    internal struct RelationshipData
        {
        [FieldOffset (4)] internal RegistryRoot m_registry;
        }
    }
