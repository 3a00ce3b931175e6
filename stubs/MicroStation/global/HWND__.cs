// Stand-in for the native Win32 window handle struct HWND__; used only through pointers.
public struct HWND__
{
}
