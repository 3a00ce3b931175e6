// Stand-in for Bentley.EC.Controls.ManageTreesDialog's query serialization (EC framework): a tree's defined search is
// kept as text: the search classes (schema full name and class name, "*" marking a polymorphic one), one a line.
using System.Linq;
using System.Text;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public static class ManageTreesDialog
    {
        public static string SerializeQueryToString(ECQuery query, object context)
        {
            if (query == null) return null;
            var text = new StringBuilder();
            foreach (var searchClass in query.SearchClasses)
                text.Append(searchClass.Schema.FullName).Append(':').Append(searchClass.Name)
                    .Append(query.PolymorphicSearchClasses.Contains(searchClass) ? "*" : "").Append('\n');
            return text.ToString();
        }

        /// <summary>The query of the text, with the classes found in the schemas of the connection's store.</summary>
        public static ECQuery DeserializeQueryFromString(string serializedQuery, RepositoryConnection connection)
        {
            if (string.IsNullOrEmpty(serializedQuery)) return null;
            var query = new ECQuery();
            foreach (var line in serializedQuery.Split('\n').Where(l => l.Length > 0))
            {
                var polymorphic = line.EndsWith("*");
                var name = polymorphic ? line.Substring(0, line.Length - 1) : line;
                var separator = name.LastIndexOf(':');
                var schemaName = name.Substring(0, separator);
                var className = name.Substring(separator + 1);
                var schema = Bentley.ECObjects.ECObjects.LocateSchema(schemaName, Bentley.ECObjects.Schema.SchemaMatchType.Exact, null, connection);
                var ecClass = schema?.GetClass(className);
                if (ecClass == null) throw new System.ArgumentException("The search names an unknown class " + name);
                query.AddSearchClass(ecClass, polymorphic);
            }
            return query;
        }
    }
}
