using System;
using System.Collections;
using HostStandIn;

namespace Bentley.MicroStation.Templates.Support
{
    // Reading a file's data nodes: the "ECXDataNode" elements of the tree's handler (see ECXDataTreeNodeStorage).
    public partial class ECXDataTree
    {
        unsafe private int GenerateListOfNodesFromCacheIterator (Bentley.DgnFile* dgnFileP, ArrayList dataNodeList, UInt16 handlerIdMajor, UInt16 handlerIdMinor)
            {
            DesignFile file = Bentley.DgnFile.FileOf (dgnFileP);
            if (null == file)
                return 0;
            int count = 0;
            foreach (ModelRecord model in file.Models)
                foreach (ElementRecord element in model.Elements)
                    {
                    string name = null;
                    if (0 != FragmentAttributes.Extract (ref name, 0, 0, 0, handlerIdMajor, handlerIdMinor, Bentley.IElementRef.For (element)))
                        continue;
                    element.Properties.TryGetValue ("ecx:sort", out string sort);
                    element.Properties.TryGetValue ("ecx:parent", out string parent);
                    element.Properties.TryGetValue ("ecx:allowChildren", out string allowChildren);
                    dataNodeList.Add (new ScanDataTreeNode (this, name, (ulong)element.Id, dgnFileP,
                        int.TryParse (sort, out int sortValue) ? sortValue : 0, "true" == allowChildren,
                        ulong.TryParse (parent, out ulong parentId) ? parentId : 0));
                    count++;
                    }
            return count;
            }
    }
}
