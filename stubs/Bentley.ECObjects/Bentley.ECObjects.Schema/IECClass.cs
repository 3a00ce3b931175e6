// Stand-in for Bentley.ECObjects.Schema.IECClass (EC framework): an EC class, the properties it holds, instance factory.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public interface IECClass : IEnumerable<IECProperty>, IECType, IExtensibleMetadata
    {
        string Name { get; }
        /// <summary>"SchemaName:ClassName"</summary>
        string FullName { get; }
        string DisplayLabel { get; set; }
        string Description { get; set; }
        IECSchema Schema { get; }
        bool IsStruct { get; }
        /// <summary>The property of that name, or null.</summary>
        IECProperty this[string propertyName] { get; }
        void Add(IECProperty property);
        IECInstance CreateInstance();
        /// <summary>The classes this one derives from (empty when none).</summary>
        IECClass[] BaseClasses { get; }
    }
}
