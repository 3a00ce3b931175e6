// Stand-in for Bentley.Geometry.Common.IExtendable (Common Geometry library).
using System.Collections.Generic;
namespace Bentley.Geometry.Common
{
    /// <summary>Geometry carrying named user data.</summary>
    public interface IExtendable
    {
        IDictionary<string, object> ExtendedData { get; }
    }
}
