/*
 * Field handler whose description reads Place Holder Cell Properties. It reports a placeholder
 * type that needs no element source, returns fixed editor text and evaluator ID, and seeds new
 * fields from a template's data dictionary.
 */
namespace ObneVik
{
  public partial class PlaceHolderCellFieldHandler : ECPropertyFieldHandler
  {
    unsafe private TransElemDescr* m_transientEdP;
    /// <summary>
    /// The copy goes through the dictionary's string form: extracted from the template, then loaded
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
        return Utilities.GetLocalizedString("PlaceHolderCellProperties");
      }
    }

    public override string Description
    {
      get
      {
        return "Place Holder Cell Properties";
      }
    }

    public override string EvaluatorID
    {
      get
      {
        return "PlaceHolderCellProp";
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
