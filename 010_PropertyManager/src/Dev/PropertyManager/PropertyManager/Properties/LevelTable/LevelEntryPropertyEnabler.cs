/*
 * Selector codes for level table entry properties, banded by hundreds from 100 to 400; each member
 * has the same name and value as LevelPropertySelector in Bentley.Properties.Model.
 */
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.ECObjects;
using Bentley.Internal.MicroStation.Elements;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.TableEntry
{
   #region ENUMS
    enum LevelEntryPropertySelector
    {
		Code								= 100,
		Style								= 101,
        ElementStyle                        = 102,
        Weight								= 103,
        ElementWeight                       = 104,
        /// <summary>
        /// The 200 band runs without gaps from Lock up to WeightFlag at 211.
        /// </summary>
        Lock								= 200,
        Display								= 201,
        Frozen								= 202,
        Plot								= 203,
        Snap								= 204,
        ByCell								= 205,
        External							= 206,
        ReadOnly							= 207,
        Hidden								= 208,
        ColorFlag							= 209,
        StyleFlag							= 210,
        WeightFlag							= 211,
        Name								= 300,
        Description							= 301,
        Color								= 400,
        ElementColor						= 401,
    }
    #endregion
}
