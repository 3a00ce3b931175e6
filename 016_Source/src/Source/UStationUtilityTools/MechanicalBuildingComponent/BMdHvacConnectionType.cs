namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdHvacConnectionType
        {
        bmdPlainEnd = 4,
        bmdFlangedEnd = 3,
        bmdFemaleEnd = 2,
        bmdMaleEnd = 1,
        bmdUndefinedEnd = 0,
        // names the callers in 014/015/023 use; a name that means an existing member has its value
        Flange = bmdFlangedEnd,
        Plain = bmdPlainEnd,
        Saddle = 5,
        Stub = 6,
        }

    }
