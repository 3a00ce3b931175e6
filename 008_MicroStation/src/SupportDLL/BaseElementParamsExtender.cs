/*
 * Builds the schema class that holds the element-parameter criteria arrays, and sets how each
 * array is shown and edited in the EC property pane. For each attribute it builds a struct class
 * that carries the inherited Criteria string plus one or more value properties. It then wraps that
 * class in an array type, makes an array property in a category, attaches array-level and
 * member-level extended types with their converters and editors, and adds the property to
 * runRemoveArea. Extended types and parameter base classes built near the top are shared by many
 * later sections, so they must be created first. The finished class goes into m_schema only at the
 * very end.
 */
namespace Bentley.MicroStation.Templates.Support
	{
	using System;
using Bentley.PowerPlatform;
	using System.Drawing;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.Schema;
	using Bentley.ECObjects.XML;
	using Bentley.Geometry;
	using Bentley.MicroStation.Interfaces;
	using MS   = Bentley.MicroStation;
	using ECO  = Bentley.ECObjects;
	using ECPP = Bentley.MicroStation.WinForms.ECPropertyPane;


/*======================================================================+
|	BaseElementParamsExtender class												|
+======================================================================*/
	public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
		{
		/*--- Internal Instance methods ----------------------------------*/
		/*--------------------------------------+--------------------------*
		|	LoadSchema													|
		+--------------------------------------+--------------------------*/
		private void
		LoadSchema ()
			{
			#region CriteriaStruct
			// Root of the criteria hierarchy: a struct class whose only property is the Criteria
			// string. Nearly every attribute class below is constructed with criteriaStruct,
			// directly or through stringParam or scaleParam, so each array entry carries a
			// Criteria string next to its value. Adding a property here therefore changes every
			// criteria array in the class built below.
			ECO.Schema.ECClass criteriaStruct   = new ECO.Schema.ECClass ("CriteriaStruct", true);
						//Criteria StringType
			criteriaStruct.Add (GenerateProperty ("Criteria", ECO.ECObjects.StringType, MAXID - 3000));

			// Generic parameter classes: each passes criteriaStruct to the ECClass constructor and
			// adds one typed Value. Within each class the MAXID offsets step down by 1000 from
			// Criteria (MAXID - 3000) to Value (MAXID - 1000), and the same Value offset is reused
			// for every typed variant.
			ECO.Schema.ECClass integerParam  = new ECO.Schema.ECClass ("IntegerParam", criteriaStruct, true);
			integerParam.Add (GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000));
			#endregion

			#region StringType
			// StringParam serves as the base for the CellName and Material classes further down.
			// Those classes get their Value string from here rather than declaring it again, so
			// changing this property's type changes both arrays.
			ECO.Schema.ECClass stringParam   = new ECO.Schema.ECClass ("StringParam", criteriaStruct, true);
						//Value
			stringParam.Add (GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000));
			#region BooleanType
			ECO.Schema.ECClass boolParam     = new ECO.Schema.ECClass  ("BoolParam",  criteriaStruct, true);
						//Value
			boolParam.Add (GenerateProperty  ("Value", ECO.ECObjects.BooleanType, MAXID - 1000));
			#endregion

			#region PointType
			ECO.Schema.ECClass pointParam    = new ECO.Schema.ECClass  ("PointParam", criteriaStruct, true);
						//Value
			pointParam.Add (GenerateProperty ("Value", ECO.ECObjects.PointType, MAXID - 1000));
			#endregion

			#region DoubleType
			ECO.Schema.ECClass doubleParam   = new ECO.Schema.ECClass  ("DoubleParam", criteriaStruct, true);
						//Value
			doubleParam.Add (GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 1000));
			#endregion

			#region DoubleType
			// ScaleParam is the base for the PatternScale entries below, so the minimum set on its
			// Value limits every pattern scale.
			ECO.Schema.ECClass scaleParam    = new ECO.Schema.ECClass  ("ScaleParam", criteriaStruct, true);
						//Value
			ECO.Schema.ECProperty prop = GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 1000);
			// The property is added first and its MinimumValue is set afterwards, through the same
			// prop reference the class holds.
			scaleParam.Add (prop);
			// s_minScaleValue is also the floor for LSScale, DashScale, GapScale and
			// TerminatorScale below, so changing it moves all of these limits together.
			prop.MinimumValue = s_minScaleValue;
			#endregion

			#region DoubleType MBSPECIFIC Angle
			ECO.Schema.ECClass angleParam    = new ECO.Schema.ECClass  ("AngleParam", criteriaStruct, true);
			// prop is reused for the angle class; ScaleParam's Value was already added above and
			// keeps its own minimum.
			prop = GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 1000);
			angleParam.Add (prop);
			// Marks the double as an Angle through the pane's extended-type enum, unlike later
			// properties that get named extended types with their own converters.
			ECO.UI.ECPropertyPane.SetExtendedType (prop, ECO.UI.ECPropertyPane.PropertyExtendedType.Angle);
			#endregion

			#endregion
			#region Run/Remove 

			// Container class for all criteria arrays. Every section below ends with
			// runRemoveArea.Add, and the class enters m_schema only at the final step, so a new
			// section must add its property before that call.
			ECO.Schema.ECClass runRemoveArea = new ECO.Schema.ECClass (ClassName, true);

			// Shared array-level extended types, each built once with a display converter.
			// ShowArrayAsString is attached to most array properties below. Changing its converter
			// alters how all of those arrays are summarised in the pane.
			ECO.Instance.IECInstance  extendedTypeArray1 = ECO.UI.ECPropertyPane.CreateExtendedType("ShowArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeArray1, typeof(ValueArrayTypeConverter));
			// The line-style, weight and element-class arrays each get a dedicated array-level
			// type here in place of the generic ShowArrayAsString.
			ECO.Instance.IECInstance extendedTypeArray3 = ECO.UI.ECPropertyPane.CreateExtendedType("ShowLineStyleArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeArray3, typeof(LineStyleValueArrayTypeConverter));
			ECO.Instance.IECInstance extendedTypeArray4 = ECO.UI.ECPropertyPane.CreateExtendedType("ShowLineWeightArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeArray4, typeof(LineWeightValueArrayTypeConverter));
			ECO.Instance.IECInstance extendedTypeArray5 = ECO.UI.ECPropertyPane.CreateExtendedType("ShowClassArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedTypeArray5, typeof(ClassValueArrayTypeConverter));
			// Used only as the member extended type of the Scales array, giving each point entry
			// its NonZeroPointStructTypeConverter.
			ECO.Instance.IECInstance nonZeroStructType = ECO.UI.ECPropertyPane.CreateExtendedType("NonZeroPointStructType");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (nonZeroStructType, typeof(NonZeroPointStructTypeConverter));
			// extendedPatDelta is attached to both the AreaPatternDeltas and PatternDeltas arrays.
			// extendedPatAngleArray is attached only to AreaPatternAngles.
			ECO.Instance.IECInstance extendedPatDelta = ECO.UI.ECPropertyPane.CreateExtendedType("ShowDeltaXYArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedPatDelta, typeof(DeltaXYArrayTypeConverter));
			ECO.Instance.IECInstance extendedPatAngleArray = ECO.UI.ECPropertyPane.CreateExtendedType("ShowAngleArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedPatAngleArray, typeof(AngleArrayTypeConverter));
			// Distance display types for individual doubles, not for arrays. The plain one is used
			// for line-style widths and shift and for text line and character spacing. The
			// non-zero one is used only for text height and width.
			ECO.Instance.IECInstance showDistanceValueAsString = ECO.UI.ECPropertyPane.CreateExtendedType("ShowDistanceValueAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (showDistanceValueAsString, typeof(SimpleDistanceTypeConverter));
			ECO.Instance.IECInstance showNonZeroDistanceValueAsString = ECO.UI.ECPropertyPane.CreateExtendedType("ShowNonZeroDistanceValueAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (showNonZeroDistanceValueAsString, typeof(NonZeroDistanceTypeConverter));

							//------------- Level ---------------------
			ECO.Schema.ECClass          levelClass = new ECO.Schema.ECClass ("Level", criteriaStruct, true);

			// Level shows the pattern repeated in most sections. A struct class gets a Value
			// property. An ECArrayType wraps the class. GeneratePropertyInCategory makes the array
			// property in a category. The array gets an array-level extended type, each member
			// gets a struct extended type with a converter and usually an editor, and
			// runRemoveArea receives the array.
			ECO.Schema.ECProperty levelProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			levelClass.Add (levelProperty);
							// cause a refresh of the EC grid 
			ECO.UI.ECPropertyPane.SetRequiresRefresh (levelProperty);	
					// Only refresh parents on level change so name or number changes will be refreshed.

			ECO.Instance.IECInstance extendedLevel  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_LevelName");
			// The level-name extended type is attached to the member's Value property itself, so
			// the level name inside each struct is shown through LevelTypeConverter.
			ECO.UI.ECPropertyPane.SetExtendedType(levelProperty, extendedLevel);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedLevel, typeof(LevelTypeConverter));

			ECO.Schema.ECArrayType levelsArrayType = new ECO.Schema.ECArrayType (levelClass);
			// MAXID - 0000 is simply MAXID, because 0000 is the integer zero. Levels, AreaModes,
			// CellNames, TextStyles, MlineStyles, DimensionStyles, Materials and the
			// detailing-symbol arrays all pass that same number.
			ECO.Schema.IECProperty    levelsProperty = GeneratePropertyInCategory ("Levels", levelsArrayType, m_GeneralCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (levelsProperty, extendedTypeArray1);
					// set the expandable control types state
			ECO.Instance.IECInstance levelStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_LevelStruct");

			// Member extended type: it applies to each struct element of the Levels array, while
			// extendedTypeArray1 applies to the array as a whole.
			ECO.UI.ECPropertyPane.SetMemberExtendedType (levelsProperty, levelStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (levelStruct, typeof(LevelStructTypeConverter));
			// Registers the WinForms editor that the pane opens for a level struct entry,
			// alongside the converter that formats it.
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (levelStruct, typeof (LevelStructEditor));

			runRemoveArea.Add(levelsProperty);

						//------------- Color ---------------------
			ECO.Schema.IECType ecColorType = ECO.ECObjects.GetInstalledType("ECElementColor");
			// Registers the element color type once per process. A later load finds it through
			// GetInstalledType and reuses the same instance instead of adding a second
			// registration under the same name.
			if (null == ecColorType)
				{
				ecColorType = ECElementColorType.Instance;
				ECO.ECObjects.AddInstalledType("ECElementColor", ecColorType);
				}
			ECO.Schema.ECClass adjustedColorClass = new ECO.Schema.ECClass ("Color", criteriaStruct, true);

			// Unlike the other criteria values, this Value uses the installed color type, not a
			// built-in EC primitive.
			ECO.Schema.ECProperty adjustedColorProperty = GenerateProperty ("Value", ecColorType, MAXID - 1000);
			adjustedColorClass.Add (adjustedColorProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (adjustedColorProperty);

			ECO.Schema.ECArrayType adjustedColorArrayType = new ECO.Schema.ECArrayType (adjustedColorClass);
			ECO.Schema.IECProperty    adjustedColorsProperty = GeneratePropertyInCategory ("Colors", adjustedColorArrayType, m_GeneralCategory, MAXID - 1000);
			ECO.UI.ECPropertyPane.SetExtendedType (adjustedColorsProperty, extendedTypeArray1);
			ECO.Instance.IECInstance customColorStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ColorStruct");

			ECO.UI.ECPropertyPane.SetMemberExtendedType (adjustedColorsProperty, customColorStruct);
					
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customColorStruct, typeof (ColorStructEditor));
			// ReadOnlyCriteriaStructTypeConverter is shared by the Colors, Transparencies,
			// Priorities and FillColors members, with a different editor type for each. That makes
			// the editor the only way these entries are changed in the pane.
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customColorStruct, typeof(ReadOnlyCriteriaStructTypeConverter));
			runRemoveArea.Add (adjustedColorsProperty);

						//------------- LineStyle ---------------------
			ECO.Schema.ECClass aLineStyleClass = new ECO.Schema.ECClass ("LineStyle", criteriaStruct, true);

			ECO.Schema.ECProperty aLineStyleProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			aLineStyleClass.Add (aLineStyleProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aLineStyleProperty);

			ECO.Schema.ECArrayType adjustedStyleArrayType = new ECO.Schema.ECArrayType (aLineStyleClass);
			// LineStyles uses extendedTypeArray3, so its summary goes through
			// LineStyleValueArrayTypeConverter instead of the generic array converter.
			ECO.Schema.IECProperty aLineStyleSpec =  GeneratePropertyInCategory ("LineStyles", adjustedStyleArrayType, m_GeneralCategory, MAXID - 2000);
			
			ECO.UI.ECPropertyPane.SetExtendedType (aLineStyleSpec, extendedTypeArray3);
					
			ECO.Instance.IECInstance extendedLineStyleName  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_LineStyleName");
			// Gives the string Value of each line-style entry a name converter, so it is shown as
			// a line-style name.
			ECO.UI.ECPropertyPane.SetExtendedType(aLineStyleProperty, extendedLineStyleName);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedLineStyleName, typeof(LineStyleNameTypeConverter));

			ECO.Instance.IECInstance customStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_LineStyleStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aLineStyleSpec, customStyleStruct);
			
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customStyleStruct, typeof (LineStyleStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customStyleStruct, typeof(LineStyleCriteriaStructTypeConverter));
			runRemoveArea.Add (aLineStyleSpec);

						//------------- Weight ---------------------
			ECO.Schema.ECClass aWeightClass = new ECO.Schema.ECClass ("Weight", criteriaStruct, true);

			// Weight values are stored as integers. The member Value and the array each get their
			// own weight-specific converter, and WeightTypeConverter comes from the ECPropertyPane
			// namespace imported as ECPP.
			ECO.Schema.ECProperty aWeightProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			aWeightClass.Add (aWeightProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aWeightProperty);

			ECO.Schema.ECArrayType adjustedWeightArrayType = new ECO.Schema.ECArrayType (aWeightClass);
			ECO.Schema.IECProperty    aWeightSpec = GeneratePropertyInCategory ("Weights", adjustedWeightArrayType, m_GeneralCategory, MAXID - 3000);
			ECO.UI.ECPropertyPane.SetExtendedType (aWeightSpec, extendedTypeArray4);

			ECO.Instance.IECInstance extendedWeight  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_Weight");
			ECO.UI.ECPropertyPane.SetExtendedType(aWeightProperty, extendedWeight);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedWeight, typeof(ECPP.WeightTypeConverter));

			ECO.Instance.IECInstance customWeightStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_WeightStruct");	
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aWeightSpec, customWeightStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customWeightStruct, typeof (WeightStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customWeightStruct, typeof(WeightCriteriaStructTypeConverter));
			runRemoveArea.Add (aWeightSpec);

						//------------- Class ---------------------
			ECO.Schema.ECClass elementClassClass = new ECO.Schema.ECClass ("ElementClass", criteriaStruct, true);

			// Element class values are integers, shown through ElementClassTypeConverter at member
			// level and ClassValueArrayTypeConverter (extendedTypeArray5) at array level.
			ECO.Schema.ECProperty elementClassProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			elementClassClass.Add (elementClassProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (elementClassProperty);

			ECO.Schema.ECArrayType elementClassArrayType = new ECO.Schema.ECArrayType (elementClassClass);
			ECO.Schema.IECProperty elementClassSpec =  GeneratePropertyInCategory ("ElementClasses", elementClassArrayType, m_GeneralCategory, MAXID - 4000);
			ECO.UI.ECPropertyPane.SetExtendedType (elementClassSpec, extendedTypeArray5);

			ECO.Instance.IECInstance extendedElementClass  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_Class");
			ECO.UI.ECPropertyPane.SetExtendedType(elementClassProperty, extendedElementClass);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedElementClass, typeof(ElementClassTypeConverter));

			ECO.Instance.IECInstance customClassStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ClassStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (elementClassSpec, customClassStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customClassStruct, typeof (ElementClassStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customClassStruct, typeof(ElementClassStructTypeConverter));
			runRemoveArea.Add (elementClassSpec);

						//------------- Transparency ---------------------
			ECO.Schema.ECClass aTransparencyClass = new ECO.Schema.ECClass ("Transparency", criteriaStruct, true);

			// Transparency is a plain double with no MinimumValue, so this schema does not limit
			// its range. The array uses the generic array display and a read-only struct
			// converter, leaving edits to TransparencyStructEditor.
			ECO.Schema.ECProperty aTransparencyProperty = GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 1000);
			aTransparencyClass.Add (aTransparencyProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aTransparencyProperty);

			ECO.Schema.ECArrayType adjustedTransparencyArrayType = new ECO.Schema.ECArrayType (aTransparencyClass);
			ECO.Schema.IECProperty    aTransparencySpec = GeneratePropertyInCategory ("Transparencies", adjustedTransparencyArrayType, m_GeneralCategory, MAXID - 5000);
			ECO.UI.ECPropertyPane.SetExtendedType (aTransparencySpec, extendedTypeArray1);
					
			ECO.Instance.IECInstance CustomTransparencyStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TransparencyStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aTransparencySpec, CustomTransparencyStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (CustomTransparencyStruct, typeof (TransparencyStructEditor));	
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (CustomTransparencyStruct, typeof(ReadOnlyCriteriaStructTypeConverter));
			runRemoveArea.Add (aTransparencySpec);

						//------------- Priority ---------------------
			ECO.Schema.ECClass aPriorityClass = new ECO.Schema.ECClass ("Priority", criteriaStruct, true);

			// Priority is an integer Value with no range set. Entries are edited only through
			// PriorityStructEditor, since their converter is the shared read-only one.
			ECO.Schema.ECProperty aPriorityProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			aPriorityClass.Add (aPriorityProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aPriorityProperty);

			ECO.Schema.ECArrayType adjustedPriorityArrayType = new ECO.Schema.ECArrayType (aPriorityClass);
			ECO.Schema.IECProperty aPrioritySpec = GeneratePropertyInCategory ("Priorities", adjustedPriorityArrayType, m_GeneralCategory, MAXID - 6000);
			ECO.UI.ECPropertyPane.SetExtendedType (aPrioritySpec, extendedTypeArray1);

			ECO.Instance.IECInstance customPriorityStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PriorityStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aPrioritySpec, customPriorityStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customPriorityStruct, typeof (PriorityStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customPriorityStruct, typeof(ReadOnlyCriteriaStructTypeConverter));
			runRemoveArea.Add (aPrioritySpec);

						//------------- LineStyleParam ---------------------
			ECO.Schema.ECClass lsParamClass = new ECO.Schema.ECClass ("LineStyleParam", criteriaStruct, true);

			// LineStyleParam carries seven values per entry instead of one. The three scale
			// factors must be at least s_minScaleValue. StartWidth and EndWidth accept zero and
			// up. ShiftDistance has no minimum, so negative shifts pass the schema. ShiftFraction
			// is a bare double. Offsets run MAXID down to MAXID - 6000.
			ECO.Schema.ECProperty lScaleProperty = GenerateProperty ("LSScale", ECO.ECObjects.DoubleType, MAXID - 0000);
			lsParamClass.Add (lScaleProperty);
			lScaleProperty.MinimumValue = s_minScaleValue;

			lScaleProperty = GenerateProperty ("DashScale", ECO.ECObjects.DoubleType, MAXID - 1000);
			lsParamClass.Add (lScaleProperty);
			lScaleProperty.MinimumValue = s_minScaleValue;

			lScaleProperty = GenerateProperty ("GapScale", ECO.ECObjects.DoubleType, MAXID - 2000);
			lsParamClass.Add (lScaleProperty);
			lScaleProperty.MinimumValue = s_minScaleValue;

			ECO.Schema.ECProperty lWidthProperty = GenerateProperty ("StartWidth", ECO.ECObjects.DoubleType, MAXID - 3000);
			lsParamClass.Add (lWidthProperty);
			lWidthProperty.MinimumValue = 0.0;
			// The width is shown through the distance converter created near the top, rather than
			// as a raw double.
			ECO.UI.ECPropertyPane.SetExtendedType (lWidthProperty, showDistanceValueAsString);

			lWidthProperty = GenerateProperty ("EndWidth", ECO.ECObjects.DoubleType, MAXID - 4000);
			lsParamClass.Add (lWidthProperty);
			lWidthProperty.MinimumValue = 0.0;
			ECO.UI.ECPropertyPane.SetExtendedType (lWidthProperty, showDistanceValueAsString);

			ECO.Schema.ECProperty lShiftProperty = GenerateProperty ("ShiftDistance", ECO.ECObjects.DoubleType, MAXID - 5000);
			lsParamClass.Add (lShiftProperty);
			ECO.UI.ECPropertyPane.SetExtendedType (lShiftProperty, showDistanceValueAsString);

			lsParamClass.Add (GenerateProperty ("ShiftFraction", ECO.ECObjects.DoubleType, MAXID - 6000));

			ECO.Schema.ECArrayType lineStyleParamArrayType =	new ECO.Schema.ECArrayType (lsParamClass);
			// LineStyleParams has no array-level or member extended type and no editor, so the
			// pane uses its default handling for this array. Its number, MAXID - 6500, sits
			// between the LineStyleParam offsets (6000) and the next thousand.
			runRemoveArea.Add (GeneratePropertyInCategory ("LineStyleParams", lineStyleParamArrayType, m_GeneralCategory, MAXID - 6500));

						//------------- Area Modes ---------------------
			ECO.Schema.ECClass aAreaModeClass = new ECO.Schema.ECClass ("AreaMode", criteriaStruct, true);

			// AreaModes is the first array in m_LinearCategory. Unlike FillModes, its array
			// property gets no array-level extended type, only the member struct type and the
			// per-value AreaModeTypeConverter.
			ECO.Schema.ECProperty aAreaModeProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			aAreaModeClass.Add (aAreaModeProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aAreaModeProperty);

			ECO.Schema.ECArrayType aAreaModeArrayType = new ECO.Schema.ECArrayType (aAreaModeClass);
			ECO.Schema.IECProperty aAreaModeSpec =  GeneratePropertyInCategory ("AreaModes", aAreaModeArrayType, m_LinearCategory, MAXID - 0000);
			
			ECO.Instance.IECInstance extendedAreaModeName  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_AreaMode");
			ECO.UI.ECPropertyPane.SetExtendedType(aAreaModeProperty, extendedAreaModeName);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedAreaModeName, typeof(AreaModeTypeConverter));

			ECO.Instance.IECInstance customAreaModeStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_AreaModeStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aAreaModeSpec, customAreaModeStruct);
			
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customAreaModeStruct, typeof (AreaModeStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customAreaModeStruct, typeof(AreaModeStructTypeConverter));
			runRemoveArea.Add (aAreaModeSpec);

						//------------- Area Fills ---------------------
			ECO.Schema.ECClass aFillModeClass = new ECO.Schema.ECClass ("FillMode", criteriaStruct, true);

			ECO.Schema.ECProperty aAreaFillProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			aFillModeClass.Add (aAreaFillProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aAreaFillProperty);

			ECO.Schema.ECArrayType aFillModeArrayType = new ECO.Schema.ECArrayType (aFillModeClass);
			// FillModes and FillColors are in the same category as AreaModes, numbered MAXID -
			// 1000 and MAXID - 2000 after its MAXID.
			ECO.Schema.IECProperty aFillModeSpec =  GeneratePropertyInCategory ("FillModes", aFillModeArrayType, m_LinearCategory, MAXID - 1000);
			
			ECO.UI.ECPropertyPane.SetExtendedType (aFillModeSpec, extendedTypeArray1);
					
			ECO.Instance.IECInstance extendedFillModeName  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_AreaFill");
			// Here the converter is attached to the extended type before the type is assigned to
			// the property, the reverse of the level and line-style sections.
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedFillModeName, typeof(AreaFillTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedType(aAreaFillProperty, extendedFillModeName);
			
			ECO.Instance.IECInstance customFillModeStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_AreaFillStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aFillModeSpec, customFillModeStruct);
			
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customFillModeStruct, typeof (AreaFillStructEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customFillModeStruct, typeof(AreaFillStructTypeConverter));
			runRemoveArea.Add (aFillModeSpec);

						//------------- Fill Colors ---------------------
			ECO.Schema.IECType ecFillColorType = ECO.ECObjects.GetInstalledType("ECElementFillColor");
			// Same install-once registration as the element color type above, for the fill color
			// type used by FillColor.Value.
			if (null == ecFillColorType)
				{
				ecFillColorType = ECElementFillColorType.Instance;
				ECO.ECObjects.AddInstalledType("ECElementFillColor", ecFillColorType);
				}
			ECO.Schema.ECClass aFillColorClass = new ECO.Schema.ECClass ("FillColor", criteriaStruct, true);

			ECO.Schema.ECProperty aColorProperty = GenerateProperty ("Value", ecFillColorType, MAXID - 1000);
			aFillColorClass.Add (aColorProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aColorProperty);

			ECO.Schema.ECArrayType aFillColorArrayType = new ECO.Schema.ECArrayType (aFillColorClass);
			ECO.Schema.IECProperty aFillColorSpec = GeneratePropertyInCategory ("FillColors", aFillColorArrayType, m_LinearCategory, MAXID - 2000);
			ECO.UI.ECPropertyPane.SetExtendedType (aFillColorSpec, extendedTypeArray1);
					
			ECO.Instance.IECInstance CustomFillColorStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_FillColorStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (aFillColorSpec, CustomFillColorStruct);
			
			// ColorStructEditor is reused for fill-color entries, the same editor type as the
			// Colors array.
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (CustomFillColorStruct, typeof (ColorStructEditor));	
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (CustomFillColorStruct, typeof(ReadOnlyCriteriaStructTypeConverter));
			runRemoveArea.Add (aFillColorSpec);

						//------------- Cell Names ---------------------
			ECO.Schema.ECArrayType cellNameArrayType = new ECO.Schema.ECArrayType (new ECO.Schema.ECClass ("CellName", stringParam, true));
			ECO.Schema.IECProperty cellNameProperty = GeneratePropertyInCategory ("CellNames", cellNameArrayType, m_CellCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (cellNameProperty, extendedTypeArray1);

			ECO.Instance.IECInstance customCellNameStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_CellNameStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (cellNameProperty, customCellNameStruct);

			// CriteriaStructTypeConverter is the member converter for CellNames, Terminators,
			// TerminatorScales, PatternCells and PatternScales.
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customCellNameStruct, typeof(CriteriaStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customCellNameStruct, typeof (CellNameStructEditor));
			runRemoveArea.Add (cellNameProperty);

						//------------- Cell Scales ---------------------
			ECO.Schema.ECClass p2dClass = new ECO.Schema.ECClass ("Scale", criteriaStruct, true);
			// Scale holds a point value per entry, so one entry can carry more than one scale
			// component.
			ECO.Schema.ECProperty p2dProperty = GenerateProperty ("Value", ECO.ECObjects.PointType, MAXID - 1000);
			p2dClass.Add (p2dProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (p2dProperty);

			ECO.Schema.ECArrayType p2dArrayType = new ECO.Schema.ECArrayType (p2dClass);
			ECO.Schema.IECProperty p2dSpec = GeneratePropertyInCategory ("Scales", p2dArrayType, m_CellCategory, MAXID - 500);
			ECO.UI.ECPropertyPane.SetExtendedType (p2dSpec, extendedTypeArray1);

			ECO.Instance.IECInstance customScaleArrayStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ScaleStruct");
			// The member extended type here is nonZeroStructType from the top, so scale entries
			// are formatted by NonZeroPointStructTypeConverter.
			ECO.UI.ECPropertyPane.SetMemberExtendedType (p2dSpec, nonZeroStructType);
			runRemoveArea.Add (p2dSpec);

						//------------- Terminators ---------------------
			ECO.Schema.ECClass terminatorClass = new ECO.Schema.ECClass ("Terminator", criteriaStruct, true);
			// Terminators are stored as strings and share CellNameStructEditor with CellNames and
			// PatternCells, so all three pick their value with the same editor type.
			ECO.Schema.ECProperty terminatorProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			terminatorClass.Add (terminatorProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (terminatorProperty);

			ECO.Schema.ECArrayType terminatorArrayType = new ECO.Schema.ECArrayType (terminatorClass);
			ECO.Schema.IECProperty terminatorSpec = GeneratePropertyInCategory ("Terminators", terminatorArrayType, m_CellCategory, MAXID - 2000);
			ECO.UI.ECPropertyPane.SetExtendedType (terminatorSpec, extendedTypeArray1);

			ECO.Instance.IECInstance customTerminatorStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TerminatorStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (terminatorSpec, customTerminatorStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customTerminatorStruct, typeof(CriteriaStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customTerminatorStruct, typeof (CellNameStructEditor));
			runRemoveArea.Add (terminatorSpec);

						//------------- Terminator Scales ---------------------
			ECO.Schema.ECClass terminatorScaleClass = new ECO.Schema.ECClass ("TerminatorScale", criteriaStruct, true);
			ECO.Schema.ECProperty terminatorScaleProperty = GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 1000);
			terminatorScaleClass.Add (terminatorScaleProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (terminatorScaleProperty);
			// The minimum is set after the property was added to its class, working through the
			// same property reference, as with ScaleParam.
			terminatorScaleProperty.MinimumValue = s_minScaleValue;

			ECO.Schema.ECArrayType terminatorScaleArrayType = new ECO.Schema.ECArrayType (terminatorScaleClass);
			// TerminatorScales gets a member converter but no WinForms editor, unlike the
			// Terminators array next to it.
			ECO.Schema.IECProperty terminatorScaleSpec = GeneratePropertyInCategory ("TerminatorScales", terminatorScaleArrayType, m_CellCategory, MAXID - 3000);
			ECO.UI.ECPropertyPane.SetExtendedType (terminatorScaleSpec, extendedTypeArray1);

			ECO.Instance.IECInstance customTerminatorScaleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TerminatorScaleStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (terminatorScaleSpec, customTerminatorScaleStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customTerminatorScaleStruct, typeof(CriteriaStructTypeConverter));
			runRemoveArea.Add (terminatorScaleSpec);

						//------------- Snap Point ---------------------
			ECO.Schema.ECClass activePointClass = new ECO.Schema.ECClass ("ActivePoint", criteriaStruct, true);
			// ActivePoint entries hold two values, an integer Type and a string Value. Neither one
			// is marked to refresh the grid.
			ECO.Schema.ECProperty activePointTypeProperty = GenerateProperty ("Type", ECO.ECObjects.IntegerType, MAXID - 1000);
			activePointClass.Add (activePointTypeProperty);
			ECO.Schema.ECProperty activePointValueProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 2000);
			activePointClass.Add (activePointValueProperty);

			ECO.Schema.ECArrayType activePointArrayType = new ECO.Schema.ECArrayType (activePointClass);
			ECO.Schema.IECProperty activePointPointSpec = GeneratePropertyInCategory ("ActivePoints", activePointArrayType, m_ActivePointCategory, MAXID - 1000);
			// Unlike most arrays, ActivePoints gets its own array-level extended type created
			// here, formatted by ActivePointArrayTypeConverter.
			ECO.Instance.IECInstance activePointArrayExtendedType = ECO.UI.ECPropertyPane.CreateExtendedType("ShowActivePointArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedType (activePointPointSpec, activePointArrayExtendedType);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (activePointArrayExtendedType, typeof(ActivePointArrayTypeConverter));

			ECO.Instance.IECInstance activePointValueExtendedType = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ActivePointValue");
			// The string Value gets ActivePointValueTypeConverter. Type stays a plain integer, and
			// the struct converter and ActivePointSpecificationEditor are set at member level
			// below.
			ECO.UI.ECPropertyPane.SetExtendedType (activePointValueProperty, activePointValueExtendedType);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (activePointValueExtendedType, typeof(ActivePointValueTypeConverter));

			ECO.Instance.IECInstance customActivePointArrayStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ActivePointStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (activePointPointSpec, customActivePointArrayStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customActivePointArrayStruct, typeof(ActivePointStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customActivePointArrayStruct, typeof (ActivePointSpecificationEditor));
			runRemoveArea.Add (activePointPointSpec);

						//--------------------- Text Styles ------------
			ECO.Schema.ECClass textStyleClass = new ECO.Schema.ECClass ("TextStyle", criteriaStruct, true);
			// TextStyle entries store a style name string, displayed through
			// TextStyleTypeConverter.
			ECO.Schema.ECProperty textStyleProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			textStyleClass.Add (textStyleProperty);
			ECO.Instance.IECInstance textStyleStructType = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TextStyle");
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleProperty, textStyleStructType);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (textStyleStructType, typeof(TextStyleTypeConverter));

			ECO.Schema.ECArrayType textStyleArrayType = new ECO.Schema.ECArrayType (textStyleClass);
			ECO.Schema.IECProperty textStyleSpec = GeneratePropertyInCategory ("TextStyles", textStyleArrayType, m_TextCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleSpec, extendedTypeArray1);

			ECO.Instance.IECInstance customTextStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TextStylesStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (textStyleSpec, customTextStyleStruct);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customTextStyleStruct, typeof(TextStyleStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customTextStyleStruct, typeof (TextStyleStructEditor));
			runRemoveArea.Add (textStyleSpec);

						//------------------ Text Style Override ----------
			ECO.Schema.ECClass textStyleOverrideClass = new ECO.Schema.ECClass ("TextStyleOverride", criteriaStruct, true);
			// TextStyleOverride carries thirteen values per entry, including the inherited
			// Criteria. Offsets step by 1000 from TextHeight at MAXID - 1000 to UnderlineText at
			// MAXID - 12000. The textStyleOverrideProperty variable is reassigned for each
			// property once the previous one has been added and given its extended type.
			ECO.Schema.ECProperty textStyleOverrideProperty = GenerateProperty ("TextHeight", ECO.ECObjects.DoubleType, MAXID - 1000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			// TextHeight and TextWidth use the non-zero distance converter, while LineSpacing and
			// CharacterSpacing below use the plain one.
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, showNonZeroDistanceValueAsString);
			textStyleOverrideProperty = GenerateProperty ("TextWidth", ECO.ECObjects.DoubleType, MAXID - 2000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, showNonZeroDistanceValueAsString);

			textStyleOverrideProperty = GenerateProperty ("Font", ECO.ECObjects.StringType, MAXID - 3000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.Instance.IECInstance fontName = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_FontName");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (fontName, typeof(FontNameTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, fontName);

			// TextSlant gets the Angle extended type in the same call that creates it, not through
			// a separate SetExtendedType.
			textStyleOverrideClass.Add (GenerateExtendedTypeProperty ("TextSlant", ECO.ECObjects.DoubleType, ECO.UI.ECPropertyPane.PropertyExtendedType.Angle, MAXID - 4000));

			// Both justification values are integers, shown through their own converters:
			// TextJustificationTypeConverter here and TextNodeJustificationTypeConverter for
			// NodeJustification.
			textStyleOverrideProperty = GenerateProperty ("TextJustification", ECO.ECObjects.IntegerType, MAXID - 5000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.Instance.IECInstance textJustificationType = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TextJustification");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (textJustificationType, typeof(TextJustificationTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, textJustificationType);

			textStyleOverrideProperty = GenerateProperty ("NodeJustification", ECO.ECObjects.IntegerType, MAXID - 6000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.Instance.IECInstance nodeJustificationType = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TextNodeJustification");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (nodeJustificationType, typeof(TextNodeJustificationTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, nodeJustificationType);

			// LineLength is a bare integer with no extended type or range.
			textStyleOverrideClass.Add (GenerateProperty ("LineLength", ECO.ECObjects.IntegerType, MAXID - 7000));

			textStyleOverrideProperty = GenerateProperty ("LineSpacing", ECO.ECObjects.DoubleType, MAXID - 8000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, showDistanceValueAsString);

			textStyleOverrideProperty = GenerateProperty ("CharacterSpacing", ECO.ECObjects.DoubleType, MAXID - 9000);
			textStyleOverrideClass.Add (textStyleOverrideProperty);
			ECO.UI.ECPropertyPane.SetExtendedType (textStyleOverrideProperty, showDistanceValueAsString);

			// The three flags are plain booleans with no extended type.
			textStyleOverrideClass.Add (GenerateProperty ("UseFractions", ECO.ECObjects.BooleanType, MAXID - 10000));
			textStyleOverrideClass.Add (GenerateProperty ("UseVerticalText", ECO.ECObjects.BooleanType, MAXID - 11000));
			textStyleOverrideClass.Add (GenerateProperty ("UnderlineText", ECO.ECObjects.BooleanType, MAXID - 12000));

			ECO.Schema.ECArrayType textStyleOverrideArrayType = new ECO.Schema.ECArrayType (textStyleOverrideClass);
			// TextStyleOverrides has no array-level or member extended type and no editor, so it
			// shows with default handling, like LineStyleParams.
			runRemoveArea.Add (GeneratePropertyInCategory ("TextStyleOverrides", textStyleOverrideArrayType, m_TextCategory, MAXID - 1000));

						//------------- CellNames ---------------------
			ECO.Schema.ECClass cellNameRefClass = new ECO.Schema.ECClass ("PatternCell", criteriaStruct, true);
			// PatternCell is its own class holding a string Value, not built from stringParam as
			// CellName is, though both use the same editor and member converter.
			ECO.Schema.ECProperty cellNameRefProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			cellNameRefClass.Add (cellNameRefProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (cellNameRefProperty);

			ECO.Schema.ECArrayType cellNameArray = new ECO.Schema.ECArrayType (cellNameRefClass);

			ECO.Schema.IECProperty bNameSpec = GeneratePropertyInCategory ("PatternCells", cellNameArray, m_PatternCategory, MAXID - 1000);

			ECO.UI.ECPropertyPane.SetExtendedType (bNameSpec, extendedTypeArray1);
			ECO.Instance.IECInstance customPatCellStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternCellStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (bNameSpec, customPatCellStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customPatCellStruct, typeof(CriteriaStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customPatCellStruct, typeof (CellNameStructEditor));
			runRemoveArea.Add (bNameSpec);

						//------------- Pattern Scale ---------------------
			ECO.Schema.ECArrayType patternScaleArrayType = new ECO.Schema.ECArrayType  (new ECO.Schema.ECClass ("PatternScale", scaleParam, true));

			ECO.Schema.IECProperty patScaleSpec = GeneratePropertyInCategory ("PatternScales", patternScaleArrayType, m_PatternCategory, MAXID - 2000);

			ECO.UI.ECPropertyPane.SetExtendedType (patScaleSpec, extendedTypeArray1);
			ECO.Instance.IECInstance customPatternScaleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternScaleStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (patScaleSpec, customPatternScaleStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customPatternScaleStruct, typeof(CriteriaStructTypeConverter));
			runRemoveArea.Add (patScaleSpec);
			
						//------------- Pattern Delta X and Y ---------------------
			ECO.Schema.ECClass deltaClass = new ECO.Schema.ECClass ("PatternDelta", criteriaStruct, true);

			// X and Y get the Distance extended type as they are created, and both are marked to
			// refresh the grid after being added.
			ECO.Schema.ECProperty dXProperty = GenerateExtendedTypeProperty ("X", ECO.ECObjects.DoubleType, ECO.UI.ECPropertyPane.PropertyExtendedType.Distance, MAXID - 1000);
			deltaClass.Add (dXProperty);

			ECO.Schema.ECProperty dYProperty = GenerateExtendedTypeProperty ("Y", ECO.ECObjects.DoubleType, ECO.UI.ECPropertyPane.PropertyExtendedType.Distance, MAXID - 2000);
			deltaClass.Add (dYProperty);

			ECO.UI.ECPropertyPane.SetRequiresRefresh (dXProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (dYProperty);

			ECO.Schema.ECArrayType deltaArrayType = new ECO.Schema.ECArrayType (deltaClass);
			// customDeltaStruct and its converter are created once here, before any property uses
			// them, and are then attached to both the AreaPatternDeltas and PatternDeltas arrays.
			ECO.Instance.IECInstance customDeltaStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternDeltaStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customDeltaStruct, typeof(PatternDeltaStructTypeConverter));
                        //DeltaX and DeltaY
			ECO.Schema.IECProperty patDeltaSpec = GeneratePropertyInCategory ("AreaPatternDeltas", deltaArrayType, m_PatternCategory, MAXID - 3000);

			// The array shows through DeltaXYArrayTypeConverter, and each member through
			// PatternDeltaStructTypeConverter via customDeltaStruct.
			ECO.UI.ECPropertyPane.SetExtendedType (patDeltaSpec, extendedPatDelta);
			ECO.UI.ECPropertyPane.SetMemberExtendedType (patDeltaSpec, customDeltaStruct);

			runRemoveArea.Add (patDeltaSpec);

						//------------- Polar Angle ---------------------
			ECO.Schema.ECClass anglePolarClass = new ECO.Schema.ECClass ("AreaPatternAngle", criteriaStruct, true);

					// use double and set the MBSpecific type to have the range limits set to a circle
			ECO.Schema.ECProperty anglePolarProperty = GenerateProperty ("Value", ECO.ECObjects.DoubleType, MAXID - 3000);
			// The single AreaPatternAngle Value uses offset MAXID - 3000, not the MAXID - 1000
			// used by most single-value classes.
			anglePolarClass.Add (anglePolarProperty);
					//mbspecific
			ECO.UI.ECPropertyPane.SetExtendedType (anglePolarProperty, ECO.UI.ECPropertyPane.PropertyExtendedType.Angle);
			// As with the other criteria values, a change here marks the grid for refresh.
			ECO.UI.ECPropertyPane.SetRequiresRefresh (anglePolarProperty);

			ECO.Schema.ECArrayType anglePolarArrayType = new ECO.Schema.ECArrayType (anglePolarClass);
			ECO.Schema.IECProperty anglePolarAngles =
			        GeneratePropertyInCategory ("AreaPatternAngles", anglePolarArrayType, m_PatternCategory, MAXID - 4000);

			// AreaPatternAngles gets the angle-array converter at array level and
			// AngleStructTypeConverter per member.
			ECO.UI.ECPropertyPane.SetExtendedType (anglePolarAngles, extendedPatAngleArray);
			ECO.Instance.IECInstance customArrayStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_AreaPatAngleStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (anglePolarAngles, customArrayStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customArrayStruct, typeof(AngleStructTypeConverter));
			runRemoveArea.Add (anglePolarAngles);

			// PatternDeltas reuses deltaArrayType and customDeltaStruct from AreaPatternDeltas.
			// patDeltaSpec is reassigned only after the first property was added to runRemoveArea,
			// so both arrays end up in the class: AreaPatternDeltas at MAXID - 3000 and
			// PatternDeltas at MAXID - 6000.
			patDeltaSpec = GeneratePropertyInCategory ("PatternDeltas", deltaArrayType, m_PatternCategory, MAXID - 6000);
			ECO.UI.ECPropertyPane.SetExtendedType (patDeltaSpec, extendedPatDelta);
			ECO.UI.ECPropertyPane.SetMemberExtendedType (patDeltaSpec, customDeltaStruct);
			runRemoveArea.Add (patDeltaSpec);

			// PatternAngle holds two angles per entry. Both get the Angle extended type at
			// creation and are marked for refresh.
			ECO.Schema.ECClass anglePairClass = new ECO.Schema.ECClass ("PatternAngle", criteriaStruct, true);

			ECO.Schema.ECProperty angle1Property = GenerateExtendedTypeProperty ("Angle1", ECO.ECObjects.DoubleType, ECO.UI.ECPropertyPane.PropertyExtendedType.Angle, MAXID - 1000);
			anglePairClass.Add (angle1Property);

			ECO.Schema.ECProperty angle2Property = GenerateExtendedTypeProperty ("Angle2", ECO.ECObjects.DoubleType, ECO.UI.ECPropertyPane.PropertyExtendedType.Angle, MAXID - 2000);
			anglePairClass.Add (angle2Property);

			ECO.UI.ECPropertyPane.SetRequiresRefresh (angle1Property);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (angle2Property);

			ECO.Schema.ECArrayType anglePairArrayType = new ECO.Schema.ECArrayType (anglePairClass);
			ECO.Schema.IECProperty anglePairSpec = GeneratePropertyInCategory ("PatternAngles", anglePairArrayType, m_PatternCategory, MAXID - 7000);

			// This array-level type is created and attached only here, for the PatternAngles
			// array.
			ECO.Instance.IECInstance patternAngleArray = ECO.UI.ECPropertyPane.CreateExtendedType("ShowPatternAngleArrayAsString");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (patternAngleArray, typeof(PatternAngleArrayTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedType (anglePairSpec, patternAngleArray);

			ECO.Instance.IECInstance customAnglePairStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternAngleStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (anglePairSpec, customAnglePairStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customAnglePairStruct, typeof(PatternAngleStructTypeConverter));
			runRemoveArea.Add (anglePairSpec);

						//------------- Pattern IsAnnotation ---------------------
			ECO.Schema.ECClass patIsAnnotationClass = new ECO.Schema.ECClass ("PatternIsAnnotation", criteriaStruct, true);

			// PatternIsAnnotation stores an integer, not a boolean, and shows it through
			// PatternIsAnnotationTypeConverter.
			ECO.Schema.ECProperty patIsAnnotationProperty = GenerateProperty ("Value", ECO.ECObjects.IntegerType, MAXID - 1000);
			patIsAnnotationClass.Add (patIsAnnotationProperty);

			ECO.Instance.IECInstance patIsAnnotationType = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternIsAnnotation");
			ECO.UI.ECPropertyPane.SetExtendedType (patIsAnnotationProperty, patIsAnnotationType);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (patIsAnnotationType, typeof(PatternIsAnnotationTypeConverter));

			ECO.Schema.ECArrayType patIsAnnotationArrayType = new ECO.Schema.ECArrayType (patIsAnnotationClass);
			// This array gets no array-level extended type, only a member struct type with a
			// converter and PatternIsAnnotationStructTypeEditor.
			ECO.Schema.IECProperty patIsAnnotationSpec = GeneratePropertyInCategory ("PatternIsAnnotationArray", patIsAnnotationArrayType, m_PatternCategory, MAXID - 1000);

			ECO.Instance.IECInstance customPatIsAnnotationStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_PatternIsAnnotationStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (patIsAnnotationSpec, customPatIsAnnotationStruct);

			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customPatIsAnnotationStruct, typeof(PatternIsAnnotationStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customPatIsAnnotationStruct, typeof (PatternIsAnnotationStructTypeEditor));
			runRemoveArea.Add (patIsAnnotationSpec);

						//------------- MlineStyle ---------------------
			ECO.Schema.ECClass aMlineClass = new ECO.Schema.ECClass ("MlineStyle", criteriaStruct, true);

			// MlineStyle entries hold a style-name string with its own name converter, and the
			// array goes in m_MultilineCategory at MAXID.
			ECO.Schema.ECProperty aMlineProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			aMlineClass.Add (aMlineProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (aMlineProperty);

			ECO.Instance.IECInstance extendedMlineStyle = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_MlineStyle");
			ECO.UI.ECPropertyPane.SetExtendedType (aMlineProperty, extendedMlineStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedMlineStyle, typeof(MlineStyleTypeConverter));

			ECO.Schema.ECArrayType aMlineArrayType = new ECO.Schema.ECArrayType (aMlineClass);
			ECO.Schema.IECProperty aMlineSpec = GeneratePropertyInCategory ("MlineStyles", aMlineArrayType, m_MultilineCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (aMlineSpec, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customMlineStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_MlineStyleStruct");
			// The converter and editor are attached to the struct extended type before it is
			// assigned to the array members, which is the order kept by the remaining style
			// sections.
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customMlineStyleStruct, typeof(MlineStyleStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customMlineStyleStruct, typeof (MlineStyleStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (aMlineSpec, customMlineStyleStruct);

			runRemoveArea.Add (aMlineSpec);

						//------------- Dimension Style ---------------------
			ECO.Schema.ECClass dimStyleClass = new ECO.Schema.ECClass ("DimensionStyle", criteriaStruct, true);

			// DimensionStyle follows the same layout as MlineStyle: a string name with
			// DimensionStyleTypeConverter, in m_DimensionCategory at MAXID.
			ECO.Schema.ECProperty dimStyleProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			dimStyleClass.Add (dimStyleProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (dimStyleProperty);

			ECO.Instance.IECInstance extendedDimStyle = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DimensionStyle");
			ECO.UI.ECPropertyPane.SetExtendedType (dimStyleProperty, extendedDimStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedDimStyle, typeof(DimensionStyleTypeConverter));

			ECO.Schema.ECArrayType dimStyleArrayType = new ECO.Schema.ECArrayType (dimStyleClass);
			ECO.Schema.IECProperty dimStyleSpec = GeneratePropertyInCategory ("DimensionStyles", dimStyleArrayType, m_DimensionCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (dimStyleSpec, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customDimStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DimensionStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customDimStyleStruct, typeof(DimensionStyleStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customDimStyleStruct, typeof (DimensionStyleStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (dimStyleSpec, customDimStyleStruct);

			runRemoveArea.Add (dimStyleSpec);

						//------------- Material -----------------------
			ECO.Schema.ECClass materialClass = new ECO.Schema.ECClass ("Material", stringParam, true);

			// Material takes Value from stringParam and adds its own string Type, so each entry is
			// Criteria, Value and Type. Only Type is marked for refresh here.
			ECO.Schema.ECProperty typeProperty = GenerateProperty ("Type", ECO.ECObjects.StringType, MAXID - 1000);
			materialClass.Add (typeProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (typeProperty);

			ECO.Schema.ECArrayType materialArrayType = new ECO.Schema.ECArrayType (materialClass);
			ECO.Schema.IECProperty materialsProperty = GeneratePropertyInCategory ("Materials", materialArrayType, m_MaterialCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (materialsProperty, extendedTypeArray1);

			ECO.Instance.IECInstance customMatStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_MaterialStruct");
			ECO.UI.ECPropertyPane.SetMemberExtendedType (materialsProperty, customMatStruct);
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customMatStruct, typeof (MaterialStructSpecificationEditor));
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customMatStruct, typeof(MaterialStructTypeConverter));

					// hide if locked
			if (!FeatureAspects.IsAllowed ((AspectID)BMAspectID.OptionalMaterialAttachment))
				ECO.UI.ECPropertyPane.HideProperty (materialsProperty);

			// The Materials property is added to runRemoveArea even when the feature check above
			// has hidden it. It stays in the schema and is only kept out of view in the pane.
			runRemoveArea.Add (materialsProperty);

						//------------- Drawing Title -------------------
			ECO.Schema.ECClass titleTextClass = new ECO.Schema.ECClass ("TitleTextStyle", criteriaStruct, true);

			// This section and the four after it follow one layout. A string-valued style class
			// gets its own name converter, and an array in m_DetailingSymbolsCategory gets the
			// generic array display. A member struct type gets a style-specific converter and
			// editor.
			ECO.Schema.ECProperty titleTextProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			titleTextClass.Add (titleTextProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (titleTextProperty);

			ECO.Instance.IECInstance extendedDrawingTitle  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DSTitleText");
			ECO.UI.ECPropertyPane.SetExtendedType(titleTextProperty, extendedDrawingTitle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedDrawingTitle, typeof(TitleTextTypeConverter));

			ECO.Schema.ECArrayType titleTextArrayType = new ECO.Schema.ECArrayType (titleTextClass);
			// The five detailing-symbol arrays all pass MAXID - 0000, which is MAXID, as their
			// number.
			ECO.Schema.IECProperty titleTextSpec = GeneratePropertyInCategory ("TitleTextStyles", titleTextArrayType, m_DetailingSymbolsCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (titleTextSpec, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customTitleTextStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_TitleTextStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customTitleTextStruct, typeof(TitleTextStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customTitleTextStruct, typeof (TitleTextStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (titleTextSpec, customTitleTextStruct);

			runRemoveArea.Add (titleTextSpec);

						//------------- Drawing Title -------------
			ECO.Schema.ECClass drawingTitleStyleClass = new ECO.Schema.ECClass ("DrawingTitleStyle", criteriaStruct, true);

			// DrawingTitleStyle differs from TitleTextStyle above only in its class name,
			// extended-type names, converters and editor.
			ECO.Schema.ECProperty drawingTitleStyleProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			drawingTitleStyleClass.Add (drawingTitleStyleProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (drawingTitleStyleProperty);

			ECO.Instance.IECInstance extendedDrawingTitleStyle  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DSDrawingTitle");
			ECO.UI.ECPropertyPane.SetExtendedType(drawingTitleStyleProperty, extendedDrawingTitleStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedDrawingTitleStyle, typeof(DrawingTitleTypeConverter));

			ECO.Schema.ECArrayType drawingTitleStyleArrayType = new ECO.Schema.ECArrayType (drawingTitleStyleClass);
			ECO.Schema.IECProperty drawingTitleSpec = GeneratePropertyInCategory ("DrawingTitleStyles", drawingTitleStyleArrayType, m_DetailingSymbolsCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (drawingTitleSpec, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customDrawingTitleStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DrawingTitleStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customDrawingTitleStyleStruct, typeof(DrawingTitleStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customDrawingTitleStyleStruct, typeof (DrawingTitleStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (drawingTitleSpec, customDrawingTitleStyleStruct);

			runRemoveArea.Add (drawingTitleSpec);

						//------------ Detail Callout ---------------------
			ECO.Schema.ECClass detailCalloutClass = new ECO.Schema.ECClass ("DetailCalloutStyle", criteriaStruct, true);

			// Detail callout styles: a string value shown through DetailCalloutTypeConverter, with
			// DetailCalloutStructEditor for each entry.
			ECO.Schema.ECProperty detailCalloutProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			detailCalloutClass.Add (detailCalloutProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (detailCalloutProperty);

			ECO.Instance.IECInstance extendedDetailCalloutStyle  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DSDetailCallout");
			ECO.UI.ECPropertyPane.SetExtendedType(detailCalloutProperty, extendedDetailCalloutStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedDetailCalloutStyle, typeof(DetailCalloutTypeConverter));

			ECO.Schema.ECArrayType detailCalloutArrayType = new ECO.Schema.ECArrayType (detailCalloutClass);
			ECO.Schema.IECProperty detailCalloutProp = GeneratePropertyInCategory ("DetailCalloutStyles", detailCalloutArrayType, m_DetailingSymbolsCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (detailCalloutProp, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance detailCalloutStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DetailCalloutStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (detailCalloutStyleStruct, typeof(DetailCalloutStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (detailCalloutStyleStruct, typeof (DetailCalloutStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (detailCalloutProp, detailCalloutStyleStruct);

			runRemoveArea.Add (detailCalloutProp);

						//------------ Elevation Callout ---------------------
			ECO.Schema.ECClass elevationCalloutClass = new ECO.Schema.ECClass ("ElevationCalloutStyle", criteriaStruct, true);

			// Elevation callout styles use the same layout, with ElevationCalloutTypeConverter and
			// ElevationCalloutStructEditor.
			ECO.Schema.ECProperty elevationCalloutProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			elevationCalloutClass.Add (elevationCalloutProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (elevationCalloutProperty);

			ECO.Instance.IECInstance extendedElevationCalloutStyle  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DSElevationCallout");
			ECO.UI.ECPropertyPane.SetExtendedType(elevationCalloutProperty, extendedElevationCalloutStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedElevationCalloutStyle, typeof(ElevationCalloutTypeConverter));

			ECO.Schema.ECArrayType elevationCalloutArrayType = new ECO.Schema.ECArrayType (elevationCalloutClass);
			ECO.Schema.IECProperty elevationCalloutProp = GeneratePropertyInCategory ("ElevationCalloutStyles", elevationCalloutArrayType, m_DetailingSymbolsCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (elevationCalloutProp, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customElevationCalloutStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_ElevationCalloutStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customElevationCalloutStyleStruct, typeof(ElevationCalloutStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customElevationCalloutStyleStruct, typeof (ElevationCalloutStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (elevationCalloutProp, customElevationCalloutStyleStruct);

			runRemoveArea.Add (elevationCalloutProp);

						//------------ Section Callout ---------------------
			ECO.Schema.ECClass sectionCalloutClass = new ECO.Schema.ECClass ("SectionCalloutStyle", criteriaStruct, true);

			// Section callout styles, the last criteria array added to runRemoveArea, with
			// SectionCalloutTypeConverter and SectionCalloutStructEditor.
			ECO.Schema.ECProperty sectionCalloutProperty = GenerateProperty ("Value", ECO.ECObjects.StringType, MAXID - 1000);
			sectionCalloutClass.Add (sectionCalloutProperty);
			ECO.UI.ECPropertyPane.SetRequiresRefresh (sectionCalloutProperty);

			ECO.Instance.IECInstance extendedSectionCalloutStyle  = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_DSSectionCallout");
			ECO.UI.ECPropertyPane.SetExtendedType(sectionCalloutProperty, extendedSectionCalloutStyle);
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (extendedSectionCalloutStyle, typeof(SectionCalloutTypeConverter));

			ECO.Schema.ECArrayType sectionCalloutArrayType = new ECO.Schema.ECArrayType (sectionCalloutClass);
			ECO.Schema.IECProperty sectionCalloutProp = GeneratePropertyInCategory ("SectionCalloutStyles", sectionCalloutArrayType, m_DetailingSymbolsCategory, MAXID - 0000);
			ECO.UI.ECPropertyPane.SetExtendedType (sectionCalloutProp, extendedTypeArray1);

					// set the expandable control types state
			ECO.Instance.IECInstance customSectionCalloutStyleStruct = ECO.UI.ECPropertyPane.CreateExtendedType("ElementParams_SectionCalloutStyleStruct");
			ECO.UI.ECPropertyPane.SetExtendedTypeTypeConverter (customSectionCalloutStyleStruct, typeof(SectionCalloutStructTypeConverter));
			ECO.UI.ECPropertyPane.SetExtendedTypeWinFormUIEditor (customSectionCalloutStyleStruct, typeof (SectionCalloutStructEditor));

			ECO.UI.ECPropertyPane.SetMemberExtendedType (sectionCalloutProp, customSectionCalloutStyleStruct);

			runRemoveArea.Add (sectionCalloutProp);
			#endregion

			// Only this call puts the class into m_schema. Everything above builds objects and
			// attaches pane metadata, and runRemoveArea now carries every criteria array property
			// added in this method.
			m_schema.AddClass (runRemoveArea);
			}
		}

	}
