/*
 * Shows each level of a level mask tree entry as an On/Off property and, when the entry has a
 * non-zero AttachmentID, adds a reference Display property, writing edits back to the host
 * element. GetProperties stores the holder's entry and host in fields, rebuilds the level list and
 * creates an instance from a newly built class. Every property shares one boolean type whose
 * delegates read those fields, so reads and writes act on the entry stored by the latest
 * GetProperties call.
 */
using System;
using System.Collections;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Lightweight;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.WinForms;
using Bentley.MicroStation;

namespace Bentley.Properties.LevelMask
{
    /// <summary>
    /// Property data for the reference Display property, giving the boolean delegates access to the
    /// entry's reference state.
    /// </summary>
    internal class LMReferenceStateData
    {
        LMTreeEntry m_lmTreeEntry;

        public LMTreeEntry LMTreeEntry
        {
            get { return m_lmTreeEntry; }
        }

        public LMReferenceStateData (LMTreeEntry value) { m_lmTreeEntry = value;}
    }

    [InstanceOnLoadAttribute]
    public class LevelMaskPropertyEnabler : BaseObjectPropertyEnabler
    {
        IECSchema           m_schema = null;
        LMTreeEntry         m_lmTreeEntry;
        /// <summary>
        /// Level holders of the current entry; the boolean delegates find levels here by Index.
        /// </summary>
        ArrayList           m_levelList;
        LightweightClass    m_generalPropertiesClass;
        LightweightBooleanType m_boolean;
        Element             m_hostElement;

        public LevelMaskPropertyEnabler() : base("LevelMaskPropertyEnabler", PropertyManager.GetLocalizedString ("LevelMask Properties"))
        {
            m_boolean = new LightweightBooleanType(new LightweightBooleanType.ValueDelegate(GetBooleanDelegate), new LightweightBooleanType.SetDelegate(SetBooleanDelegate));
            PropertyManager.Instance.AddObjectPropertyEnabler (this);
        }

        public override IECSchema Schema
        {
            get
            {
                // The class added here is filled from the level list and entry stored at that
                // moment; classes built by later reads of GeneralLevelMaskPropertiesClass are not
                // added to this cached schema.
                if (null == m_schema)
                {
                    m_schema = new ECSchema("LevelMaskSchema", 1, 0, "LevelMask");
                    m_schema.AddClass(GeneralLevelMaskPropertiesClass);
                }
                return m_schema;
            }
        }

        /// <summary>
        /// Returning false leaves every property editable.
        /// </summary>
        private bool LevelMaskReadOnlyDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            return false;
        }

        /// <summary>
        /// Pushes the edited level list into the entry first, then fetches the host's level mask,
        /// applies the entry and stores the mask back; without an ILevelMaskHost only the entry
        /// changes.
        /// </summary>
        void WriteViewLevelMaskToElement()
        {
            m_lmTreeEntry.Modify (m_levelList);
            ILevelMaskHost host = m_hostElement as ILevelMaskHost;

            if (null != host)
            {
                LevelMaskTreeHandle lm = host.GetLevelMask();
                lm.ModifyViewLevelMask (m_lmTreeEntry);
                host.SetLevelMask (lm);
            }
        }

        /// <summary>
        /// No Modify step here: SetBooleanDelegate has already written the reference state straight
        /// onto the entry.
        /// </summary>
        void WriteReferenceStateToElement()
        {
            ILevelMaskHost host = m_hostElement as ILevelMaskHost;

            if (null != host)
            {
                LevelMaskTreeHandle lm = host.GetLevelMask();
                lm.ModifyReferenceState (m_lmTreeEntry);
                host.SetLevelMask (lm);
            }
        }

        /// <summary>
        /// Levels match by Index rather than by object, so the value comes from the current
        /// m_levelList; an unmatched index or unknown property data reads as false.
        /// </summary>
        private bool GetBooleanDelegate(Object instanceDataIn, Object propertyDataIn, int arrayIndexIn, IECPropertyValue propValIn)
        {
            if (propertyDataIn is LevelNameValueHolder)
            {
                LevelNameValueHolder levelValueHolder = propertyDataIn as LevelNameValueHolder;

                foreach (LevelNameValueHolder value in m_levelList)
                {
                    if (value.Index == levelValueHolder.Index)
                        return value.State;
                }
            }
            else if (propertyDataIn is LMReferenceStateData)
            {
                LMReferenceStateData referenceStateData = propertyDataIn as LMReferenceStateData;
                // Any state other than ReferenceDisplayOff reads as On.
                return (LMReferenceState.ReferenceDisplayOff != referenceStateData.LMTreeEntry.ReferenceState);
            }
            return false;
        }

        private void SetBooleanDelegate(Object instanceDataIn, Object propertyDataIn, int arrayIndex, IECPropertyValue propValIn, bool valueIn)
        {
            if (propertyDataIn is LevelNameValueHolder)
            {
                bool found = false;
                LevelNameValueHolder levelValue = propertyDataIn as LevelNameValueHolder;
                // Every entry with the matching Index is updated; nothing is written to the
                // element when none matches.
                foreach (LevelNameValueHolder value in m_levelList)
                {
                    if (value.Index == levelValue.Index)
                    {
                        value.State = valueIn;
                        found = true;
                    }
                }

                if (found)
                {
                    WriteViewLevelMaskToElement();
                }
            }
            else if (propertyDataIn is LMReferenceStateData)
            {
                LMReferenceStateData referenceStateData = propertyDataIn as LMReferenceStateData;
                // True always becomes ReferenceDisplayCapableBackground, replacing any other
                // non-off state; false becomes ReferenceDisplayOff.
                referenceStateData.LMTreeEntry.ReferenceState = valueIn ? LMReferenceState.ReferenceDisplayCapableBackground : LMReferenceState.ReferenceDisplayOff;
                WriteReferenceStateToElement();
            }
        }

        /// <summary>
        /// For example, index 5 gives "Levels_5", so access strings stay distinct as long as level
        /// indexes do.
        /// </summary>
        private string GetUniquePropertyName (ulong index)
        {
            string retVal = "Levels";       // Don't localize this.  The name of the property does not affect the display of the UI

            retVal += "_";
            retVal += index.ToString();

            return retVal;
        }

        private void FillGeneralLevelProperties(LightweightClass propertiesClassIn)
        {
            if (null != m_levelList)
            {
                // Each level property carries its level holder as property data, which is what the
                // boolean delegates receive.
                IECInstance generalCategory = ECPropertyPane.CreateCategory ("LevelMasks", PropertyManager.GetLocalizedString ("Levels"), null, 100000);

                foreach (LevelNameValueHolder level in m_levelList)
                {
                    string uniquePropertyName = GetUniquePropertyName (level.Index);
                    propertiesClassIn.Add (LightweightPropertyHelper.CreateBooleanProperty (uniquePropertyName, level.Name, m_boolean, level, 987, generalCategory, false, "On", "Off"));        // Don't localize "On" and "Off".
                }
            }

            if (null != m_lmTreeEntry && 0 != m_lmTreeEntry.AttachmentID)
            {
                IECInstance referenceCategory = ECPropertyPane.CreateCategory ("Reference", PropertyManager.GetLocalizedString ("Reference"), null, 100000);

                string propName = PropertyManager.GetLocalizedString ("Display");
                LMReferenceStateData stateData = new LMReferenceStateData (m_lmTreeEntry);
                propertiesClassIn.Add( LightweightPropertyHelper.CreateBooleanProperty ("Display", propName, m_boolean, stateData, 987, referenceCategory, false, "On", "Off") );        // Don't localize "On" and "Off".
            }
        }

        /// <summary>
        /// Each read builds a new class, replacing the earlier one in the field, filled from the
        /// current list and entry.
        /// </summary>
        private LightweightClass GeneralLevelMaskPropertiesClass
        {
            get
            {
                {
                    m_generalPropertiesClass = new LightweightClass("GeneralLevelMaskProperties");
                    m_generalPropertiesClass.IsReadOnlyDelegate = new ReadOnlyDelegate(LevelMaskReadOnlyDelegate);
                }

                FillGeneralLevelProperties(m_generalPropertiesClass);
                return m_generalPropertiesClass;
            }
        }

        private void BuildLevelListForLMTreeEntry()
        {
            m_levelList = m_lmTreeEntry.GetLevelNameValueList();
        }

        /// <summary>
        /// Returns NoProperties unless given a HostAndLMTreeEntryHolder whose Entry is non-null.
        /// </summary>
        public override PropertyStatus GetProperties(ECInstanceList propertyListOut, object sourceObjectIn)
        {
            HostAndLMTreeEntryHolder holder = sourceObjectIn as HostAndLMTreeEntryHolder;

            if ( null == holder )
                return PropertyStatus.NoProperties;

            m_lmTreeEntry  = holder.Entry;

            // On this path the field already holds the null entry, while m_hostElement keeps its
            // previous value.
            if ( null == m_lmTreeEntry )
                return PropertyStatus.NoProperties;

            m_hostElement   = holder.Host;

            // Must come before building the class, because filling the class reads m_levelList.
            BuildLevelListForLMTreeEntry();
            propertyListOut.Add(GeneralLevelMaskPropertiesClass.CreateInstance(m_lmTreeEntry));
            return PropertyStatus.Success;
        }
    }
}
