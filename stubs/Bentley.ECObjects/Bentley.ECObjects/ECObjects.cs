// Stand-in for Bentley.ECObjects.ECObjects (EC framework): the primitive types and the registry of schema locaters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects
{
    public static class ECObjects
    {
        static readonly List<IECSchemaLocater> locaters = new List<IECSchemaLocater>();

        public static readonly IECPrimitiveType StringType = new ECPrimitiveType("string", typeof(string));
        public static readonly IECPrimitiveType IntegerType = new ECPrimitiveType("int", typeof(int));
        public static readonly IECPrimitiveType DoubleType = new ECPrimitiveType("double", typeof(double));
        public static readonly IECPrimitiveType BooleanType = new ECPrimitiveType("boolean", typeof(bool));
        public static readonly IECPrimitiveType DateTimeType = new ECPrimitiveType("dateTime", typeof(DateTime));
        public static readonly IECPrimitiveType PointType = new ECPrimitiveType("point3d", typeof(Bentley.Geometry.DPoint3d));

        public static void AddSchemaLocater(IECSchemaLocater locater)
        {
            lock (locaters)
                if (!locaters.Contains(locater)) locaters.Add(locater);
        }

        public static void RemoveSchemaLocater(IECSchemaLocater locater)
        {
            lock (locaters) locaters.Remove(locater);
        }

        /// <summary>The schema the context's connection holds, else asks the registered locaters, highest priority first; null when none has it.</summary>
        public static IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType, IECSchema parentSchema, object context)
        {
            var connection = context as Bentley.ECSystem.Repository.RepositoryConnection;
            var held = connection == null ? null : Bentley.EC.Persistence.PersistenceServiceFactory.GetService().SupportsSchema(connection, connection.ECPluginId, schemaName, versionMajor, versionMinor, matchType);
            if (held != null) return held;
            IECSchemaLocater[] ordered;
            lock (locaters) ordered = locaters.OrderByDescending(l => l.GetPriority(context)).ToArray();
            foreach (var locater in ordered)
            {
                var schema = locater.LocateSchema(schemaName, versionMajor, versionMinor, matchType, parentSchema, context);
                if (schema != null) return schema;
            }
            return null;
        }

        /// <summary>Same, for a full name "Name.MM.mm" (or a bare name, any version).</summary>
        /// <summary>The schema of that full name (latest version when the name has none).</summary>
        public static IECSchema LocateSchema(string schemaFullName) => LocateSchema(schemaFullName, SchemaMatchType.Exact, null, null);

        public static IECSchema LocateSchema(string schemaFullName, SchemaMatchType matchType, IECSchema parentSchema, object context)
        {
            var parts = schemaFullName.Split('.');
            int major = 0, minor = 0;
            if (parts.Length >= 3 && int.TryParse(parts[parts.Length - 2], out major) && int.TryParse(parts[parts.Length - 1], out minor))
                return LocateSchema(string.Join(".", parts.Take(parts.Length - 2)), major, minor, matchType, parentSchema, context);
            return LocateSchema(schemaFullName, 0, 0, SchemaMatchType.Latest, parentSchema, context);
        }

        /// <summary>A double from its text in the invariant or the current culture.</summary>
        public static double StringToDouble(string text)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value)) return value;
            return double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture);
        }

        public static string FormatFullSchemaName(string schemaName, int versionMajor, int versionMinor) =>
            string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}", schemaName, versionMajor, versionMinor);

        static readonly System.Collections.Generic.Dictionary<string, IECType> installedTypes = new System.Collections.Generic.Dictionary<string, IECType>();

        /// <summary>The type installed under that name, or null.</summary>
        public static IECType GetInstalledType(string name) => installedTypes.TryGetValue(name, out var type) ? type : null;

        public static void AddInstalledType(string name, IECType type) => installedTypes[name] = type;
    }
}
