/*
 * Binds NamedValueAccessor to ElementRefInfo, and ElementRefInfo.Get calls TryGetFrom on this
 * type.
 */
using Bentley.Collections;
namespace Bentley.DGNECPlugin
    {
    public class ElementRefInfoAccessor : NamedValueAccessor<ElementRefInfoAccessor, ElementRefInfo>
        {
        public ElementRefInfoAccessor ()
            {
            }
        }
    }
