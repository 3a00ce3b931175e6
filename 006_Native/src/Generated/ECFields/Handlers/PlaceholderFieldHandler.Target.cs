namespace ObneVik
{
  public partial class PlaceHolderCellFieldHandler
  {
    // The target of a placeholder cell field is the placeholder cell the host hands in with the field
    // ("PlaceHolderCellObject"), else the field's dependent element.
    public override object GetTarget( ECField field, Bentley.Internal.MicroStation.Fields.EvaluationReason reason )
    {
      if (null == field)
        return null;

      object cell = field.GetData("PlaceHolderCellObject");
      if (null != cell)
        return cell;

      ECFieldElement dependentElement = field.GetDependentElement(0);
      if (null == dependentElement)
        return null;
      return dependentElement.GetManagedElement();
    }
  }
}
