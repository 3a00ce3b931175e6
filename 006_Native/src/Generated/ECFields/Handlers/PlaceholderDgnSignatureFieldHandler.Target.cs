namespace ObneVik
{
  public partial class PlaceholderDgnSignatureCellFieldHandler
  {
    // The target of a placeholder signature cell field is the signature placeholder cell the host hands in with the
    // field ("PlaceholderDgnSignatureCellObject"), else the field's dependent element.
    public override object GetTarget( ECField field, Bentley.Internal.MicroStation.Fields.EvaluationReason reason )
    {
      if (null == field)
        return null;

      object cell = field.GetData("PlaceholderDgnSignatureCellObject");
      if (null != cell)
        return cell;

      ECFieldElement dependentElement = field.GetDependentElement(0);
      if (null == dependentElement)
        return null;
      return dependentElement.GetManagedElement();
    }
  }
}
