// Stand-in for the EC framework's property-pane calls on an extended-type instance (ECPropertyPane.CreateExtendedType):
// its type converter, WinForms UI editor and value formatter, kept in the ECPropertyPane registry.
using System;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public static class ExtendedTypeExtensions
    {
        public static void SetExtendedTypeTypeConverter(this IECInstance extendedType, Type converterType) =>
            ECPropertyPane.SetExtendedTypeTypeConverter(extendedType, converterType);

        public static void SetExtendedTypeWinFormUIEditor(this IECInstance extendedType, Type editorType) =>
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(extendedType, editorType);

        public static void SetExtendedTypePropertyValueFormatter(this IECInstance extendedType, IECPropertyValueFormatter formatter) =>
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(extendedType, formatter);
    }
}
