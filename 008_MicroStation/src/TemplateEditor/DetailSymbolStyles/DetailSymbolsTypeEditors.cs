/*
 * Declares three property grid helpers for detail symbol parameters: two list editors that pass an
 * empty string to their base constructor, and a string-array converter. None of them adds
 * behaviour to its base class.
 */
using System;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    public class DetailSymbolsCellNameTypeEditor : BasePropertyValuesListEditor
    {
        public DetailSymbolsCellNameTypeEditor ()
            :
            base(String.Empty)
        {
        }
    }

    public class DetailSymbolsLevelNameTypeEditor : BasePropertyValuesListEditor
    {
        public DetailSymbolsLevelNameTypeEditor ()
            :
            base(String.Empty)
        {
        }
    }

    public class DetailSymbolsLevelNameTypeConverter : BaseStringArrayTypeConverter
    {
        public DetailSymbolsLevelNameTypeConverter ()
            :
            base()
        {
        }
    }
}
