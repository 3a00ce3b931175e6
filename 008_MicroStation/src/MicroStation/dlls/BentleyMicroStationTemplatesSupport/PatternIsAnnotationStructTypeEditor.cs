/*
 * Provides the drop-down list for a struct's Value member as two localized entries, with False
 * stored as 0 and True as 1. The static list builder is shared with the matching struct converter
 * and the plain type converter, so every place shows the same labels and values. LoadPropertyList
 * fills the editor's list box from that builder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// PatternIsAnnotationStructTypeEditor
    /// </summary>
    public class PatternIsAnnotationStructTypeEditor : BasePropertyValuesListEditor
        {
        /// <summary>
        /// PatternIsAnnotationStructTypeEditor
        /// </summary>
        public PatternIsAnnotationStructTypeEditor () : base ("Value")
            {
            }

        /// <summary>
        /// GetStandardValueMemberArray
        /// </summary>
        /// <returns></returns>
        public static ECStandardValueMemberArray GetStandardValueMemberArray()
            {
            // A new array is built on each call, so no caller receives another caller's array.
            ECStandardValueMemberArray members = new ECStandardValueMemberArray();
            members.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("LABEL_False") /* FALSE*/, 0));
            members.Add (new ECStandardValueMember (TemplateExtensionManager.GetLocalizedString ("LABEL_True") /*TRUE*/, 1));
            return members;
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
            ECStandardValueMemberArray valueArray = GetStandardValueMemberArray();

            foreach (ECStandardValueMember member in valueArray)
                {
                // Entries are appended after whatever the list box already holds; nothing here
                // clears it first.
                pListBox.Items.Add (member);
                }
            }
        }
    }
