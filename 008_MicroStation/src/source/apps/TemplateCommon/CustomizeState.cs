/*
 * Keeps the Customize settings (combo and tab positions, vector-icon output options and
 * icon-import source folders) in one EC instance built on a small in-memory schema and persisted
 * as XML through ApplicationState. The constructor loads the saved instance or, when none can be
 * read, creates one filled with defaults. The typed properties read through ECInstanceHelper with
 * fallbacks and write directly into the instance, marking it dirty. Save writes the file only when
 * some setter has run since construction or the last save.
 */
using System;
using Bentley.Internal.MicroStation.Interop;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects;
using Environment = Bentley.Internal.MicroStation.Environment;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Maintain the "state" of our "Customize" application in XML format for persistence
    /// </summary>
    public class CustomizeState
    {
        /// <summary>
        /// Built lazily by Schema and reused; the constructor reaches it through that property.
        /// </summary>
        private ECSchema m_schema;

        /// <summary>
        /// Get the customize state schema
        /// </summary>
        public IECSchema Schema
        {
            get
            {
                if (null == m_schema)
                {
                    // Holds one State class whose eleven properties are seven integers and four
                    // strings, with boolean settings kept as integers; the names must match the
                    // string keys used by the constructor and accessors below.
                    m_schema = new ECSchema("CustomizeState", 1, 1, null);

                    ECClass classInstance = new ECClass("State");
                    classInstance.Add(new ECProperty("TaskMenuComboIndex", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("TabIndex", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("IconSelectorComboIndex", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("ActiveGroupIndex", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("WriteVectorIconToDirectory", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("ImportIconShapesSource", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("VectorIconProcessAllIconModels", ECObjects.ECObjects.IntegerType));
                    classInstance.Add(new ECProperty("VectorIconOuputDir", ECObjects.ECObjects.StringType));
                    classInstance.Add(new ECProperty("ImportIconShapesIcoDirectory", ECObjects.ECObjects.StringType));
                    classInstance.Add(new ECProperty("ImportIconShapesRscDirectory", ECObjects.ECObjects.StringType));
                    classInstance.Add(new ECProperty("ImportIconShapesDgnlibDirectory", ECObjects.ECObjects.StringType));
                    m_schema.AddClass(classInstance);
                    m_schema.TrimToSize();
                }
                return m_schema;
            }
        }

        /// <summary>
        /// m_StateFileName is the base name handed to ApplicationState, which appends .xml for the
        /// XML variants; m_dirty records whether any setter ran since construction or the last
        /// save.
        /// </summary>
        private string m_StateFileName;
        private IECInstance m_instance;
        private bool m_dirty;

        /// <summary>
        /// Get the qualifier of the file name used to persist our state
        /// </summary>
        public string StateFileName { get { return m_StateFileName; } }

        /// <summary>
        /// Create a new CustomizeState object
        /// </summary>
        public CustomizeState()
        {
            m_StateFileName = "Customize";

            // ReadFromXMLStream returns null when the file is missing, empty or cannot be opened,
            // or when reading it raises an XmlException; in each case defaults are built below.
            IECInstance instance = ApplicationState.ReadFromXMLStream(m_StateFileName, Schema);
            m_instance = instance;
            // Defaults created here are not marked dirty, so they reach the file only after some
            // setter runs and Save is called.
            m_dirty = false;
            if (null == instance)
            {
                IECClass stateClass = Schema.GetClass("State"); // Because the schema isn't really the full ECXAttributes schema we can't use standard Schema.CreateInstance
                instance = stateClass.CreateInstance();

                // Set all properties to initial default values
                instance["TaskMenuComboIndex"].IntValue = 0;
                instance["TabIndex"].IntValue = 0;
                instance["IconSelectorComboIndex"].IntValue = 0;
                instance["ActiveGroupIndex"].IntValue = 0;
                instance["WriteVectorIconToDirectory"].IntValue = 0;
                instance["VectorIconProcessAllIconModels"].IntValue = 0;
                instance["ImportIconShapesSource"].IntValue = 0;
                // The output directory default comes from MS_VECTORICONOUTPUTDIR and is left unset
                // when that variable expands to nothing.
                string configValue2 = MdlConfigVar.GetExpandedConfigVar("MS_VECTORICONOUTPUTDIR");
                if (!string.IsNullOrEmpty(configValue2))
                    instance["VectorIconOuputDir"].StringValue = configValue2;

                // All three import folders default to the same
                // $(_USTN_USERINT)$(_USTN_USERINTNAME) expansion, each set only when the expansion
                // is non-empty.
                string expandedUserIntDir = Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)");
                if (!string.IsNullOrEmpty(expandedUserIntDir))
                    instance["ImportIconShapesIcoDirectory"].StringValue = expandedUserIntDir;
                expandedUserIntDir = Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)");
                if (!string.IsNullOrEmpty(expandedUserIntDir))
                    instance["ImportIconShapesRscDirectory"].StringValue = expandedUserIntDir;
                expandedUserIntDir = Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)");
                if (!string.IsNullOrEmpty(expandedUserIntDir))
                    instance["ImportIconShapesDgnlibDirectory"].StringValue = expandedUserIntDir;
                m_instance = instance;
            }

            // Runs for loaded and new instances alike: a non-empty MS_VECTORICONOUTPUTDIR replaces
            // any saved output directory on every construction, without marking the state dirty.
            string configValue = MdlConfigVar.GetExpandedConfigVar("MS_VECTORICONOUTPUTDIR");
            if (!string.IsNullOrEmpty(configValue))
                m_instance["VectorIconOuputDir"].StringValue = configValue;
        }

        /// <summary>
        /// Save the state on personal file
        /// </summary>
        public void Save()
        {
            // Nothing is written while m_dirty is false; the flag is cleared afterwards whether or
            // not a write took place.
            IECInstance stateInstance = m_instance;
            if (null != stateInstance)
            {
                if (m_dirty)
                    ApplicationState.WriteToXMLStream(m_StateFileName, stateInstance);
            }
            m_dirty = false;
        }

        #region Public properties
        /// <summary>
        /// Get/set the state property TaskMenuComboIndex
        /// </summary>
        public int TaskMenuComboIndex
        {
            // Getters pass a fallback to ECInstanceHelper (0 here); setters index the instance
            // directly and set m_dirty, so assigning even an unchanged value makes the next Save
            // write.
            get { return ECInstanceHelper.GetInstanceIntValue(m_instance, "TaskMenuComboIndex", 0); }
            set { m_dirty = true; m_instance["TaskMenuComboIndex"].IntValue = value; }
        }

        /// <summary>
        /// Get/set the state property TabIndex
        /// </summary>
        public int TabIndex
        {
            get { return ECInstanceHelper.GetInstanceIntValue(m_instance, "TabIndex", 0); }
            set { m_dirty = true; m_instance["TabIndex"].IntValue = value; }
        }

        /// <summary>
        /// Get/set the state property IconSelectorComboIndex
        /// </summary>
        public int IconSelectorComboIndex
        {
            get { return ECInstanceHelper.GetInstanceIntValue(m_instance, "IconSelectorComboIndex", 0); }
            set { m_dirty = true; m_instance["IconSelectorComboIndex"].IntValue = value; }
        }

        /// <summary>
        /// Get/set the state property ImportIconShapesSource
        /// </summary>
        public int ImportIconShapesSource
        {
            get { return ECInstanceHelper.GetInstanceIntValue(m_instance, "ImportIconShapesSource", 0); }
            set { m_dirty = true; m_instance["ImportIconShapesSource"].IntValue = value; }
        }

        public string ImportIconShapesRscDirectory
        {
            // The fallback re-expands the same variables on each read instead of reusing the value
            // stored at construction.
            get { return ECInstanceHelper.GetInstanceStringValue(m_instance, "ImportIconShapesRscDirectory", Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)")); }
            set { m_dirty = true; m_instance["ImportIconShapesRscDirectory"].StringValue = value; }
        }

        public string ImportIconShapesIcoDirectory
        {
            get { return ECInstanceHelper.GetInstanceStringValue(m_instance, "ImportIconShapesIcoDirectory", Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)")); }
            set { m_dirty = true; m_instance["ImportIconShapesIcoDirectory"].StringValue = value; }
        }

        public string ImportIconShapesDgnlibDirectory
        {
            get { return ECInstanceHelper.GetInstanceStringValue(m_instance, "ImportIconShapesDgnlibDirectory", Environment.ExpandEmbeddedVariables("$(_USTN_USERINT)$(_USTN_USERINTNAME)")); }
            set { m_dirty = true; m_instance["ImportIconShapesDgnlibDirectory"].StringValue = value; }
        }

        /// <summary>
        /// Get/set the state property VectorIconOuputDir
        /// </summary>
        public string VectorIconOuputDir
        {
            // The fallback is the current expansion of MS_VECTORICONOUTPUTDIR.
            get { return ECInstanceHelper.GetInstanceStringValue(m_instance, "VectorIconOuputDir", MdlConfigVar.GetExpandedConfigVar("MS_VECTORICONOUTPUTDIR")); }
            set { m_dirty = true; m_instance["VectorIconOuputDir"].StringValue = value; }
        }

        /// <summary>
        /// Get/set the state property WriteVectorIconToDirectory
        /// </summary>
        public bool WriteVectorIconsToSpecifiedDirectory
        {
            // Any non-zero stored integer reads as true, while writing stores exactly 1 or 0; a
            // file edited to hold 5 reads true and is rewritten as 1 after the next set and Save.
            get { return 0 == ECInstanceHelper.GetInstanceIntValue(m_instance, "WriteVectorIconToDirectory", 0) ? false : true; }
            set { m_dirty = true; int v = !value ? 0 : 1; m_instance["WriteVectorIconToDirectory"].IntValue = v; }
        }

        /// <summary>
        /// Get/set the state property VectorIconProcessAllIconModels
        /// </summary>
        public bool VectorIconProcessAllIconModels
        {
            get { return 0 == ECInstanceHelper.GetInstanceIntValue(m_instance, "VectorIconProcessAllIconModels", 0) ? false : true; }
            set { m_dirty = true; int v = !value ? 0 : 1; m_instance["VectorIconProcessAllIconModels"].IntValue = v; }
        }
        #endregion
    }
}
