using System;
using System.Runtime.InteropServices;

// The native half of ToolApiSupport: a string setting goes to the value descriptor as a wide string the host frees.
public partial class ToolApiSupport
    {
    private const int OPENFORMAT_ACTION_TYPE_STRING = 2;   // type code of a wide-string value

    public static unsafe int SetValueDescrStringValue(valuedescr* valDesc, string value)
        {
        // A null value is stored as an empty string; the buffer comes from the HGlobal heap, so it
        // is released with FreeHGlobal.
        valDesc->type = OPENFORMAT_ACTION_TYPE_STRING;
        valDesc->data.pointer = Marshal.StringToHGlobalUni(value ?? string.Empty);
        return SUCCESS;
        }
    }
