// Stand-in for Bentley.ECObjects.UI.ECStandardValueMemberArray (EC framework UI): the standard values of a property.
using System.Collections.Generic;

namespace Bentley.ECObjects.UI
{
    public class ECStandardValueMemberArray : List<ECStandardValueMember>
    {
        public ECStandardValueMemberArray() { }

        public ECStandardValueMemberArray(int capacity) : base(capacity) { }
    }
}
