/*
 * Builds the property-pane metadata for tool and task items and applies stored item values to the
 * running session. The constructor first creates the categories and extended types held in the
 * fields, then builds m_schema, lets LoadSchema fill it, trims it and registers it with
 * ECXDataTree under s_className. ActivateTool looks up the instance of class s_className on a tree
 * node and either starts the tool command or applies the item settings. ActivateSettings and
 * ActivateLocks walk a struct's members and copy each recognised, non-null value into
 * MicroStation's global settings or locks, matched by property name. GeneratePropertyInCategory
 * attaches a category, priority and localized label to a new property, comparing against the
 * category fields set up here.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECSystem;
using Bentley.MicroStation;
using System;
using System.Resources;
namespace Bentley.MicroStation.Templates.Support
{
	public partial class BaseUIExtender : IUIExtender
	{
        /// <summary>
        /// Created in the constructor, filled by LoadSchema, then trimmed and registered; Schema
        /// exposes it to callers.
        /// </summary>
        private ECSchema m_schema; //The custom ECSchema of this class.

        /// <summary>
        /// Category instances made once in the constructor and reused for every property placed in
        /// that category; GeneratePropertyInCategory compares against m_LocksCategory by reference,
        /// so these must stay the same objects.
        /// </summary>
        private IECInstance m_ProcessingDataCategory;
        private IECInstance m_GeneralDataCategory;
        private IECInstance m_ToolRefCategory;
        private IECInstance m_TaskRefCategory;
        private IECInstance m_MainTaskRefCategory;
        private IECInstance m_AppToolRefCategory;
        private IECInstance m_ToolContainerCategory;
        private IECInstance m_SettingsCategory;
        private IECInstance m_LocksCategory;
        private IECInstance m_ItemSettingsCategory;
        /// <summary>
        /// Extended-type instances, each tied by name to a type converter, a WinForms editor, or
        /// both, so properties using that type get custom text conversion or editing in the
        /// property pane.
        /// </summary>
        private IECInstance m_IconExtendedType;
        private IECInstance m_ExpressionExtendedType;
        private IECInstance m_DimensionExtendedType;
        private IECInstance m_TaskTypeExtendedType;
        private IECInstance m_TaskLayoutModeExtendedType;
        private IECInstance m_ContextFolderLoadRuleType;
        private IECInstance m_UseCriteriaType;
        private IECInstance m_ContextMenuPriority;
        private IECInstance m_MainToolPathPropertyType;
        private IECInstance m_ToolDisplayExtendedType;
        private IECInstance m_AcceleratorExtendedType;

        private IECInstance m_AppMenuDataCategory;
        private IECInstance m_AppMenuItemDataCategory;
        private IECInstance m_MenuModDataCategory;
        private IECInstance m_NamedToolTypeExtendedType;
        private IECInstance m_ToolPathExtendedType;
        private IECInstance m_TaskPathExtendedType;
        private IECInstance m_MainTaskPathExtendedType;
        private IECInstance m_templateRefExtendedType;
        private IECInstance m_associateTemplateExtendedType;

        private IECInstance m_DeleteMenuDataCategory;

        /// <summary>
        /// The null initializers have no lasting effect, because the constructor assigns both
        /// fields.
        /// </summary>
        private IECInstance m_menuRelativePositionExtendedType = null;
        private IECInstance m_simpleDistanceET = null;

        public BaseUIExtender ()
        {
            #region Initialize Custom Categories
            // The fourth argument sets each category's sort priority relative to the others:
            // ProcessingData 400000, General 399995, TaskReference and MainTaskReference both
            // 399985, down to DeleteMenuData at 197200. Some categories pass the localized name as
            // the third argument as well; others pass null.
            m_ProcessingDataCategory = ECPropertyPane.CreateCategory("ProcessingData", TemplateExtensionManager.GetLocalizedString("CATEGORY_ProcessingData"), TemplateExtensionManager.GetLocalizedString("CATEGORY_ProcessingData"), 400000, true);
            m_ToolRefCategory        = ECPropertyPane.CreateCategory("ToolReference", TemplateExtensionManager.GetLocalizedString("CATEGORY_ToolReference"), TemplateExtensionManager.GetLocalizedString("CATEGORY_ToolReference"),399980,true);
            m_AppToolRefCategory     = ECPropertyPane.CreateCategory("AppToolReference", TemplateExtensionManager.GetLocalizedString("CATEGORY_AppToolReference"), TemplateExtensionManager.GetLocalizedString("CATEGORY_AppToolReference"), 399970, true);
            m_TaskRefCategory        = ECPropertyPane.CreateCategory("TaskReference", TemplateExtensionManager.GetLocalizedString("CATEGORY_TaskReference"), null, 399985, true);
            m_MainTaskRefCategory    = ECPropertyPane.CreateCategory("MainTaskReference", TemplateExtensionManager.GetLocalizedString("CATEGORY_MainTaskReference"), null,399985,true);
            m_ToolContainerCategory  = ECPropertyPane.CreateCategory("ToolContainer", TemplateExtensionManager.GetLocalizedString("CATEGORY_ToolContainer"), TemplateExtensionManager.GetLocalizedString("CATEGORY_ToolContainer"), 399960, true);
            m_SettingsCategory       = ECPropertyPane.CreateCategory("Settings", TemplateExtensionManager.GetLocalizedString("CATEGORY_Settings"), null, 198000, true);
            m_LocksCategory          = ECPropertyPane.CreateCategory("Locks", TemplateExtensionManager.GetLocalizedString("CATEGORY_Locks"), null, 197900, true);
            m_ItemSettingsCategory   = ECPropertyPane.CreateCategory("ItemSettings", TemplateExtensionManager.GetLocalizedString("CATEGORY_ItemSettings"), null, 197800, true);
            m_GeneralDataCategory    = ECPropertyPane.CreateCategory("General", TemplateExtensionManager.GetLocalizedString("CATEGORY_General"), null, 399995, true);
            m_AppMenuDataCategory    = ECPropertyPane.CreateCategory("AppMenu", TemplateExtensionManager.GetLocalizedString("CATEGORY_AppMenu"), null, 197700, true);
            m_AppMenuItemDataCategory= ECPropertyPane.CreateCategory("AppMenuItem", TemplateExtensionManager.GetLocalizedString("CATEGORY_AppMenuItem"), null, 197600, true);
            m_MenuModDataCategory    = ECPropertyPane.CreateCategory("MenuModificationData", TemplateExtensionManager.GetLocalizedString("CATEGORY_MenuModificationData"), null, 197500, true);
            m_DeleteMenuDataCategory = ECPropertyPane.CreateCategory("DeleteMenuData", TemplateExtensionManager.GetLocalizedString("CATEGORY_DeleteMenuData"), null, 197200, true);
            #endregion

            #region Initialize Custom ExtendedTypes
            //Set up the ExtendedTypes for this schema
            m_NamedToolTypeExtendedType              = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_NamedToolType");
            // Each extended type is created by its schema name and then bound to its converter or
            // editor. Properties that reference these names pick up the behaviour only after both
            // calls have run.
            ECPropertyPane.SetExtendedTypeTypeConverter(m_NamedToolTypeExtendedType, typeof(NamedToolTypeTypeConverter));

            m_templateRefExtendedType = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_TemplateRef");
            // TemplateRef gets only an editor and no converter, so its text form is left to the
            // default handling.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_templateRefExtendedType,typeof(TemplateRefEditor));

            m_associateTemplateExtendedType = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_AssociateTemplate");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_associateTemplateExtendedType, typeof(AssociateTemplateTypeConverter));

            m_AcceleratorExtendedType                = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_Accelerator");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_AcceleratorExtendedType, typeof(AcceleratorTypeConverter));
            // Accelerator is the one type here given both a converter and a WinForms editor in
            // sequence.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_AcceleratorExtendedType,typeof(AcceleratorTypeEditor));

            m_DimensionExtendedType                  = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_Dimension");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_DimensionExtendedType, typeof(DimensionTypeConverter));

            m_TaskTypeExtendedType                   = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_TaskType");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_TaskTypeExtendedType, typeof(TaskTypeTypeConverter));

            m_TaskLayoutModeExtendedType             = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_TaskLayoutMode");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_TaskLayoutModeExtendedType, typeof(TaskLayoutModeTypeConverter));

            m_UseCriteriaType                        = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_NamedCriteria");
            // NamedCriteria combines the expression editor with the criteria converter; the
            // Expression type below reuses the same converter without an editor.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_UseCriteriaType, typeof(ExpressionTypeEditor));
            ECPropertyPane.SetExtendedTypeTypeConverter(m_UseCriteriaType, typeof(UserInterfaceCriteriaTypeConverter));

            m_ContextFolderLoadRuleType              = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_ContextFolderLoadRule");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_ContextFolderLoadRuleType, typeof(ContextFolderLoadRuleTypeConverter));

            m_ContextMenuPriority                    = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_ContextMenuPriority");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_ContextMenuPriority, typeof(ContextMenuPriorityTypeConverter));

            m_MainToolPathPropertyType                = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_MainToolPath");
            // MainToolPath uses MainTaskPathEditor, the same editor later bound to MainTaskPath.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_MainToolPathPropertyType,typeof(MainTaskPathEditor));                     


            m_ToolPathExtendedType             = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_ToolPath");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_ToolPathExtendedType,typeof(ToolPathEditor));

            m_TaskPathExtendedType                 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_TaskPath");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_TaskPathExtendedType, typeof(TaskPathEditor));

            m_MainTaskPathExtendedType              = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_MainTaskPath");
            ECPropertyPane.SetExtendedTypeWinFormUIEditor(m_MainTaskPathExtendedType, typeof(MainTaskPathEditor));

            m_menuRelativePositionExtendedType = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_MenuRelativePosition");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_menuRelativePositionExtendedType,typeof(MenuRelativePositionTypeConverter));

            m_ToolDisplayExtendedType              = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_ToolDisplay");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_ToolDisplayExtendedType, typeof(ToolDisplayTypeConverter));

            m_simpleDistanceET              = ECPropertyPane.CreateExtendedType("Ustn_UserInterfaceDistanceValue");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_simpleDistanceET, typeof(SimpleDistanceTypeConverter));

            // Icon is created with neither a converter nor an editor.
            m_IconExtendedType                       = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_Icon");
            m_ExpressionExtendedType                 = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_Expression");
            ECPropertyPane.SetExtendedTypeTypeConverter(m_ExpressionExtendedType, typeof(UserInterfaceCriteriaTypeConverter));
            #endregion


            // Schema named by s_className, with version arguments 1 and 0 and the prefix "tbui".
            m_schema = new ECSchema(s_className, 1, 0, "tbui");
           
            // The categories and extended types above already exist when LoadSchema runs.
            // TrimToSize is called only after loading, and the schema goes to the data tree last,
            // so the tree receives it fully built.
            LoadSchema();
            m_schema.TrimToSize();
            //finally add the schema to data tree
            ECXDataTree.AddSchema(m_schema,s_className);
            
            // Passes this extender to the menu provider so tool-settings context menus can reach
            // it.
            TemplateExtensionManager.Instance.AddContextMenuProvider(new ToolSettingsMenuProvider(this));
        }
		
        /// <summary>
        /// Static counterpart of ClassName; it always returns s_className, even in a subclass that
        /// overrides ClassName.
        /// </summary>
        public static string BaseClassName
        {
            get
            {
                return s_className;
            }
        }

		/// <summary>
		/// Empty hook; subclasses override it to act when the session starts.
		/// </summary>
		public virtual void SessionStart ()
		{
		}

		/// <summary>
		/// Empty hook for session shutdown.
		/// </summary>
		public virtual void SessionShutdown ()
		{
		}

		/// <summary>
		/// Empty hook run when a new design file opens.
		/// </summary>
		public virtual void HandleNewDesignFileEvent (AddIn.NewDesignFileEventArgs eventArgs)
		{
		}


        /// <summary>
        /// Virtual, so a subclass can report its own class name; the base returns s_className.
        /// </summary>
        public  virtual string ClassName
        {
            get
            {
                return s_className;
            }
        }
        
        /// <summary>
        /// Returns the schema built in the constructor.
        /// </summary>
        public virtual Bentley.ECObjects.Schema.IECSchema Schema
		{
			get
			{
				return m_schema;
			}
		}

        /// <summary>
        /// Copies each non-null member of a settings struct into
        /// Bentley.Internal.MicroStation.Settings by exact, case-sensitive name match. Unknown
        /// names are ignored. Integer flags become true when nonzero, and enum settings take
        /// IntValue through a direct cast.
        /// </summary>
        private unsafe void ActivateSettings(Bentley.ECObjects.Instance.IECValueContainer settingsStructProperty)
        {
            // uorPerMeter is the number of UORs in one meter of the active model, and
            // currentMasterUnit is the UORs per master unit. Their ratio, value, is therefore
            // meters per master unit.
            double uorPerMeter = TemplateExtensionManager.MetersToUORs(1, Bentley.Internal.MicroStation.ModelReference.Active);
            double currentMasterUnit =  global::Module1.mdlModelRef_getUorPerMaster (global::Module1.mdlModelRef_getActive ());
            // Worked example: with 10 UORs per master unit and 10000 UORs per meter, value = 10 /
            // 10000 = 0.001. A stored StreamDelta of 5 is then written as 0.005. StreamDelta and
            // StreamTolerance are the only members scaled by value.
            double value = currentMasterUnit / uorPerMeter;
            // StreamAngle is divided by pi/180, turning radians into degrees; for example, 0.5236
            // becomes about 30.
            foreach (Bentley.ECObjects.Instance.IECPropertyValue memberValue in settingsStructProperty)
            {
                // Null members are skipped, so the matching global setting keeps its current value
                // instead of being reset.
                if (memberValue.IsNull == true || memberValue.IsAlwaysNull == true) continue;
                Bentley.ECObjects.Schema.IECProperty memberProp = memberValue.Property;
                // Each member sets at most one setting, because the else-if chain stops at the
                // first name that matches.
                if (memberProp.Name.Equals("KeyPoint")) Bentley.Internal.MicroStation.Settings.KeyPointDivisor = memberValue.IntValue;
                else if (memberProp.Name.Equals("SnapOverride")) Bentley.Internal.MicroStation.Settings.SnapOverride = (Bentley.Internal.MicroStation.SnapModeType)memberValue.IntValue;
                else if (memberProp.Name.Equals("SnapMode")) Bentley.Internal.MicroStation.Settings.SnapMode = (Bentley.Internal.MicroStation.SnapModeType)memberValue.IntValue;
                else if (memberProp.Name.Equals("Angle")) Bentley.Internal.MicroStation.Settings.Angle = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("GridUnit")) Bentley.Internal.MicroStation.Settings.GridUnits = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("GridRef")) Bentley.Internal.MicroStation.Settings.GridReference = memberValue.IntValue;
                else if (memberProp.Name.Equals("UnitRoundOff")) Bentley.Internal.MicroStation.Settings.UnitRoundOff = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("TagIncrement")) Bentley.Internal.MicroStation.Settings.TagIncrement = memberValue.IntValue;
                else if (memberProp.Name.Equals("Tab")) Bentley.Internal.MicroStation.Settings.Tab = memberValue.IntValue;
                else if (memberProp.Name.Equals("StreamDelta")) Bentley.Internal.MicroStation.Settings.StreamDelta = memberValue.DoubleValue*value;
                else if (memberProp.Name.Equals("StreamTolerance")) Bentley.Internal.MicroStation.Settings.StreamTolerance = memberValue.DoubleValue*value;
                else if (memberProp.Name.Equals("StreamAngle")) Bentley.Internal.MicroStation.Settings.StreamAngle = memberValue.DoubleValue / (System.Math.PI / 180.0);
                else if (memberProp.Name.Equals("StreamArea")) Bentley.Internal.MicroStation.Settings.StreamArea = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("AxisAngle")) Bentley.Internal.MicroStation.Settings.AxisAngle = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("GridMode")) Bentley.Internal.MicroStation.Settings.GridMode = (Bentley.Internal.MicroStation.GridModeType)memberValue.IntValue;
                else if (memberProp.Name.Equals("GridRatio")) Bentley.Internal.MicroStation.Settings.GridRatio = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("GridAngle")) Bentley.Internal.MicroStation.Settings.GridAngle = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("GridOrientation")) Bentley.Internal.MicroStation.Settings.GridOrientation = (Bentley.Internal.MicroStation.GridOrientationType) memberValue.IntValue;
                else if (memberProp.Name.Equals("AxisOrigin")) Bentley.Internal.MicroStation.Settings.AxisOrigin = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("CapMode")) Bentley.Internal.MicroStation.Settings.CapMode = (Bentley.Internal.MicroStation.SurfaceCapModeType)memberValue.IntValue;
                else if (memberProp.Name.Equals("PatternTolerance")) Bentley.Internal.MicroStation.Settings.PatternTolerance = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("CellLibrary")) Bentley.Internal.MicroStation.Settings.CellLibraryName = memberValue.StringValue;
                else if (memberProp.Name.Equals("UnitRoundRatio")) Bentley.Internal.MicroStation.Settings.UnitRoundRatio = memberValue.DoubleValue;
                else if (memberProp.Name.Equals("IGDSCompatibleDimension")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Settings.DimensionsIGDSCompatible = res; }
                else if (memberProp.Name.Equals("IGDSCompatibleMline")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Settings.MultilinesIGDSCompatible = res; }
                else if (memberProp.Name.Equals("IsoPlaneMode")) Bentley.Internal.MicroStation.Settings.IsoPlaneMode = (Bentley.Internal.MicroStation.IsoPlaneModeType)memberValue.IntValue;
            }
        }

        /// <summary>
        /// Same pattern as ActivateSettings, applied to Bentley.Internal.MicroStation.Locks. Each
        /// recognised member is read as an integer and turned on when nonzero. This loop also
        /// guards against a null member reference.
        /// </summary>
        private void ActivateLocks(Bentley.ECObjects.Instance.IECValueContainer settingsStructProperty)
        {
            foreach (Bentley.ECObjects.Instance.IECPropertyValue memberValue in settingsStructProperty)
            {
                if (memberValue != null && memberValue.IsNull == false && memberValue.IsAlwaysNull == false)  
                {
                    Bentley.ECObjects.Schema.IECProperty memberProp = memberValue.Property;
                    // "Association" drives two locks, AssociationLockEnabled and
                    // PatternAssociationLockEnabled, which always receive the same value.
                    if (memberProp.Name.Equals("Association")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.AssociationLockEnabled= res; bool res1 = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.PatternAssociationLockEnabled= res1; }
                    else if (memberProp.Name.Equals("Snap")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.SnapLockEnabled = res; }
                    else if (memberProp.Name.Equals("Grid")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.GridLockEnabled = res; }
                    else if (memberProp.Name.Equals("Unit")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.UnitLockEnabled = res; }
                    else if (memberProp.Name.Equals("Angle")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.AngleLockEnabled = res; }
                    else if (memberProp.Name.Equals("TextNode")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.TextNodeLockEnabled = res; }
                    else if (memberProp.Name.Equals("Axis")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.AxisLockEnabled = res; }
                    else if (memberProp.Name.Equals("Scale")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.ScaleLockEnabled = res; }
                    else if (memberProp.Name.Equals("GraphicGroup")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.GraphicGroupLockEnabled = res; }
                    else if (memberProp.Name.Equals("Level")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.LevelLockEnabled = res; }
                    else if (memberProp.Name.Equals("FenceOverlap")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.FenceOverlap = res; }
                    else if (memberProp.Name.Equals("FenceClip")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.FenceClip = res; }
                    else if (memberProp.Name.Equals("FenceVoid")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.FenceVoid = res; }
                    else if (memberProp.Name.Equals("CellStretch")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.CellStretchLockEnabled = res; }
                    else if (memberProp.Name.Equals("Construction")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.ConstructionPlaneLockEnabled=res; }
                    else if (memberProp.Name.Equals("Isometric")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.IsometricLockEnabled =res; }
                    else if (memberProp.Name.Equals("Depth")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.DepthLockEnabled =res; }
                    else if (memberProp.Name.Equals("UseAnnotationScale")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.AnnotationScaleLockEnabled=res; }
                    else if (memberProp.Name.Equals("SharedCells")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.SharedCells =res; }
                    else if (memberProp.Name.Equals("TrueScaleCells")) { bool res = memberValue.IntValue == 0 ? false : true; Bentley.Internal.MicroStation.Locks.TrueScaleCells =res; }
                }
                
             }
        }
 

		/// <summary>
		/// Empty hook for task activation; subclasses supply the behaviour.
		/// </summary>
		public virtual void ActivateTask (ECXDataTreeNode taskToActivate)
		{
		}

		/// <summary>
		/// A null node, or a node without an instance of class s_className, leaves the tool
		/// untouched.
		/// </summary>
		public virtual void ActivateTool (ECXDataTreeNode toolToActivate, bool postQueingCommand)
		{
			if (null != toolToActivate)
			{
				Bentley.ECObjects.Instance.IECInstance itemSettingsInstance = toolToActivate.GetECInstanceByClassName(s_className);

                if (null  != itemSettingsInstance)
                {
                    // When postQueingCommand is false, the tool command starts with the node's
                    // tool path string. When it is true, only ApplyItemSettings runs on the
                    // instance.
                    if (postQueingCommand == false)
                        ActivateToolCommand(itemSettingsInstance, ToolBoxManager.GetToolPathString(toolToActivate));
                    else
                        ApplyItemSettings(itemSettingsInstance);
                }
			}
		}

        /// <summary>
        /// Writes valueString into the named member through the container's indexer. The return
        /// value is 0 in every case, including when valueStruct is null and nothing is written.
        /// </summary>
        private  int SetStructureValue(Bentley.ECObjects.Instance.IECValueContainer valueStruct, string propertyName, string valueString)
        {
            if (null != valueStruct )
            {
                valueStruct[propertyName].StringValue = valueString;
            }
            return 0;
        }

	    /// <summary>
	    /// Returns the first member whose property name equals returnSubPropertyName exactly. It
	    /// returns null when there is no such member or when every matching member is null.
	    /// </summary>
	    private static Bentley.ECObjects.Instance.IECPropertyValue GetPropertyToActivate(Bentley.ECObjects.Instance.IECValueContainer structureValue, string returnSubPropertyName)
        {
            Bentley.ECObjects.Instance.IECPropertyValue propertyToActivate = null;
            foreach (Bentley.ECObjects.Instance.IECPropertyValue memberValue in structureValue)
            {
                // Null members are skipped before the name test. Unlike ActivateSettings,
                // IsAlwaysNull is not checked here.
                if (memberValue.IsNull) continue;
                if (memberValue.Property.Name.Equals(returnSubPropertyName))
                {
                    propertyToActivate = memberValue;
                    // The loop stops at the first match, so a later member with the same name is
                    // never returned.
                    break;
                }
            }
            return propertyToActivate;
        }

        /// <summary>
        /// Creates a property of the given type and sets its category and sort priority in the pane
        /// before choosing its display label.
        /// </summary>
        private ECProperty GeneratePropertyInCategory(string name, Bentley.ECObjects.Schema.IECType type, Bentley.ECObjects.Instance.IECInstance category, int sortPriority)
        {
            ECProperty property = new ECProperty(name, type);
            ECPropertyPane.SetCategory(property, category);
            ECPropertyPane.SetPriority(property, sortPriority);
            // The label key is "PROPERTY_" plus the name; for example, Snap uses "PROPERTY_Snap".
            // The exception is Angle in the Locks category, which uses "PROPERTY_LockAngle" so it
            // can carry a different label from the Angle setting. The test compares the category
            // by reference against m_LocksCategory.
            if (category == m_LocksCategory && name.Equals("Angle")) property.DisplayLabel = TemplateExtensionManager.GetLocalizedString(string.Format("PROPERTY_Lock{0}", name));
            else property.DisplayLabel = TemplateExtensionManager.GetLocalizedString (string.Format ("PROPERTY_{0}", name));
            return property;
        }

	}
}
