// Stand-in for the native MDL enum tagToolDisplay (MicroStation tool-box API): how a tool of a tool box is shown.
public enum tagToolDisplay
{
    TOOLDISPLAY_Icon,
    TOOLDISPLAY_Text,
    TOOLDISPLAY_IconAndText,
}
