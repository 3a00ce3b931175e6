using System;
using System.Collections.Generic;

namespace Bentley.DGNECPlugin
	{
	partial class DgnCacheInfo
		{
		// The plugin's data on a DgnCache (kept on the cache as user data in MicroStation), by cache.
		static readonly Dictionary<IntPtr, DgnCacheInfo> s_cacheInfos = new Dictionary<IntPtr, DgnCacheInfo> ();

		/// <summary>The plugin's data on the cache, created on first use.</summary>
		internal static unsafe DgnCacheInfo GetOrCreate (Bentley.DgnCache* cache)
			{
			DgnCacheInfo info;
			if (!s_cacheInfos.TryGetValue ((IntPtr)cache, out info))
				s_cacheInfos[(IntPtr)cache] = info = new DgnCacheInfo ();
			return info;
			}
		}
	}
