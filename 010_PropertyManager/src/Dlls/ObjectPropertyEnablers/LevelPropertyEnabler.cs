/*
 * Exposes a MicroStation Level's settings as editable properties. On load, the enabler registers
 * itself with PropertyManager. Its schema is built lazily on first use and holds one lightweight
 * class, GeneralLevelProperties. Each property in that class carries a LevelPropertySelector as
 * its property data. Four shared lightweight types (int, boolean, string, color) route every read
 * and write to delegates that cast the instance data to Level and switch on that selector. The
 * setters assign the field and then call Rewrite. GetProperties wraps a Level in an instance of
 * the class and returns NoProperties for any other object.
 */
using Bentley.Internal.MicroStation;
using Bentley.MicroStation;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.ECObjectsException;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects;

namespace Bentley.Properties.Model 
    {
    [InstanceOnLoad] // An instance of the LevelPropertyEnabler class is activated when this assembly is loaded into MicroStation
    public class LevelPropertyEnabler : BaseObjectPropertyEnabler
        {
        #region Member Variables

        /// <summary>
        /// Created on the first read of Schema and reused after that.
        /// </summary>
        private IECSchema m_schema;
        /// <summary>
        /// Created and filled on the first read of GeneralLevelPropertiesClass.
        /// </summary>
        private LightweightClass m_generalPropertiesClass;
        /// <summary>
        /// One shared type object exists per value kind. All properties of that kind use the same
        /// object and are told apart only by the selector passed as property data.
        /// </summary>
        private LightweightInt32Type m_int;
        private LightweightBooleanType m_boolean;
        private LightweightStringType m_string;
        private LightweightElementColorType m_color;
        #endregion

        /// <summary>
        /// The four lightweight types are built before registration and before any property list
        /// exists, because FillGeneralLevelProperties passes these fields into every property it
        /// creates.
        /// </summary>
        public LevelPropertyEnabler
        (
        ) : base("LevelPropertyEnabler", PropertyManager.GetLocalizedString("Model Properties"))
            {

            m_int = new LightweightInt32Type
                (
                new LightweightInt32Type.ValueDelegate (this.GetIntDelegate),
                new LightweightInt32Type.SetDelegate (this.SetIntDelegate)
                );
            m_boolean = new LightweightBooleanType
                (
                new LightweightBooleanType.ValueDelegate (this.GetBooleanDelegate),
                new LightweightBooleanType.SetDelegate (this.SetBooleanDelegate)
                );
            m_string = new LightweightStringType
                (
                new LightweightStringType.ValueDelegate (this.GetStringDelegate),
                new LightweightStringType.SetDelegate (this.SetStringDelegate)
                );
            m_color = new LightweightElementColorType(
                new LightweightElementColorType.ValueDelegate(GetColorDelegate),
                new LightweightElementColorType.SetDelegate(SetColorDelegate));
            
            // Registration comes last, after the type objects are ready, so PropertyManager can
            // send objects to GetProperties.
            PropertyManager.Instance.AddObjectPropertyEnabler (this);
            }

        public override IECSchema Schema
            {
            get
                {
                // The schema is named "DgnLevelSchema", version 1.0 with prefix "dgnlevel".
                // Reading GeneralLevelPropertiesClass here triggers that class's own lazy fill.
                if (null == m_schema)
                    {
                    m_schema = new ECSchema ("DgnLevelSchema", 1, 0, "dgnlevel");
                    m_schema.AddClass((IECClass)this.GeneralLevelPropertiesClass);
                    }
                return (m_schema);
                }
            }

        #region LightweightType delegates

        /// <summary>
        /// propertyDataIn must be the LevelPropertySelector attached when the property was created,
        /// and instanceDataIn must be a Level; otherwise the casts throw InvalidCastException.
        /// </summary>
        private int GetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Code:
                    return (int)level.Code;
                case LevelPropertySelector.Style:
                    return (int)level.Style;
                case LevelPropertySelector.ElementStyle:
                    return (int)level.ElementStyle;
                case LevelPropertySelector.Weight:
                    return (int)level.Weight;
                case LevelPropertySelector.ElementWeight:
                    return (int)level.ElementWeight;
                default:
                    break;
                }

                // Selectors with no int mapping read as 0.
                return 0;
            }

        private void SetIntDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, int valueIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Code:
                    // In an unchecked context, a negative input wraps when cast to uint; for
                    // example, -1 is stored as 4294967295. Weight and ElementWeight are cast the
                    // same way.
                    level.Code = (uint)valueIn;
                    // Every handled branch pairs the assignment with Rewrite so the level change
                    // is written back. Unhandled selectors change nothing and skip Rewrite.
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Style:
                    level.Style = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.ElementStyle:
                    level.ElementStyle = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Weight:
                    level.Weight = (uint)valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.ElementWeight:
                    level.ElementWeight = (uint)valueIn;
                    level.Rewrite ();
                    break;
                default:
                    break;
                }
            }

        /// <summary>
        /// Reads ten flags, including the status flags External, ReadOnly and Hidden.
        /// </summary>
        private bool GetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Lock:
                    return (level.IsLocked);
                case LevelPropertySelector.Display:
                    return (level.GlobalDisplay);
                case LevelPropertySelector.Frozen:
                    return (level.GlobalFreeze);
                case LevelPropertySelector.Plot:
                    return (level.Plot);
                case LevelPropertySelector.External:
                    return (level.IsExternal);
                case LevelPropertySelector.ReadOnly:
                    return (level.IsReadOnly);
                case LevelPropertySelector.Hidden:
                    return (level.IsHidden);
                case LevelPropertySelector.ColorFlag:
                    return level.ColorOverride;
                case LevelPropertySelector.StyleFlag:
                    return level.StyleOverride;
                case LevelPropertySelector.WeightFlag:
                    return level.WeightOverride;
                default:
                    break;
                }

            // Selectors with no boolean mapping read as false.
            return false;
            }

        /// <summary>
        /// Only seven flags are writable here. External, ReadOnly and Hidden have no case, so a
        /// write to them falls to default and leaves the level unchanged without a Rewrite.
        /// </summary>
        private void SetBooleanDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, bool valueIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Lock:
                    level.IsLocked = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Display:
                    level.GlobalDisplay = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Frozen:
                    level.GlobalFreeze = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Plot:
                    level.Plot = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.ColorFlag:
                    level.ColorOverride = valueIn ;
                    level.Rewrite();
                    break;
                case LevelPropertySelector.StyleFlag:
                    level.StyleOverride = valueIn;
                    level.Rewrite();
                    break;
                case LevelPropertySelector.WeightFlag:
                    level.WeightOverride = valueIn;
                    level.Rewrite();
                    break;
                default:
                    break;
                }
            }

        private string GetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Name:
                    return (level.Name);
                case LevelPropertySelector.Description:
                    return (level.Description);
                default:
                    break;
                }

            // Selectors other than Name and Description read as an empty string.
            return "";
            }

        private void SetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, string valueIn)
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Name:
                    level.Name = valueIn;
                    level.Rewrite ();
                    break;
                case LevelPropertySelector.Description:
                    level.Description = valueIn;
                    level.Rewrite ();
                    break;
                default:
                    break;
                }
            }

        /// <summary>
        /// Returns the color through an out parameter, so every path of the switch must assign
        /// colorOut.
        /// </summary>
        private void GetColorDelegate
            (
            out ElementColor colorOut,
            object instanceDataIn,
            object propertyDataIn,
            int arrayIndexIn,
            IECPropertyValue propValIn
            )
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Color:
                    colorOut = level.Color;
                    break;

                case LevelPropertySelector.ElementColor:
                    colorOut = level.ElementColor;
                    break;

                default:
                    // An unmapped selector yields a null color.
                    colorOut = null;
                    break;
                }
            }

        private void SetColorDelegate
            (
            object instanceDataIn,
            object propertyDataIn,
            int arrayIndex,
            IECPropertyValue propValIn,
            ElementColor colorIn
            )
            {
            LevelPropertySelector selector = (LevelPropertySelector)propertyDataIn;
            Level level = (Level)instanceDataIn;

            switch (selector)
                {
                case LevelPropertySelector.Color:
                    level.Color = colorIn;
                    level.Rewrite();
                    break;

                case LevelPropertySelector.ElementColor:
                    level.ElementColor = colorIn;
                    level.Rewrite();
                    break;

                default:
                    break;
                }
            }
        #endregion

        /// <summary>
        /// Returns false for every property and instance, so this delegate never marks a level
        /// property read-only.
        /// </summary>
        private bool LevelReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            return false;
            }

        /// <summary>
        /// Fills the General Level Properties lightweight class
        /// </summary>
        private void FillGeneralLevelProperties(LightweightClass propertiesClassIn)
            {
            // A single Element category attribute is shared by every property, so all of them
            // appear in the same category.
            IECInstance category = ECPropertyPane.CreateStandardCategoryAttribute(ECPropertyPane.PropertyCategory.Element);
            ECPropertyPane.PropertyExtendedType weightType = ECPropertyPane.PropertyExtendedType.Weight;
            ECPropertyPane.PropertyExtendedType styleType = ECPropertyPane.PropertyExtendedType.Style;

            // The localized strings become the displayed labels. The first argument of each Create
            // call stays a fixed internal name, unaffected by localization.
            string nameString = PropertyManager.GetLocalizedString("Name");
            string descriptionString = PropertyManager.GetLocalizedString("Description");
            string codeString = PropertyManager.GetLocalizedString("Number");
            string elColorNameString = PropertyManager.GetLocalizedString("ByLevelColor");
            string elStyleString = PropertyManager.GetLocalizedString("ByLevelStyle");
            string elWeightString = PropertyManager.GetLocalizedString("ByLevelWeight");
            string colorString = PropertyManager.GetLocalizedString("OverrideColor");
            string colorFlagString = PropertyManager.GetLocalizedString("OverrideColorFlag");
            string styleString = PropertyManager.GetLocalizedString("OverrideStyle");
            string styleFlagString = PropertyManager.GetLocalizedString("OverrideStyleFlag");
            string weightString = PropertyManager.GetLocalizedString("OverrideWeight");
            string weightFlagString = PropertyManager.GetLocalizedString("OverrideWeightFlag");
            string lockedString = PropertyManager.GetLocalizedString("IsLocked");
            string displayString = PropertyManager.GetLocalizedString("GlobalDisplay");
            string frozenString = PropertyManager.GetLocalizedString("GlobalFreeze");
            string plotString = PropertyManager.GetLocalizedString("Plot");
            string externalString = PropertyManager.GetLocalizedString("IsExternal");
            string readonlyString = PropertyManager.GetLocalizedString("IsReadOnly");
            string hiddenString = PropertyManager.GetLocalizedString("IsHidden");
            string onText = PropertyManager.GetLocalizedString("On");
            string offText = PropertyManager.GetLocalizedString("Off");

            // Each property links an internal name, a label, one of the shared type objects and a
            // selector. The selector must match a case in that type's delegates, or reads return
            // the fallback value and writes do nothing.
            propertiesClassIn.Add(LightweightPropertyHelper.CreateStringProperty("Name", nameString, m_string, LevelPropertySelector.Name, 999, category, true));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateStringProperty("Description", descriptionString, m_string, LevelPropertySelector.Description, 998, category, true));
            // Code uses the Default extended type, while the style and weight ints below pass
            // styleType or weightType to set how the pane treats the number.
            propertiesClassIn.Add(LightweightPropertyHelper.CreateIntProperty("Code", codeString, m_int, LevelPropertySelector.Code, 997, category, ECPropertyPane.PropertyExtendedType.Default, true, null, null));
            // ByLevelColor maps to the ElementColor selector and OverrideColor maps to Color; the
            // delegates switch on the selector, not the name.
            propertiesClassIn.Add(LightweightPropertyHelper.CreateColorProperty("ByLevelColor", elColorNameString, m_color, LevelPropertySelector.ElementColor, 995, category, true));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateIntProperty("ByLevelStyle", elStyleString, m_int, LevelPropertySelector.ElementStyle, 994, category, styleType, true, null, null));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateIntProperty("ByLevelWeight", elWeightString, m_int, LevelPropertySelector.ElementWeight, 993, category, weightType, true, null, null));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateColorProperty("OverrideColor", colorString, m_color, LevelPropertySelector.Color, 992, category, true));
            // Boolean properties take the localized On and Off texts for their two states.
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("OverrideColorFlag", colorFlagString, m_boolean, LevelPropertySelector.ColorFlag, 991, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateIntProperty("OverrideStyle", styleString, m_int, LevelPropertySelector.Style, 990, category, styleType, true, null, null));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("OverrideStyleFlag", styleFlagString, m_boolean, LevelPropertySelector.StyleFlag, 989, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateIntProperty("OverrideWeight", weightString, m_int, LevelPropertySelector.Weight, 988, category, weightType, true, null, null));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("OverrideWeightFlag", weightFlagString, m_boolean, LevelPropertySelector.WeightFlag, 987, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("IsLocked", lockedString, m_boolean, LevelPropertySelector.Lock, 986, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("GlobalDisplay", displayString, m_boolean, LevelPropertySelector.Display, 985, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("GlobalFreeze", frozenString, m_boolean, LevelPropertySelector.Frozen, 984, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("Plot", plotString, m_boolean, LevelPropertySelector.Plot, 985, category, true, onText, offText));
            // IsExternal, IsReadOnly and IsHidden are readable through GetBooleanDelegate, but
            // SetBooleanDelegate has no case for them.
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("IsExternal", externalString, m_boolean, LevelPropertySelector.External, 983, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("IsReadOnly", readonlyString, m_boolean, LevelPropertySelector.ReadOnly, 982, category, true, onText, offText));
            propertiesClassIn.Add(LightweightPropertyHelper.CreateBooleanProperty("IsHidden", hiddenString, m_boolean, LevelPropertySelector.Hidden, 981, category, true, onText, offText));
            }

        /// <summary>
        /// General Level Class that's lazy loaded.
        /// </summary>
        private LightweightClass GeneralLevelPropertiesClass
            {
            get
                {
                // The null check builds and fills the class only once per enabler.
                if (null == m_generalPropertiesClass)
                    {
                    m_generalPropertiesClass = new LightweightClass("GeneralLevelProperties");
                    // The read-only delegate is attached before the class is filled.
                    m_generalPropertiesClass.IsReadOnlyDelegate = this.LevelReadOnlyDelegate;
                    this.FillGeneralLevelProperties(m_generalPropertiesClass);
                    }
                return m_generalPropertiesClass;
                }
            }

        /// <summary>
        /// Implementation for BaseObjectPropertyEnabler.GetProperties
        /// </summary>
        public override PropertyStatus GetProperties(ECInstanceList propertyListOut, object sourceObjectIn)
            {
            // The "as" cast turns both null and non-Level objects into NoProperties.
            Level level = sourceObjectIn as Level;
            if (null == level)
                return PropertyStatus.NoProperties;

            // One instance is appended per level. The Level becomes the instance data that every
            // delegate later receives as instanceDataIn.
            propertyListOut.Add(GeneralLevelPropertiesClass.CreateInstance(level));
            return PropertyStatus.Success;
            }

        /// <summary>
        /// Implementation for BaseObjectPropertyEnabler.EvaluateProperty
        /// </summary>
        public virtual PropertyStatus EvaluateProperty(out object valueOut, string classNameIn, string accessStringIn, object sourceObjIn)
            {
            valueOut = null;
            return (PropertyStatus.NoProperties);
            }
        }
    }
