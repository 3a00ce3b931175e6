// Stand-in for Bentley.ECObjects.Instance.ECInstance (EC framework): the base of the framework's own instance classes
// (StandaloneECInstance here); its values are reached through IECInstance.
namespace Bentley.ECObjects.Instance
{
    public abstract class ECInstance
    {
        /// <summary>The value of the property the access string names; null when the class has no such property.</summary>
        public IECPropertyValue GetPropertyValue(string accessString) => ((IECInstance)this)[accessString];

        /// <summary>The object the instance presents (IECInstance.ReferenceObject).</summary>
        public object ReferenceObject
        {
            get { return ((IECInstance)this).ReferenceObject; }
            set { ((IECInstance)this).ReferenceObject = value; }
        }
    }
}
