// Stand-in for Bentley.ECObjects.Schema.IECSchema (EC framework): a named, versioned set of EC classes.
namespace Bentley.ECObjects.Schema
{
    public interface IECSchema : IExtensibleMetadata
    {
        string Name { get; }
        int VersionMajor { get; }
        int VersionMinor { get; }
        string NamespacePrefix { get; set; }
        /// <summary>"Name.MM.mm"</summary>
        string FullName { get; }
        string DisplayLabel { get; set; }
        string Description { get; set; }
        /// <summary>The class of that name, or null.</summary>
        IECClass this[string className] { get; }
        IECClass GetClass(string className);
        IECClass[] GetClasses();
        void AddClass(IECClass ecClass);
    }
}
