// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.BaseStringArrayTypeConverter (MicroStation property
// pane): a string property whose standard values are display/value pairs; the grid shows the display text and
// stores the value.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class BaseStringArrayTypeConverter : StringConverter
    {
        public BaseStringArrayTypeConverter() { }

        public virtual List<StandardStringPairMember> GetStandardValueMemberArray() => new List<StandardStringPairMember>();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
            new StandardValuesCollection((GetStandardValueMemberArray() ?? new List<StandardStringPairMember>()).Select(m => m.ValueString).ToArray());

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var member = GetStandardValueMemberArray()?.FirstOrDefault(m => m.ValueString == value as string);
            return destinationType == typeof(string) && member != null ? member.DisplayString : base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var member = GetStandardValueMemberArray()?.FirstOrDefault(m => m.DisplayString == value as string);
            return member != null ? member.ValueString : base.ConvertFrom(context, culture, value);
        }
    }
}
