// Stand-in for Bentley.ECObjects.Lightweight.LWIsNullReturnValue (EC framework): what an IsNullDelegate says of a
// lightweight value: null (Null, IsNull, ForceNull, Nullify, DisplayNA/IsNull_Visible: null but shown, IsNullAndReadonly, True), not null, or no opinion.
namespace Bentley.ECObjects.Lightweight
{
    public enum LWIsNullReturnValue
    {
        DontCare = 0, KeepExisting = 0, ReturnIdle = 0, ValueOnNormal = 0, ShowPropertyWithVariableData = 0, LW = 0, IS = 0,
        Valid = 1, NotNull = 1, NOT_NULL = 1, LW_NULLVALUERETURN_NeverNull = 1, IsNotNull = 1, False = 1, ReturnFalse = 1, NOT = 1, ShowClassInNoVariableDataMode = 1, Unsettable = 1,
        Null = 2, IsNull = 2, IS_NULL = 2, LW_NULLVALUERETURN_AlwaysNull = 2, True = 2, ForceNull = 2, Nullify = 2, ValueOnlyInNull = 2,
        DisplayNA = 3, IsNull_Visible = 3,
        IsNullAndReadonly = 4,
    }
}
