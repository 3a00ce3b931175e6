namespace ObneVik
{
  public partial class LinkPropertiesHandler
  {
    // Find the link of the field among the links of its dependent element: by the link key the field holds
    // ("ViewIndexLinkKey"), else by its handler key (and moniker / string properties), else by the path in the
    // dependent element's expression (the first link when there is none).
    private Bentley.DesignLinks.ILink GetLinkFromDependentElement(ECField field)
    {
      ECFieldElement dependentElement = field.GetDependentElement(0);
      if (null == dependentElement)
        return null;

      Bentley.DesignLinks.ILinkTree linkTree = Bentley.DesignLinks.DesignLinks.GetManager().GetLinkTree(dependentElement.GetManagedElement());
      if (null == linkTree)
        return null;

      string linkKey = field.GetData(s_viewIndexLinkKey) as string;
      if (null != linkKey)
        return FindLinkByKey(linkTree, linkKey);

      if (null != field.GetData(s_lookupHandlerKey))
        return LookupLinks(linkTree, field);

      return FindLinkFromPath(linkTree, dependentElement.ExpressionString);
    }

    // The link's target is the file the field is in.
    [return:System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
    private bool TargetInSameFile(ECField field)
    {
      Bentley.DesignLinks.IFileDescriptor fileDescriptor = GetLink(field) as Bentley.DesignLinks.IFileDescriptor;
      if (null == fileDescriptor)
        return false;

      Bentley.Internal.MicroStation.MSDocumentManager docMgr = Bentley.Internal.MicroStation.MSDocumentManager.GetInstance();
      Bentley.Internal.MicroStation.MSDocumentMoniker activeMoniker = docMgr.CreateDocumentMoniker(Bentley.Internal.MicroStation.DgnFileObject.GetMasterFile().FileName, null, null, false);
      return 0 == docMgr.CompareMonikers(fileDescriptor.CreateMonikerObject(), activeMoniker);
    }

    private string GetLinkUserDataBySubID(Bentley.DesignLinks.ILinkTreeLeaf leaf, uint subId)
    {
      return leaf.GetUserData(subId);
    }
  }
}
