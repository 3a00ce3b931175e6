/*
 * Link field handler for placeholders. It prefers a link object stored on the field over the base
 * lookup, records that link's ancestry key, and reports a placeholder type that needs no element
 * source.
 */
namespace ObneVik
{
  public class PlaceHolderLinkFieldHandler : LinkPropertiesHandler
  {
    protected override Bentley.DesignLinks.ILink GetLink(ECField field)
    {
      if (field == null)
        return null;

      Bentley.DesignLinks.ILink link = field.GetData("PlaceHolderLinkObject") as Bentley.DesignLinks.ILink;
      if (link != null)
      {
        Bentley.DesignLinks.ILinkTargetSpec targetSpec = link.GetTargetSpec();
        // Stores the ancestry key under the name that GetTarget and ReleaseTarget in
        // LinkPropertiesHandler read, so both take the ancestor-key overloads.
        field.SetData("DemoTargetLinkAncestorKey", targetSpec.GetAncestryKey());
        return link;
      }
      // Without a stored link object, resolution falls back to the dependent element.
      return base.GetLink(field);
    }

    public override string EditorDisplayString
    {
      get
      {
        return Utilities.GetLocalizedString("PlaceHolderLinkProperties");
      }
    }

    public override string Description
    {
      get
      {
        return "Place Holder Link Properties";
      }
    }

    public override string EvaluatorID
    {
      get
      {
        return "PlaceHolderLinkProp";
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
