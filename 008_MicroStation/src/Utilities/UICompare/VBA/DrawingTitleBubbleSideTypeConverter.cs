/*
 * Supplies the two bubble side choices, Left as 0 and Right as 1, matching
 * DrawingTitleBubbleSideType. The list is built on the first call and kept in a static field.
 * Every later call, from any instance and with any arguments, gets that same object. The labels
 * are literal strings, not localized.
 */
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;

internal class DrawingTitleBubbleSideTypeConverter : ECSimpleListTypeConverter
{
    protected override ECStandardValueMemberArray GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
    {
        if (null != s_list)
            return s_list;
    
        s_list = new ECStandardValueMemberArray(2);
        s_list.Add( new ECStandardValueMember("Left", 0) );
        s_list.Add( new ECStandardValueMember("Right", 1) );

        s_list.TrimExcess();
        return s_list;
    }

    private static DrawingTitleBubbleSideType[] s_typeList =    {
                                                                        DrawingTitleBubbleSideType.Left,
                                                                        DrawingTitleBubbleSideType.Right
                                                                };

    private static ECStandardValueMemberArray s_list = null;
}
