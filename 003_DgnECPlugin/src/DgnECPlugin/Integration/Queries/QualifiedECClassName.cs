/*
 * Pairs a schema with a class name so the pair can serve as a dictionary key. Both parts are
 * compared by value and hashed together, which lets the traversal filter look up acceptable
 * classes and cache property counts per class.
 */
namespace Bentley.DGNECPlugin
{
    internal class QualifiedECClassName
    {
        private Bentley.ECObjects.Schema.IECSchema m_schema;
        private string m_className;

        public QualifiedECClassName(Bentley.ECObjects.Schema.IECSchema schema, string className)
        {
            // Both parts are required because Equals compares them and GetHashCode dereferences
            // them without null checks.
            if (null == schema)
                throw Bentley.Exceptions.ThrowingPolicy.Apply(new System.ArgumentNullException("schema"));
            if (null == className)
                throw Bentley.Exceptions.ThrowingPolicy.Apply(new System.ArgumentNullException("className"));

            m_schema = schema;
            m_className = className;
        }

        public override bool Equals(object    qualifiedECClassName)
        {
            if (object.ReferenceEquals(this, qualifiedECClassName))
                return true;

            // An argument of another type becomes null through 'as', which the typed overload
            // turns into false.
            return Equals(qualifiedECClassName as QualifiedECClassName);
        }

        protected bool Equals(QualifiedECClassName      qualifiedECClassName)
        {
            if (qualifiedECClassName == null)
                return false;

            return object.Equals(m_schema, qualifiedECClassName.m_schema)
                        && object.Equals(m_className, qualifiedECClassName.m_className);
        }

        public override int GetHashCode()
        {
            // Mixes both hashes: a class-name hash of 2 and a schema hash of 5 give 2 * 29 + 5 =
            // 63.
            int     hashCode = m_className.GetHashCode() * 29;

            return m_schema.GetHashCode() + hashCode;
        }
    }
}
