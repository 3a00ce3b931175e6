namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdEndShape
        {
        bmdChannel = 4,
        bmdFlatOval = 3,
        bmdRound = 2,
        bmdRectangular = 1,
        }
    }
