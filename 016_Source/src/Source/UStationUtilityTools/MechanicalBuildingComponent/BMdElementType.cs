namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdElementType
        {
        bmdType66 = 22,
        bmdArea = 21,
        bmdNote = 20,
        bmdAssociatedComponent = 19,
        bmdInstrument = 18,
        bmdSupport = 17,
        bmdOlet = 16,
        bmdTap = 15,
        bmdValveOperator = 14,
        bmdFastener = 13,
        bmdSeal = 12,
        bmdUndefined = 11,
        bmdEquipment = 10,
        bmdNozzle = 9,
        bmdFixture = 8,
        bmdInlineDevice = 7,
        bmdGrille = 6,
        bmdFlexible = 5,
        bmdDiffuser = 4,
        bmdValve = 3,
        bmdFitting = 2,
        bmdLinear = 1,
        bmdUnknown = 0
        }

    }
