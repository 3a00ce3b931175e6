namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdGraphicsType
        {
        bmdGraphicsTypeTap = 8,
        bmdGraphicsTypeDatum = 7,
        bmdGraphicsTypeReservedArea = 6,
        bmdGraphicsTypeSymbol = 5,
        bmdGraphicsTypeLining = 4,
        bmdGraphicsTypeInsulation = 3,
        bmdGraphicsTypeCenterline = 2,
        bmdGraphicsTypeEdge = 1,
        bmdGraphicsTypeNone = 0
        }

    }
