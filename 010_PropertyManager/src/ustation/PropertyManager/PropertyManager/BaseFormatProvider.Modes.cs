namespace Bentley.Properties
{
    public partial class BaseFormatProvider
    {
        // The format-control modes a value formatter is asked for (GetFormatControl(mode, ...)).
        internal const int ModeDgn = 0;
        internal const int ModeDwg = 1;
    }
}
