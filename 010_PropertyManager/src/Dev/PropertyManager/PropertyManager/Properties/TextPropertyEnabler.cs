/*
 * Tristate value with TRUE 1, FALSE 0 and VARIES -1, the same names and values as
 * TextStyleBoolTypeConverterStates.
 */
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Lightweight;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.TextProperties
{
    enum TextPropertyStates
    {
        TRUE = 1,
        FALSE = 0,
        VARIES = -1
    }
}
