/*
 * Hides properties listed in a plain text file in the data folder given to the constructor. The
 * file is read once, when the filter is built, into a case-insensitive set of
 * "ClassName.AccessString" entries. FilterProperty builds the same key for each property shown and
 * hides the property when the set contains that key. The context menu side contributes nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
    /// <summary>
    /// The user's property filter: hides the properties listed in the file PropertyManagerFilter.txt of the MS_DATA
    /// folder, one "ClassName.AccessString" a line ('#' starts a comment).
    /// </summary>
    internal class UserPropertyFilter : IECPresentationFilter, IECContextMenuProvider
    {
        internal const string FilterFileName = "PropertyManagerFilter.txt";

        private PropertyManager m_propertyManager;
        /// <summary>
        /// OrdinalIgnoreCase lets "Line.Color" in the file match class Line with access string
        /// "color"; repeated lines collapse into one entry.
        /// </summary>
        private HashSet<string> m_hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public UserPropertyFilter(PropertyManager propertyManager, string dataPath)
        {
            m_propertyManager = propertyManager;
            // With no data path, or no file, the set stays empty and this filter never hides
            // anything.
            if (null == dataPath)
                return;

            string fileName = Path.Combine(dataPath, FilterFileName);
            if (!File.Exists(fileName))
                return;

            foreach (string line in File.ReadAllLines(fileName))
            {
                // Everything after the first '#' is dropped and the rest trimmed, so "  Arc.Radius
                // # big" gives "Arc.Radius", while a line starting with '#' gives an empty entry
                // that is skipped.
                string entry = line.Split('#')[0].Trim();
                if (entry.Length > 0)
                    m_hidden.Add(entry);
            }
        }

        public PresentationFilterReturnValue FilterProperty(string requestor, string controlType, string propertyEnabler, string category,
            string stateFileName, IECPropertyValue propertyValue, ECInstanceListSet instanceListSet)
        {
            // Without a class definition no key can be built, so the property is left to other
            // filters.
            if (null == propertyValue || null == propertyValue.Property.ClassDefinition)
                return PresentationFilterReturnValue.NoOpinion;

            // Access strings of nested members keep their dots, so a file entry such as
            // "Line.Start.X" names a point member.
            string name = propertyValue.Property.ClassDefinition.Name + "." + propertyValue.AccessString;
            return m_hidden.Contains(name) ? PresentationFilterReturnValue.HiddenProperty : PresentationFilterReturnValue.NoOpinion;
        }

        public IECContextMenuEntry[] GetMenuItems(string requestor, string controlType, bool isEditingValue, string category,
            ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstPropertyValue, ECEnumerablePropertyDescriptor propertyDescriptor,
            object control, ContextMenuEntryArray menuCollection)
        {
            return null;
        }
    }
}
