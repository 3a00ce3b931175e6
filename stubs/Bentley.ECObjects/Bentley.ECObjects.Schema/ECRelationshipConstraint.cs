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
    }
}
