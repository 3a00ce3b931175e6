// Stand-in for the native Building Mechanical enum SmartSurfaceDetailEnum: the detail level of smart surfaces,
// passed on as it is.
public enum SmartSurfaceDetailEnum
{
}
