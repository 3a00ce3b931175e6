namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdHvacConnectionType
        {
        bmdPlainEnd = 4,
        bmdFlangedEnd = 3,
        bmdFemaleEnd = 2,
        bmdMaleEnd = 1,
        bmdUndefinedEnd = 0
        }

    }
