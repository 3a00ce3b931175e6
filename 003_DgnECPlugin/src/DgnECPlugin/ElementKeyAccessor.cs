/*
 * Names the slot in which an instance carries its ElementKey.
 */
using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    public class ElementKeyAccessor : NamedValueAccessor<ElementKeyAccessor, ElementKey>
        {
        public static string Name { get { return Key; } }
        }
    }
