/*
 * Resolves design links for link fields and supplies their targets. GetLink finds the link through
 * the field's dependent element, and subclasses may override it. GetTarget and ReleaseTarget each
 * resolve the link again and pick the ancestor-key overloads when the field stores an ancestry
 * key. Private helpers search a link tree by path, by handler key with optional filters from the
 * field's data dictionary, or by a user-data key. Update checks compare the field's stored target
 * save time with the target document's commit time.
 */
using System.Runtime.InteropServices;

namespace ObneVik
{
  public partial class LinkPropertiesHandler : ECPropertyFieldHandler
  {
    // Member Variables
    static string s_lookupHandlerKey = "LinkHandlerKey";
    /// <summary>
    /// Data dictionary entry names read by MatchNode and LookupLinks. The handler key is required;
    /// the moniker and the semicolon-separated property keys and values are optional filters.
    /// </summary>
    static string s_monikerKey = "LinkMonikerKey";
    static string s_stringPropertyKeys = "LinkStringPropertyKeys";
    static string s_stringPropertyValues = "LinkStringPropertyValues";
    static string s_viewIndexLinkKey = "ViewIndexLinkKey";
    /// <summary>
    /// User-data sub ID whose value FindLinkByKey compares with the requested key.
    /// </summary>
    private const uint LinkUserDataSubIdPublic = 0x01020304;

    // Private methods
    private Bentley.DesignLinks.ILink FindLinkFromPath
    (
    Bentley.DesignLinks.ILinkTree linkTree,
    string path
    )
    {
      // A null or empty path returns the link of the first leaf directly under the root. A path
      // that names a branch, or names nothing, gives null.
      if (null == linkTree)
        return null;

      if (string.IsNullOrEmpty(path))
        return GetFirstLeaf(linkTree.GetRoot());

      Bentley.DesignLinks.ILinkTreeNode node = linkTree.FindNode(path, false);
      if (null == node)
        return null;

      Bentley.DesignLinks.ILinkTreeLeaf leaf = node as Bentley.DesignLinks.ILinkTreeLeaf;
      if (null == leaf)
        return null;

      return leaf.GetLink();
    }

    private Bentley.DesignLinks.ILink GetFirstLeaf
    (
    Bentley.DesignLinks.ILinkTreeBranch branch
    )
    {
      if (null == branch)
        return null;

      // Scans only direct children, not deeper levels: for children [branch, leaf A, leaf B] it
      // returns A's link, and a branch holding only branches gives null.
      uint numChildren = (uint)branch.GetChildCount();
      for (uint iChild = 0; iChild < numChildren; iChild++)
      {
        Bentley.DesignLinks.ILinkTreeNode node = branch.GetChild((int)iChild);
        if (null != node)
        {
          Bentley.DesignLinks.ILinkTreeLeaf leaf = node as Bentley.DesignLinks.ILinkTreeLeaf;
          if (null != leaf)
            return leaf.GetLink();
        }
      }

      return null;
    }

    private Bentley.DesignLinks.ILink MatchNode
    (
    Bentley.DesignLinks.ILinkTreeLeaf leaf,
    ECField field,
    string handlerKey
    )
    {
      // A match needs an equal handler key plus at least one optional test that passes. A leaf
      // that matches only by handler key, with no moniker or property keys stored, yields null.
      if (null != leaf && null != field && !string.IsNullOrEmpty(handlerKey))
      {
        // Check handler key (REQUIRED)
        string leafHandlerKey = leaf.GetHandlerKey();
        if (0 != string.Compare(leafHandlerKey, handlerKey))
          return null;

        // Match link
        Bentley.DesignLinks.ILink link = leaf.GetLink();
        if (null == link)
          return null;

        // Check moniker (OPTIONAL)
        // Cannot match a moniker of empty string
        string monikerString = field.GetData(s_monikerKey) as string;
        if (null != monikerString)
        {
          // It must be a file link so get the file path
          Bentley.DesignLinks.IFileDescriptor fileDescriptor = link as Bentley.DesignLinks.IFileDescriptor;
          if (null == fileDescriptor)
            return null;

          // Need the moniker for the target file
          Bentley.Internal.MicroStation.MSDocumentManager docMgr = Bentley.Internal.MicroStation.MSDocumentManager.GetInstance();
          Bentley.Internal.MicroStation.MSDocumentMoniker monikerToFind = docMgr.CreateDocumentMoniker(monikerString,null,null,false);

          // Need the moniker for the file we are comparing so we can get past case corruption the hashing code introduces
          Bentley.Internal.MicroStation.MSDocumentMoniker monikerToCompare = fileDescriptor.CreateMonikerObject();
          if (null == monikerToCompare || null == monikerToFind)
            return null;

          // Compare
          if (0 != docMgr.CompareMonikers(monikerToCompare,monikerToFind))
            return null;
        }

        // Check string properties (OPTIONAL)
        // Cannot match key/value pairs if keys are not provided
        string keys = field.GetData(s_stringPropertyKeys) as string;
        string values = field.GetData(s_stringPropertyValues) as string;

        char[] delimeter = new char[]{';'};
        // A null key string becomes an empty array. An empty string splits to one empty key, but
        // the IsNullOrEmpty test below skips it.
        string[] keyStrings = null == keys ? new string[0] : keys.Split(delimeter);

        // Cannot match key/value pairs if keys are not provided
        if (!string.IsNullOrEmpty(keys) && keyStrings.Length > 0)
        {
          // Keys are provided but values are not so its no match
          if (string.IsNullOrEmpty(values))
            return null;

          // Get the key/value pairs as arrays
          string[] valueStrings = values.Split(delimeter);

          // Keys and values mis-match so its no match
          if (valueStrings.Length != keyStrings.Length)
            return null;

          // Look for membership
          Bentley.ECObjects.Instance.IECInstance instance = link.ToECInstance();
          if (null == instance)
            return null;

          // Each key is read as a string and compared with the value at the same index. For
          // example, keys "Name;Type" with values "A;B" match only if the instance gives "A" for
          // Name and "B" for Type, while values "A" alone fail the count check first.
          uint numKeys = (uint)keyStrings.Length;
          for (uint iKey = 0; iKey < numKeys; iKey++)
          {
            // The pair is not a member so its no match
            string valueString = instance.GetAsString(keyStrings[iKey]);
            if (0 != string.Compare(valueString, valueStrings[iKey]))
              return null;
          }

          // We passed all the checks above
          return link;
        }

        // If we made it through moniker when there is no more data to check we found no problems
        if (null != monikerString)
          return link;
      }

      return null;
    }

    private Bentley.DesignLinks.ILink LookupLinks
    (
    Bentley.DesignLinks.ILinkTree linkTree,
    ECField field
    )
    {
      // Only the root's direct children are tried. Non-leaf children cast to null and MatchNode
      // rejects them, and the first matching leaf wins. A field with no stored handler key finds
      // nothing.
      if (null == linkTree)
        return null;

      // OptimizeBranchLookup
      Bentley.DesignLinks.ILinkTreeBranch root = linkTree.GetRoot();

      // Get the handler key
      string handlerKeyToFind = field.GetData(s_lookupHandlerKey) as string;
      if (null == handlerKeyToFind)
        return null;

      // Search each node
      uint numChildren = (uint)root.GetChildCount();
      for (uint iChild = 0; iChild < numChildren; iChild++)
      {
        Bentley.DesignLinks.ILinkTreeLeaf leaf = root.GetChild((int)iChild) as Bentley.DesignLinks.ILinkTreeLeaf;

        Bentley.DesignLinks.ILink found = MatchNode(leaf, field, handlerKeyToFind);
        if (null != found)
          return found;
      }

      return null;
    }

    private Bentley.DesignLinks.ILink FindLinkByKey
    (
    Bentley.DesignLinks.ILinkTree linkTree,
    string linkKey
    )
    {
      // Returns the link of the first direct child leaf whose user data at LinkUserDataSubIdPublic
      // equals linkKey; a null tree or an empty key gives null.
      if (null != linkTree && !string.IsNullOrEmpty(linkKey))
      {
        // OptimizeBranchLookup
        Bentley.DesignLinks.ILinkTreeBranch root = linkTree.GetRoot();
        uint numChildren = (uint)root.GetChildCount();
        for (uint iChild = 0; iChild < numChildren; iChild++)
        {
          Bentley.DesignLinks.ILinkTreeNode node = root.GetChild((int)iChild);
          if (null != node)
          {
            Bentley.DesignLinks.ILinkTreeLeaf leaf = node as Bentley.DesignLinks.ILinkTreeLeaf;
            if (null != leaf)
            {
              if (linkKey == GetLinkUserDataBySubID(leaf,LinkUserDataSubIdPublic))
                return leaf.GetLink();
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// The base lookup uses only the dependent element; PlaceHolderLinkFieldHandler overrides this
    /// to prefer a link object stored on the field.
    /// </summary>
    protected virtual Bentley.DesignLinks.ILink GetLink(ECField field)
    {
      if (null == field)
        return null;

      return GetLinkFromDependentElement(field);
    }

    public override void CopyDataDictionaryFromTemplate(ECField destField, ECField templateField)
    {
      destField.LoadDataDictionaryFromString(templateField.ExtractStringFromDataDictionary());
    }

    // Public interface
    public override string EditorDisplayString
    {
      get
      {
        return Utilities.GetLocalizedString("LinkTargetProperties");
      }
    }

    public override string Description
    {
      get
      {
        return "Design Link Properties";
      }
    }

    public override string EvaluatorID
    {
      get
      {
        return "LinkProp";
      }
    }

    public virtual string GetTargetString( ECField field )
    {
      if (null != field)
      {
       // Only the first dependent element, index 0, supplies the target expression; with no field
       // or no element the result is null.
       ECFieldElement targetExpression = field.GetDependentElement(0);
       if (null != targetExpression)
         return targetExpression.ExpressionString;
      }

      return null;
    }

    public override object GetTarget( ECField field, Bentley.Internal.MicroStation.Fields.EvaluationReason reason )
    {
      // A null field or an unresolvable link gives a null target before the field's data is read.
      Bentley.DesignLinks.ILink link = GetLink(field);
      if (null == link)
        return null;

      string ancestorKey = field.GetData("DemoTargetLinkAncestorKey") as string;

      // For an invalid target, the link manager first copies out the document; the target object
      // is then fetched either way.
      if (!link.IsTargetValid())
      {
        Bentley.DesignLinks.DesignLinks.GetManager().CopyOutDocument(link);
      }

      // When an ancestry key is present it selects the overload; ReleaseTarget makes the same
      // choice, so a target is released the way it was obtained.
      if (ancestorKey != null)
        return link.GetTargetObject(ancestorKey);      
      else
          return link.GetTargetObject();
    }

    public override bool ElementSourceRequired
    {
      [return:MarshalAs( UnmanagedType.U1 )]
      get
      {
        return true;
      }
    }
    
    public override void ReleaseTarget( ECField field, object target )
    {
      // Resolves the link again instead of keeping it from GetTarget; if the link no longer
      // resolves, nothing is released.
      Bentley.DesignLinks.ILink link = GetLink(field);
      if (null != link)
      {
        string ancestorKey = field.GetData("DemoTargetLinkAncestorKey") as string;
        if (ancestorKey != null)
          link.ReleaseTargetObject(target, ancestorKey);
        else 
          link.ReleaseTargetObject(target);
      }
    }

    [return:MarshalAs( UnmanagedType.U1 )]
    public override bool SupportsCheckForTargetFileSaveTime()
    {
      return true;      
    }

    [return:MarshalAs( UnmanagedType.U1 )]
    public override bool NeedsUpdate(ECField ecField)
    {
      // The short-circuit skips opening the target document when the target is in the same file.
      // Otherwise, a stored save time of 100 against a commit time of 120 gives true. With no link
      // or document the current time is 0, so the check is false for any stored time of 0 or more.
      return TargetInSameFile(ecField) || ecField.TargetFileSaveTime < this.get_CurrentTargetFileSaveTime(ecField);
      
    }

    public override long get_CurrentTargetFileSaveTime( ECField field )
    {
      Bentley.DesignLinks.ILink link = GetLink(field);
      if (null == link)
        return 0;

      // Opens the target document in reference mode only to read its commit time and disposes it
      // before returning; the int commit time widens to long.
      Bentley.Internal.MicroStation.MSDocument document = Bentley.DesignLinks.DesignLinks.GetManager().TargetDocumentFromLink(link,Bentley.Ustn.MSDocumentOpenMode.Reference);
      if (null == document)
        return 0;

      int commitTime = document.GetCommitTime(0);
      document.Dispose();

      return commitTime;
    }

  }
}
