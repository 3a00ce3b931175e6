namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdDrawingSymbol
        {
        bmdRight = 5,
        bmdLeft = 4,
        bmdBack = 3,
        bmdFront = 2,
        bmdBottom = 1,
        bmdTop = 0
        }

    }
