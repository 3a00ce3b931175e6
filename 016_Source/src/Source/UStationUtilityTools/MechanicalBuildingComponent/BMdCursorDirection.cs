namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdCursorDirection
        {
        bmdCursorDirectionTertiary = 2,
        bmdCursorDirectionSecondary = 1,
        bmdCursorDirectionPrimary = 0
        }
    }
