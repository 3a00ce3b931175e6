/*
 * Field handler whose description reads Place Holder Signature Cell Properties. It reports a
 * placeholder type that needs no element source, returns fixed editor text and evaluator ID, and
 * seeds new fields from a template's data dictionary.
 */
namespace ObneVik
{
  public partial class PlaceholderDgnSignatureCellFieldHandler : ECPropertyFieldHandler
  {
    unsafe private TransElemDescr* m_transientEdP;
    /// <summary>
    /// Copies entries by extracting the template's dictionary as a string and loading that string
    /// into the destination.
    /// </summary>
    public override void CopyDataDictionaryFromTemplate(ECField destField, ECField templateField)
    {
      destField.LoadDataDictionaryFromString(templateField.ExtractStringFromDataDictionary());
    }

    public override string EditorDisplayString
    {
      get
      {
        return Utilities.GetLocalizedString("PlaceholderDgnSignatureCellProperties");
      }
    }

    public override string Description
    {
      get
      {
        return "Place Holder Signature Cell Properties";
      }
    }

    public override string EvaluatorID
    {
      get
      {
        return "PlaceholderDgnSignatureCellProp";
      }
    }

    public override bool ElementSourceRequired
    {
      get
      {
        return false;
      }
    }

    public override bool IsPlaceHolderType
    {
      get
      {
        return true;
      }
    }

  }
}
