// Stand-in for Bentley.ECObjects.Schema.SchemaMatchType (EC framework): how a located schema's version must match.
namespace Bentley.ECObjects.Schema
{
    public enum SchemaMatchType
    {
        /// <summary>Same major and minor version.</summary>
        Exact,
        /// <summary>Same major version, minor at least the one asked for.</summary>
        Minor,
        /// <summary>The latest version of that name.</summary>
        Latest,
        /// <summary>Latest with the same major version.</summary>
        LatestReadCompatible,
        /// <summary>Latest with the same major and minor version.</summary>
        LatestWriteCompatible,
    }
}
