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
