/*
 * Builds the nested EC property definitions that describe UI elements such as named tools, tool
 * containers, task references and their settings for display in a property pane. Each builder
 * creates a fresh ECClass, fills it with properties made by GenerateProperty or
 * GeneratePropertyInCategory, attaches categories and extended types held in this class's m_
 * fields, and wraps the class in a single returned property. The builders call one another:
 * NamedTool nests Icon, ProcessingData and Tool_Settings, Icon nests RscIcon and BitMapIcon, and
 * Tool_Settings nests the Settings struct. The category and extended-type objects attached are
 * whatever those fields hold when a builder runs.
 */
namespace Bentley.MicroStation.Templates.Support
{
    using Bentley.ECObjects;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.UI;

    public partial class BaseUIExtender : IUIExtender
    {
        /// <summary>
        /// Builds the ApplicationToolRef struct property, which holds a resource icon and a
        /// ShowHideCriteria string, and marks its members independent so the pane treats them
        /// separately.
        /// </summary>
        private ECProperty CreateApplicationToolRefProperty()
        {
            ECClass baseClass = new ECClass("ApplicationToolRef", true);
            // Makes a new RscIcon property for this struct. CreateIconProperty also calls
            // CreateRscIconProperty, so each struct gets its own RscIcon class and property, not a
            // shared one.
            ECProperty property = this.CreateRscIconProperty();
            ECPropertyPane.SetCategory(property, this.m_AppToolRefCategory);
            baseClass.Add(property);
            // This criteria field is placed in the tool-container category, not the
            // application-tool-ref category used for the icon above. Its extended type is attached
            // after it is added to the class.
            ECProperty iId = this.GeneratePropertyInCategory("ShowHideCriteria", ECObjects.StringType, this.m_ToolContainerCategory, 0x16b48);
            baseClass.Add(iId);
            ECPropertyPane.SetExtendedType(iId, this.m_UseCriteriaType);
            // The 0x17ae8 argument is 97000 in decimal. The other builders pass values from the
            // same descending series, such as 100000, 99000 and 98000.
            ECProperty prop = this.GenerateProperty("ApplicationToolRef", baseClass, 0x17ae8);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the BitMapIcon struct from a bitmap type integer and a bitmap name string. It
        /// returns the wrapper without marking members independent or setting an extended type, so
        /// callers decide how it is shown.
        /// </summary>
        private ECProperty CreateBitMapIconProperty()
        {
            ECClass baseClass = new ECClass("BitMapIcon", true);
            baseClass.Add(this.GenerateProperty("BitMapType", ECObjects.IntegerType, 0x186a0));
            baseClass.Add(this.GenerateProperty("BitMapName", ECObjects.StringType, 0x182b8));
            // The wrapper gets 0x17ed0 (98000), while its two members get 100000 and 99000.
            return this.GenerateProperty("BitMapIcon", baseClass, 0x17ed0);
        }

        /// <summary>
        /// Builds the ContextContainer struct, which has a show/hide criteria string and an integer
        /// load mode. Both are in the general data category and each gets its own extended type.
        /// </summary>
        private ECProperty CreateContextContainerProperty()
        {
            ECClass baseClass = new ECClass("ContextContainer", true);
            ECProperty iId = this.GeneratePropertyInCategory("ShowHideCriteria", ECObjects.StringType, this.m_GeneralDataCategory, 0x172b4);
            baseClass.Add(iId);
            ECPropertyPane.SetExtendedType(iId, this.m_UseCriteriaType);
            // ContextFolderLoadMode is stored as an integer. Its extended type is
            // m_ContextFolderLoadRuleType, and the displayed choices come from that object.
            ECProperty property2 = this.GeneratePropertyInCategory("ContextFolderLoadMode", ECObjects.IntegerType, this.m_GeneralDataCategory, 0x17250);
            baseClass.Add(property2);
            ECPropertyPane.SetExtendedType(property2, this.m_ContextFolderLoadRuleType);
            // The container is wrapped at 0x182b8 (99000), and its members are then marked
            // independent, matching the other container-style builders.
            ECProperty prop = this.GenerateProperty("ContextContainer", baseClass, 0x182b8);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the Icon struct that combines a NamedToolType string, an RscIcon struct and a
        /// BitMapIcon struct. Unlike most builders, it takes the category and the priority from its
        /// caller: CreateNamedToolProperty passes the general data category with 0x186a0, and
        /// CreateToolContainerProperty passes the tool-container category with 0x1750c.
        /// </summary>
        private ECProperty CreateIconProperty(IECInstance category, int sortPriority)
        {
            ECClass baseClass = new ECClass("Icon", true);
            baseClass.Add(this.GenerateProperty("NamedToolType", ECObjects.StringType, 0x186a0));
            baseClass.Add(this.CreateRscIconProperty());
            baseClass.Add(this.CreateBitMapIconProperty());
            // The caller's sortPriority is passed straight through in the same slot where the
            // other builders pass fixed hex values.
            ECProperty prop = this.GeneratePropertyInCategory("Icon", baseClass, category, sortPriority);
            // The members are not hidden (false is passed), and the whole Icon property is then
            // tagged with m_IconExtendedType instead of being marked independent.
            ECPropertyPane.HideMembers(prop, false);
            ECPropertyPane.SetExtendedType(prop, this.m_IconExtendedType);
            return prop;
        }

        /// <summary>
        /// Builds the MainTaskRef struct, which holds only a MainTaskPath string tagged with
        /// m_MainTaskPathExtendedType in the main-task-ref category.
        /// </summary>
        private ECProperty CreateMainTaskRefProperty()
        {
            ECClass baseClass = new ECClass("MainTaskRef", true);
            // Here the extended type is set before the property is added to the class. The
            // builders use both orders.
            ECProperty iId = this.GeneratePropertyInCategory("MainTaskPath", ECObjects.StringType, this.m_MainTaskRefCategory, 0x182b8);
            ECPropertyPane.SetExtendedType(iId, this.m_MainTaskPathExtendedType);
            baseClass.Add(iId);
            ECProperty prop = this.GenerateProperty("MainTaskRef", baseClass, 0x17ed0);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the complete NamedTool struct. It nests an Icon, the ProcessingData struct and
        /// the Tool_Settings struct, then adds general-data fields such as display mode, tool type,
        /// help id, dimension, three criteria strings and a product list.
        /// </summary>
        private ECProperty CreateNamedToolProperty()
        {
            ECClass baseClass = new ECClass("NamedTool", true);
            // The Icon gets priority 0x186a0 (100000), the highest value used in this struct.
            baseClass.Add(this.CreateIconProperty(this.m_GeneralDataCategory, 0x186a0));
            // ProcessingData and Tool_Settings are each built fresh on every call, so calling
            // CreateNamedToolProperty twice produces two independent property trees.
            baseClass.Add(this.CreateProcessingDataProperty());
            // CreateToolSettingsProperty in turn builds the Settings struct, so a NamedTool
            // carries the whole settings tree.
            baseClass.Add(this.CreateToolSettingsProperty());
            ECProperty property = GeneratePropertyInCategory("ToolDisplay", ECObjects.IntegerType, this.m_GeneralDataCategory, 0x17700);
            baseClass.Add(property);
            ECPropertyPane.SetExtendedType(property, this.m_ToolDisplayExtendedType);
            ECProperty property2 = GeneratePropertyInCategory("ToolType", ECObjects.IntegerType, this.m_GeneralDataCategory, 0x1750c);
            baseClass.Add(property2);
            ECPropertyPane.SetExtendedType(property2, this.m_NamedToolTypeExtendedType);
            baseClass.Add(GeneratePropertyInCategory("HelpID", ECObjects.StringType, this.m_GeneralDataCategory, 0x174a8));
            ECProperty property3 = GeneratePropertyInCategory("Dimension", ECObjects.IntegerType, this.m_GeneralDataCategory, 0x17318);
            baseClass.Add(property3);
            ECPropertyPane.SetExtendedType(property3, this.m_DimensionExtendedType);
            // The three criteria fields share m_UseCriteriaType and take nearby priorities:
            // 0x172b4 = 94900, 0x172b2 = 94898 and 0x172b0 = 94896. Each sits just below
            // Dimension's 0x17318 (95000).
            ECProperty property4 = GeneratePropertyInCategory("ShowHideCriteria", ECObjects.StringType, this.m_GeneralDataCategory, 0x172b4);
            baseClass.Add(property4);
            ECPropertyPane.SetExtendedType(property4, this.m_UseCriteriaType);
            ECProperty property5 = GeneratePropertyInCategory("EnableDisableCriteria", ECObjects.StringType, this.m_GeneralDataCategory, 0x172b2);
            baseClass.Add(property5);
            ECPropertyPane.SetExtendedType(property5, this.m_UseCriteriaType);
            ECProperty property6 = GeneratePropertyInCategory("ToggleStateCriteria", ECObjects.StringType, this.m_GeneralDataCategory, 0x172b0);
            baseClass.Add(property6);
            ECPropertyPane.SetExtendedType(property6, this.m_UseCriteriaType);
            baseClass.Add(GeneratePropertyInCategory("Products", ECObjects.StringType, this.m_GeneralDataCategory, 0x16f30));
            // This GenerateProperty call takes no category argument, as do the other wrapper
            // calls, while the members above carry the general data category.
            ECProperty prop = this.GenerateProperty("NamedTool", baseClass, 0x17ed0);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the NamedToolRef struct, which holds a ToolPath string tagged with
        /// m_ToolPathExtendedType. It has the same shape as the TaskRef and MainTaskRef builders.
        /// </summary>
        private ECProperty CreateNamedToolRefProperty()
        {
            ECClass baseClass = new ECClass("NamedToolRef", true);
            // GeneratePropertyInCategory is called without "this." here and in several other
            // builders. Both forms call the same instance member.
            ECProperty iId = GeneratePropertyInCategory("ToolPath", ECObjects.StringType, this.m_ToolRefCategory, 0x182b8);
            ECPropertyPane.SetExtendedType(iId, this.m_ToolPathExtendedType);
            baseClass.Add(iId);
            ECProperty prop = this.GenerateProperty("NamedToolRef", baseClass, 0x17ed0);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the ProcessingData struct with command string, balloon text, help URL, template
        /// association mode and two template path fields, all in the processing data category.
        /// </summary>
        private ECProperty CreateProcessingDataProperty()
        {
            // The category is read into a local once, so all six members share the same category
            // instance.
            IECInstance categoryInstance = this.m_ProcessingDataCategory;
            ECClass baseClass = new ECClass("ProcessingData", true);
            baseClass.Add(GeneratePropertyInCategory("CmdString", ECObjects.StringType, categoryInstance, 0x186a0));
            baseClass.Add(GeneratePropertyInCategory("BalloonText", ECObjects.StringType, categoryInstance, 0x182b8));
            baseClass.Add(GeneratePropertyInCategory("HelpUrl", ECObjects.StringType, categoryInstance, 0x17ed0));
            // AssociateTemplate is an integer whose presentation comes from
            // m_associateTemplateExtendedType.
            ECProperty property = this.GeneratePropertyInCategory("AssociateTemplate", ECObjects.IntegerType, categoryInstance, 0x17ae8);
            baseClass.Add(property);
            ECPropertyPane.SetExtendedType(property, this.m_associateTemplateExtendedType);
            // TemplatePath and DefaultTemplate share the same m_templateRefExtendedType object.
            ECProperty property2 = this.GeneratePropertyInCategory("TemplatePath", ECObjects.StringType, categoryInstance, 0x17700);
            baseClass.Add(property2);
            ECPropertyPane.SetExtendedType(property2, this.m_templateRefExtendedType);
            // DefaultTemplate is given 0x17318 (95000), the same value used below for the
            // ProcessingData wrapper itself.
            ECProperty property3 = this.GeneratePropertyInCategory("DefaultTemplate", ECObjects.StringType, categoryInstance, 0x17318);
            baseClass.Add(property3);
            ECPropertyPane.SetExtendedType(property3, this.m_templateRefExtendedType);
            // The wrapper value 0x17318 matches DefaultTemplate's priority inside the struct. The
            // two values apply at different nesting levels.
            ECProperty prop = this.GenerateProperty("ProcessingData", baseClass, 0x17318);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the RscIcon struct of eight resource and icon identifiers, six of them integers
        /// and two strings. The priorities run from 0x186a0 (100000) down to 0x16b48 (93000) in
        /// steps of 1000.
        /// </summary>
        private ECProperty CreateRscIconProperty()
        {
            ECClass baseClass = new ECClass("RscIcon", true);
            baseClass.Add(this.GenerateProperty("RscType", ECObjects.IntegerType, 0x186a0));
            baseClass.Add(this.GenerateProperty("Owner", ECObjects.StringType, 0x182b8));
            baseClass.Add(this.GenerateProperty("IconOwner", ECObjects.StringType, 0x17ed0));
            baseClass.Add(this.GenerateProperty("RscId", ECObjects.IntegerType, 0x17ae8));
            baseClass.Add(this.GenerateProperty("ItemArg", ECObjects.IntegerType, 0x17700));
            baseClass.Add(this.GenerateProperty("IconType", ECObjects.IntegerType, 0x17318));
            baseClass.Add(this.GenerateProperty("IconID", ECObjects.IntegerType, 0x16f30));
            baseClass.Add(this.GenerateProperty("CmdNum", ECObjects.IntegerType, 0x16b48));
            // Like BitMapIcon, this is returned without independence or an extended type. Callers
            // only add it to a parent class.
            return this.GenerateProperty("RscIcon", baseClass, 0x182b8);
        }

        /// <summary>
        /// Builds the large Settings struct used inside Tool_Settings. Most fields are plain typed
        /// properties in the settings category, angles use the built-in Angle extended type, and
        /// the enumerated modes each get a named extended type with a type converter.
        /// </summary>
        private ECProperty CreateSettingsProperty()
        {
            ECClass baseClass = new ECClass("SettingsStruct", true);
            // KeyPoint gets a minimum of 0 after it is added to the class. Tab below has the same
            // rule.
            ECProperty add = this.GeneratePropertyInCategory("KeyPoint", ECObjects.IntegerType, this.m_SettingsCategory, 0x186a0);
            baseClass.Add(add);
            add.MinimumValue = 0;
            // One extended type instance is created here and shared by SnapMode and SnapOverride.
            // Both display through SnapModeTypeConverter.
            IECInstance extendedType = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_SnapMode");
            ECPropertyPane.SetExtendedTypeTypeConverter(extendedType, typeof(SnapModeTypeConverter));
            ECProperty property2 = this.GeneratePropertyInCategory("SnapMode", ECObjects.IntegerType, this.m_SettingsCategory, 0x17ed0);
            baseClass.Add(property2);
            ECPropertyPane.SetExtendedType(property2, extendedType);
            // SnapOverride gets 0x182b8 (99000) while SnapMode above has 0x17ed0 (98000), so the
            // priority order differs from the order the fields are written in.
            ECProperty property3 = this.GeneratePropertyInCategory("SnapOverride", ECObjects.IntegerType, this.m_SettingsCategory, 0x182b8);
            baseClass.Add(property3);
            ECPropertyPane.SetExtendedType(property3, extendedType);
            // GenerateExtendedTypeProperty attaches the built-in Angle extended type in one call,
            // instead of using a separate SetExtendedType step.
            baseClass.Add(this.GenerateExtendedTypeProperty("Angle", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Angle, this.m_SettingsCategory, 0x17ae8));
            baseClass.Add(this.GeneratePropertyInCategory("GridUnit", ECObjects.DoubleType, this.m_SettingsCategory, 0x17700));
            baseClass.Add(this.GeneratePropertyInCategory("GridRef", ECObjects.IntegerType, this.m_SettingsCategory, 0x17318));
            baseClass.Add(this.GeneratePropertyInCategory("UnitRoundOff", ECObjects.DoubleType, this.m_SettingsCategory, 0x16f30));
            baseClass.Add(this.GeneratePropertyInCategory("TagIncrement", ECObjects.IntegerType, this.m_SettingsCategory, 0x16b48));
            // Tab is an integer limited to a minimum of 0 and has priority 0x16760 (92000).
            ECProperty property4 = this.GeneratePropertyInCategory("Tab", ECObjects.IntegerType, this.m_SettingsCategory, 0x16760);
            baseClass.Add(property4);
            property4.MinimumValue = 0;
            ECProperty property5 = this.GeneratePropertyInCategory("StreamDelta", ECObjects.DoubleType, this.m_SettingsCategory, 0x16378);
            baseClass.Add(property5);
            // StreamDelta and StreamTolerance share m_simpleDistanceET, while PatternTolerance
            // further down uses the built-in Distance type.
            ECPropertyPane.SetExtendedType(property5, this.m_simpleDistanceET);
            ECProperty property6 = this.GeneratePropertyInCategory("StreamTolerance", ECObjects.DoubleType, this.m_SettingsCategory, 0x15f90);
            baseClass.Add(property6);
            ECPropertyPane.SetExtendedType(property6, this.m_simpleDistanceET);
            baseClass.Add(this.GenerateExtendedTypeProperty("StreamAngle", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Angle, this.m_SettingsCategory, 0x15ba8));
            baseClass.Add(this.GeneratePropertyInCategory("StreamArea", ECObjects.DoubleType, this.m_SettingsCategory, 0x157c0));
            baseClass.Add(this.GenerateExtendedTypeProperty("AxisAngle", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Angle, this.m_SettingsCategory, 0x153d8));
            // GridMode, GridOrientation, CapMode and IsoPlaneMode each get a newly created
            // extended type bound to their own converter class.
            ECProperty property7 = this.GeneratePropertyInCategory("GridMode", ECObjects.IntegerType, this.m_SettingsCategory, 0x14ff0);
            baseClass.Add(property7);
            IECInstance instance3 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_GridMode");
            ECPropertyPane.SetExtendedTypeTypeConverter(instance3, typeof(GridModeTypeConverter));
            ECPropertyPane.SetExtendedType(property7, instance3);
            baseClass.Add(this.GeneratePropertyInCategory("GridRatio", ECObjects.DoubleType, this.m_SettingsCategory, 0x14c08));
            baseClass.Add(this.GenerateExtendedTypeProperty("GridAngle", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Angle, this.m_SettingsCategory, 0x14820));
            ECProperty property8 = this.GeneratePropertyInCategory("GridOrientation", ECObjects.IntegerType, this.m_SettingsCategory, 0x14438);
            baseClass.Add(property8);
            IECInstance instance4 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_GridOrientation");
            ECPropertyPane.SetExtendedTypeTypeConverter(instance4, typeof(GridOrientationTypeConverter));
            ECPropertyPane.SetExtendedType(property8, instance4);
            baseClass.Add(this.GenerateExtendedTypeProperty("AxisOrigin", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Angle, this.m_SettingsCategory, 0x14050));
            ECProperty property9 = this.GeneratePropertyInCategory("CapMode", ECObjects.IntegerType, this.m_SettingsCategory, 0x13c68);
            baseClass.Add(property9);
            // For CapMode, the extended type is attached to the property before its converter is
            // set. For GridMode and GridOrientation the converter is set first.
            IECInstance instance2 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_CapMode");
            ECPropertyPane.SetExtendedType(property9, instance2);
            ECPropertyPane.SetExtendedTypeTypeConverter(instance2, typeof(SurfaceCapModeTypeConverter));
            baseClass.Add(this.GeneratePropertyInCategory("CellLibrary", ECObjects.StringType, this.m_SettingsCategory, 0x13498));
            baseClass.Add(this.GeneratePropertyInCategory("UnitRoundRatio", ECObjects.DoubleType, this.m_SettingsCategory, 0x130b0));
            baseClass.Add(this.GeneratePropertyInCategory("IGDSCompatibleDimension", ECObjects.BooleanType, this.m_SettingsCategory, 0x12cc8));
            baseClass.Add(this.GeneratePropertyInCategory("IGDSCompatibleMline", ECObjects.BooleanType, this.m_SettingsCategory, 0x128e0));
            ECProperty property10 = this.GeneratePropertyInCategory("IsoPlaneMode", ECObjects.IntegerType, this.m_SettingsCategory, 0x124f8);
            baseClass.Add(property10);
            // IsoPlaneMode has priority 0x124f8 (75000), the lowest in this struct.
            IECInstance instance5 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_IsoPlaneMode");
            ECPropertyPane.SetExtendedType(property10, instance5);
            ECPropertyPane.SetExtendedTypeTypeConverter(instance5, typeof(IsoPlaneModeTypeConverter));
            // PatternTolerance is written last but has priority 0x13880 (80000), which places it
            // between CapMode (81000) and CellLibrary (79000) in priority order.
            baseClass.Add(this.GenerateExtendedTypeProperty("PatternTolerance", ECObjects.DoubleType, ECPropertyPane.PropertyExtendedType.Distance, this.m_SettingsCategory, 0x13880));
            ECProperty prop = this.GenerateProperty("Settings", baseClass, 0x182b8);
            // Only this builder checks the wrapper for null. If GenerateProperty returns null, the
            // method returns null without marking members, and CreateToolSettingsProperty adds
            // that result to its class as-is.
            if (null != prop)
            {
                ECPropertyPane.SetMembersIndependent(prop);
                return prop;
            }
            return null;
        }

        /// <summary>
        /// Builds the TaskRef struct, which holds one TaskPath string tagged with
        /// m_TaskPathExtendedType, wrapped at 0x17ed0 and marked independent.
        /// </summary>
        private ECProperty CreateTaskRefProperty()
        {
            ECClass baseClass = new ECClass("TaskRef", true);
            ECProperty iId = this.GeneratePropertyInCategory("TaskPath", ECObjects.StringType, this.m_TaskRefCategory, 0x182b8);
            ECPropertyPane.SetExtendedType(iId, this.m_TaskPathExtendedType);
            baseClass.Add(iId);
            ECProperty prop = this.GenerateProperty("TaskRef", baseClass, 0x17ed0);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the ToolContainer struct: task type and layout, four hidden command and toolbox
        /// fields, an Icon, dimension, display flags, criteria, main task path and help id, all in
        /// the tool-container category.
        /// </summary>
        private ECProperty CreateToolContainerProperty()
        {
            ECClass baseClass = new ECClass("ToolContainer", true);
            // Dimension is created and tagged first but added to the class only after the Icon.
            ECProperty property = GeneratePropertyInCategory("Dimension", ECObjects.IntegerType, this.m_ToolContainerCategory, 0x186a0);
            ECPropertyPane.SetExtendedType(property, this.m_DimensionExtendedType);
            ECProperty property2 = GeneratePropertyInCategory("TaskType", ECObjects.IntegerType, this.m_ToolContainerCategory, 0x184ac);
            baseClass.Add(property2);
            ECPropertyPane.SetExtendedType(property2, this.m_TaskTypeExtendedType);
            ECProperty property3 = GeneratePropertyInCategory("TaskLayoutMode", ECObjects.IntegerType, this.m_ToolContainerCategory, 0x1847a);
            baseClass.Add(property3);
            ECPropertyPane.SetExtendedType(property3, this.m_TaskLayoutModeExtendedType);
            // These four fields use GenerateHiddenPropertyInCategory, unlike the visible fields
            // around them.
            baseClass.Add(GenerateHiddenPropertyInCategory("CmdString", ECObjects.StringType, this.m_ToolContainerCategory, 0x182b8));
            baseClass.Add(GenerateHiddenPropertyInCategory("MenuMnemonic", ECObjects.StringType, this.m_ToolContainerCategory, 0x17ed0));
            baseClass.Add(GenerateHiddenPropertyInCategory("ToolBoxRscId", ECObjects.IntegerType, this.m_ToolContainerCategory, 0x17ae8));
            // ToolBoxTaskId is given the same value, 0x17ae8, as ToolBoxRscId above.
            baseClass.Add(GenerateHiddenPropertyInCategory("ToolBoxTaskId", ECObjects.StringType, this.m_ToolContainerCategory, 0x17ae8));
            // The Icon is placed in the tool-container category at 0x1750c (95500), not in the
            // general data category used by NamedTool.
            baseClass.Add(this.CreateIconProperty(this.m_ToolContainerCategory, 0x1750c));
            baseClass.Add(property);
            // The wrapper is generated here, and the later members are added to baseClass after
            // this call. SetMembersIndependent runs only at the end.
            ECProperty prop = this.GenerateProperty("ToolContainer", baseClass, 0x17700);
            baseClass.Add(GeneratePropertyInCategory("ShowIcon", ECObjects.BooleanType, this.m_ToolContainerCategory, 0x17318));
            baseClass.Add(GeneratePropertyInCategory("VerboseTask", ECObjects.BooleanType, this.m_ToolContainerCategory, 0x16f30));
            baseClass.Add(GeneratePropertyInCategory("ShowInToolBoxList", ECObjects.BooleanType, this.m_ToolContainerCategory, 0x16ecc));
            // ShowHideCriteria at 0x16b48 (93000) and EnableDisableCriteria at 0x1863a (99898)
            // share m_UseCriteriaType.
            ECProperty property4 = GeneratePropertyInCategory("ShowHideCriteria", ECObjects.StringType, this.m_ToolContainerCategory, 0x16b48);
            baseClass.Add(property4);
            ECPropertyPane.SetExtendedType(property4, this.m_UseCriteriaType);
            ECProperty property5 = GeneratePropertyInCategory("EnableDisableCriteria", ECObjects.StringType, this.m_ToolContainerCategory, 0x1863a);
            baseClass.Add(property5);
            ECPropertyPane.SetExtendedType(property5, this.m_UseCriteriaType);
            ECProperty property6 = GeneratePropertyInCategory("MainTaskPath", ECObjects.StringType, this.m_ToolContainerCategory, 0x16760);
            baseClass.Add(property6);
            ECPropertyPane.SetExtendedType(property6, this.m_MainToolPathPropertyType);
            baseClass.Add(GeneratePropertyInCategory("HelpID", ECObjects.StringType, this.m_ToolContainerCategory, 0x16378));
            // Independence is set only after every member has been added.
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the ToolSeparator struct, which holds only a ShowHideCriteria string in the
        /// general data category, marked independent.
        /// </summary>
        private ECProperty CreateToolSeparatorProperty()
        {
            ECClass baseClass = new ECClass("ToolSeparator", true);
            ECProperty iId = this.GeneratePropertyInCategory("ShowHideCriteria", ECObjects.StringType, this.m_GeneralDataCategory, 0x172b4);
            baseClass.Add(iId);
            ECPropertyPane.SetExtendedType(iId, this.m_UseCriteriaType);
            ECProperty prop = this.GenerateProperty("ToolSeparator", baseClass, 0x182b8);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }

        /// <summary>
        /// Builds the Tool_Settings struct from three nested parts and marks its members
        /// independent. It is used by CreateNamedToolProperty.
        /// </summary>
        private ECProperty CreateToolSettingsProperty()
        {
            ECClass baseClass = new ECClass("Tool_Settings", true);
            // The result of CreateSettingsProperty is added without a null check, so a null return
            // from that builder is passed to Add.
            baseClass.Add(this.CreateSettingsProperty());
            baseClass.Add(this.CreateLocksProperty());
            // Locks and the item settings array follow Settings, each built by its own Create
            // method.
            baseClass.Add(this.CreateItemSettingsArrayProperty());
            ECProperty prop = this.GenerateProperty("Tool_Settings", baseClass, 0x17ae8);
            ECPropertyPane.SetMembersIndependent(prop);
            return prop;
        }
    }
}
