// Stand-in for Bentley.PowerPlatform.FeatureAspects (PowerPlatform): tells whether the running product offers a
// feature aspect. The host stand-in stands for the full MicroStation product, which offers every aspect except those
// the host lists in Disallowed.
using System.Collections.Generic;

namespace Bentley.PowerPlatform
{
    public static class FeatureAspects
    {
        /// <summary>Aspects the running product does not offer.</summary>
        public static readonly HashSet<AspectID> Disallowed = new HashSet<AspectID>();

        public static bool IsAllowed(AspectID aspect) => !Disallowed.Contains(aspect);
    }
}
