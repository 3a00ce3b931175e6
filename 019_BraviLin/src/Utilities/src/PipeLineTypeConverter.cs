using System;
using System.ComponentModel;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Units;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Persistence.Query;
using Bentley.Units.Core;
using Bentley.Plant.Utilities;
using Bentley.Plant.SpecReader;
using StringComparer = Bentley.Plant.Utilities.StringComparer;

namespace Bentley.Plant.TypeConverters
{
   /// <summary>
   /// Offers the names of pipelines in the active file as a closed drop-down list for a property.
   /// The list is rebuilt on every call, so it reflects pipelines added or removed since the last
   /// edit.
   /// </summary>
   public class PipeLineTypeConverter:ECCustomFormatTypeConverter
    {
        /// <summary>
        /// Returns the sorted display names of the PIPING_NETWORK_SYSTEM instances. The result is
        /// empty when none exist or the lookup gives null. The ecInst argument is not used.
        /// </summary>
        private ArrayList GetPipeLines(IECInstance ecInst)
        {
            ArrayList lstPipeLinesAL = new ArrayList();
            StringComparer comparerObj = new StringComparer();
            ECInstanceList lstPipeLines = DgnUtilities.GetInstance().GetAllInstancesFromDgn("PIPING_NETWORK_SYSTEM");
             
            if (lstPipeLines != null)
            {
                for (int i = 0; i < lstPipeLines.Count; i++)
                {
                    IECInstance pipeLine = lstPipeLines[i];
                    // Pipelines coming from attached reference files are left out, so only
                    // pipelines held in this file can be chosen.
                    if (!DgnUtilities.GetInstance().IsECInstanceFromReferenceFile(pipeLine))
                    {
                        string pipeLineName = SchemaUtilities.GetDisplayNameForECInstance(pipeLine, true);
                        lstPipeLinesAL.Add(pipeLineName);
                    }
                }
            }  
            // Sorting with the plant StringComparer keeps the same combo order between calls, and
            // with it the same index 0 used as the fallback below.
            lstPipeLinesAL.Sort(comparerObj);
            return lstPipeLinesAL;
        }

        #region [ComboInterface OverRiedes]
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            ArrayList lstPipeLinesAL = GetPipeLines(propVal.Instance);
            return new StandardValuesCollection(lstPipeLinesAL);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public bool GetStandardValuesExclusive()
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Called to retrieve the value if the user typed in a custom value. In this case value is the string the user entered
        /// </summary>
        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, string value)
        {
            ArrayList lstPipeLines = GetPipeLines(propVal.Instance);
          
          // If the text is empty or not an exact listed name, the first sorted name is used
          // instead. While any pipeline exists, the result is always a listed name. With none, it
          // is an empty string.
          if (lstPipeLines.Count > 0)
                return !string.IsNullOrEmpty(value) && lstPipeLines.Contains(value) ? value : lstPipeLines[0];
            
            return string.Empty;
        }
        /// <summary>
        /// Called to convert the current value to a string to display. The dynamic list can support values that are NOT in the standard value dynamic list,
        /// although the display combo-box only shows items the are part of the standard value dynamic list; users may still type in custom values.
        /// A custom value is kept if it exists, otherwise the first value in the standard value dynamic list is used.
        /// </summary>
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int coordinateIndex, System.Globalization.CultureInfo culture, object value)
        {
            ArrayList lstPipeLines = GetPipeLines(propVal.Instance);
            string dispValue = value == null ? string.Empty : value.ToString();
            // A blank current value is shown as the first listed pipeline rather than as empty.
            if ((string.IsNullOrEmpty(dispValue)) && lstPipeLines.Count > 0)
                return lstPipeLines[0] as string;
            if (lstPipeLines.Count > 0)
                return (!string.IsNullOrEmpty(dispValue) || (lstPipeLines.Contains(dispValue)) ? dispValue : lstPipeLines[0] as string);
            return "";
        }
    }
}
