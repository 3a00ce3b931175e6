namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdDrawingMode
        {
        bmdDoubleLine = 1,
        bmdSingleLine = 0,
        // names the callers in 014/015/023 use; a name that means an existing member has its value
        BMD_DRAWING_MODE_SINGLE_LINE = bmdSingleLine,
        BMdDrawingModeGraphic = 2,
        Hidden = 3,
        Parameterized = 4,
        ThreeDimensional = 5,
        Wireframe = 6,
        }

    }
