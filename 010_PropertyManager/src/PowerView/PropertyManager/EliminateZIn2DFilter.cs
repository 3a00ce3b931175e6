/*
 * A presentation filter that hides a point's Z member only when every instance list shown holds 2D
 * data and no 3D data; in any other case it gives no opinion.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
    /// <summary>
    /// Hides the Z member of points when the properties shown are those of 2D elements or models.
    /// </summary>
    internal class EliminateZIn2DFilter : IECPresentationFilter
    {
        public PresentationFilterReturnValue FilterProperty(string requestor, string controlType, string propertyEnabler, string category,
            string stateFileName, IECPropertyValue propertyValue, ECInstanceListSet instanceListSet)
        {
            if (null == propertyValue || null == instanceListSet)
                return PresentationFilterReturnValue.NoOpinion;

            string accessString = propertyValue.AccessString;
            // This matches a bare "Z" or a member ending in ".Z", in either case, such as
            // "Origin.Z" or "origin.z".
            if (!(accessString == "Z" || accessString == "z" || accessString.EndsWith(".Z") || accessString.EndsWith(".z")))
                return PresentationFilterReturnValue.NoOpinion;

            foreach (ECInstanceList list in instanceListSet)
            {
                // A single list that has 3D data or lacks 2D data keeps Z visible.
                if (list.Has3DData || !list.Has2DData)
                    return PresentationFilterReturnValue.NoOpinion;
            }
            // An empty set passes the loop, so the count check keeps Z shown when nothing is
            // listed.
            return instanceListSet.Count > 0 ? PresentationFilterReturnValue.HiddenProperty : PresentationFilterReturnValue.NoOpinion;
        }
    }
}
