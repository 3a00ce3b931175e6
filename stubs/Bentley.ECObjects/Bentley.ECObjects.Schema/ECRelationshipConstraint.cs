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

        /// <summary>The most instances at this end (int.MaxValue: unbounded, "N").</summary>
        public int UpperLimit { get; set; } = int.MaxValue;

        /// <summary>Whether classes derived from the constraint classes are allowed too.</summary>
        public bool IsPolymorphic { get; set; } = true;

        /// <summary>Whether the class, or one of its base classes, is allowed at this end.</summary>
        public bool SupportsClass(IECClass ecClass) => ecClass != null && classes.Exists(c => ecClass.Is(c.Class));
    }
}
