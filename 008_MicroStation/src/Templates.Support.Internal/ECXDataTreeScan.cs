/*
 * Scans every element of a DGN file for data nodes of one handler and appends a ScanDataTreeNode
 * for each. The sort value, parent element id and child flag are read from the element's
 * properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Bentley.MicroStation.Templates.Support
{
    // Reading a file's data nodes: the "ECXDataNode" elements of the tree's handler (see ECXDataTreeNodeStorage).
    public partial class ECXDataTree
    {
        unsafe private int GenerateListOfNodesFromCacheIterator (Bentley.DgnFile* dgnFileP, ArrayList dataNodeList, UInt16 handlerIdMajor, UInt16 handlerIdMinor)
            {
            int count = 0;
            foreach (IntPtr elemRef in Mdl.dgnFileObj_getElementRefs (dgnFileP))
                {
                string name = null;
                // A nonzero result means the element is not a node of this handler, so it is
                // skipped; otherwise name now holds the node's name.
                if (0 != FragmentAttributes.Extract (ref name, 0, 0, 0, handlerIdMajor, handlerIdMinor, elemRef))
                    continue;
                IDictionary<string, string> values = Mdl.elementRef_getProperties ((Bentley.IElementRef*)elemRef);
                values.TryGetValue ("ecx:sort", out string sort);
                values.TryGetValue ("ecx:parent", out string parent);
                values.TryGetValue ("ecx:allowChildren", out string allowChildren);
                // A missing or unparsable sort value or parent gives 0, and a parent of 0 marks a
                // node with no parent node. Children are allowed only for the exact text "true".
                dataNodeList.Add (new ScanDataTreeNode (this, name, (ulong)((Bentley.IElementRef*)elemRef)->ElementId, dgnFileP,
                    int.TryParse (sort, out int sortValue) ? sortValue : 0, "true" == allowChildren,
                    ulong.TryParse (parent, out ulong parentId) ? parentId : 0));
                count++;
                }
            // Returns the number of nodes appended; the list is added to, not cleared.
            return count;
            }
    }
}
