using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// ECXA%ttribute  StructTypeConverter that consolidates level and criteria 
    /// stored as two struct value sub-properties into 1 level/criteria. 
    /// 1 level/criteria = <level> + ';' + <criteria>
    /// </summary>
    public class LevelStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        #region Constructor/Destructor
        /// <summary>
        /// "Value" and "Criteria" are the struct member names holding the level and its criteria.
        /// </summary>
        public LevelStructTypeConverter() : base("Value", "Criteria") { }
        #endregion

        #region Methods
        /// <summary>
        /// The list is rebuilt on every call from the user-defined, visible levels of the active
        /// model. Its contents match the LevelStructEditor drop-down.
        /// </summary>
        public override List<StandardStringPairMember> GetStandardValueMemberArray()
        {
            List<StandardStringPairMember> standards = new List<StandardStringPairMember>();

            // Get all of the level members starting with ModelReference.Active
            LevelEnumerator levelEnumerator = new LevelEnumerator(ModelReference.Active, true/*userOnly*/, true/*visibleOnly*/);
            if (levelEnumerator.MoveNext())
            {
                do
                {
                    Level curLevel = levelEnumerator.Current;
                    // Code 0 is listed under its display name but carries an empty value, so
                    // selecting it stores "" rather than a level name.
                    if (0 == curLevel.Code)
                        // Active Level
                        standards.Add(new StandardStringPairMember(curLevel.DisplayName, string.Empty));
                    else
                        standards.Add(new StandardStringPairMember(curLevel.DisplayName, curLevel.Name));
                } while (levelEnumerator.MoveNext());
            }

            // release the native resource immediately upon return
            ((IDisposable)levelEnumerator).Dispose();

            // Drops spare capacity before the list is handed out.
            standards.TrimExcess();
            return standards;
        }
        #endregion
    }
}
