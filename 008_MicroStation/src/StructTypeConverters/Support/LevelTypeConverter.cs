using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// ECXA%ttribute  TypeConverter that offers the levels of the active model 
    /// as the standard values of a level property.
    /// </summary>
    public class LevelTypeConverter : BaseStringArrayTypeConverter
    {
        #region Constructor/Destructor
        public LevelTypeConverter() : base() { }
        #endregion

        #region Methods
        /// <summary>
        /// The list is rebuilt on every call from the user-defined, visible levels of the active
        /// model. An empty model gives an empty list.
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
                    // Code 0 is listed under its display name with an empty value, so choosing it
                    // stores "" instead of a level name.
                    if (0 == curLevel.Code)
                        // Active Level
                        standards.Add(new StandardStringPairMember(curLevel.DisplayName, string.Empty));
                    else
                        standards.Add(new StandardStringPairMember(curLevel.DisplayName, curLevel.Name));
                } while (levelEnumerator.MoveNext());
            }

            // release the native resource immediately upon return
            ((IDisposable)levelEnumerator).Dispose();

            standards.TrimExcess();
            return standards;
        }
        #endregion
    }
}
