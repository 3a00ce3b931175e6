using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Forms;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.XML;

using Bentley.Internal.MicroStation.Fields;
using Bentley.Internal.MicroStation.Elements;

using Bentley.Properties;
using PropertyManager = Bentley.Properties.PropertyManager;

namespace ObneVik
    {
    /*======================================================================+
    |   Class ECPropertyFieldHandler
    |   Abstract class for handling fields that are defined by a single
    |   ECProperty.
    |   Classes derived from this class should override the abstract
    |     method "GetTarget(ECField field, EvaluationReason reason)" which
    |     returns the object whose properties supply the field value.
    |     
    |     Also provide an EvaluatorID. This ID will be used as the
    |     evaluator in the new field. This id should not contain periods
    |     or spaces.
    +======================================================================*/
	public abstract partial class ECPropertyFieldHandler : IFieldHandler, IFieldEditor, IFieldEvaluator, IDWGFieldConverter
		{
		#region Values
        /// <summary>
        /// Set only by CacheTarget, which PreEdit calls, and cleared in PostEdit. While it is set,
        /// GetTargetInternal returns it instead of calling GetTarget, and ReleaseTargetInternal
        /// leaves it alone, so the target survives until PostEdit releases it.
        /// </summary>
        private Object              m_target;
        private ECPropertyFieldControl m_activeControl;
        /// <summary>
        /// Per-field state kept in ECField.HandlerInfo: the property, the loaded format instance
        /// and the formatter name. Once the formatter name is set, it is never recomputed.
        /// </summary>
        private class HandlerInfo : Object
            {
            internal IECProperty       m_property;
            internal IECInstance         m_formatInstance;
            internal string                 m_formattingTypeName;
            internal bool                   m_isElliptical;
            };

        /// <summary>
        /// Shared active editor formats, one per format IECClass, filled by GetFormatDescription
        /// and MakeExternalStyleActive.
        /// </summary>
        private static System.Collections.Hashtable s_propertyFormats;
		#endregion Values
		#region Abstract Methods

        public abstract string EditorDisplayString
            {
            get;
            }

        public abstract string Description
            {
            get;
            }

        public abstract string EvaluatorID
            {
            get;
            }

        /// <summary>
        /// Return the object whose properties supply the value of the field.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public abstract object GetTarget(ECField field, EvaluationReason reason);

        /*------------------------------------------------------------------------------**//**
        * @description Create the user interface necessary to edit fields of this type.
        * @param deactivated The editor that is being deactivated.
        * @param container The window containing this control.
        * @param field The field being edited.
        * @return a new ECPropertyFieldControl, which becomes the active control.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual System.Windows.Forms.Control CreateEditorControl(IFieldEditor deactivated, System.Windows.Forms.Form container, ECField field)
            {
            ECPropertyFieldControl     result = new ECPropertyFieldControl();
            // DisplayField dereferences m_activeControl without a check, so it needs this to have
            // run first. A new control replaces any earlier one.
            m_activeControl = result;
            return result;
            }

        /// <summary>
        /// Display the field from the controlling field, deactivated.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public virtual int Activating(ECField field)
            {
            return DisplayField(field);
            }

        public virtual void Deactivating(IFieldEditor activating)
            {
            }

        /*------------------------------------------------------------------------------**//**
        * @description Fill the active editor control with the properties of the field's
        *   target and select the property of the field.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual int DisplayField(ECField field)
            {
            string className;
            ECInstanceList instances;
            string accessString = field.GetData("Access") as string;
            className = field.GetData("Class") as string;
            instances = GetInstanceListOfPossibleProperties(field);
            if (null == instances)
                return (int)BentleyStatus.ERROR;

            // The list must be filled before selecting by class and access string. The selection
            // handler is attached afterwards and then invoked once directly for the initial
            // selection.
            m_activeControl.SetPropertiesFromInstanceList (field, instances);
            m_activeControl.SelectPropertyByClassAndAccessString (className, accessString);
            m_activeControl.m_propertySelectPane.PropertySelectedChanged += m_activeControl.m_selectedChangedHandler;
            m_activeControl.PropertySelectedChanged (this, null);

            return (int)BentleyStatus.SUCCESS;
            }

        public virtual void OnClosingEditor ()
            {
            ECPropertyFieldControl control = m_activeControl;
            if (null != control)
                control.OnClosingEditor ();
            }

        public virtual ECField GetCurrentEditorField ()
            {
            ECPropertyFieldControl control = m_activeControl;
            if (null == control)
                return null;

            return control.GetCurrentFieldDefinition ();
            }

        /// <summary>
        /// Cache the target of the field and make its format the active editor format
        /// before the field is edited.
        /// </summary>
        /// <param name="ecField"></param>
        /// <returns></returns>
        public virtual int PreEdit (ECField ecField)
            {
            if (null == ecField)
                return (int)BentleyStatus.SUCCESS;

            // CacheTarget stores the target in m_target, so every lookup until PostEdit reuses it.
            if (null == CacheTarget (ecField, EvaluationReason.Unconditional))
                return (int)BentleyStatus.ERROR;

            // useActive is false, so this only loads the field's format without touching the
            // shared table; the next line copies it in.
            GetFormatDescription (ecField, null, null, null, false);
            IECInstance instance = GetHandlerInfo (ecField).m_formatInstance;
            if (null == instance)
                return (int)BentleyStatus.SUCCESS;

            MakeExternalStyleActive (ecField, instance);
            return (int)BentleyStatus.SUCCESS;
            }

        /// <summary>
        /// Release the cached target and, if requested, convert the edited format back.
        /// </summary>
        /// <param name="ecField"></param>
        /// <param name="processFormat"></param>
        public virtual void PostEdit (ECField ecField, [MarshalAs (UnmanagedType.U1)] bool processFormat)
            {
            // Only a target cached by PreEdit is released. Without a preceding PreEdit this step
            // does nothing.
            if (null != m_target)
                {
                ReleaseCachedTarget (ecField);
                m_target = null;
                }

            if (processFormat)
                {
                HandlerInfo handlerInfo = GetHandlerInfo (ecField);
                if (null != handlerInfo.m_formatInstance)
                    {
                    IECPropertyValueFormatter pvf = GetPropertyValueFormatter (ecField);
                    // Turns the editor form of the format back into the stored form, replacing the
                    // field's format instance.
                    handlerInfo.m_formatInstance = pvf.ConvertFromEditorFormatInstance (handlerInfo.m_formatInstance);
                    }
                }
            }

        internal ECInstanceList GetInstanceListOfPossibleProperties (ECField field)
            {
            ECInstanceList  instances = null;
            object          target = GetTargetInternal (field, EvaluationReason.Unconditional);

            if (null != target)
                {
                instances = GetInstanceList (target);
                // The instance list is returned after the target has been released, unless the
                // target is the cached one.
                ReleaseTargetInternal (field, target);
                }

            return instances;
            }

        /// <summary>
        /// Display a formatted string for the specified field. By default, this base class calls
        /// GetTarget to get the element, calls GetPropertyValue to get the property value, then calls
        /// GetPropertyValueFormatter to get formatting description, calls GetFormattedString to format it
        /// and returns the result.
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="ecField"></param>
        /// <returns></returns>
        public virtual string GetValueDisplayString(ECField ecField, EvaluationReason reason)
            {
            string                      result = "";
            object                      target = null;
            IECPropertyValue            pv;
            IECPropertyValueFormatter   pvf;
            IECInstance                 instance;

            // Disallowed evaluations and empty results both display "####". A missing target or
            // property value returns null instead.
            if (!IsEvaluationAllowed(ecField, reason))
                {
                ReleaseTargetInternal (ecField, target);
                return "####";
                }

            target = GetTargetInternal(ecField, reason);

            if (null == target)
                return null;

            pv = GetPropertyValue(ecField, target);

            if (null == pv)
                {
                ReleaseTargetInternal (ecField, target);
                return null;
                }

            pvf = GetPropertyValueFormatter(ecField);
            instance = GetHandlerInfo(ecField).m_formatInstance;
            if (null == instance && null != pvf)
                {
                // The instance built here is not stored in HandlerInfo, so it is rebuilt on every
                // call that lacks a format instance.
                int mode = 0;
                if (null != ecField.GetData("AC_Format") as string || 1 == Mdl.mdlSystem_getWorkmode())
                    mode = 1;

                instance = pvf.GetFormatControl(mode, false);
                }

            if (null == pvf)
                {
                // With no formatter, the default display string is used, falling back to the raw
                // string value.
                result = ECMultiInstancePropertyAdapter.GetDefaultDisplayString(pv);
                if (null == result)
                    result = pv.StringValue;
                }
            else
                {
                result = pvf.GetFormattedString(pv, instance);
                }
            ReleaseTargetInternal (ecField, target);
            if (0 == result.Length)
                return "####";

            return result;
            }

        /// <summary>
        /// Evaluate a field.
        /// </summary>
        public virtual void Evaluate(ECField ecField, EvaluationReason reason)
            {
            object              target;

            target = GetTargetInternal(ecField, reason);

            if (null == target)
                return;

            GetPropertyValue(ecField, target);

            ReleaseTargetInternal(ecField, target);
            }

        #endregion Abstract Methods

        #region Public Methods

        public          ECPropertyFieldHandler       ()
        {
        }

        /// <summary>
        /// Override this function if your handler wants DWG conversion support. Return false if you
        /// do not provide DWG conversion support (the default). This method will be called before
        /// ConvertToDWG and ConvertFromDWG.
        /// </summary>
        /// <param name="evaluatorID"></param>
        /// <returns></returns>
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual bool SupportsACEvaluatorType(string evaluatorID)
            {
            return false;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Override this function if your handler wants DWG conversion support.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual string GetACEvaluatorName(ECField field)
            {
            return String.Empty;
            }

        public virtual bool     ElementSourceRequired
            {
            [return: MarshalAs (UnmanagedType.U1)]
            get { return false; }
            }

        [return: MarshalAs (UnmanagedType.U1)]
        public virtual unsafe bool get_ElementSourceIsValid (DisplayPath* displayPath)
            {
            return false;
            }

        public virtual bool     IsPlaceHolderType
            {
            [return: MarshalAs (UnmanagedType.U1)]
            get { return false; }
            }

        public virtual long get_CurrentTargetFileSaveTime (ECField field)
            {
            return 0L;
            }

        /// <summary>
        /// Modify the accessString passed in to DWGField. Return output string if you modify it. Return
        /// value passed on input if you do not want to modify it. Return null to prevent the create process
        /// from continuing.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="accessString"></param>
        /// <returns></returns>
        public virtual string ProcessDWGToDGNAccessString(object target, string accessString)
            {
            return accessString;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Set up an ECField from AC data.
        * The field is pointed at the property of its target whose DWG variable name matches
        * the accessString. The Enabler, Class and Access data and the evaluator of the field
        * are set from that property, and the AC format, if any, is translated into the
        * internal format of the field.
        *
        * If you override this function consider calling this base class implementation first.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual int ConvertFromDWG(ECField field, string type, string accessString)
            {
            if (!SupportsACEvaluatorType(type))
                return (int)BentleyStatus.ERROR;

            int result;
            ArrayList instanceList = new ArrayList();
            ECPropertyFieldListEntry fieldListEntry;
            object target = GetTargetInternal (field, EvaluationReason.Unconditional);

            if (null == target)
                return (int)BentleyStatus.ERROR;

            FieldEvaluator.GetPropertyList(instanceList, target);

            // Everything up to and including the first dot is dropped, e.g. "Object.Area" becomes
            // "Area". A dot at position 0 is kept, because dotPos must be above 0.
            int dotPos = accessString.IndexOf('.');
            if (dotPos > 0)
                accessString = accessString.Substring (dotPos + 1);

            // Overrides may rewrite the name or return null to abort. The target is released on
            // either path.
            accessString = ProcessDWGToDGNAccessString (target, accessString);
            if (null == accessString)
                {
                ReleaseTargetInternal (field, target);
                return (int)BentleyStatus.ERROR;
                }

            // Find the matching property...
            for (result = 0; result < instanceList.Count; ++result)
                {
                fieldListEntry = (ECPropertyFieldListEntry) instanceList [result];
                if (0 == accessString.CompareTo (fieldListEntry.DWGVariableName))
                    {
                    field.SetData ("Enabler", fieldListEntry.Enabler);
                    field.SetData ("Class", fieldListEntry.ClassName);
                    field.SetData ("Access", fieldListEntry.AccessString);

                    // Setting the evaluator to this handler's id makes HandlesField accept the
                    // field.
                    field.EvaluatorID = this.EvaluatorID;

                    HandlerInfo handlerInfo = GetHandlerInfo (field);
                    // The property must be cached before GetPropertyValueFormatter, which picks
                    // the formatter by this property's type.
                    handlerInfo.m_property = fieldListEntry.Property;

                    IECPropertyValueFormatter pvf = GetPropertyValueFormatter (field);
                    string str = field.GetData ("AC_Format") as string;
                    if (null == pvf)
                        {
                        // With no formatter but an AC format present, the match is reported as an
                        // error. Enabler, Class, Access and the evaluator have already been
                        // written to the field by then.
                        if (null != str)
                            result = instanceList.Count;
                        }
                    else
                        {
                        // Mode 1 format control, into which the AC string is translated. str may
                        // be null when the field has no AC format.
                        IECInstance formatInstance = pvf.GetFormatControl (1, false);

                        handlerInfo.m_formatInstance = formatInstance;
                        ECDwgFormatHandler.TranslateToInternal (formatInstance, str);
                        }
                    break;
                    }
                }

            ReleaseTargetInternal (field, target);

            return (result < instanceList.Count) ? (int)BentleyStatus.SUCCESS : (int)BentleyStatus.ERROR;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Build the AutoCAD equivalent field for this DGN field.
        * @@param field [IN,OUT]
        *   This is the DGN version of the field. The routine will add key/value pairs to this
        *   field that combine with the inherent DGN data to help the AC system find and use
        *   the value.
        * @@see ConvertFromDWG
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual int ConvertToDWG(ECField field)
            {
            IECProperty    property = GetFieldProperty (field);
            if (null == property)
                return (int)BentleyStatus.ERROR;

            string variableName = GetDWGVariableName (property);
            if (null != variableName)
                {
                // Starts at 15, and only GetDWGFormatString can raise it. When the field already
                // carries AC_Format the version stays 15 and no suffix is added. Example:
                // evaluator "X" with version 16 becomes "X.16.2".
                int         version = 15;
                string      formatString;
                string      evaluatorName;

                // Perimeter relies on a flag that only GetDWGVariableName is in a position to set.
                // So we don't want to get the variable name before this. But if they want
                // Perimeter we have to change the variable name.
                if (variableName.Equals ("Perimeter"))
                    {
                    if (GetHandlerInfo (field).m_isElliptical)
                        variableName = "Circumference";
                    else
                        variableName = "Length";
                    }

                // Read after the Perimeter mapping, so an override sees the field's handler info
                // in the same state.
                evaluatorName = GetACEvaluatorName (field);
                formatString = field.GetData ("AC_Format") as string;

                if (null == formatString)
                    {
                    formatString = GetDWGFormatString (ref version, field);

                    // A null or empty format string is not stored, which leaves the field on the
                    // default conversion.
                    if (!String.IsNullOrEmpty(formatString))
                        {
                        field.SetData ("AC_Format", formatString);
                        }
                    }

                if (16 == version)
                    evaluatorName += ".16.2";

                field.SetData ("AC_Evaluator", evaluatorName);
                field.SetData ("AC_Access", variableName);
                return (int)BentleyStatus.SUCCESS;
                }

            return (int)BentleyStatus.ERROR;
            }

        /// <summary>
        /// This method must be implemented by handlers that return non-empty
        /// strings from ConvertToDWG(). Return null if the ECInstance on input
        /// has no values and no conversion needs to be done. Return "" if the
        /// handler is otherwise good for DWG conversion but not formatted, so
        /// the default conversion should be used. Otherwise return the correct
        /// DWG format string.
        /// </summary>
        /// <param name="requiredVersion">DWG version the format string requires</param>
        /// <param name="field">field whose format is converted</param>
        /// <returns>AC format string or null or ""</returns>
        public virtual string GetDWGFormatString(ref int requiredVersion, ECField field)
            {
            IECPropertyValueFormatter pvf = GetPropertyValueFormatter (field);
            if (null == pvf)
                return null;

            IECProperty    property;
            int maximum = MaximumAllowedDwgFormat();

            // Reset to 15 only when a formatter exists. The formatter may raise it, bounded by
            // MaximumAllowedDwgFormat. With no formatter the caller's value is returned unchanged.
            requiredVersion = 15;

            HandlerInfo handlerInfo = GetHandlerInfo (field);
            if (null != handlerInfo && null != handlerInfo.m_formatInstance)
                {
                property = GetFieldProperty (field);
                return pvf.GetDWGFormatString (out requiredVersion, maximum, property, handlerInfo.m_formatInstance);
                }

            return null;
            }

        public static string GetDWGVariableName (IECProperty fieldProperty)
            {
            if (null == fieldProperty)
                return null;

            return ECPropertyPane.GetDWGPropertyName (fieldProperty);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Get the DWG AccessString for this field, typically from
        *   the Property attribute on the IECProperty.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public string GetDWGVariableName (ECField field)
            {
            return GetDWGVariableName (GetFieldProperty (field));
            }

        /*------------------------------------------------------------------------------**//**
        * @description Get the IECProperty for the given property. Normally this method would
        *   ask the target element for the property value and then ask the value for its property.
        *   However, if the property instance has a cached of the the property we just return it.
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal IECProperty GetFieldProperty(ECField field)
            {
            HandlerInfo     handlerInfo = GetHandlerInfo (field);

            // Only a found property is cached. A failed lookup leaves null, so the next call
            // fetches the target again.
            if (null == handlerInfo.m_property)
                {
                object              target = GetTargetInternal (field, EvaluationReason.None);
                if (null != target)
                    {
                    IECPropertyValue    pv = GetPropertyValue (field, target);
                    if (null != pv)
                        {
                        handlerInfo.m_property = pv.Property;
                        }
                    }

                // ReleaseTargetInternal ignores a null target, so this call is fine even when
                // GetTargetInternal found nothing.
                ReleaseTargetInternal (field, target);
                }

            return handlerInfo.m_property;
            }

        /// <summary>
        /// Get the IECPropertyValue for a field.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public IECPropertyValue GetFieldPropertyValue (ECField field)
            {
            IECPropertyValue    pv = null;
            object              target = GetTargetInternal (field, EvaluationReason.None);

            if (null != target)
                {
                pv = GetPropertyValue (field, target);
                }

            ReleaseTargetInternal (field, target);
            return pv;
            }

        [return: MarshalAs (UnmanagedType.U1)]
        public virtual bool SupportsCheckForTargetFileSaveTime ()
            {
            return false;
            }

        /// <summary>
        /// Override this function if your handler wants to guarantee itself update access string or something.
        /// Return false if you do not want to update it. Return true to update the accessString and targetID
        /// by calling ECFieldManager.UpdateField before performing the operation (the default).
        /// </summary>
        /// <param name="ecfield"></param>
        /// <returns></returns>
        [return: MarshalAs (UnmanagedType.U1)]
        public virtual bool     NeedsUpdate (ECField ecfield)
            {
            return true;
            }

        [return: MarshalAs (UnmanagedType.U1)]
        public virtual bool HandlesField(ECField xAttr)
            {
            // A field without an evaluator id is never handled. Otherwise the ids must compare
            // equal, case-sensitively.
            return (null == xAttr || null == xAttr.EvaluatorID) ? false : (0 == string.Compare(xAttr.EvaluatorID, this.EvaluatorID) && true);
            }

		#endregion Public Methods

		#region Private Methods
        public IFieldHandler FieldHandler
            {
            get { return this; }
            }

        /// <summary>
        /// Override this function if your handler only provides evaluation or only provides editing ability.
        /// By default, it returns this.
        /// </summary>
        public virtual IFieldEditor FieldEditor
            {
            get { return this; }
            }

        /// <summary>
        /// Override this function if your handler only provides evaluation or only provides editing ability.
        /// By default, it returns this.
        /// </summary>
        public virtual IFieldEvaluator FieldEvaluator
            {
            get { return this; }
            }

        /*------------------------------------------------------------------------------**//**
        * @description Cache the target of this field so that we can get the property(ies) even if we
        *   are told to purge the cache of element properties.
        +---------------+---------------+---------------+---------------+---------------+------*/
        object CacheTarget(ECField field, EvaluationReason reason)
            {
            object              target = GetTarget(field, reason);
        
            m_target = target;
            return  target;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Release the cached target, if there is one.
        +---------------+---------------+---------------+---------------+---------------+------*/
        void ReleaseCachedTarget(ECField field)
            {
            object          target = m_target;

            if (null != target)
                {
                ReleaseTarget(field, target);
                m_target = null;
                }
            }

        object GetTargetInternal(ECField field, EvaluationReason reason)
            {
            object          target = m_target;
        
            // Returns the target cached by PreEdit, if any, so every lookup during an edit sees
            // the same object.
            if (null != target)
                return  target;

            return GetTarget(field, reason);
            }

        void ReleaseTargetInternal(ECField field, object target)
            {
            // The cached target is never released here; ReleaseCachedTarget owns it. Null targets
            // are ignored.
            if (null != target && target != m_target)
                ReleaseTarget (field, target);
            }

        /// <summary>
        /// Override this function if your handler needs to set up time-sensitive information before
        /// the target is released, for example, dialog-specific data.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="target"></param>
        public virtual void ReleaseTarget (ECField field, object target)
            {
            }

        [return:MarshalAs(UnmanagedType.U1)]
        private bool IsEvaluationAllowed(ECField field, EvaluationReason reason)
            {
            // Only full metadata evaluation is restricted. For the DGN and DWG file property
            // classes, SaveDate and RevisionNumber then display "####".
            if (EvaluationReason.FullMetadataEvaluation != reason)
                return true;

            string      className = field.GetData ("Class") as string;

            if (!className.Equals("DgnFileProperties") && !className.Equals("DwgFileProperties"))
                return true;

            string accessString = field.GetData ("Access") as string;

            if (accessString.Equals("SaveDate") || accessString.Equals("RevisionNumber"))
                return false;

            return true;
            }

        #endregion Private Methods

    #region Persistence
        /// <summary>
        /// Set up the handler information of a newly created field.
        /// </summary>
        /// <param name="ecField"></param>
        public void InitializeField (ECField ecField)
            {
            GetHandlerInfo (ecField);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Called for file formats that store ECInstances (i.e.
        *   DGN and DWG) to init a newly created field from the persistent
        *   information that was previously saved.
        *
        * @@param ecField The field to init.
        * @@param persistent either binary data or a string.
        * @@param persistenceKey
        *   If null, implementor uses GetFormatterName(ecField) to load.
        *   If NOT null, there should be a FormatReader defined for this type
        *   that can used with persistent to get the format instance.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual void InitializeField (ECField ecField, string data, string persistenceKey)
            {
            HandlerInfo     handlerInfo = GetHandlerInfo (ecField);
            // The persistence key is stored as the formatter name before loading, so
            // GetFormatterName returns it instead of deriving one from the property. A null key
            // leaves derivation on.
            handlerInfo.m_formattingTypeName = persistenceKey;
            GetFormatDescription (ecField, null, data, persistenceKey, false);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Called for file formats that store ECInstances (i.e.
        *   DGN and DWG) to init a newly created field from the persistent
        *   information that was previously saved.
        *
        * @@param ecField The field to init.
        * @@param persistent either binary data or a string.
        * @@param persistenceKey
        *   If null, implementor uses GetFormatterName(ecField) to load the format.
        *   If NOT null, there should be a FormatReader defined for this type
        *   that can used with persistent to get the format instance.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual void InitializeField (ECField ecField, byte[] data, string persistenceKey)
            {
            HandlerInfo     handlerInfo = GetHandlerInfo (ecField);
            handlerInfo.m_formattingTypeName = persistenceKey;
            GetFormatDescription (ecField, data, null, persistenceKey, false);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Used by file formats (i.e. DGN on export or DWG) that do not want ECInstances
        * but want a string they can write as containing the format and a key that they can
        * use to find the correct formatter during import.
        *
        * @@param ecField
        * @@param forBinary
        *   true If caller will write field as binary.
        *   false If field will be written as a text string.
        * @@return persistence key that be used later to retrieve the format
        *   if there is data to be retrieved. Return NULL if there is no instance
        * @@see getPersistentString
        * @@see getPersistentBinary
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual string GetPersistenceKey (ECField field, [MarshalAs (UnmanagedType.U1)] bool forBinary)
            {
            HandlerInfo                 handlerInfo = GetHandlerInfo (field);

            if (null == handlerInfo.m_formatInstance)
                return null;

            return GetFormatterName(field);
            }


        /*------------------------------------------------------------------------------**//**
         * @description Used by file formats (i.e. DGN on export or DWG) that do not want ECInstances
         *   but want a string they can write as containing the format and a key that they can
         *   use to find the correct formatter during import.
         *   The format instance is written unformatted as XML.
         *
         * @@param ecField
         * @@return A string containing persistence data.
         * @@see ECField::GetPersistenceKey
         * @@see IFieldHandler::InitializeField
         +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual string GetPersistentString(ECField field)
            {
            HandlerInfo     handlerInfo = GetHandlerInfo (field);
            IECInstance     instance = handlerInfo.m_formatInstance;

            if (null == instance)
                return null;

            ECInstanceXmlStringWriter   writer;

            if (null == GetPropertyValueFormatter (field))
                return null;

            writer = new ECInstanceXmlStringWriter ();
            // Unformatted output writes the XML without indentation, as a single string.
            writer.Unformatted = true;

            return writer.Serialize (instance);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Used by file formats (i.e. DGN on export or DWG) that do not want ECInstances
        *   but want a string they can write as containing the format. This method
        *   should return a buffer that might be interpreted by the reverse of this 
        *   function, but there is no guarantee that it can be reloaded in either
        *   the same or subsequent versions of the program. The string is guaranteed to be
        *   usable in the same subsequent session.
        * @see fieldGetPersistenceKey
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual byte    [] GetPersistentBinary(ECField field)
            {
            HandlerInfo     handlerInfo = GetHandlerInfo (field);
            IECInstance     instance = handlerInfo.m_formatInstance;

            if (null == instance)
                return null;

            // An instance holding no values persists as null, so nothing is written for it.
            if (!instance.ContainsValues)
                return null;

            IECPropertyValueFormatter   formatter = GetPropertyValueFormatter (field);
            if (null == formatter)
                return null;

            return formatter.CreatePersistentFromFormatInstance (instance);
            }
        #endregion Persistence

    #region Field Creation and Formatting
        /*------------------------------------------------------------------------------**//**
         * @description Make the given format instance, converted to the current work mode and
         * to the editor format, the active format for its format class.
         +---------------+---------------+---------------+---------------+---------------+------*/
        internal void MakeExternalStyleActive (ECField ecField, IECInstance instance)
            {
            IECInstance                 activeInstance;
            IECPropertyValueFormatter   pvf = GetPropertyValueFormatter (ecField);

            activeInstance = pvf.ConvertFormatControlToMode (Mdl.mdlSystem_getWorkmode (), instance);
            activeInstance = pvf.ConvertToEditorFormatInstance (activeInstance);
            // The converters may hand back the very object they were given. Cloning then keeps the
            // shared table from holding the field's own format instance, so changes to the active
            // format do not write through into the field.
            if (Object.ReferenceEquals (activeInstance, instance))
                activeInstance = ((ICloneable)activeInstance).Clone () as IECInstance;

            IECClass    cls = activeInstance.ClassDefinition;
            // Replaces any earlier active format for the same class.
            GetFormats ()[cls] = activeInstance;
            }

        /*------------------------------------------------------------------------------**//**
         * @description Create a field for the given property value. The new field copies the
         * data and the dependent elements of the source field.
         +---------------+---------------+---------------+---------------+---------------+------*/
        internal static unsafe ECField   CreateECFieldFromPropertyValue (IECPropertyValue pv, ECField sourceField)
            {
            ECField         field = new ECField (sourceField.EvaluatorID, sourceField.ModelRef);
            ECFieldElement  dependentElement;
            int             i;

            // The source's evaluator copies its data first. Enabler, Class and Access are then
            // overwritten with the new property's.
            IFieldEvaluator   evaluator = ECFieldManager.Instance.GetFieldEvaluator (sourceField);
            if (evaluator != null)
                evaluator.CopyDataDictionaryFromTemplate(field, sourceField);


            field.SetData("Enabler", pv.Instance.Enabler.Name);
            field.SetData("Class", pv.Instance.ClassDefinition.Name);
            field.SetData("Access", pv.AccessString);

            i = 0;
            // Dependent elements are copied in index order up to the first null index. Anything
            // after a gap is not copied.
            dependentElement = sourceField.GetDependentElement ((uint)i);

            if (null != dependentElement)
                {
                do
                    {
                    field.AddDependentElement (dependentElement);
                    ++i;
                    dependentElement = sourceField.GetDependentElement ((uint)i);
                    } while (null != dependentElement);
                
                }

            HandlerInfo     handlerInfo = GetHandlerInfo (field);
            // The property is cached so the formatter can be resolved without fetching the target.
            handlerInfo.m_property = pv.Property;

            return field;
            }

        /// <summary>
        /// Override this method to copy field attributes of interest from the templateField to the destField.
        /// This method will be called whenever an existing filed of this type is copied.
        /// </summary>
        /// <param name="destField"></param>
        /// <param name="templateField"></param>
        public virtual void CopyDataDictionaryFromTemplate (ECField destField, ECField templateField)
            {
            }

        /*------------------------------------------------------------------------------**//**
        * @description Create an ECField from ec data
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal unsafe ECField   CreateECField (ECPropertyFieldListEntry entry, ECField sourceField)
            {
            // Unlike CreateECFieldFromPropertyValue, this neither copies the data dictionary nor
            // caches the property.
            ECField                 field = new ECField (this.EvaluatorID, sourceField.ModelRef);
            ECFieldElement      dependentElement;
            int                 i;

            field.SetData("Enabler", entry.Enabler);
            field.SetData("Class", entry.ClassName);
            field.SetData("Access", entry.AccessString);

            i = 0;
            dependentElement = sourceField.GetDependentElement ((uint)i);

            if (null != dependentElement)
                {
                do
                    {
                    field.AddDependentElement (dependentElement);
                    ++i;
                    dependentElement = sourceField.GetDependentElement ((uint)i);
                    } while (null != dependentElement);
                
                }

            return field;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Returns the derivative formatter or NULL
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal static IECPropertyValueFormatter     GetPropertyValueFormatter (ECField ecField)
            {
            IECPropertyValueFormatter     result;
            string                  formatterName;

            IECProperty property = GetHandlerInfo(ecField).m_property;
            formatterName = GetFormatterName (ecField);

            result = null;
            // A formatter found by name wins. The property-based lookup is only a fallback.
            if (null != formatterName)
                result = ECPropertyPane.GetPropertyValueFormatter(formatterName);

            if (null != property && null == result)
                result = ECPropertyPane.GetPropertyValueFormatter(property);

            return result;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Return the instance that the editor should edit. This function is only
        *   called by the ECField manager in a single thread.
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal static IECInstance   GetEditorActiveFormatDescription (ECField sourceField)
            {
            return GetFormatDescription(sourceField, null, null, null, true);    
            }

        /*------------------------------------------------------------------------------**//**
        * @description Load the format description of the field and return it.
        * @@param useActive
        *   If true, the editor format instance that is active for the format class is used,
        *   creating it from the field's format if there is none yet.
        +---------------+---------------+---------------+---------------+---------------+------*/
        static IECInstance  GetFormatDescription(ECField sourceField, byte[] persistentBinary, string persistentString, string persistenceKey, [MarshalAs (UnmanagedType.U1)] bool useActive)
            {
            IECInstance     formatInstance;
            HandlerInfo     handlerInfo = GetHandlerInfo (sourceField);

            GetFormatDescriptionImpl(sourceField, persistentBinary, persistentString, persistenceKey);

            formatInstance = handlerInfo.m_formatInstance;

            if (null == formatInstance)
                return null;


            // The first field of a format class seeds the shared table with its converted
            // instance. Every later field of that class is pointed at the same table object,
            // replacing whatever format it had loaded.
            if (useActive)
                {
                IECClass     cls;
                IECPropertyValueFormatter   pvf = GetPropertyValueFormatter (sourceField);

                cls = formatInstance.ClassDefinition;
                Hashtable propertyFormats = GetFormats ();
                if (!propertyFormats.ContainsKey(cls))
                    {
                    formatInstance = pvf.ConvertToEditorFormatInstance(formatInstance);
                    handlerInfo.m_formatInstance = formatInstance;
                    propertyFormats[cls] = formatInstance;
                    }
                else 
                    {
                    handlerInfo.m_formatInstance = propertyFormats[cls] as IECInstance;
                    }
                }
                
            return handlerInfo.m_formatInstance;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Load the format instance of the field, if it has none yet.
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal static void GetFormatDescriptionImpl(ECField sourceField, byte[] persistentBinary, string persistentString, string persistenceKey)
            {
            HandlerInfo                handlerInfo = GetHandlerInfo (sourceField);
            // The format is loaded only once per field. Persistent data passed in after an
            // instance exists is ignored.
            if (handlerInfo.m_formatInstance != null)
                return;

            PropertyManager             manager = PropertyManager.Instance;
            string                      formattingTypeName = persistenceKey;
            IECPropertyValueFormatter   formatter;
            
            // With no key, the name is derived from the field's property.
            if (null == persistenceKey)
                formattingTypeName = GetFormatterName(sourceField);

            formatter = ECPropertyPane.GetPropertyValueFormatter(formattingTypeName);
            if (null == formatter && null == persistentString)
                {
                return;
                }
            else if (null != persistentBinary)
                {
                handlerInfo.m_formatInstance = formatter.CreateFormatInstanceFromPersistent(persistentBinary);
                }
            else
                {
                if (null != persistentString)
                    {
                    ECInstanceXmlReader     reader;

                    reader = new ECInstanceXmlReader();
                    handlerInfo.m_formatInstance = reader.Deserialize(persistentString);
                    }
                else
                    {
                    string          dwgString;
                    int             mode;
        
                    dwgString = sourceField.GetData("AC_Format") as string;
                    // Mode 1 is used when the field carries an AC format or the work mode is 1,
                    // otherwise mode 0. GetValueDisplayString applies the same rule.
                    mode = (null == dwgString && (1 != (Mdl.mdlSystem_getWorkmode()))) ? 0 : 1;
                    handlerInfo.m_formatInstance = formatter.GetFormatControl(mode, false);

                    // The default control is created first and the AC format string is then
                    // translated onto it. Format properties the string does not mention keep their
                    // defaults.
                    if (null != dwgString)
                        ECDwgFormatHandler.TranslateToInternal (handlerInfo.m_formatInstance, dwgString);
                    }
                }
            }

        /*------------------------------------------------------------------------------**//**
        * @description Return the integer value of the named property if it is there and not
        * null. Otherwise the defaultValue is returned.
        +---------------+---------------+---------------+---------------+---------------+------*/
        int     GetOptionalIntPropertyValue (IECInstance instance, string name, int defaultValue)
            {
            IECPropertyValue    pv = instance.GetPropertyValue(name);

            if (null != pv && !pv.IsNull)
                return pv.IntValue;

            return defaultValue;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Return the string name of the format we should load from, or NULL
        * if we cannot discern one. We return the cached format name, if there is one.
        +---------------+---------------+---------------+---------------+---------------+------*/
        internal static string  GetFormatterName (ECField sourceField)
            {
            HandlerInfo                handlerInfo = GetHandlerInfo (sourceField);

            // Precedence: the cached name, then the property's extended type name, then "String"
            // for standard-values converters, then the ECType name. Only non-null results are
            // cached.
            if (null != handlerInfo.m_formattingTypeName)
                return handlerInfo.m_formattingTypeName;

            IECProperty    property = handlerInfo.m_property;

            if (null == property)
                return null;

            string  ident;

            ident = ECPropertyPane.GetExtendedTypeName(property);

            if (null != ident)
                {
                handlerInfo.m_formattingTypeName = ident;
                return ident;
                }

            System.Type     typeConverter = ECPropertyPane.GetTypeConverter(property);
            if (typeConverter != null)
                {
                if (typeConverter.Name.Equals("ECStandardValuesTypeConverter"))
                    {
                    ident = "String";
                    handlerInfo.m_formattingTypeName = ident;
                    return ident;
                    }
                }

            ECType   type = property.Type as ECType;

            if (null == type)
                return null;

            ident = type.Name;
            handlerInfo.m_formattingTypeName = ident;
            return ident;
            }
        #endregion Field Creation and Formatting



		#region Fields
        /*------------------------------------------------------------------------------**//**
        * @description Get the name/value pairs for the fields that are legal for this property.
        * Implementors of this method must add ECPropertyFieldListEntry to the list.
        +---------------+---------------+---------------+---------------+---------------+------*/
        public virtual void GetPropertyList(ArrayList list, object target)
            {
            PropertyManager             manager = PropertyManager.Instance;
            ECInstanceList              ecContainerList;
            int                         i;

            ecContainerList = this.GetInstanceList (target);
            if (null != ecContainerList)
                {
                for (i = 0; i < ecContainerList.Count; ++i)
                    {
                    IECInstance      ecInstance = ecContainerList [i];
                    GetPropertyListFromEnumerator (list, ecInstance.Enabler.Name, ecInstance.ClassDefinition.Name, ecInstance.GetEnumerator(true));
                    }
                }

            }

        public ECInstanceList   GetInstanceList (object target)
            {
            Element                 element;
            PropertyManager         manager = PropertyManager.Instance;

            // Elements are asked for all property categories; any other object goes through
            // GetObjectProperties.
            element = target as Element;
            if (null == element)
                return manager.GetObjectProperties (target);
        
            return manager.GetElementProperties (element, ECPropertyPane.PropertyCategory.All, true);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Recurse into the property values and build the field info from any property
        *   we find, recursing into the children as well.
        +---------------+---------------+---------------+---------------+---------------+------*/
        void GetPropertyListFromEnumerator(ArrayList list, string enabler, string className, System.Collections.IEnumerator enumerator)
            {
            // Equivalent to a while loop over the enumerator; the first MoveNext guards against an
            // empty enumeration.
            if (!enumerator.MoveNext())
                return;

            do
                {
                IECPropertyValue propertyInstance = (IECPropertyValue)enumerator.Current;

                if (propertyInstance.IsArray)
                    {
                    IECPropertyValue        itemInstance;
                    System.Collections.IEnumerator  itemEnumerator;

                    itemEnumerator = propertyInstance.ContainedValues.GetEnumerator (true);

                    // Only the first array item is examined. If it is null, the whole array
                    // contributes nothing.
                    if (itemEnumerator.MoveNext())
                        {
                        itemInstance = (IECPropertyValue)itemEnumerator.Current;
                        if (!itemInstance.IsNull)
                            {
                            if (!itemInstance.IsStruct && !itemInstance.IsArray)
                                {
                                list.Add(new ECPropertyFieldListEntry(itemInstance.Property.DisplayLabel,
                                                enabler,
                                                className,
                                                itemInstance.AccessString,
                                                ECPropertyPane.GetDWGPropertyName(itemInstance.Property),
                                                itemInstance.Property));	// Only this element of the array is presented in dialog. Don't want to confuse people with whole array.
                                }
                            else
                                {
                                // An array whose first item is a struct or nested array is
                                // flattened recursively, listing the members of that item only.
                                GetPropertyListFromEnumerator(list, enabler, className, itemInstance.ContainedValues.GetEnumerator (true));
                                }
                            }
                        }
                    }
                else if (propertyInstance.IsStruct)
                    {
                    // Struct members are listed under the same enabler and class name as the
                    // top-level instance. The struct is tested before IsNull, so a null struct is
                    // still recursed.
                    GetPropertyListFromEnumerator(list, enabler, className, propertyInstance.ContainedValues.GetEnumerator (true));
                    }
                else if (!propertyInstance.IsNull)
                    {
                    list.Add(new ECPropertyFieldListEntry(
                        propertyInstance.Property.DisplayLabel,
                        enabler,
                        className,
                        propertyInstance.AccessString,
                        ECPropertyPane.GetDWGPropertyName(propertyInstance.Property),
                        propertyInstance.Property));
                    }
                } while (enumerator.MoveNext());
            }

        static HandlerInfo      GetHandlerInfo (ECField field)
            {
            // Created lazily and stored on the field. Any other object in HandlerInfo is replaced
            // by a new HandlerInfo.
            HandlerInfo     result = field.HandlerInfo as HandlerInfo;
            if (null != result)
                return result;

            result = new HandlerInfo ();
            field.HandlerInfo = result;

            return result;
            }

        static Hashtable        GetFormats ()
            {
            // Created lazily with no locking. The table is static and shared by all handlers,
            // keyed by the format class.
            if (null == s_propertyFormats)
                s_propertyFormats = new Hashtable ();

            return s_propertyFormats;
            }

		#endregion Fields
		}


	/*======================================================================+
    |   Class ECPropertyFieldListEntry
    +======================================================================*/
    public class    ECPropertyFieldListEntry : IFieldListEntry
        {
        /// <summary>
        /// Entries are set once in the constructor and never change afterwards.
        /// </summary>
        string      m_displayString;
        string      m_enabler;
        string      m_className;
        string      m_accessString;
        string      m_dwgVariableName;
        IECProperty    m_property;

        public virtual string   DisplayString
            {
            get { return m_displayString; }
            }
    
        public virtual string   Enabler
            {
            get { return m_enabler; }
            }

        public virtual string   ClassName
            {
            get { return m_className; }
            }

        public virtual string   AccessString
            {
            get { return m_accessString; }
            }

        public virtual string   DWGVariableName
            {
            get { return m_dwgVariableName; }
            }

        public IECProperty    Property
            {
            get { return m_property; }
            }

        public                  ECPropertyFieldListEntry(string displayString, string enabler, string className, string accessString, 
                                                            string dwgVariableName, IECProperty property)
            {
            m_displayString     = displayString;
            m_enabler           = enabler;
            m_className         = className;
            m_accessString      = accessString;
            m_dwgVariableName   = dwgVariableName;
            m_property          = property;
            }
        }
    }
