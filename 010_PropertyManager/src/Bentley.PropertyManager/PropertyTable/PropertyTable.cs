/*
 * Exposes MicroStation element data to property editing. NamedGroupInfoCache builds, on first use,
 * a snapshot of the named groups that contain one element, and offers getters and setters by index
 * for each group's name, description, propagation flags and read-only state. Its propagation
 * setters write through to the group by rebuilding a NamedGroup handle from stored references.
 * DynamicViewSettingsProvider reads and writes an element's dynamic view settings one field at a
 * time, fetching the whole settings object and writing it back on each change.
 * LightweightElementColorType and LightweightScaleType hand value reads and writes to delegates
 * the caller supplies; with no setter delegate every set call throws ReadOnly, and only
 * SetNativeValue can ever store a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.XML;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties
    {
    using NamedGroup = Bentley.Internal.MicroStation.Elements.NamedGroup;

    // ====================================================================================================
    internal class NamedGroupInfoCache
        {
        /// <summary>
        /// The element whose containing named groups are listed; it is set once in the constructor,
        /// and every group lookup and propagation flag is relative to it.
        /// </summary>
        private Element m_mstnElement;
        /// <summary>
        /// Stays null until InfoArray is first read, then holds a snapshot that is never rebuilt
        /// for the life of this cache object.
        /// </summary>
        private List<NamedGroupInfo> m_infoArray;

        // ----------------------------------------------------------------------
        public int GetNamedGroupsContainingCount()
            {
            // Asks the native layer on each call instead of counting InfoArray, so it does not
            // trigger the cached list to be built, and the two are computed separately.
            return NamedGroup.GetContainingGroupsCount (m_mstnElement);
            }

        // ----------------------------------------------------------------------
        public NamedGroupInfoCache (Element element)
            {
            m_mstnElement = element;
            }

        // ----------------------------------------------------------------------
        public string GetName (int arrayIndex)
            {
            // The index is a position in InfoArray, in the order GetContainingGroups returned the
            // groups; reading InfoArray here builds the list on the first call, and an index
            // outside 0..Count-1 makes the List indexer throw ArgumentOutOfRangeException.
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.Name;

            return null;
            }

        // ----------------------------------------------------------------------
        public string GetDescription (int arrayIndex)
            {
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.Description;

            return null;
            }

        // ----------------------------------------------------------------------
        public int GetForwardPropagation (int arrayIndex)
            {
            // Returns the NamedGroup.Propagation flag as its int value, or 0 when the entry is
            // null.
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.ForwardPropagation;

            return 0;
            }

        // ----------------------------------------------------------------------
        public void SetForwardPropagation (int arrayIndex, int value)
            {
            // Unlike the getters, the setters below change the native group itself, because
            // NamedGroupInfo's property setters call into NamedGroup, not just the cached field.
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                {
                info.ForwardPropagation = value;
                }
            }

        // ----------------------------------------------------------------------
        public int GetBackwardPropagation (int arrayIndex)
            {
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.BackwardPropagation;

            return 0;
            }

        // ----------------------------------------------------------------------
        public void SetBackwardPropagation (int arrayIndex, int value)
            {
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                {
                info.BackwardPropagation = value;
                }
            }

        // ----------------------------------------------------------------------
        public int GetGroupPropagation (int arrayIndex)
            {
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.GroupPropagation;

            return 0;
            }

        // ----------------------------------------------------------------------
        public void SetGroupPropagation (int arrayIndex, int value)
            {
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                {
                info.GroupPropagation = value;
                }
            }

        // ----------------------------------------------------------------------
        public bool GetGroupReadOnly (int arrayIndex)
            {
            // A group counts as read-only when its model cannot be edited from here; see
            // NamedGroupInfo.IsReadOnly for the rules, and a null entry reports false.
            NamedGroupInfo info = InfoArray[ arrayIndex ];

            if (null != info)
                return info.IsReadOnly;

            return false;
            }

        // ----------------------------------------------------------------------
        public List<NamedGroupInfo> InfoArray
            {
            get
                {
                // Lazy build: the first access fills the list, and each later access returns that
                // same list even if group membership has changed since.
                if (null == m_infoArray)
                    {
                    m_infoArray = new List<NamedGroupInfo>();

                    // Gets every named group that contains the member element; an element in no
                    // group yields an empty list.
                    ArrayList groups = NamedGroup.GetContainingGroups (m_mstnElement);

                    foreach (NamedGroup group in groups)
                        {
                        // NamedGroupInfo copies the name, description, element and model
                        // references and the three flags in its constructor, which is why the
                        // group can be disposed on the next line.
                        m_infoArray.Add (new NamedGroupInfo (group, m_mstnElement));
                        // The handle is released right away; later writes build a fresh one from
                        // the stored references through NamedGroupInfo.GetGroup.
                        group.Dispose();
                        }
                    }

                return m_infoArray;
                }
            }

        /// <summary>
        /// Snapshot of one named group as seen from one member element; reads come from copied
        /// fields, and writes go to the native group and update the copy.
        /// </summary>
        internal class NamedGroupInfo
            {
            private string m_name;
            private string m_description;
            private Element m_memberElement;
            /// <summary>
            /// Raw references are kept instead of a NamedGroup object, so no live group handle is
            /// held between calls.
            /// </summary>
            private IntPtr m_groupElementRef;
            private IntPtr m_groupModelRef;
            /// <summary>
            /// These three flags are the group's propagation settings for this particular member
            /// element, not for the group as a whole.
            /// </summary>
            private NamedGroup.Propagation m_forwardPropagation;
            private NamedGroup.Propagation m_backwardPropagation;
            private NamedGroup.Propagation m_groupPropagation;

            // ----------------------------------------------------------------------
            public NamedGroupInfo (NamedGroup group, Element element)
                {
                m_name = group.Name;
                m_description = group.Description;
                m_memberElement = element;

                m_groupElementRef = group.ElementRef;
                m_groupModelRef = group.DgnModelRef;
                // The flags are read for the given member element, and the out parameters fill the
                // three cached fields in one call.
                group.GetPropagationFlags (out m_forwardPropagation, out m_backwardPropagation, out m_groupPropagation, element);
                }

            // ----------------------------------------------------------------------
            public string Name
                {
                get { return m_name; }
                }

            // ----------------------------------------------------------------------
            public string Description
                {
                get { return m_description; }
                }

            // ----------------------------------------------------------------------
            private NamedGroup GetGroup()
                {
                // Builds a new handle on every call; each caller disposes it after its single
                // write.
                return new NamedGroup (m_groupElementRef, m_groupModelRef);
                }

            // ----------------------------------------------------------------------
            public int ForwardPropagation
                {
                get
                    {
                    // Returns the cached value read at construction time or set by the setter,
                    // without asking the native group again.
                    return (int) m_forwardPropagation;
                    }

                set
                    {
                    NamedGroup group = GetGroup();
                    if (group != null)
                        {
                        // The assignment inside the argument stores the new flag in the cached
                        // field and passes that same value to the native call, so the cache and
                        // the group get the same value; the int is cast to the enum without a
                        // range check.
                        group.SetForwardPropagation (m_memberElement, m_forwardPropagation = (NamedGroup.Propagation) value);
                        // The short-lived handle from GetGroup is disposed once the write is done.
                        group.Dispose();
                        }
                    }
                }

            // ----------------------------------------------------------------------
            public int BackwardPropagation
                {
                get
                    {
                    return (int) m_backwardPropagation;
                    }

                set
                    {
                    NamedGroup group = GetGroup();
                    if (group != null)
                        {
                        // Same write-through pattern as ForwardPropagation, for the backward flag
                        // of this member element.
                        group.SetBackwardPropagation (m_memberElement, m_backwardPropagation = (NamedGroup.Propagation) value);
                        group.Dispose();
                        }
                    }
                }

            // ----------------------------------------------------------------------
            public int GroupPropagation
                {
                get
                    {
                    return (int) m_groupPropagation;
                    }

                set
                    {
                    NamedGroup group = GetGroup();
                    if (group != null)
                        {
                        // Same write-through pattern again, for the group propagation flag.
                        group.SetGroupPropagation (m_memberElement, m_groupPropagation = (NamedGroup.Propagation) value);
                        group.Dispose();
                        }
                    }
                }

            // ----------------------------------------------------------------------
            public bool IsReadOnly
                {
                get
                    {
                    // Wraps the group's stored model reference to query its edit state; the check
                    // is made on each read, not cached.
                    ModelReference mRef = new ModelReference (m_groupModelRef);
                    // A model that is itself read-only makes the group read-only.
                    if (mRef.IsReadOnly)
                        {
                        return true;
                        }

                    // The group is editable only in the active model when that model is not a
                    // self-attachment to itself; a group found in any other model reports
                    // read-only.
                    if (!mRef.IsActive || mRef.IsSelfAttachmentToActive)
                        {
                        return true;
                        }

                    return false;
                    }
                }
            }
        }

    // ====================================================================================================
    // Provides property editing access to native element dynamic view settings.
    internal class DynamicViewSettingsProvider
        {
        /// <summary>
        /// The element whose dynamic view settings are edited; the settings are reached only when
        /// it implements IDynamicViewSettingsHost.
        /// </summary>
        private Element m_memberElement;

        // ----------------------------------------------------------------------
        public DynamicViewSettingsProvider (Element element)
            {
            m_memberElement = element;
            }

        // ----------------------------------------------------------------------
        public void WriteDynamicViewSettings (DynamicViewSettings dvs)
            {
            // The as-cast yields null for an element that is not a settings host, in which case
            // the write does nothing and raises no error.
            IDynamicViewSettingsHost dvsHost = m_memberElement as IDynamicViewSettingsHost;
            if (dvsHost != null)
                {
                dvsHost.SetDynamicViewSettings (dvs);
                }
            }

        // ----------------------------------------------------------------------
        public DynamicViewSettings GetDVSettings()
            {
            // Returns null for an element that is not a settings host.
            IDynamicViewSettingsHost dvsHost = m_memberElement as IDynamicViewSettingsHost;
            if (dvsHost != null)
                {
                return dvsHost.GetDynamicViewSettings();
                }

            return null;
            }

        public Element Element
            {
            get
                {
                return m_memberElement;
                }
            }

        public bool ForwardDisplay
            {
            get
                {
                // The property getters and setters below use the result of GetDVSettings directly,
                // so they rely on the element being a settings host; with a null result they throw
                // NullReferenceException.
                DynamicViewSettings dvs = GetDVSettings();
                return dvs.ForwardDisplay;
                }
            set
                {
                // Each setter reads the full settings, changes one field, then writes the full
                // object back, so the other fields keep their current values.
                DynamicViewSettings dvs = GetDVSettings();
                dvs.ForwardDisplay = value;
                // Without this write back, nothing in this method hands the changed settings to
                // the element.
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool ForwardLocate
            {
            get
                {
                DynamicViewSettings dvs = GetDVSettings();
                return dvs.ForwardLocate;
                }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.ForwardLocate = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool ForwardSnap
            {
            get
                {
                DynamicViewSettings dvs = GetDVSettings();
                return dvs.ForwardSnap;
                }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.ForwardSnap = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool BackwardDisplay
            {
            // Compact form of the same read; the setter follows the same fetch, change and
            // write-back order.
            get { return GetDVSettings().BackwardDisplay; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.BackwardDisplay = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool BackwardLocate
            {
            get { return GetDVSettings().BackwardLocate; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.BackwardLocate = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool BackwardSnap
            {
            get { return GetDVSettings().BackwardSnap; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.BackwardSnap = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool CutDisplay
            {
            get { return GetDVSettings().CutDisplay; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.CutDisplay = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool CutSnap
            {
            get { return GetDVSettings().CutSnap; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.CutSnap = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool CutLocate
            {
            get { return GetDVSettings().CutLocate; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.CutLocate = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool OutsideDisplay
            {
            get { return GetDVSettings().OutsideDisplay; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.OutsideDisplay = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool OutsideLocate
            {
            get { return GetDVSettings().OutsideLocate; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.OutsideLocate = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public bool OutsideSnap
            {
            get { return GetDVSettings().OutsideSnap; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.OutsideSnap = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        /// <summary>
        /// Display style names are passed through as strings with no check here.
        /// </summary>
        public string ForwardDisplayStyle
            {
            get { return GetDVSettings().ForwardDisplayStyle; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.ForwardDisplayStyle = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public string BackwardDisplayStyle
            {
            get { return GetDVSettings().BackwardDisplayStyle; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.BackwardDisplayStyle = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public string CutDisplayStyle
            {
            get { return GetDVSettings().CutDisplayStyle; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.CutDisplayStyle = value;
                WriteDynamicViewSettings (dvs);
                }
            }

        public string OutsideDisplayStyle
            {
            get { return GetDVSettings().OutsideDisplayStyle; }
            set
                {
                DynamicViewSettings dvs = GetDVSettings();
                dvs.OutsideDisplayStyle = value;
                WriteDynamicViewSettings (dvs);
                }
            }
        };

    // ====================================================================================================
    public class LightweightElementColorType : LightweightPrimitiveType
        {
        /// <summary>
        /// Supplies the current color for a given instance, property and array index; it is called
        /// on every read.
        /// </summary>
        private ValueDelegate m_valueDelegate;
        /// <summary>
        /// A null setter makes the property read-only: every Set method then throws ReadOnly.
        /// </summary>
        private SetDelegate m_setDelegate;

        /// <summary>
        /// Registers the type under the name "ElementColor" with the ECObjects lightweight layer.
        /// </summary>
        public LightweightElementColorType (ValueDelegate valueDelegate, SetDelegate setter)
            : base ("ElementColor")
            {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setter;
            }

        public override Type NativeCLRType
            {
            get { return typeof (Bentley.Internal.MicroStation.Elements.ElementColor); }
            }

        public override string GetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Bentley.Internal.MicroStation.Elements.ElementColor color;
            // The delegate fills the out parameter, and Format turns that color into its display
            // text.
            m_valueDelegate (out color, instanceData, propertyData, arrayIndex, propVal);
            return color.Format();
            }

        public override object GetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            Bentley.Internal.MicroStation.Elements.ElementColor color;
            // The color is returned as is, with no conversion.
            m_valueDelegate (out color, instanceData, propertyData, arrayIndex, propVal);
            return color;
            }

        public override void SetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
            {
            // String input is never converted: with no setter it throws ReadOnly, otherwise
            // CantConvert, so a color can only be stored through SetNativeValue.
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("string", "ElementColor");
                }
            }

        public override void SetIntValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            // Integer input is refused in the same two ways as string input.
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("int", "color");
                }
            }

        public override void SetDoubleValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            // Double input is refused in the same two ways as string input.
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("double", "color");
                }
            }

        public override void SetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
            {
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                // Let the validation work out actual type errors
                propVal.Validate (value);
                // Runs only after Validate accepted the value, and casts it to the color type the
                // setter delegate takes.
                Bentley.Internal.MicroStation.Elements.ElementColor color = (Bentley.Internal.MicroStation.Elements.ElementColor) value;
                // The delegate does the actual write for the given instance, property and array
                // index.
                m_setDelegate (instanceData, propertyData, arrayIndex, propVal, color);
                }
            }

        /// <summary>
        /// instanceData, propertyData, arrayIndex and propValue are passed through unchanged from
        /// the ECObjects call, so the delegate decides which element and field they refer to.
        /// </summary>
        public delegate void ValueDelegate (out Bentley.Internal.MicroStation.Elements.ElementColor color, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue);
        public delegate void SetDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, Bentley.Internal.MicroStation.Elements.ElementColor value);
        };

    // ====================================================================================================
    public class LightweightScaleType : LightweightPrimitiveType
        {
        /// <summary>
        /// Supplies the current scale as a plain object; nothing checks its type until
        /// GetStringValue.
        /// </summary>
        private ValueDelegate m_valueDelegate;
        /// <summary>
        /// As with the color type, a null setter makes the property read-only.
        /// </summary>
        private SetDelegate m_setDelegate;

        /// <summary>
        /// Registers the type under the name "Scale".
        /// </summary>
        public LightweightScaleType (ValueDelegate valueDelegate, SetDelegate setter)
            : base ("Scale")
            {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setter;
            }

        public override Type NativeCLRType
            {
            get { return typeof (Scale); }
            }

        public override string GetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            object value;
            m_valueDelegate (out value, instanceData, propertyData, arrayIndex, propVal);

            // Only a Scale value has text: its DisplayName is returned, and any other object,
            // including null, throws CantConvert.
            if (value is Scale)
                {
                return (value as Scale).DisplayName;
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("string", "Scale");
                }
            }

        public override object GetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
            {
            object value;
            m_valueDelegate (out value, instanceData, propertyData, arrayIndex, propVal);
            // Returns whatever the delegate produced, null or a non-Scale object included, without
            // a type check.
            return value;
            }

        public override void SetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
            {
            // Scales cannot be set from a string; the result is ReadOnly with no setter, otherwise
            // CantConvert.
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("string", "Scale");
                }
            }

        public override void SetIntValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
            {
            // Integer and double input are refused in the same two ways as string input.
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("int", "scale");
                }
            }

        public override void SetDoubleValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
            {
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                throw new ECObjects.ECObjectsException.CantConvert ("double", "scale");
                }
            }

        public override void SetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
            {
            if (null == m_setDelegate)
                {
                throw new ECObjects.ECObjectsException.ReadOnly (propVal);
                }
            else
                {
                // Let the validation work out actual type errors
                propVal.Validate (value);
                // Unlike the color type, the value is passed on uncast as an object, so the setter
                // delegate must handle its type itself.
                m_setDelegate (instanceData, propertyData, arrayIndex, propVal, value);
                }
            }

        /// <summary>
        /// The out parameter is an object, so the delegate may return a Scale or anything else;
        /// GetStringValue is where a non-Scale value fails.
        /// </summary>
        public delegate void ValueDelegate (out object value, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue);
        public delegate void SetDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value);
        }
    }
