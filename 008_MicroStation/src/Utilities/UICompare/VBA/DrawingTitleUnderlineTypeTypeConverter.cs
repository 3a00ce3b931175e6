/*
 * Supplies the four underline choices, valued 0 to 3 to match DrawingTitleUnderlineTypeValue, for
 * a property grid list. The labels come from TemplateExtensionManager.GetLocalizedString on the
 * first call only. After that they are cached in a static list shared by every instance and
 * property, so a language change after the first call keeps the old labels.
 */
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;

internal class DrawingTitleUnderlineTypeTypeConverter : ECSimpleListTypeConverter
{
    protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
    {
        // The arguments are ignored; once s_list is set, every call returns that same object.
        if (null != s_list)
            return s_list;
    
        s_list = new ECStandardValueMemberArray(4);
        s_list.Add( new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DRAWINGTITLEUNDERLINETYPE_ByText"), 0) );
        s_list.Add( new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DRAWINGTITLEUNDERLINETYPE_ByDrawing"), 1) );
        s_list.Add( new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DRAWINGTITLEUNDERLINETYPE_FixedLength"), 2) );
        s_list.Add( new ECStandardValueMember(TemplateExtensionManager.GetLocalizedString("DRAWINGTITLEUNDERLINETYPE_NoLine"), 3) );

        s_list.TrimExcess();
        return s_list;
    }

    private static DrawingTitleUnderlineTypeValue[] s_typeList =    {
                                                                        DrawingTitleUnderlineTypeValue.ByText,
                                                                        DrawingTitleUnderlineTypeValue.ByDrawing,
                                                                        DrawingTitleUnderlineTypeValue.FixedLength,
                                                                        DrawingTitleUnderlineTypeValue.NoLine
                                                                    };

    private static ECStandardValueMemberArray s_list = null;
}
