/*
 * Declares the base enabler contract (a named item that supplies its EC schema), the status codes
 * that enabler calls return, and two internal enums for text case conversion and formatter
 * property sort order.
 */
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;

namespace Bentley.Properties
{
public interface IPropertyEnabler : IECNamed
{
    IECSchema Schema { get; }
}

/// <summary>
/// SUCCESS is an alias of Success, so both names compare equal at 0; every other status is
/// negative.
/// </summary>
public enum PropertyStatus
{
    Success = 0,
    NoProperties = -1,
    Disabled = -2,
    // the names 003's StrategyAdapterForPropertyEnabler uses
    SUCCESS = Success,
    FAIL = -3
}

internal enum CaseConversion
{
    None = 0,
    Upper = 1,
    Lower = 2,
    First = 3,
    Title = 4
}

/// <summary>
/// Several members share a value, such as DisplayString and GenericFormat at 900000, FileNameRoot
/// and DateTimeFormat at 800851, and Prefix and MinimumWidth at 700800, so turning such a value
/// back into a name cannot tell them apart.
/// </summary>
internal enum FormatterSortPriority
{
	FormatterCategory     = 500000,
	GeneralFormatCategory = 400000,

	Case                  = 100400,
	Locale                = 100200,
	DisplayString         = 900000,

	GenericFormat         = 900000,

	FileNamePath          = 800852,
	FileNameRoot          = 800851,
	FileNameExtension     = 800850,

	UseActiveSettings     = 800900,
	DateTimeFormat        = 800851,
	DateTimeFormatString  = 800850,

	CoordinateSelector    = 800850,

	ShowLabel             = 800750,
	DistanceLabelFormat   = 800750,
	AngleFormat           = 800750,
	AngleMode             = 800700,

	MasterUnitsSpec       = 800601,
	SecondaryUnitsSpec    = 800600,
	UnitDecorator         = 800599,

	Accuracy              = 800500,
	AllowNegative         = 800400,
	BooleanWord           = 800300,
	ConversionFactor      = 700900,
	Prefix                = 700800,
	Suffix                = 700700,
	DecimalSeparator      = 700600,
	ThousandsSeparator    = 700500,
	ListSeparator         = 700450,
	LeadingZero           = 700400,
	TrailingZeros         = 700300,
	ZeroFeet              = 700200,
	ZeroInches            = 700100,
	MinimumWidth          = 700800,
	LeftAligned           = 700000,

   NotDisplayed = 0	// flag to signify category should not be displayed
}
}
