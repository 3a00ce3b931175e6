using System;
using Bentley.MicroStation;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties.Model
    {
    /// <summary>
    /// This class creates an Enabler that allows DynamicProperties to display element properties.
    /// Users wishing to add geometry information to their instance should implement this call via
    /// and idential process.
    /// </summary>
    [InstanceOnLoad]
    class TextStyleElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region Data
        /// <summary>
        /// Both are created on first access and then reused.
        /// </summary>
        IECSchema m_schema;
        LightweightClass m_headerPropertiesClass;
        #endregion

        #region Constructor
        /// <summary>
        /// public constructor for this class.  Registers the enabler.
        /// </summary>
        public TextStyleElementPropertyEnabler()
            : base("TextStyleElementPropertyEnabler", PropertyManager.GetLocalizedString("TextStyle Element Properties"))
            {
            // Registers on every construction, with no check for an enabler already registered
            // under this name.
            PropertyManager.Instance.AddElementPropertyEnabler(this);
            }
        #endregion

        #region Constructing the properties to be shown
        /// <summary>
        /// Read only check for the text style header properties; none of them is read only.
        /// </summary>
        /// <param name="instanceData">Unused parameter</param>
        /// <param name="propertyData">Unused parameter</param>
        /// <param name="arrayIndex">Unused parameter</param>
        /// <param name="propVal">Unused parameter</param>
        /// <returns>always false</returns>
        bool TextStyleHeaderReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            // Always false, so every header property can be edited.
            return false;
            }

        /// <summary>
        /// This function returns the ECClass for this enabler.  Note that the LightweightClass
        /// object participates fully in the ECClass system so that it supports most of the semantics
        /// familiar to any IECClass. It even supports being "derived" from an existing ECClass.
        ///
        /// This class constructs a class with the name "TextStyleElementHeaderProperties" when it is required.
        /// </summary>
        LightweightClass TextStylePropertiesClass
            {
            get
                {
                if (null == m_headerPropertiesClass)
                    {
                    // No properties are added to this class, and GetProperties never creates
                    // instances of it.
                    m_headerPropertiesClass = new LightweightClass("TextStyleElementHeaderProperties");

                    m_headerPropertiesClass.IsReadOnlyDelegate = new ReadOnlyDelegate(TextStyleHeaderReadOnlyDelegate);
                    }

                return m_headerPropertiesClass;
                }
            }

        /// <summary>
        /// Define the schema that contains this class.
        /// </summary>
        public override IECSchema Schema
            {
            get
                {
                if (null == m_schema)
                    {
                    m_schema = new ECSchema("TextStyleElementSchema", 1, 0, "TextStyleElement");
                    m_schema.AddClass(TextStylePropertiesClass);
                    }
                return m_schema;
                }
            }
        #endregion

        #region IsValidElement Logic
        /// <summary>
        /// Only style elements
        /// </summary>
        /// <param name="mstnElement"></param>
        /// <returns></returns>
        public static bool IsValidElement(Element mstnElement)
            {
            // A null element is rejected before its Type is read.
            if (null == mstnElement)
                return false;

            // Only TableEntry elements whose LevelID is the text style table qualify. Entries of
            // any other table return false.
            if (Element.ElementType.TableEntry != mstnElement.Type)
                return false;

            // Only entries of the text style table
            if (mstnElement.LevelID != LevelIDs.Tables.TextStyle)
                return false;

            return true;
            }
        #endregion

        #region Retrieving Properties
        /// <summary>
        /// Check that the element is a text style entry; no properties are added.
        /// </summary>
        /// <param name="propertyListOut">list where to put the properties</param>
        /// <param name="mstnElement">element to check</param>
        /// <param name="categoryMask"> property category</param>
        /// <returns>ref: PropertyStatus</returns>
        public override PropertyStatus GetProperties(ECInstanceList propertyListOut, Element mstnElement, ECPropertyPane.PropertyCategory categoryMask)
            {
            // A valid element returns Success without adding anything, so the caller gets success
            // with propertyListOut unchanged. Any other element reports NoProperties.
            if (false == IsValidElement(mstnElement))
                return PropertyStatus.NoProperties;

            return PropertyStatus.Success;
            }
        #endregion
        }
    }
