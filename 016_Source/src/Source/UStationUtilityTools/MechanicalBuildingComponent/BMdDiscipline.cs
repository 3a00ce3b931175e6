namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdDiscipline : ushort
        {
        bmdDiscipline_Instrument = 7,
        bmdDiscipline_CableTray = 6,
        bmdDiscipline_Equipment = 5,
        bmdDiscipline_Support = 4,
        bmdDiscipline_Piping = 3,
        bmdDiscipline_Electrical = 2,
        bmdDiscipline_Plumbing = 1,
        bmdDiscipline_HVAC = 0,
        }
    }
