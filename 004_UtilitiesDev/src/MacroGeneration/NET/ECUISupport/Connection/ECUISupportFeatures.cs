/*
 * Holds the feature aspect identifiers that gate the element display commands, as static read-only
 * fields; the class has no instances or behaviour.
 */
using Bentley.PowerPlatform;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// The feature aspects that gate the element display commands.
    /// </summary>
    public sealed class ECUISupportFeatures
    {
        /// <summary>
        /// Private, so the class serves only as a holder of the fields below.
        /// </summary>
        private ECUISupportFeatures()
        {
        }

        public static readonly AspectID Trans = unchecked((AspectID)0xECD10001);
        public static readonly AspectID WindowIsolate = unchecked((AspectID)0xECD10002);
        public static readonly AspectID Highlight = unchecked((AspectID)0xECD10003);
        public static readonly AspectID Zoom = unchecked((AspectID)0xECD10004);
        public static readonly AspectID SelectECInstances = unchecked((AspectID)0xECD10005);
    }
}
