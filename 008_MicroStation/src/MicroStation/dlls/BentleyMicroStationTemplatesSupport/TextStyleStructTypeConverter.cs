/*
 * Supplies the choice list, built from the current text styles, for a struct whose string Value
 * member has a sibling Criteria member. The list starts with a localized none entry stored as an
 * empty string. It is followed by each style name once, in the order GetAll returns them, each
 * used as both label and value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;


namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// TextStyleStructTypeConverter
    /// </summary>
    public class TextStyleStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
        {
        /// <summary>
        /// TextStyleStructTypeConverter
        /// </summary>
        public TextStyleStructTypeConverter () : base ("Value", "Criteria")
            {
            }

        /// <summary>
        /// GetStandardValueMemberArray
        /// </summary>
        /// <returns></returns>
        public override List<StandardStringPairMember>? GetStandardValueMemberArray()
            {
            List<StandardStringPairMember> lstNames = new ();

            ArrayList list = new ArrayList (TextStyle.GetAll (true));
            lstNames.Add (new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString ("ParensNone"), string.Empty));
            foreach (TextStyle style in list)
                {
                bool alreadyInList = false;
                // The check compares display strings case-sensitively against everything added so
                // far, so a repeated style name keeps only its first occurrence.
                foreach (StandardStringPairMember member in lstNames)
                    {
                    if (string.Equals (member.DisplayString, style.Name))
                        alreadyInList = true;
                    }
                if (!alreadyInList)
                    lstNames.Add (new StandardStringPairMember (style.Name, style.Name));
                }
            // TrimExcess only drops spare capacity; the entries are not sorted here, so the none
            // entry stays first.
            lstNames.TrimExcess ();

            return lstNames;
            }
        }
    }
