// Stand-in for Bentley.ECObjects.Units.UnitInitialization (EC units): readies the units system (the stand-in's
// standard units need nothing more than being loaded).
namespace Bentley.ECObjects.Units
{
    public static class UnitInitialization
    {
        public static bool Initialized { get; private set; }
        public static void Initialize() => Initialized = true;

        static readonly System.Collections.Generic.List<Bentley.ECObjects.Schema.IECSchema> customizations = new System.Collections.Generic.List<Bentley.ECObjects.Schema.IECSchema>();

        /// <summary>Whether the schema name names a unit customization schema (its name holds "UnitCustomization").</summary>
        public static bool IsUnitCustomizationSchema(string schemaName) =>
            schemaName != null && schemaName.IndexOf("UnitCustomization", System.StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>The names among those given that name unit customization schemas.</summary>
        public static System.Collections.Generic.List<string> CreateListOfUnitCustomizationSchemaNames(string[] schemaNames) =>
            new System.Collections.Generic.List<string>(System.Linq.Enumerable.Where(schemaNames, IsUnitCustomizationSchema));

        /// <summary>Loads the customizations of the schemas into the units system (a schema loaded before is not added twice).</summary>
        public static void LoadUnitsFrameworkCustomizations(Bentley.ECObjects.Schema.IECSchema[] schemas)
        {
            foreach (var schema in schemas)
                if (schema != null && !customizations.Contains(schema))
                    customizations.Add(schema);
        }
    }
}
