using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;


using Bentley.MicroStation;
using Bentley.MicroStation.Templates;

using Bentley.Internal.MicroStation.Elements;

using Bentley.MicroStation.InteropServices;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Plain holder for one icon's data; the fields are public and set once by the constructor.
    /// </summary>
    public class MdlIconData
        {
        public string IconTask;
        public int    RscType;
        public string Label;
        public string UnparsedCmdString;

        public string CmdTask;
        public uint   CmdNumber;

        public bool   TreatAsPushButton;

        /// <summary>
        /// The parameters come in a different order from the fields (cmdNumber comes before
        /// cmdTask), so positional callers must follow this signature.
        /// </summary>
        public MdlIconData(string iconTask, int rscType, string label, uint cmdNumber, string cmdTask,
                string unparsed, bool treatAsPushButton)
            {
            IconTask        = iconTask;
            RscType         = rscType;
            Label           = label;
            CmdNumber       = cmdNumber;
            CmdTask         = cmdTask;
            UnparsedCmdString = unparsed;
            TreatAsPushButton = treatAsPushButton;
            }
        }

    public partial class SetmgrImporter
        {
        private string m_fileName;
 
        /// <summary>
        /// stgFile is passed by ref straight through to ProcessSettings, so any value that method
        /// assigns reaches the caller.
        /// </summary>
        public ReturnStatus ImportSettings (string title, ref string stgFile)
            {
            // Automatically do all of the steps to import settings from the currently open document.
            ReturnStatus rs = ProcessSettings (title, ref stgFile);
            return rs;
            }

        public ReturnStatus ImportSettingsFromFile (string fileName)
            {
            return ProcessSettingsFromFile (fileName);
            }

        /// <summary>
        /// Returns 0 for a null name or any unrecognised name. CompareTo is case-sensitive, so
        /// "feet" or "Ft" fall through to 0; only the exact spellings listed here map to a unit.
        /// </summary>
        private int GetStandardUnitIdFromName (string unitsName)
            {
        if (null == unitsName)
            return 0;

        if (0 == unitsName.CompareTo("Miles"))
            return (int) StandardUnit.LinearMiles;

        if (0 == unitsName.CompareTo("Yards"))
            return (int)StandardUnit.LinearYards;

        // Feet accept three spellings: "Feet", "FT" and a single apostrophe.
        if ( (0 == unitsName.CompareTo("Feet")) ||
             (0 == unitsName.CompareTo("FT"))   ||
             (0 == unitsName.CompareTo("'")) )
            return (int)StandardUnit.LinearFeet;

        // Inches accept "IN", "Inches" and a single double-quote character.
        if ( (0 == unitsName.CompareTo("IN"))  ||
             (0 == unitsName.CompareTo("Inches")) ||
             (0 == unitsName.CompareTo("\"")) )
            return (int)StandardUnit.LinearInches;

        if (0 == unitsName.CompareTo("Mils"))
            return (int)StandardUnit.LinearMils;

        if (0 == unitsName.CompareTo("MicroInches"))
            return (int)StandardUnit.LinearMicroinches;

        if (0 == unitsName.CompareTo("Kilometers"))
            return (int)StandardUnit.LinearKilometers;

        if (0 == unitsName.CompareTo("Meters"))
            return (int)StandardUnit.LinearMeters;

        if (0 == unitsName.CompareTo("Centimeters"))
            return (int)StandardUnit.LinearCentimeters;

        if (0 == unitsName.CompareTo("Millimeters"))
            return (int)StandardUnit.LinearMillimeters;

        if (0 == unitsName.CompareTo("Micrometers"))
            return (int)StandardUnit.LinearMicrometers;

        return 0;

        }   // End GetStandardUnitIdFromName()

        // Name      : SetStructureValue
        // Purpose   : Do the boilerplate when setting a single value in a structure instance.
        // Parameters: valueStruct - The structure you are modifying.
        //             propertyName - The name of the property you're changing.
        //             valueString - The unformatted value you're going to set.
        // Returns   : Status code. If you're 100% sure the property name exists in the
        //             given structure, then you can reasonable assume this will
        //             return success. Not sure? Check.
        // Notes     : Since this (more or less) only deals with unformatted strings, you
        //             can freely change the underlying data type without needing to
        //             modify this function. This makes it a lot more flexible than
        //             offering a lot of specialized SetXXXXX calls.
        //             This call is very liberal about its inputs. It doesn't check to
        //             see that the types match.
        private int SetStructureValue
            (
            IECValueContainer   valueStruct,
            string                  propertyName,
            string                  valueString
            )
            {
            // A null struct is silently skipped, and the method returns 0 on every path, so
            // callers cannot tell whether a value was written.
            if (null != valueStruct)
                {
                valueStruct[propertyName].StringValue = valueString;
                }

            return 0;
            }   // End SetStructureValue()

        // Name      : SetLockValue
        // Purpose   : Set a single dimension setting lock.
        // Parameters: settingsStruct - The structure instance we're working with.
        //             lockName - The name of the lock property we're working with.
        //             lockValue - The value you're going to set.
        // Returns   : Status code. This will return failure if it can't find lockName
        //             as a valid property name in settingsStruct.
        // Notes     : This function is a specialized verion of SetStructureValue().
        private int SetLockValue
            (
            IECInstance toolData,
            string                  lockName,
            bool                    lockValue
            )
            {
            if (null == toolData)
                {
                // Returns 32768 as the status when there is no tool instance to modify.
                return 32768;
                }

            // This is a direct cast, so a value at this path that is not a struct throws instead
            // of being skipped. Locks are stored as bool.ToString(), i.e. "True" or "False".
            IECStructValue settingsStruct = (IECStructValue)toolData["NamedTool.Tool_Settings.Locks"];
            return SetStructureValue (settingsStruct, lockName, lockValue.ToString());
            }   // End SetLockValue

        // Name      : GenerateToolBoxNode
        // Purpose   : Given the name of a toolbox, generates an ECXDataTreeNode representing
        //             that toolbox which can be added to a tool data source XML file.
        // Parameters: toolbox - The name of a tool group. (Set of settings.)
        //             parent - The node to which this toolgroup is being added
        //             toolSortValue - Used to determine the order toolgroups are added to the toolbox.
        // Returns   : An ECXDataTreeNode that represents one headerbox in a toolbox.
        // Notes     : This generates an ECXDataTreeNode with initialized IECInstances that
        //             represent a "Toolbox" type.
        private ECXDataTreeNode GenerateToolBoxNode (string toolBoxName, IECXDataTreeNodeCollectionOwner parent, int toolSortValue)
            {
            // toolSortValue sets this toolbox's position among its siblings under parent.
            ECXDataTreeNode node = new ECXDataTreeNode (TemplateExtensionManager.ToolBoxDataTree, toolBoxName, parent, toolSortValue, true);

            IECInstance instance = TemplateExtensionManager.GetSchemaByClassName (BaseUIExtender.BaseClassName).GetClass (BaseUIExtender.BaseClassName).CreateInstance();
            // The node is returned even if no instance could be created; it just has an empty
            // instance list.
            if (null != instance)
                {
                instance["UIType"].StringValue = "ToolContainer";
                instance["ToolContainer.Dimension"].IntValue = 0;
                node.ECInstanceList.Add (instance);
                }

            return node;
            }   // End GenerateToolBoxNode

        private int SetToolSettingsValue
            (
            IECInstance toolData,
            string                  propertyName,
            string                  valueString
            )
            {
            if (null == toolData)
                {
                return 32768;
                }

            // Unlike SetLockValue, this uses 'as', so a missing settings struct is skipped and the
            // method still returns 0.
            IECStructValue settingsStruct = toolData["NamedTool.Tool_Settings.Settings"] as IECStructValue;
            if (null != settingsStruct)
                {
                SetStructureValue (settingsStruct, propertyName, valueString);
                }

            return 0;
            }   // End SetToolSettingsValue

        // Name      : SetPatternAngleValues
        // Purpose   : Add a new set of pattern angles to an instance of Tool_Params.
        // Parameters: params - The Tool_Params instance.
        //             arrayName - The name of the array (PatternAngles, PatternAngle2s) 
        //                         where this information goes.
        //             angle1ValueString - Unformatted angle to be stored in Angle1 field.
        //             angle2ValueString - Unformatted angle to be stored in Angle2 field.
        //             criteriaString - Value for the Criteria member of the Criteria structure.
        // Returns   : Success if completes, error code if not.
        // Notes     : Because the setmgr export reports the information grouped by field,
        //             but the Tool_Params is grouped by set, it's easier to call this function
        //             repeatedly for each pattern angle. (Unless you happen to be able to
        //             assure that all of the settings exist, which isn't something you
        //             can bank on.)
        private int SetPatternAngleValues
            (
            IECInstance @params,
            string arrayName,
            string angle1ValueString,
            string angle2ValueString,
            string criteriaString
            )
            {
            if (null == @params)
                {
                return 32768;
                }

            IECArrayValue arrayValue = @params[arrayName] as IECArrayValue;
            // Indexing at the current Count addresses the slot after the last entry, so each call
            // fills a new set rather than overwriting an earlier one.
            int arrayIndex = arrayValue.Count;
            IECStructValue structValue = arrayValue[arrayIndex] as IECStructValue;

            // A null string leaves that field unset, which is different from writing an empty or
            // zero value.
            if (null != criteriaString)
                SetStructureValue (structValue, "Criteria", criteriaString);
            if (null != angle1ValueString)
                SetStructureValue (structValue, "Angle1", angle1ValueString);
            if (null != angle2ValueString)
                SetStructureValue (structValue, "Angle2", angle2ValueString);

            return 0;
            }   // End SetPatternAngleValues

        // Name      : SetPatternDeltaValues
        // Purpose   : Add a new set of pattern deltas to an instance of Tool_Params.
        // Parameters: params - The Tool_Params instance.
        //             arrayName - The name of the array (PatternDeltas, PatternDelta2s) 
        //                         where this information goes.
        //             xValueString - Unformatted x vector to be stored in X field.
        //             yValueString - Unformatted y vector to be stored in Y field.
        //             criteriaString - Value for the Criteria member of the Criteria structure.
        // Returns   : Success if completes, error code if not.
        // Notes     : Because the setmgr export reports the information grouped by field,
        //             but the Tool_Params is grouped by set, it's easier to call this function
        //             repeatedly for each pattern angle. (Unless you happen to be able to
        //             assure that all of the settings exist, which isn't something you
        //             can bank on.)
        private int SetPatternDeltaValues
            (
            IECInstance @params,
            string arrayName,
            string xValueString,
            string yValueString,
            string criteriaString
            )
            {
            if (null == @params)
                {
                return 32768;
                }

            IECArrayValue arrayValue = @params[arrayName] as IECArrayValue;
            // Each call targets the entry after the last one, so one set is added per call.
            int arrayIndex = arrayValue.Count;
            IECStructValue structValue = arrayValue[arrayIndex] as IECStructValue;

            if (null != criteriaString)
                SetStructureValue (structValue, "Criteria", criteriaString);
            if (null != xValueString)
                SetStructureValue (structValue, "X", xValueString);
            if (null != yValueString)
                SetStructureValue (structValue, "Y", yValueString);

            return 0;
            }   // End SetPatternDeltaValues

        // Name      : SetSettingsValue
        // Purpose   : Add a new value to an instance of Tool_Params.
        // Parameters: params - The Tool_Params instance.
        //             arrayName - The name of the array (Note, Criteria, AreaMode, and FillMode) 
        //                         where this information goes.
        //             valueString - Unformatted value to be stored in the Value field.
        //             criteriaString - Value for the Criteria member of the Criteria structure.
        // Returns   : Success if completes, error code if not.
        // Notes     : Because the setmgr export reports the information grouped by field,
        //             but the Tool_Params is grouped by set, it's easier to call this function
        //             repeatedly for each setting.
        private int SetSettingsValue
            (
            IECInstance @params,
            string arrayName,
            string valueString,
            string criteriaString
            )
            {
            if (null == @params)
                {
                return 32768;
                }

            IECArrayValue arrayValue = @params[arrayName] as IECArrayValue;
            int arrayIndex = arrayValue.Count;
            // Each call targets the next entry after the last one.
            IECStructValue structValue = arrayValue[arrayIndex] as IECStructValue;
            // Value is always written, even when null; only Criteria is optional.
            SetStructureValue (structValue, "Value", valueString);

            if (null != criteriaString)
                SetStructureValue (structValue, "Criteria", criteriaString);

            return 0;
            }   // End SetSettingsValue

        // Name      : SetElementLinestyleParamsValue
        // Purpose   : Add a new set of symbology overrides to an instance of Tool_Params.
        // Parameters: params - The tool params instance.
        //             ...Many string values - Each corresponds to a field in Tool_Params representing a symbology property.
        //             criteriaString - The [optional] criteria value for this setting.
        // Returns   : Success if it works, error code if it doesn't.
        // Notes     : This assumes that its only called once per element type. Since the setmgr export
        //             doesn't group properties like this anyway, it seems like a fair assumption.
        //             This also differs from the other assumptions in that it doesn't assume a default.
        //             This is because not exporting a particular setting isn't the same thing as exporting a
        //             setting with a "zero" value.
        private int SetElementLinestyleParamsValue
            (
            IECInstance @params,
            string scaleValueString,
            string dashScaleValueString,
            string gapScaleValueString,
            string startWidthValueString,
            string endWidthValueString,
            string shiftDistanceValueString,
            string shiftFractionValueString,
            string criteriaString
            )
            {
            if (null == @params)
                {
                return 32768;
                }

            IECArrayValue arrayValue = @params["LineStyleParams"] as IECArrayValue;

            // A missing or non-array LineStyleParams property returns 32768 before any entry is
            // touched.
            if (null == arrayValue)
                return 32768;

            // Get a new struct value and initialize it.
            int arrayIndex = arrayValue.Count;
            IECStructValue structValue = arrayValue[arrayIndex] as IECStructValue;

            // Only non-null arguments are written, so an unexported setting stays unset instead of
            // becoming zero.
            if (null != scaleValueString)
                SetStructureValue (structValue, "LSScale", scaleValueString);
            if (null != dashScaleValueString)
                SetStructureValue (structValue, "DashScale", dashScaleValueString);
            if (null != gapScaleValueString)
                SetStructureValue (structValue, "GapScale", gapScaleValueString);
            if (null != startWidthValueString)
                SetStructureValue (structValue, "StartWidth", startWidthValueString);
            if (null != endWidthValueString)
                SetStructureValue (structValue, "EndWidth", endWidthValueString);
            if (null != shiftDistanceValueString)
                SetStructureValue (structValue, "ShiftDistance", shiftDistanceValueString);
            if (null != shiftFractionValueString)
                SetStructureValue (structValue, "ShiftFraction", shiftFractionValueString);
            if (null != criteriaString)
                SetStructureValue (structValue, "Criteria", criteriaString);

            return 0;
            }   // End SetElementLinestyleParamsValue

        private unsafe int SetMultilineSettings
            (
            mlineSettings* mlineSetP,
            IECInstance @params,
            IECInstance toolData
            )
            {
        // new String(sbyte*) reads up to the first zero byte; an empty name (first byte zero) adds
        // no style entry.
        sbyte* mlineStyleP = (sbyte*)mlineSetP->mlstyleName;
        if (0 != *mlineStyleP)
           SetSettingsValue (@params, "MlineStyles", new String(mlineStyleP), null);

            return 0;
            }   // End SetMultilineSettings

        private unsafe int SetDimensionSettings
            (
            dimSettings* dimSetP,
            IECInstance @params,
            IECInstance toolData
            )
            {

        sbyte* dimStyleP = (sbyte*)dimSetP->name;
        // An empty style name is skipped rather than stored as an empty string.
        if (0 != *dimStyleP)
           SetSettingsValue (@params, "DimensionStyles", new String(dimStyleP), null);

            // The association flag is taken from bit 11 of validMask itself, and only when the
            // PROP bit is set.
            if (0 != (dimSetP->validMask & (uint)DIMSTYLE_VALID.PROP))
                {
                bool associate = ((dimSetP->validMask >> 11) & 0x01) == 1;
                SetLockValue (toolData, "Association", associate);
                }

            return 0;
            }   // End SetDimensionSettings

        private unsafe int SetCellSettings
            (
            cellSettings* cellSetP,
            IECInstance @params,
            IECInstance toolData
            )
            {
            if (0 != (cellSetP->validMask & (uint)CELLSTYLE_VALID.ANGLE))
                {
                // The angle is converted from degrees to radians, e.g. 90 becomes
                // 1.5707963267948966. It is written with invariant formatting so the decimal
                // separator is always '.'.
                double angle = (System.Math.PI / 180.0) * cellSetP->cellAngle;
                SetToolSettingsValue (toolData, "Angle", angle.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                }

            if (0 != (cellSetP->validMask & (uint)CELLSTYLE_VALID.LIBRARY))
                {
                sbyte* libraryP = (sbyte*)cellSetP->library;
                // The library is recorded only if its flag is set and the name is non-empty.
                if (0 != *libraryP)
                   SetToolSettingsValue (toolData, "CellLibrary", new String(libraryP));
                }

            if (0 != (cellSetP->validMask & (uint)CELLSTYLE_VALID.PROP))
                {
                // The shared-cells flag is bit 6 of validMask, read only when the PROP bit is set.
                bool sharedCells = ((cellSetP->validMask >> 6) & 0x01) == 1;
                SetLockValue (toolData, "SharedCells", sharedCells);
                }

            // These flags only ever set the lock to true; when the bit is clear the lock is left
            // untouched rather than set to false.
            if (0 != (cellSetP->validMask & (uint)CELLSTYLE_VALID.TRUESCALE))
                {
                SetLockValue (toolData, "TrueScaleCells", true);
                }

            if ((cellSetP->validMask & (uint)CELLSTYLE_VALID.NAMES) != 0)
                {
                // A zero terminator stores the name under CellNames; any other value stores it
                // under Terminators.
                if (0 == cellSetP->terminator) // Single
                    SetSettingsValue (@params, "CellNames", Marshal.PtrToStringAnsi((IntPtr)cellSetP->nameString), null);
                else
                    SetSettingsValue (@params, "Terminators", Marshal.PtrToStringAnsi((IntPtr)cellSetP->nameString), null);
                }

            if ((cellSetP->validMask & (uint)CELLSTYLE_VALID.SCALE) != 0)
                {
                double widthFactor  = cellSetP->scale[0];
                double heightFactor = cellSetP->scale[1];
                double rotation     = cellSetP->scale[2];
                // Width, height and rotation are joined as one comma-separated invariant string,
                // e.g. "1.5,2,0". Invariant formatting keeps the commas unambiguous in cultures
                // that use ',' as the decimal separator.
                String settingValueString = String.Format("{0},{1},{2}",
                                                            widthFactor.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                                                            heightFactor.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),
                                                            rotation.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) );
                SetSettingsValue (@params, "Scales", settingValueString, null);
                }

            if ((cellSetP->validMask & (uint)CELLSTYLE_VALID.ANNOTATIONSCALE) != 0)
                {
                SetLockValue (toolData, "UseAnnotationScale", true);
                }

            return 0;
            }   // End SetCellSettings

        private unsafe int SetLinearSettings
            (
            linearSettings* lineSetP,
            IECInstance @params,
            IECInstance toolData
            )
            {
            if ((lineSetP->validMask & (uint)LINESTYLE_VALID.AREA) != 0)
                {
                int settingValue = lineSetP->area;
                SetSettingsValue (@params, "AreaModes", settingValue.ToString(), null);
                }   // End IF LINESTYLE_VALID.AREA

            if ((lineSetP->validMask & (uint)LINESTYLE_VALID.FILL) != 0)
                {
                int settingValue = lineSetP->fillstyle;
                SetSettingsValue (@params, "FillModes", settingValue.ToString(), null);

                // The alternate fill colour is recorded only when fillstyle is not 1 and its own
                // valid bit is set; the FILL bit alone is not enough.
                if ((lineSetP->fillstyle != 1) && (0 != (lineSetP->validMask & (uint)LINESTYLE_VALID.ALTFILLCOLOR)))
                    {
                    settingValue = lineSetP->fillcolor;
                    SetSettingsValue (@params, "FillColors", settingValue.ToString(), null);
                    }
                }   // End IF LINESTYLE_VALID.FILL

            return 0;
            }   // End SetLinearSettings

        private unsafe int SetCommonSettings
            (
            SettingsHeader* setHdrP,
            levelNameSetting* levelNameStgP,
            IECInstance @params,
            IECInstance toolData
            )
            {
            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.LEVEL))
                {
                string useThisLevel = String.Empty;

                // Note: If you're writing results directly to a dgn file, level names won't have the
                // "A=Name" formatting that you'd get back from a mesh tool like CellMesh.

                if ( null != levelNameStgP && 0 != levelNameStgP->levelName[0] )
                    {
                    // Since it contains other high ascii (pre-Unicode) characters, can't use Marshal.
                    useThisLevel = new String ((char*)&levelNameStgP->levelName[0]);
                    }
                else
                    {
                    // The level is formatted as an unsigned decimal, e.g. level 5 becomes "5".
                    uint realVersionOfLevel = (uint)(setHdrP->level);
                    // then copy it to the return string.
                    useThisLevel = realVersionOfLevel.ToString();
                    }

                // The numeric fallback always produces text; this check only matters for the name
                // path.
                if (useThisLevel.Length > 0)
                    {
                    SetSettingsValue (@params, "Levels", useThisLevel, null);
                    }
                }

            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.COLOR))
                {
                int settingValue = setHdrP->color;
                SetSettingsValue (@params, "Colors", settingValue.ToString(), null);
                }

            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.STYLE))
                {
                // The style name is written even when empty, unlike the multiline, dimension and
                // level names, which skip empty values.
                sbyte* styleP = (sbyte*)setHdrP->styleName;
                string lineStyleName = new string (styleP);
                SetSettingsValue (@params, "LineStyles", lineStyleName, null);
                }

            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.WEIGHT))
                {
                int settingValue = setHdrP->weight;
                SetSettingsValue (@params, "Weights", settingValue.ToString(), null);
                }

            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.LINE_SCALE))
                {
                double doubleScale = setHdrP->lineScale;
                // A zero line scale is treated as unset and adds no LineStyleParams entry.
                if (0.0 != doubleScale)
                    {
                    double? nullLSDouble   = doubleScale;

                    // Only the scale is passed; every other line-style field is left unset for
                    // this entry.
                    SetElementLinestyleParamsValue (@params, nullLSDouble.ToString(), null, null, null, null, null, null, null);
                    }
                }

            return 0;
            }   // End SetCommonSettings

        private IECStructValue GetTextOverrideStruct (IECStructValue valueStruct, IECInstance @params)
            {
            // A struct passed in is handed back unchanged, so callers can feed the result back in
            // to keep filling one override entry. Only a null argument starts a new entry at the
            // end of TextStyleOverrides.
            if (null != valueStruct)
                {
                return valueStruct;
                }

            // This is a direct cast, so a value that is not an array throws; only a missing value
            // returns null.
            IECArrayValue overrideValue = (IECArrayValue)@params["TextStyleOverrides"];
            if (null == overrideValue)
                {
                return null;
                }

            int ivalue = overrideValue.Count;
            IECStructValue structValue = overrideValue[ivalue] as IECStructValue;

            return structValue;
            }   // End GetTextOverrideStruct

        private ECXDataTreeNode GenerateComponentDataNode (string templateName, ECXDataTreeNode componentNode, 
                                    out IECInstance elementParamsP, out IECInstance toolSettingsP)
            {
            // Both out parameters must be assigned on every return path; on a null or empty name
            // both are null and no node is made.
            if (String.IsNullOrEmpty (templateName))
                {
                elementParamsP = null;
                toolSettingsP  = null;
                return null;
                }

            // The schema contains colons and slashes, which get stripped out leading to extra "N, NULL, E"
            // entries. File naming rules prohibit colons and 
            // slashes so stripping them out should not be a problem

            string uniqueSetName;

            // Uniqueness among siblings is checked only when there is a parent; without one the
            // name is used as given.
            if (null != componentNode)
                uniqueSetName = TemplateExtensionManager.GetNextAvailableName (templateName, componentNode);
            else
                uniqueSetName = templateName;

            // The replacements run after the unique name is chosen, so uniqueness is judged on the
            // raw name, not the stored one.
            string safeTemplateName = uniqueSetName.Replace (";", ":");
            safeTemplateName = safeTemplateName.Replace ("\\", "/");

            // Create a data node representing a component and an instance of 
            // CDBIElementParams represeting Template_Element level template data.
            ECXDataTreeNode dataNode;
            dataNode = new ECXDataTreeNode (TemplateExtensionManager.ElementTemplateDataTree, safeTemplateName, componentNode, 0, false);

            // It's already been handled outside here...
            if (null == dataNode)
                {
                elementParamsP = null;
                toolSettingsP  = null;
                return null;
                }

            // Each component gets its own element-params and UI instances; the caller fills them
            // and attaches them.
            IECClass elementParamsClass = TemplateExtensionManager.GetSchemaByClassName (BaseElementParamsExtender.BaseClassName).GetClass (BaseElementParamsExtender.BaseClassName);
            elementParamsP              = elementParamsClass.CreateInstance();

            // Create an instance of the dynamic UI data class.
            IECClass toolClass = TemplateExtensionManager.GetSchemaByClassName (BaseUIExtender.BaseClassName).GetClass (BaseUIExtender.BaseClassName);
            toolSettingsP = toolClass.CreateInstance();

            return dataNode;
            }   // End GenerateComponentDataNode()

        private unsafe void AddToolsToToolBox (SettingsHeader* setHdrP, string settingTypeName, ECXDataTreeNode componentNode, ECXDataTreeNode toolGroupNode,
                    IECInstance toolSettingsInstance, bool addTemplateReference)
            {
            // A tool is added only under a component, and only when a non-empty command is flagged
            // as valid or the settings instance already holds values. When componentNode is
            // non-null, toolSettingsInstance is dereferenced below, so it must not be null then.
            if ( (null != componentNode) &&
                 ( (((setHdrP->validMask & (uint)GENERAL_VALID.TOOL_COMMAND) != 0) && (0 != setHdrP->toolCommand[0])) ||
                        toolSettingsInstance.ContainsValues ))
                {
                // Name composition: "Template_SettingsType" i.e. "Stair_DimensionValues".
                string balloonText = String.Format("{0}_{1}", componentNode.Name, settingTypeName);

                ECXDataTreeNode settingsNode;
                // A sort value of Nodes.Count + 1 places the new tool after its existing siblings,
                // e.g. 3 existing tools give 4.
                settingsNode = new ECXDataTreeNode (TemplateExtensionManager.ToolBoxDataTree, componentNode.Name, toolGroupNode, (toolGroupNode.Nodes.Count +1), false);

                // Add this tool's settings to the UI settings instance.
                toolSettingsInstance["UIType"].StringValue                 = "NamedTool";
                IECStructValue toolSettingsStruct                          = toolSettingsInstance["NamedTool"] as IECStructValue;
                toolSettingsStruct["ToolDisplay"].IntValue                 = 0;
                toolSettingsStruct["Icon.NamedToolType"].StringValue       = "BitMapIcon";
                toolSettingsStruct["Icon.BitMapIcon.BitMapName"].StringValue = "Tool";
                toolSettingsStruct["Icon.BitMapIcon.BitMapType"].IntValue    = 0x5749636E; // "WIcn"
                toolSettingsStruct["ProcessingData.AssociateTemplate"].IntValue = 2;
                toolSettingsStruct["ProcessingData.BalloonText"].StringValue = balloonText;

                // The template path is stored only on request, so the tool references the
                // component's full path only then.
                if (addTemplateReference)
                    {
                    toolSettingsStruct["ProcessingData.TemplatePath"].StringValue = componentNode.FullPath;
                    }

            // The command is written only if its valid bit is set and the string is non-empty,
            // which matches the entry test above.
            if (0 != (setHdrP->validMask & (uint)GENERAL_VALID.TOOL_COMMAND))
               {
               sbyte* commandP = (sbyte*)setHdrP->toolCommand;
               if ('\0' != *commandP)
                  toolSettingsStruct["ProcessingData.CmdString"].StringValue = new String(commandP);
               }

                // The instance is attached last, after every field on it has been set.
                settingsNode.ECInstanceList.Add (toolSettingsInstance);
                }
            }   // End AddToolsToToolBox()
        }   // End class SetmgrImporter
    }
