/*
 * Exposes the summary information of any object implementing ISummaryInformation as one property
 * instance of fifteen values: twelve read through a shared string type and three through a shared
 * date type. The constructor creates both types with getters only and registers the enabler with
 * PropertyManager. The schema and its single class are built on first use and cached.
 * GetProperties wraps the summary object in an instance; each value read casts it back and picks a
 * field by the FilePropertySelector attached to the property.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;

using Bentley.MicroStation;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.UI;

using Bentley.General;

namespace Bentley.Properties.GenericFileObject
{
    [InstanceOnLoadAttribute]
    public class GenericFilePropertyEnabler : BaseObjectPropertyEnabler
    {
        /// <summary>
        /// Created on the first read of Schema and reused after that.
        /// </summary>
        IECSchema m_schema;

        /// <summary>
        /// Null until GenericFilePropertiesClass is first read, then cached.
        /// </summary>
        LightweightClass m_genericFilePropertiesClass;
        LightweightStringType   m_string;
        LightweightDateTimeType m_dateTime;

        public GenericFilePropertyEnabler ()
        : base ("GenericFilePropertyEnabler", PropertyManager.GetLocalizedString ("GenericFile Properties"))
        {
            // Both types get a null set delegate, so only reading is wired up.
            m_string   = new LightweightStringType   (GetStringDelegate,   null);
            m_dateTime = new LightweightDateTimeType (GetDateTimeDelegate, null);
            
            PropertyManager.Instance.AddObjectPropertyEnabler (this);
        }

        public override IECSchema Schema
        {
            get
            {
                if (null == m_schema)
                {
                    // The schema holds one class; reading GenericFilePropertiesClass here builds
                    // that class if it does not exist yet.
                    m_schema = new ECSchema ("GenericFileSchema", 1, 0, "genericfile");
                    m_schema.AddClass (GenericFilePropertiesClass);
                }

                return m_schema;
            }
        }

        private string GetStringDelegate (object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
        {
            // instanceDataIn is the ISummaryInformation passed to CreateInstance in GetProperties.
            ISummaryInformation summaryInfo = (ISummaryInformation) instanceDataIn;

            // A missing or uninitialized summary trips a debug assertion and gives an empty
            // string; in release builds the assertion is compiled out and only the empty string
            // remains.
            if (null == summaryInfo || ! summaryInfo.Initialized)
            {
                Debug.Assert (false);
                return "";
            }

            FilePropertySelector selector = (FilePropertySelector) propertyDataIn;

            // Each string selector maps to one summary field. Editor reads AppName, LastSavedBy
            // reads LastAuthor and RevisionNumber reads RevNumber; the rest read the field of the
            // matching name.
            switch (selector)
            {
                case FilePropertySelector.Author:
                    return summaryInfo.Author;
                case FilePropertySelector.Category:
                    return summaryInfo.Category;
                case FilePropertySelector.Comments:
                    return summaryInfo.Comments;
                case FilePropertySelector.Company:
                    return summaryInfo.Company;
                case FilePropertySelector.Editor:
                    return summaryInfo.AppName;
                case FilePropertySelector.Filename:
                    return summaryInfo.FileName;
                case FilePropertySelector.Keywords:
                    return summaryInfo.Keywords;
                case FilePropertySelector.LastSavedBy:
                    return summaryInfo.LastAuthor;
                case FilePropertySelector.Manager:
                    return summaryInfo.Manager;
                case FilePropertySelector.RevisionNumber:
                    return summaryInfo.RevNumber;
                case FilePropertySelector.Subject:
                    return summaryInfo.Subject;
                case FilePropertySelector.Title:
                    return summaryInfo.Title;
            }

            // Reached for a selector with no string case, such as CreateDate; it asserts in debug
            // builds and returns an empty string.
            Debug.Assert (false);
            return "";
        }

        private void GetDateTimeDelegate (out DateTime dateTimeOut, object instanceDataIn, object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
        {
            // Set Defaults
            dateTimeOut = DateTime.MinValue;

            FilePropertySelector selector = (FilePropertySelector) propertyDataIn;
            ISummaryInformation summaryInfo = (ISummaryInformation) instanceDataIn;

            // An invalid summary leaves dateTimeOut at DateTime.MinValue.
            if (null == summaryInfo || ! summaryInfo.Initialized)
            {
                Debug.Assert (false);
                return;
            }

            // Only CreateDate, PrintDate and SaveDate are read. Any other selector, RevisionNumber
            // included, asserts and leaves DateTime.MinValue.
            switch (selector)
            {
                case FilePropertySelector.CreateDate:
                    dateTimeOut = summaryInfo.Created;
                    break;
                case FilePropertySelector.PrintDate:
                    dateTimeOut = summaryInfo.LastPrinted;
                    break;
                case FilePropertySelector.SaveDate:
                    dateTimeOut = summaryInfo.LastSave;
                    break;
                case FilePropertySelector.RevisionNumber:
                default:
                    Debug.Assert (false);
                    break;
            }
        }
        
        private LightweightClass GenericFilePropertiesClass
        {
            get
            {
                if (null == m_genericFilePropertiesClass)
                {
                    m_genericFilePropertiesClass = new LightweightClass ("GenericFileProperties");

                    // This single standard-category attribute instance is shared by all fifteen
                    // properties.
                    IECInstance defineByStandardCategory = ECPropertyPane.CreateStandardCategoryAttribute (ECPropertyPane.PropertyCategory.DefineByStandard);

                    // Each call pairs an access string, a localized label, the string or date
                    // type, the selector later received as propertyDataIn, a numeric argument, the
                    // category and a flag. The flag is true for CreateDate, Editor, FileName,
                    // LastSavedBy, PrintDate, RevisionNumber and SaveDate, and false for the rest.
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Author",         PropertyManager.GetLocalizedString("Author"),         m_string,   FilePropertySelector.Author,         999, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Category",       PropertyManager.GetLocalizedString("Category"),       m_string,   FilePropertySelector.Category,       997, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Comments",       PropertyManager.GetLocalizedString("Comments"),       m_string,   FilePropertySelector.Comments,       995, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Company",        PropertyManager.GetLocalizedString("Company"),        m_string,   FilePropertySelector.Company,        993, defineByStandardCategory, false));
                    // A date property must use m_dateTime with a selector that GetDateTimeDelegate
                    // handles; otherwise reads fall into its asserting default.
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateDateTimeProperty("CreateDate",   PropertyManager.GetLocalizedString("CreateDate"),     m_dateTime, FilePropertySelector.CreateDate,     991, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Editor",         PropertyManager.GetLocalizedString("Editor"),         m_string,   FilePropertySelector.Editor,         990, defineByStandardCategory, true));
                    // FileName is built by CreateFileNameProperty but still reads through
                    // m_string, where the Filename selector returns summaryInfo.FileName.
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateFileNameProperty("FileName",     PropertyManager.GetLocalizedString("FileName"),       m_string,   FilePropertySelector.Filename,       989, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Keywords",       PropertyManager.GetLocalizedString("Keywords"),       m_string,   FilePropertySelector.Keywords,       887, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("LastSavedBy",    PropertyManager.GetLocalizedString("LastSavedBy"),    m_string,   FilePropertySelector.LastSavedBy,    885, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Manager",        PropertyManager.GetLocalizedString("Manager"),        m_string,   FilePropertySelector.Manager,        983, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateDateTimeProperty("PrintDate",    PropertyManager.GetLocalizedString("PrintDate"),      m_dateTime, FilePropertySelector.PrintDate,      881, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("RevisionNumber", PropertyManager.GetLocalizedString("RevisionNumber"),  m_string,   FilePropertySelector.RevisionNumber, 879, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateDateTimeProperty("SaveDate",     PropertyManager.GetLocalizedString("SaveDate"),       m_dateTime, FilePropertySelector.SaveDate,       877, defineByStandardCategory, true));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Subject",        PropertyManager.GetLocalizedString("Subject"),        m_string,   FilePropertySelector.Subject,        873, defineByStandardCategory, false));
                    m_genericFilePropertiesClass.Add(LightweightPropertyHelper.CreateStringProperty("Title",          PropertyManager.GetLocalizedString("Title"),          m_string,   FilePropertySelector.Title,          871, defineByStandardCategory, false));
                }

                return m_genericFilePropertiesClass;
            }
        }

        /// <summary>
        /// The as cast means a null source, or any object that does not implement
        /// ISummaryInformation, returns NoProperties without throwing.
        /// </summary>
        public override PropertyStatus GetProperties (ECInstanceList propertyListOut, object sourceObjectIn)
        {
            ISummaryInformation summaryInfo = sourceObjectIn as ISummaryInformation;

            if (null == summaryInfo)
                return PropertyStatus.NoProperties;

            // Adds one instance whose data is the summary object, which the delegates cast back
            // from instanceDataIn.
            propertyListOut.Add (GenericFilePropertiesClass.CreateInstance (summaryInfo));

            return PropertyStatus.Success;
        }

        /// <summary>
        /// This method is used to evaluate the values for the custom properties that are added by this enabler.
        /// </summary>
        /// <param name="valueOut">Output: the value of the property</param>
        /// <param name="classNameIn">The class name that was used in the evaluation expression to specify this property</param>
        /// <param name="accessStringIn">The accessstring that was used in the evaluation expression to specify the property</param>
        /// <param name="sourceObjIn">The object to get the properties from</param>
        /// <AutoGenSummary>
        ///   <EcPropertyEnablers/>
        /// </AutoGenSummary>
        /// <DocSummary/>
        ///<InterOp>ECEvaluateProperty</InterOp>
        public virtual PropertyStatus EvaluateProperty (out object valueOut, string classNameIn, string accessStringIn, Object sourceObjIn)
        {
            // Always null with NoProperties, whatever the arguments.
            valueOut = null;
            return PropertyStatus.NoProperties;
        }
    }
}
