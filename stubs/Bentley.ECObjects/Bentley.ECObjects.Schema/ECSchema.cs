// Stand-in for Bentley.ECObjects.Schema.ECSchema (EC framework): an in-memory EC schema.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public class ECSchema : IECSchema
    {
        readonly List<IECClass> classes = new List<IECClass>();
        string displayLabel;

        public ECSchema(string name, int versionMajor, int versionMinor, string namespacePrefix)
        {
            Name = name;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            NamespacePrefix = namespacePrefix;
        }

        public string Name { get; }
        public int VersionMajor { get; }
        public int VersionMinor { get; }
        public string NamespacePrefix { get; set; }
        public string FullName => ECObjects.FormatFullSchemaName(Name, VersionMajor, VersionMinor);

        public string DisplayLabel
        {
            get { return displayLabel ?? Name; }
            set { displayLabel = value; }
        }

        public string Description { get; set; }

        public IECClass this[string className] => GetClass(className);

        public IECClass GetClass(string className) =>
            classes.FirstOrDefault(c => string.Equals(c.Name, className, StringComparison.Ordinal));

        public IECClass[] GetClasses() => classes.ToArray();

        public void AddClass(IECClass ecClass)
        {
            if (GetClass(ecClass.Name) != null)
                throw new ArgumentException($"schema {Name} already has a class {ecClass.Name}");
            classes.Add(ecClass);
            if (ecClass is ECClass inMemory) inMemory.Schema = this;
        }

        /// <summary>Releases spare capacity once the schema is complete.</summary>
        public void TrimToSize() => classes.TrimExcess();

        public override string ToString() => FullName;
    }
}
