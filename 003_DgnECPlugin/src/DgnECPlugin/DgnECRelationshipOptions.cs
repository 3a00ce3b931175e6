using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Where the element paths of a relationship are stored.
    /// </summary>
    public enum PointerPersistence
    {
        /// <summary>Both ends store the path to the other.</summary>
        BothInstancesStorePointers = 0,
        /// <summary>Only the source stores the paths to its targets.</summary>
        SourceInstanceStoresTargetPointers = 1,
        /// <summary>Only the target stores the paths to its sources.</summary>
        TargetInstanceStoresSourcePointers = 2,
    }

    /// <summary>
    /// The "DgnECRelationshipOptions" custom attribute of a relationship class (its PointerPersistence property).
    /// </summary>
    public sealed class DgnECRelationshipOptions : IECCustomAttributeWrapper
    {
        PointerPersistence m_pointerPersistence;

        public string CustomAttributeName { get { return "DgnECRelationshipOptions"; } }

        public PointerPersistence PointerPersistence { get { return m_pointerPersistence; } }

        public void Load (IECInstance customAttribute)
        {
            m_pointerPersistence = PointerPersistence.BothInstancesStorePointers;
            IECPropertyValue value = customAttribute["PointerPersistence"];
            if (null != value && !value.IsNull)
                m_pointerPersistence = (PointerPersistence)value.IntValue;
        }
    }

    /// <summary>
    /// A custom attribute read into an object of the plugin.
    /// </summary>
    public interface IECCustomAttributeWrapper
    {
        string CustomAttributeName { get; }
        void Load (IECInstance customAttribute);
    }

    /// <summary>
    /// The custom attributes of a class as objects of the plugin.
    /// </summary>
    internal static class ECClassCustomAttributeExtensions
    {
        /// <summary>
        /// The custom attribute of the wrapper's name on the class, read; null when the class has none.
        /// </summary>
        internal static T GetCustomAttribute<T> (this IECClass ecClass) where T : class, IECCustomAttributeWrapper, new ()
        {
            T wrapper = new T ();
            IECInstance customAttribute = ecClass.GetCustomAttributes (wrapper.CustomAttributeName);
            if (null == customAttribute)
                return null;
            wrapper.Load (customAttribute);
            return wrapper;
        }
    }
}
