/*
 * Converts a field to and from DWG form, identified by an evaluator ID.
 */
namespace ObneVik
{
  public interface IDWGFieldConverter
  {
    int ConvertFromDWG( ECField field, string type, string accessString );
    int ConvertToDWG( ECField field );
    string EvaluatorID{ get; }
  }
}
