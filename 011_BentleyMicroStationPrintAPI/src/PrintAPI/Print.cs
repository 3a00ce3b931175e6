/*
 * Declares the shared vocabulary for printing. It holds string constants used as property names,
 * enumerations for print style, driver, file-naming expression and unit choices, a
 * change-notification delegate, and small structs of public fields. No member contains logic;
 * every one is a constant, an enum value, a delegate signature or a field.
 */
namespace Bentley.MicroStation.Print
{
	#region PrintSetPropertyName struct

	/// <summary>
	/// Only the string values act as keys, so renaming a member such as OutputFileNameExpression
	/// keeps its value "OutputFnameExpr", while editing a value changes the key itself.
	/// </summary>
	public struct PrintSetPropertyName
		{
		public const string OutputFileNameExpression				= "OutputFnameExpr";
		public const string OutputFileNameExpressionName			= "OutputFnameExprName";
		public const string OutputFileNameExpressionStandard		= "OutputFnameExprStd";
		public const string OutputFileNameExpressionType			= "OutputFnameExprType";
		public const string PrintDefNameExpression					= "PrintDefNameExpr";
		public const string PrintDefNameExpressionName				= "PrintDefNameExprName";
		public const string PrintDefNameExpressionStandard			= "PrintDefNameExprStd";
		public const string PrintDefNameExpressionType				= "PrintDefNameExprType";
		public const string PrinterConfigurationFile				= "PrinterConfigurationFile";
		public const string PrinterConfigurationFspec				= "PrinterConfigurationFspec";
		public const string PrinterConfigurationType				= "PrinterConfigurationType";
		public const string PrintFileExtension						= "PrintFileExtension";
		public const string SystemPrinterName						= "SystemPrinterName";
  public const string File									= "File";
  }

#endregion

	#region PrintStyleSectionType enum

	/// <summary>
	/// Numbering starts at 1 (Global 1, Cad 2, Query 3), so default(PrintStyleSectionType) is 0,
	/// which matches no named member.
	/// </summary>
	public enum PrintStyleSectionType { Global = 1, Cad, Query }

	#endregion

	#region PrintStyleType enum

	/// <summary>
	/// Undefined is 0, so it is what an uninitialized field of this type holds.
	/// </summary>
	public enum PrintStyleType { Undefined = 0, Default, Printer, User, Options }

	#endregion

	#region PrinterDriver enum

	/// <summary>
	/// Numbers do not line up with PrinterDriverConfigurationType. PDF is 6 here but 7 there,
	/// because JPEG and PNG come earlier in that enum, so casting one enum to the other by number
	/// changes meaning.
	/// </summary>
	public enum PrinterDriver { Unknown = 0, CALS, DPR, HPGL2, HPGLRTL, LORIP, PDF, PostScript, SystemPrinter, TIFF };

	#endregion

	#region PrinterDriverConfigurationType enum

	public enum PrinterDriverConfigurationType
		{
		Undefined = 0,
		CALS,
		DPR,
		HPGL2,
		HPGLRTL,
		JPEG,
		PNG,
		PDF,
		PostScript,
		SystemPrinter,
		TIFF
		}

	#endregion

	#region PropertyValueChangedDelegate delegate

	public delegate void PropertyValueChangedDelegate (object source, string accessString);

	#endregion

	#region QueryPrintDefinitionPropertyName struct

	public struct QueryPrintDefinitionPropertyName
		{
		public const string ModelName		= "ModelName";
		public const string PrintStyleName	= "PrintStyleName";
		}

	#endregion

	#region ReferenceOverrideInfo struct

	/// <summary>
	/// Its fields match the keys in ReferenceOverridePropertyName. A default instance has a null
	/// FileNameRegex and IsOn false.
	/// </summary>
	public struct ReferenceOverrideInfo
		{
		public string FileNameRegex;
		public bool   IsOn;
		}

	#endregion

	#region ReferenceOverridePropertyName struct

	public struct ReferenceOverridePropertyName
		{
		public const string FileNameRegex	= "FileNameRegex";
		public const string IsOn			= "IsOn";
		}

	#endregion

	#region SettingsCustomPropertyType enum

	public enum SettingsCustomPropertyType { Undefined = 0, Set, Unset }

	#endregion

	#region StandardOutputFileNameExpression enum

	/// <summary>
	/// Values are implicit and sequential, with Design as 10. Inserting a member shifts every later
	/// number.
	/// </summary>
	public enum StandardOutputFileNameExpression
		{
		Undefined = 0,
		PrintCounter_Set,
		PrintCounter_Set_Design,
		PrintCounter_Set_Model,
		PrintCounter_Set_Design_Model,
		PrintCounter_Set_SheetName,
		PrintCounter_Design,
		PrintCounter_Model,
		PrintCounter_Design_Model,
		PrintCounter_SheetName,
		Design,
		Model,
		Design_Model,
		SheetName,
		Date_Design,
		Date_Model,
		Date_Design_Model,
		Date_Sheet_Name,
		PrintDefinition_Name,
		Sequence_Set,
		Sequence_Design,
		Sequence_Design_Model
		}

	#endregion

	#region StandardPrintDefNameExpression enum

	/// <summary>
	/// Shares member names with StandardOutputFileNameExpression but not numbers: Design is 1 here
	/// and 10 there.
	/// </summary>
	public enum StandardPrintDefNameExpression
		{
		Undefined = 0,
		Design,
		Model,
		Design_Model,
		SheetName,
		PrintCounter_Design,
		PrintCounter_Model,
		PrintCounter_Design_Model,
		PrintCounter_SheetName
		}

	#endregion

	#region Units enum

	/// <summary>
	/// Undefined is 0 and TenthsMillimeter is 8.
	/// </summary>
	public enum Units
		{
		Undefined = 0,
		Meters,
		Decimeters,
		Centimeters,
		Millimeters,
		Feet,
		Inches,
		Dots,
		TenthsMillimeter
		};

	#endregion

	#region UpdateFromSourceParams struct

	/// <summary>
	/// Both flags are false in a default instance.
	/// </summary>
	public struct UpdateFromSourceParams
		{
		public bool UpdateAll;
		public bool UpdateSheetNameAndNumber;
		}

	#endregion
	}
