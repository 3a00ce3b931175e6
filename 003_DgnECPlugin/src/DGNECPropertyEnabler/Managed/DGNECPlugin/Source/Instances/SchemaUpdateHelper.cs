/*
 * Sealed helper class whose empty private constructor stops any code outside the class from
 * creating instances.
 */
using Bentley.ECObjects;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Schema;
using Bentley.Exceptions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Transformation;

namespace Bentley.DGNECPlugin
{
    internal sealed partial class SchemaUpdateHelper
    {
        private SchemaUpdateHelper()
        {
        }
    }
}
