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

        /// <summary>The custom attribute instances set on the schema.</summary>
        public System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> CustomAttributes { get; } = new System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance>();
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
            else if (ecClass is Lightweight.LightweightClass lightweight) lightweight.Schema = this;
        }

        /// <summary>The schemas this one references.</summary>
        public List<IECSchema> ReferencedSchemas { get; } = new List<IECSchema>();

        /// <summary>Set by SupplementedSchemaBuilder: the supplemental schemas merged into this one (null when none).</summary>
        public SupplementalSchemaInfo SupplementalInformation { get; set; }

        /// <summary>Releases spare capacity once the schema is complete.</summary>
        public void TrimToSize() => classes.TrimExcess();

        public override string ToString() => FullName;
    }
}
