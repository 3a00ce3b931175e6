using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Plant.Utilities;

namespace Bentley.Building.Mechanical.Api
{
    // Property-pane converter and editor that BMECInstanceManager.SetUpTypeConverters registers for the extended types
    // BEND_POINT_RADIUS_LIST, SYSTEM_CLASSIFICATION and UNIT_CLASSIFICATION (the HVAC width and height lists are 019's).

    /// <summary>
    /// BEND_POINT_RADIUS_LIST: the bend radii (multiples of the nominal diameter, "3R" read as 3) that the component's
    /// SPECIFICATION holds for its class and NOMINAL_DIAMETER.
    /// </summary>
    public class BendRadiusTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            string size = BMECApi.GetStringProperty(propVal.Instance, "NOMINAL_DIAMETER");
            ArrayList values = DatabaseUtilities.SpecReader.GetValuesByStringQuery(BMECApi.GetStringProperty(propVal.Instance, "SPECIFICATION"),
                propVal.Instance.ClassDefinition.Name + "." + propVal.AccessString, size.Length == 0 ? "" : "[NOMINAL_DIAMETER] = " + size);
            values.Sort(new DoubleComparer());
            return new StandardValuesCollection(values);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string text = value as string;
            if (null == text)
                return base.ConvertFrom(context, culture, value);
            return Convert.ToDouble(text.Replace("R", "").Trim(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// SYSTEM_CLASSIFICATION / UNIT_CLASSIFICATION: picks a KKS code from the KKS codes database (OPM_KKS_CODES_DB_FILE),
    /// in the table named as the property: the level 1 codes when the value is empty, else the codes of the next level
    /// that begin with it.
    /// </summary>
    public class KKSSystemCodeTypeConverter : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (null == provider) ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (null == service || null == context || null == context.PropertyDescriptor)
                return value;

            string code = (null == value) ? string.Empty : value.ToString();
            string table = context.PropertyDescriptor.Name;
            Hashtable codes = (code.Length == 0) ? DatabaseUtilities.GetCodesLevel1(table) : DatabaseUtilities.GetCodesLevel2(table, code);
            if (code.Length != 0 && codes.Count == 0)
                codes = DatabaseUtilities.GetCodesLevel3(table, code);

            ListBox list = new ListBox();
            foreach (DictionaryEntry entry in codes)
                list.Items.Add(entry.Value + " " + entry.Key);
            list.Sorted = true;
            list.Click += delegate { service.CloseDropDown(); };
            service.DropDownControl(list);

            return (null == list.SelectedItem) ? value : list.SelectedItem.ToString().Split(' ')[0];
        }
    }
}
