namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdDrawingMode
        {
        bmdDoubleLine = 1,
        bmdSingleLine = 0
        }

    }
