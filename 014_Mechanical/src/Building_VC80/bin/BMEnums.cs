/*
 * Enumerations shared by the mechanical API for component kinds, persistence changes,
 * auto-fitting, symbology bases, match results, selection-set actions, message-center actions and
 * port types.
 */
namespace Bentley.Building.Mechanical.Api
{
    internal enum BMdAllowedTypes
    {
        Any       = 0,
        Linear    = 1,
        Fitting   = 2,
        Valve     = 3,
        Diffuser  = 4,
        Flexible  = 5,
        Grille    = 6,
        InlineDevice = 7,
        Fixture      = 8,
		Equipment  = 10,
    }

    public enum BMdPersistChange
    {
		None	= 0,
		Write	= 1,
		Delete	= 2
    }

    public enum InstancePersistedType
    {
        Graphical = 0,
        NonGraphical = 1,
        Insert = 2
    }

    public enum InstancePersistedReason
    {
        Added = 0,
        Deleted = 1,
        Updated = 2,
        /// <summary>
        /// Created has the same value 0 as Added, so the two cannot be told apart at run time and a
        /// switch can name only one of them.
        /// </summary>
        Created = Added,
        UnKnown = 3
    }

    public enum BMdAutoFittingType
    {
        AutoFitting = 0,
        Transition = 1,
        Bend = 2,
        Branch = 3,
        Cross = 4,
        Flange = 5
    }

    /// <summary>
    /// Follows the numbers of BMdAutoFittingType except that 4 is absent, so casting Cross across
    /// keeps an unnamed value 4.
    /// </summary>
    public enum BMdAutoFittingResult
    {
        Unknown = 0,
        Transition = 1,
        Bend = 2,
        Branch = 3,
        Flange = 5
    }

    public enum BMAutoFittingCalculation
    {
        Valid = 0,
        InvalidPath = 1
    }

    public enum BMSymbolBasisType
    {
        PipingSymbology = 0,
        EquipmentSymbology = 1,
        TraySymbology = 2,
        ConduitSymbology = 3,
        HvacSymbology = 4,
        SupportSymbology = 5,
        StructuralSymology = 6,
        ArchSymbology = 7,
        AreaSymbology = 8,
        ReservedAreaSymbology = 9,
        NoteSymbology = 10,
        // names the callers in 015/023 use
        Model = 11,
        Graphic = 12,
        ById = 13,
        Primary = 14,
        Component = 15,
        eBMSymbolBasisTypeComponent = 16,
        Build = 17,
        None = 18,
        Solid = 19,
        ComponentType = 20,
        BySize = 21,
        ByDiscipline = 22,
        Representational = 23,
        BySymbology = 24,
        BMSYMBOLBASIS_FLOW = 25,
        Trim = 26,
        Schematic = 27,
        Port = 28,
        Bylevel = 29,
        ByElement = 30,
        VESSEL = 31,
        SymbolBasisSegment = 32,
        SymbolBasisByClass = 33,
        Servicing = 34,
        Line = 35,
        ERIC = 36,
        Ductwork = 37,
        ByLevel = 38,
        ByEquipment = 39,
        ByLocation = 40,
        Profile = 41
    }

    /// <summary>
    /// FindMatches returns ParameterError for missing inputs and NoDifference when the comparison
    /// finds no change. It returns MatchesFound when a listed property was copied and something
    /// changed, and NoMatches otherwise.
    /// </summary>
    public enum MatchStatus
    {
        NoMatches = 0,
        NoDifference = 1,
        MatchesFound = 2,
		ParameterError = 3
    }	
	
	/// <summary>
	/// Nothing takes the value 0 implicitly; Added is an alias with the value 5, the same as Add.
	/// </summary>
	public enum SelectionSetAction
    {
        Nothing,
        Empty = 6,
        Add = 5,
        Remove = 7,
        Changed = 8,
        Changing = 9,
        Added = Add
    }

    public enum MessageCenterAction
    {
        Message_Error = 10,
        Message_Warning = 11,
        Message_Info = 12,
        Message_Debug = 13,
        // names the callers in 015/023 use
        Error = Message_Error,
        Fail = Message_Error,
        Warning = Message_Warning,
        Info = Message_Info,
        ClearAll = 14,
        CreateStatus = 15
    }

    internal enum PortType
    {
        Fluid = 0,
        RoundGas = 1,
        RectangularGas = 2,
        OvalGas = 3,
        Tray = 4,
        RoundGasDuct = 5,
        NonRoundGasDuct = 6
    }
}
