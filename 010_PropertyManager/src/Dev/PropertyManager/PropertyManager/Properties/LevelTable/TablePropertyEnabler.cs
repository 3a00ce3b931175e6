/*
 * Selector codes for the two properties of a table: Name at 100 and Description at 101.
 */
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.TableEntry
{
    enum TablePropertySelector
    {
		Name									= 100,
		Description								= 101,
    }
}
