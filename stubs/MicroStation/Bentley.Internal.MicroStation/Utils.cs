// Stand-in for Bentley.Internal.MicroStation.Utils (MicroStation host API): the model an EC instance of the property
// pane belongs to: its ReferenceObject when that is a model, or the model of the element it presents.
using Bentley.ECObjects.Instance;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class Utils
    {
        public static ModelReference GetModelRefFromInstance(IECInstance instance)
        {
            switch (instance?.ReferenceObject)
            {
                case ModelReference modelRef: return modelRef;
                case ElementRecord element when element.Model != null: return new ModelReference(element.Model);
                default: return null;
            }
        }
    }
}
