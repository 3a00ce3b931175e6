/*
 * Converts one element-parameter value between the "Value" member of an EC struct entry and a
 * native value descriptor. SetValueDescr reads the entry into the descriptor, and
 * SetParameterFromValueDescr writes the descriptor back into the entry. Both return 0 on success
 * and 32768 on failure.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.Templates.Support;

// The element-parameter values of the native template API: one entry ("Value" of a struct of the parameter's array)
// to or from a value descriptor (an int, a double or a wide string).
public partial class TemplateApiSupport
{
    /// <summary>
    /// Type codes of the descriptor; a descriptor carrying any other code is rejected on the way
    /// in.
    /// </summary>
    private const int VALUE_TYPE_STRING = 2;
    private const int VALUE_TYPE_INT = 3;
    private const int VALUE_TYPE_DOUBLE = 4;
    private const int SUCCESS = 0;
    private const int ERROR = 32768;

    /// <summary>Puts the entry's value into the value descriptor.</summary>
    public static unsafe int SetValueDescr(valuedescr* valDesc, ElementParameterType param, IECStructValue arrayEntry)
    {
        if (null == valDesc || null == arrayEntry)
            return ERROR;

        IECPropertyValue value = arrayEntry["Value"];
        if (null == value || value.IsNull)
            return ERROR;

        // ElementColor is tested first, so a color goes out as its index. A bool goes out as an
        // int through IntValue, and any other native type goes out as a string.
        object native = value.NativeValue;
        ElementColor color = native as ElementColor;
        if (null != color)
        {
            valDesc->type = VALUE_TYPE_INT;
            valDesc->data.int4 = color.Index;
        }
        else if (native is int || native is bool)
        {
            valDesc->type = VALUE_TYPE_INT;
            valDesc->data.int4 = value.IntValue;
        }
        else if (native is double)
        {
            valDesc->type = VALUE_TYPE_DOUBLE;
            valDesc->data.double8 = value.DoubleValue;
        }
        else
        {
            valDesc->type = VALUE_TYPE_STRING;
            // The string is copied into unmanaged memory that this method does not free; a null
            // StringValue becomes an empty string.
            valDesc->data.pointer = Marshal.StringToHGlobalUni(value.StringValue ?? string.Empty);
        }
        return SUCCESS;
    }

    /// <summary>Sets the entry's value from the value descriptor.</summary>
    public static unsafe int SetParameterFromValueDescr(IECStructValue arrayEntry, ElementParameterType param, valuedescr* valDesc, Bentley.Ustn.DgnModelRef* modelRef)
    {
        if (null == valDesc || null == arrayEntry)
            return ERROR;

        IECPropertyValue value = arrayEntry["Value"];
        if (null == value)
            return ERROR;

        // An entry counts as a color if its value already holds an ElementColor, or if its
        // property type is the color or fill-color type, compared by reference.
        bool isColor = value.NativeValue is ElementColor
                    || (object)value.Type == (object)ECElementColorType.Instance
                    || (object)value.Type == (object)ECElementFillColorType.Instance;
        switch (valDesc->type)
        {
            case VALUE_TYPE_INT:
                // An int becomes a color index resolved against modelRef. For example, 5 becomes
                // ElementColor(5, modelRef), while a string-typed property gets "5".
                if (isColor)
                {
                    ElementColor newColor = new ElementColor((uint)valDesc->data.int4, modelRef);
                    value.NativeValue = newColor;
                }
                else if (value.Type == Bentley.ECObjects.ECObjects.StringType)
                    value.StringValue = valDesc->data.int4.ToString();
                else
                    value.IntValue = valDesc->data.int4;
                return SUCCESS;
            case VALUE_TYPE_DOUBLE:
                value.DoubleValue = valDesc->data.double8;
                return SUCCESS;
            case VALUE_TYPE_STRING:
                // A null pointer stores an empty string rather than null.
                value.StringValue = IntPtr.Zero == valDesc->data.pointer ? string.Empty : Marshal.PtrToStringUni(valDesc->data.pointer);
                return SUCCESS;
        }
        // Unknown type codes leave the value unchanged.
        return ERROR;
    }
}
