/*
 * Keeps display options for zooming and for adding related or class child elements, and stores
 * them as Unicode XML at the path from GetSettingsFile. DisplaySettingsManager.SaveSettings
 * serializes a DisplaySettingsData with XmlSerializer. LoadSettings reads it back, or returns the
 * parameterless defaults when no file exists. The manager also exposes a lazily built, shared list
 * of relationship type names.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Summary description for DisplaySettingsData.
    /// </summary>
    [Serializable]
    [XmlRoot("DisplaySettingsData", Namespace = "", IsNullable = false)]
    public class DisplaySettingsData
    {
        private decimal m_zoomFactor;
        private bool m_addRelatedChildElements;
        private ArrayList m_relationshipTypes;
        private bool m_unlimitedNestingDeph;
        private int m_nestingDeph;
        private bool m_applyOnlyToSelectedView;
        private bool m_addClassChildElements;

        private static String EXTENDED_PARAMETERS_KEY = "DisplaySettingsData";

        public static String ExtendedParametersKey { get { return EXTENDED_PARAMETERS_KEY; } }

        public Decimal ZoomFactor
        {
            get { return m_zoomFactor; }
            set { m_zoomFactor = value; }
        }

        public bool AddRelatedChildElements
        {
            get { return m_addRelatedChildElements; }
            set { m_addRelatedChildElements = value; }
        }

        /// <summary>
        /// The property has only a getter, so on load XmlSerializer adds each RelationshipType item
        /// to the list the constructor already made. A null list here would leave nothing to add
        /// them to.
        /// </summary>
        [XmlArray("RelationshipTypes"), XmlArrayItem("RelationshipType", typeof(String))]
        public ArrayList RelationshipTypes { get { return m_relationshipTypes; } }

        public int NestingDeph
        {
            get { return m_nestingDeph; }
            set { m_nestingDeph = value; }
        }

        public bool UnlimitedNestingDeph
        {
            get { return m_unlimitedNestingDeph; }
            set { m_unlimitedNestingDeph = value; }
        }

        public bool ApplyOnlyToSelectedView
        {
            get { return m_applyOnlyToSelectedView; }
            set { m_applyOnlyToSelectedView = value; }
        }

        public bool AddClassChildElements
        {
            get { return m_addClassChildElements; }
            set { m_addClassChildElements = value; }
        }

        /// <summary>
        /// Stores the relationshipTypes list by reference, not as a copy. It always sets
        /// ApplyOnlyToSelectedView to true and leaves AddClassChildElements false.
        /// </summary>
        public DisplaySettingsData(Decimal zoomFactor, bool addRelatedChildElements, ArrayList relationshipTypes, bool unlimitedNestingDeph, int nestingDeph)
        {
            m_zoomFactor = zoomFactor;
            m_addRelatedChildElements = addRelatedChildElements;
            m_relationshipTypes = relationshipTypes;
            m_unlimitedNestingDeph = unlimitedNestingDeph;
            m_nestingDeph = nestingDeph;

            // always apply only to the selected view
            m_applyOnlyToSelectedView = true;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Any element missing from a saved
        /// file keeps the default set here, for example ZoomFactor 1.5 and NestingDeph 1.
        /// </summary>
        public DisplaySettingsData()
        {
            // some default values
            decimal zoomfactor = (decimal)1.5;
            m_zoomFactor = zoomfactor;
            m_relationshipTypes = new ArrayList();
            m_nestingDeph = 1;
            m_applyOnlyToSelectedView = true;
            // A single feature-aspect check turns UnlimitedNestingDeph and AddRelatedChildElements
            // both on or both off. No other path sets these defaults differently.
            if (Bentley.PowerPlatform.FeatureAspects.IsAllowed(unchecked((Bentley.PowerPlatform.AspectID)0xEDD76033)))
            {
                m_unlimitedNestingDeph = true;
                m_addRelatedChildElements = true;
            }
            else
            {
                m_unlimitedNestingDeph = false;
                m_addRelatedChildElements = false;
            }
        }
    };

    public sealed partial class DisplaySettingsManager
    {
        private DisplaySettingsManager() { }

        /// <summary>
        /// Every call returns the same array instance, so a caller that changes an entry changes it
        /// for every later caller.
        /// </summary>
        public static object[] RelationshipTypes
        {
            get
            {
                if (null == m_relationshipTypes)
                {
                    m_relationshipTypes = new object[] {
                        "Embedding",
                        "Holding",
                        "Referencing"
                    };
                }
                return m_relationshipTypes;
            }
        }

        private static object[] m_relationshipTypes;

        private static string SETTINGS_FILE_NAME;
        private static unsafe sbyte* SETTINGS_DIRECTRY_VARIABLE;

        public static void SaveSettings(DisplaySettingsData dataToSave)
        {
            // FileMode.Create replaces any existing settings file. The Unicode encoding must match
            // the reader in LoadSettings.
            System.IO.TextWriter output = new System.IO.StreamWriter(new System.IO.FileStream(GetSettingsFile(), System.IO.FileMode.Create, System.IO.FileAccess.Write), System.Text.Encoding.Unicode);

            try
            {
                // Save the data using XmlSerializer
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(dataToSave.GetType());

                serializer.Serialize(output, dataToSave);
            }
            finally
            {
                // Closing in finally flushes the writer and releases the file, even when
                // serialization throws.
                output.Close();
            }
        }

        /// <summary>
        /// A missing file is not an error: the caller simply gets the defaults built on the next
        /// line. A file that exists but holds XML that cannot be read raises an exception instead.
        /// </summary>
        public static DisplaySettingsData LoadSettings()
        {
            DisplaySettingsData retVal = new DisplaySettingsData();
            string settingsFilePath = GetSettingsFile();

            if (!System.IO.File.Exists(settingsFilePath))
                return retVal;

            // The file is known to exist at this point, so OpenOrCreate only opens it for reading.
            System.IO.TextReader settingsFile = new System.IO.StreamReader(new FileStream(settingsFilePath, FileMode.OpenOrCreate, FileAccess.Read), Encoding.Unicode);

            // Deserialize text file to a new object.
            System.Xml.Serialization.XmlSerializer deserializerObj = new System.Xml.Serialization.XmlSerializer(retVal.GetType());
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so a document type declaration makes the
            // read throw, and no external resources are fetched.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            try
            {
                retVal = (DisplaySettingsData)deserializerObj.Deserialize(XmlReader.Create(settingsFile, readerSettings));
            }
            catch (Exception ex)
            {
                // The exception is logged to the debug output and then rethrown unchanged. The
                // stream is still closed by the finally block.
                System.Diagnostics.Debug.WriteLine("Read exception: \n\n" + ex.ToString());
                throw;
            }
            finally
            { settingsFile.Close(); }
            return retVal;
        }
    }
}
