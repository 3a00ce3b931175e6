namespace Bentley.MicroStation.Templates.Support
{
    // The feature aspect under which materials are migrated to the render material library.
    internal static class RenderMigrationMessages
    {
        internal const Bentley.PowerPlatform.AspectID RenderMaterialMigration_FeatureAspectProviderID = (Bentley.PowerPlatform.AspectID)101;
    }
}
