// Stand-in for Bentley.ECObjects.Schema.ECRelationshipConstraint (EC framework): the classes allowed at one end of a
// relationship class.
using System.Collections.Generic;

namespace Bentley.ECObjects.Schema
{
    public class ECRelationshipConstraint
    {
        readonly List<ECRelationshipConstraintClass> classes = new List<ECRelationshipConstraintClass>();

        public void Add(IECClass ecClass) => classes.Add(new ECRelationshipConstraintClass(ecClass));

        public ECRelationshipConstraintClass[] GetClasses() => classes.ToArray();

        /// <summary>Whether the class, or one of its base classes, is allowed at this end.</summary>
        public bool SupportsClass(IECClass ecClass) => ecClass != null && classes.Exists(c => ecClass.Is(c.Class));
    }
}
