/*
 * Nine standard views, numbered 0 to 8; None is 0, so it is also the enum's default value.
 */
namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdStandardView
        {
        bmdStandardView_RightIso = 8,
        bmdStandardView_Iso = 7,
        bmdStandardView_Back = 6,
        bmdStandardView_Front = 5,
        bmdStandardView_Right = 4,
        bmdStandardView_Left = 3,
        bmdStandardView_Bottom = 2,
        bmdStandardView_Top = 1,
        bmdStandardView_None = 0,
        }

    }
