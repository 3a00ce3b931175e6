/*
 * Fills the drop-down list for a struct's Value member with the text style names from
 * TextStyle.GetAll. The list is headed by a localized none entry whose value is an empty string.
 * Each style name is both shown and stored, and a name whose text matches an entry already in the
 * list is skipped.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// TextStyleStructEditor
    /// </summary>
    public class TextStyleStructEditor : BasePropertyValuesListEditor
        {
        /// <summary>
        /// TextStyleStructEditor
        /// </summary>
        public TextStyleStructEditor () : base ("Value")
            {
            }

        /// <summary>
        /// LoadPropertyList
        /// </summary>
        /// <param name="context"></param>
        /// <param name="value"></param>
        /// <param name="propertyValue"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="provider"></param>
        /// <param name="pListBox"></param>
        public override void LoadPropertyList (ITypeDescriptorContext? context, object? value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor, IServiceProvider? provider, ListBox pListBox)
            {
            ArrayList list = new ArrayList (TextStyle.GetAll (true));
            pListBox.Items.Add (new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString ("ParensNone"), string.Empty));
            foreach (TextStyle style in list)
                {
                bool alreadyInList = false;
                // Duplicates are found by a linear, case-sensitive scan of the display strings,
                // including the none entry, so two styles with the same name give one entry.
                foreach (StandardStringPairMember member in pListBox.Items)
                    {
                    if (string.Equals (member.DisplayString, style.Name))
                        alreadyInList = true;
                    }
                if (!alreadyInList)
                    pListBox.Items.Add (new StandardStringPairMember (style.Name, style.Name));
                }
            // Sorting is switched on after loading, so the none entry is placed by its label
            // rather than kept first.
            pListBox.Sorted = true;
            }
        }
    }
