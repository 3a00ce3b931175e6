using System;

using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Helpers of the undo marks (MarkEntry).
    /// </summary>
    internal static class GraphicsOperationHelper
    {
        /// <summary>
        /// Copies the value of a property from the source instance to the target instance.
        /// </summary>
        public static void CopyProperty(IECInstance target, IECInstance source, string propertyName)
        {
            if (null == target || null == source)
                return;

            IECPropertyValue from = source.GetPropertyValue(propertyName);
            IECPropertyValue to = target.FindPropertyValue(propertyName, true, false, false);
            if (null == from || null == to)
                return;

            if (from.IsNull)
                to.SetToNull();
            else
                to.NativeValue = from.NativeValue;
        }
    }
}
