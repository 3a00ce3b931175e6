namespace Bentley.Building.Mechanical.Api
{
  /// <summary>
  /// Class used to lookup the symbology name for various level types based
  /// on a given component type.
  /// </summary>
  public class SymbologyTypeLookup
  {
    /// <summary>
    /// Returns the symbology type to be used for a given model/component
    /// type based on the component type provided.
    /// </summary>
    /// <param name="componentType">The symbol basis type of the component.</param>
    public static string GetModelSymbology(Bentley.Building.Mechanical.Api.BMSymbolBasisType componentType)
    {
      // Piping is the fallback. Any type not listed below, including enum values added later, gets
      // piping symbology.
      string symbName = "OP_SYMBOLOGY_PIPING";
      switch (componentType)
      {
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.PipingSymbology:
          symbName = "OP_SYMBOLOGY_PIPING";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.EquipmentSymbology:
          symbName = "OP_SYMBOLOGY_EQUIPMENT";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.TraySymbology:
          symbName = "OP_SYMBOLOGY_TRAY";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ConduitSymbology:
          symbName = "OP_SYMBOLOGY_CONDUIT";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.HvacSymbology:
          symbName = "OP_SYMBOLOGY_HVAC";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.SupportSymbology:
          symbName = "OP_SYMBOLOGY_SUPPORT";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.StructuralSymology:
          symbName = "OP_SYMBOLOGY_STRUCTURAL";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ArchSymbology:
          symbName = "OP_SYMBOLOGY_ARCH";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.AreaSymbology:
          symbName = "OP_SYMBOLOGY_AREA";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ReservedAreaSymbology:
          symbName = "OP_SYMBOLOGY_RESERVED_AREA";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.NoteSymbology:
          symbName = "OP_SYMBOLOGY_NOTE";
          break;
      }
      return symbName;
    } // GetModelSymbology

    /// <summary>
    /// Returns the symbology type to be used for a given insulation level
    /// type based on the component type provided.
    /// </summary>
    /// <param name="componentType">The symbol basis type of the component.</param>
    public static string GetInsulationSymbology(Bentley.Building.Mechanical.Api.BMSymbolBasisType componentType)
    {
      // Area, ReservedArea and Note have no insulation case, so they return the piping insulation
      // name. The same holds for any unlisted type.
      string symbName = "OP_SYMBOLOGY_PIPING_INSULATION";
      switch (componentType)
      {
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.PipingSymbology:
          symbName = "OP_SYMBOLOGY_PIPING_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.EquipmentSymbology:
          symbName = "OP_SYMBOLOGY_EQUIPMENT_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.TraySymbology:
          symbName = "OP_SYMBOLOGY_TRAY_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ConduitSymbology:
          symbName = "OP_SYMBOLOGY_CONDUIT_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.HvacSymbology:
          symbName = "OP_SYMBOLOGY_HVAC_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.SupportSymbology:
          symbName = "OP_SYMBOLOGY_SUPPORT_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.StructuralSymology:
          symbName = "OP_SYMBOLOGY_STRUCTURAL_INSULATION";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ArchSymbology:
          symbName = "OP_SYMBOLOGY_ARCH_INSULATION";
          break;
      }
      return symbName;
    }

    /// <summary>
    /// Returns the symbology type to be used for a given center line level
    /// type based on the component type provided.
    /// </summary>
    /// <param name="componentType">The symbol basis type of the component.</param>
    public static string GetCenterLineSymbology(Bentley.Building.Mechanical.Api.BMSymbolBasisType componentType)
    {
      // Area, ReservedArea and Note have no centerline case, so they return the piping centerline
      // name. The same holds for any unlisted type.
      string symbName = "OP_SYMBOLOGY_PIPING_CENTERLINE";
      switch (componentType)
      {
        // The piping case repeats the default. Removing it would give the same result, but it
        // keeps the list complete for that type.
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.PipingSymbology:
          symbName = "OP_SYMBOLOGY_PIPING_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.EquipmentSymbology:
          symbName = "OP_SYMBOLOGY_EQUIPMENT_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.TraySymbology:
          symbName = "OP_SYMBOLOGY_TRAY_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ConduitSymbology:
          symbName = "OP_SYMBOLOGY_CONDUIT_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.HvacSymbology:
          symbName = "OP_SYMBOLOGY_HVAC_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.SupportSymbology:
          symbName = "OP_SYMBOLOGY_SUPPORT_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.StructuralSymology:
          symbName = "OP_SYMBOLOGY_STRUCTURAL_CENTERLINE";
          break;
        case Bentley.Building.Mechanical.Api.BMSymbolBasisType.ArchSymbology:
          symbName = "OP_SYMBOLOGY_ARCH_CENTERLINE";
          break;
      }
      return symbName;
    }
  }
}
