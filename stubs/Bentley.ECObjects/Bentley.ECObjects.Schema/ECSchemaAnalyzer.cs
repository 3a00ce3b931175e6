// Stand-in for Bentley.ECObjects.Schema.ECSchemaAnalyzer (EC framework): the derivation relations among the classes
// of a set of schemas.
using System.Collections.Generic;
using System.Linq;

namespace Bentley.ECObjects.Schema
{
    public class ECSchemaAnalyzer
    {
        readonly IECSchema[] schemas;

        public ECSchemaAnalyzer(IECSchema[] schemas)
        {
            this.schemas = schemas;
        }

        public ECClassDescriptor GetClassDescriptor(IECClass ecClass) =>
            schemas.Any(s => s.GetClass(ecClass.Name) != null) ? new ECClassDescriptor(this, ecClass) : null;

        /// <summary>The descriptor of the class of that name in the schema of that name; null when no schema holds it.</summary>
        public ECClassDescriptor GetClassDescriptor(string schemaName, string className)
        {
            var ecClass = schemas.Where(s => s.Name == schemaName).Select(s => s.GetClass(className)).FirstOrDefault(c => c != null);
            return ecClass == null ? null : new ECClassDescriptor(this, ecClass);
        }

        public class ECClassDescriptor
        {
            readonly ECSchemaAnalyzer analyzer;
            readonly IECClass ecClass;

            internal ECClassDescriptor(ECSchemaAnalyzer analyzer, IECClass ecClass)
            {
                this.analyzer = analyzer;
                this.ecClass = ecClass;
            }

            /// <summary>The classes deriving directly from the class; all those deriving from it when recursive.</summary>
            public List<IECClass> GetDerivedClasses() => GetDerivedClasses(true);

            public List<IECClass> GetDerivedClasses(bool recursive)
            {
                var all = analyzer.schemas.SelectMany(s => s.GetClasses()).ToList();
                var derived = all.Where(c => c.BaseClasses.Any(b => b.Name == ecClass.Name)).ToList();
                if (recursive)
                    foreach (var direct in derived.ToList())
                        derived.AddRange(new ECClassDescriptor(analyzer, direct).GetDerivedClasses(true).Where(c => !derived.Contains(c)));
                return derived;
            }
        }
    }
}
