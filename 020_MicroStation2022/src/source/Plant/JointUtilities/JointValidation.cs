/*
 * Decides whether two components may be connected at their ports, using joint definitions read
 * from the custom attributes of the schema's JOINT class. A static table is built lazily and kept
 * for the life of the process. It maps a concatenated pair of end-preparation codes to the list of
 * JointInfo entries allowed for that pair, and every lookup tries both orders of the pair.
 * ValidateComponents runs three checks in turn: the required-attribute check, then
 * ValidJointExists, then the optional-attribute check. ValidJointExists picks a joint through
 * GetJointClassName and compares its match properties, sometimes through script classes loaded by
 * reflection. Failures leave text in the shared JointValidationError string, and workspace
 * configuration variables turn dialogs, default joints and validation itself on or off.
 */
#region Using directives

using System; 
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using Bentley.DGNECPlugin;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Plant.SpecReader;

#endregion

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// class to check whether two end preparations are compatible by checking the predefined joint class
    /// in plant schema using attributes in the joint class.
    /// The joint definitions are read from the custom attributes of the JOINT class in the plant schema.
    /// </summary>

    public static class JointValidation
    {
        #region Public and Private Members

        /// <summary>
        /// Stays null until InitializeJointInfo builds it, and is never cleared afterwards. The two
        /// end-preparation codes are joined with no separator, so codes "X" and "Y" give "XY". Only
        /// one of "XY" and "YX" is ever stored, which is why every reader tries the reversed key
        /// when the first one is missing.
        /// </summary>
        private static Hashtable                m_JointInfo;                // key is the EP1concat with EP2 
                                                                            // value is ArrayList of JointInfo class
                                                                            // for that key
        private static IECSchema                m_PlantSchema;              // pointer to the ECSchema with the canned
                                                                            // JointInfo

        private static Hashtable                m_JointValidationScripts = new Hashtable();
        /// How do we show errors if joint validation fails.
        /// Always, never or on mismatch of optional attributes
        public enum WarningDialogOptions
        {
            /// <summary>
            /// With this option, optional-attribute lists return true without any comparison.
            /// Required attributes are still compared, and a mismatch still fails, but no dialog is
            /// shown.
            /// </summary>
            NeverShow = 0,
            /// <summary>
            /// The only option that opens AllowPlacementDetailDailog on a mismatch. It is also the
            /// only one that shows the message box when a script check fails.
            /// </summary>
            ShowOnAttributeMismatch = 1,
            /// <summary>
            /// ValidateComponents skips the optional-attribute check entirely for this option, and
            /// the string-list check returns true early for optional lists.
            /// </summary>
            DonotShowOnOptionalAttributeMismatch = 2
        }


        /// <summary>
        /// Written by GetJointClassName when no joint exists for the pair, and by the attribute and
        /// script checks on a mismatch. None of these methods clears it on success, so a caller
        /// that needs a fresh message has to reset it through the setter before validating.
        /// </summary>
        private static string               m_JointValidationError = "";

        public static string JointValidationError
        {
            set { m_JointValidationError = value; }
            get { return m_JointValidationError; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// <c>Initialize<c/> initializes the JointInfo class with the plant schema.
        /// </summary>
        /// 
        /// <returns> </returns>
        public static void Initialize( IECSchema PlantSchema )
        {
            // The schema kept here is the one SchemaUtilities.PlantSchema returns, which is the
            // same source InitializeJointInfo falls back to when the field is still null.
            m_PlantSchema = SchemaUtilities.PlantSchema;

            // InitializeJointInfo returns early once the table exists, so calling Initialize again
            // after the first build does not reread the schema.
            InitializeJointInfo();
        }


        /// <summary>
        /// <c>InitializeJointInfo<c/> Initialize the JointInfo by reading the instance of class "JointTypeProperties_Map 
        /// </summary>
        static private void InitializeJointInfo()
        {
            // Any exception raised while reading the attributes is reported in a message box and
            // then rethrown. The table is assigned before reading starts, so a failure part-way
            // through leaves the entries added so far, and later calls see a non-null table and do
            // not rebuild it.
            try
            {
                // This early return is what makes the build happen only once. Every public lookup
                // calls this method whenever the table is null.
                if (null != m_JointInfo)
                    return;

                // The lookups can reach this method without Initialize having run, so the schema
                // is fetched here on demand.
                if (null == m_PlantSchema)
                    m_PlantSchema = SchemaUtilities.PlantSchema;

                m_JointInfo = new Hashtable();

                // Each matching custom attribute carries a JOINT_TYPE struct array, and each
                // struct in that array describes one joint.
                IList<IECInstance> lst = m_PlantSchema.GetClass("JOINT").GetCustomAttributeList();
                foreach (IECInstance instance in lst)
                {
                    // Custom attributes of any other class on JOINT are ignored.
                    if (instance.ClassDefinition.Name != "OpenPlant_3D_JointTypeProperties_Map")
                        continue;
                    IECArrayValue arrProperty = instance["JOINT_TYPE"] as IECArrayValue;

                    // Each struct contributes one JointInfo, which is then registered under every
                    // end-preparation pair it allows.
                    foreach (IECStructValue item in arrProperty)
                    {
                        IECArrayValue arrEP1 = item["END_PREPARATION_1"] as IECArrayValue;
                        IECArrayValue arrEP2 = item["END_PREPARATION_2"] as IECArrayValue;
                        IECArrayValue arrFst = item["FASTENER"] as IECArrayValue;
                        
                        // A joint counts as spec driven unless IS_SPEC_DRIVEN is present and
                        // converts to false.
                        bool isSpecDriven = true;
                        if( ! item["IS_SPEC_DRIVEN"].IsNull )
                        {
                            isSpecDriven = Convert.ToBoolean( item["IS_SPEC_DRIVEN"].NativeValue );
                        }

                        // Keys are the raw MATCH_PROPERTY strings. Plain names map to themselves,
                        // while dotted entries are script specifications whose value comes from
                        // the script's own GetPropertyName. Hashtable.Add throws on a duplicate
                        // entry within one joint, and that exception lands in the catch below.
                        Hashtable AttrToCheck = new Hashtable();

                        IECArrayValue arrMatchProperty = item["MATCH_PROPERTY"] as IECArrayValue;
                        for (int l = 0; l < arrMatchProperty.Count; l++)
                        {
                            if (!arrMatchProperty[l].IsNull)
                            {
                                string key = arrMatchProperty[l].StringValue;
                                string value = arrMatchProperty[l].StringValue;
                                if (arrMatchProperty[l].StringValue.Contains("."))
                                {
                                    // Loads the script assembly and calls the script during the
                                    // build, so a missing script assembly makes the whole table
                                    // build fail.
                                    value = GetPropertyName(key);
                                }
                                AttrToCheck.Add(key, value);
                            }
                        }

                        // Null entries are skipped, and the loop runs backwards, so the stored
                        // fastener list is in reverse array order. For example, the array [F1,
                        // null, F2] gives [F2, F1].
                        ArrayList arrFasteners = new ArrayList();
                        for (int l = arrFst.Count - 1; l >= 0; l--)
                        {
                            if (!arrFst[l].IsNull)
                            {
                                arrFasteners.Add(arrFst[l].StringValue);
                            }
                        }

                        //
                        // Set joint name, script dll name and class name to instantiate   
                        String jointName = item["JOINT_NAME"].StringValue;
                        // Missing script fields stay as empty strings rather than null.
                        String scriptAssemblyName = "";
                        String scriptClassName = "";
                        String scriptNamespace = "";

                        if (!item["SCRIPT_ASSEMBLY_NAME"].IsNull)
                            scriptAssemblyName = Convert.ToString(item["SCRIPT_ASSEMBLY_NAME"].NativeValue);
                        if (!item["SCRIPT_CLASS_NAME"].IsNull)
                            scriptClassName = Convert.ToString(item["SCRIPT_CLASS_NAME"].NativeValue);
                        if (!item["SCRIPT_NAMESPACE"].IsNull)
                            scriptNamespace = Convert.ToString(item["SCRIPT_NAMESPACE"].NativeValue);

                        // A single JointInfo object is shared by every pair key it is added to, so
                        // a change to one of its flags shows up under all those pairs.
                        JointInfo joint = new JointInfo(jointName, AttrToCheck, arrFasteners, isSpecDriven, scriptAssemblyName, scriptClassName, scriptNamespace);

                        // Builds the cross product of the non-null entries of the two arrays. For
                        // example, END_PREPARATION_1 {A, B} and END_PREPARATION_2 {C} register the
                        // joint under "AC" and "BC".
                        for (int l = 0; l < arrEP1.Count; l++)
                        {
                            if (!arrEP1[l].IsNull)
                            {
                                for (int k = 0; k < arrEP2.Count; k++)
                                {
                                    if (!arrEP2[k].IsNull)
                                    {
                                        // If the reversed key already exists, the joint joins that
                                        // list so that each pair is stored only once. For example,
                                        // if an earlier joint stored "CA" and this one has A then
                                        // C, key1 "AC" is absent and key2 "CA" is present, so "CA"
                                        // is used.
                                        string key1 = arrEP1[l].StringValue + arrEP2[k].StringValue;
                                        string key2 = arrEP2[k].StringValue + arrEP1[l].StringValue;
                                        string key = key1;
                                        if (m_JointInfo.ContainsKey(key2))
                                        {
                                            key = key2;
                                        }

                                        if (m_JointInfo.Contains(key))
                                        {
                                            // A joint name is added once per pair, so the first
                                            // definition with that name wins. The comparison is
                                            // case-sensitive.
                                            if (!ArrayContainsJoint(m_JointInfo[key] as ArrayList, joint.Name))
                                            {
                                                (m_JointInfo[key] as ArrayList).Add(joint);
                                            }
                                        }
                                        else
                                        {
                                            // The first joint seen for a pair starts that pair's
                                            // list, and list order follows schema reading order.
                                            // GetJointClassName relies on this order when it falls
                                            // back to element zero.
                                            ArrayList arr = new ArrayList();
                                            arr.Add(joint);
                                            m_JointInfo.Add(key, arr);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message shows the exception text, and the rethrow keeps the original
                // exception for the caller.
                MessageBox.Show(string.Format(LocalizableStrings.NoJointInfo ,ex.Message));
                throw;
            }

        }


        /// <summary>
        /// <c>GetFastenerListForJoint</c> method returns the fastener codelist based on the joint type passed as input. It checks
        /// the schema to do this. Returns empty list, if data is not defined in Schema correctly
        /// </summary>
        static public ArrayList GetFastenerListForJoint(String jointType)
        {
            // Stays empty when no stored joint has this exact, case-sensitive name.
            ArrayList retList = new ArrayList();

            if (null == m_JointInfo)
                InitializeJointInfo();

            //Iterate through the hashTable m_JointInfo to find joint which has jointType
            System.Collections.IEnumerator myEnumerator = m_JointInfo.Values.GetEnumerator();
            // Stops at the first pair list that holds a joint with the name. Hashtable enumeration
            // order is not defined, so if several definitions share a name, which one answers
            // depends on that order.
            bool jointTypeFound = false;
            while (myEnumerator.MoveNext() == true && jointTypeFound == false)
            {	
                ArrayList arr = (System.Collections.ArrayList)myEnumerator.Current;

                foreach (JointInfo joint in arr)
                {
                    if (joint.Name.Equals(jointType))
                    {
                        // retList is a new list, so adding or removing items in it leaves the
                        // joint's own fastener collection as it was.
                        retList.AddRange(joint.Fasteners);
                        jointTypeFound = true;
                        break;
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// <c>GetJointInfo</c> returns the JointInfo corresponding to the input End Prep Order
        /// </summary>
        public static JointInfo GetJointInfo(string endPrep1, string endPrep2)
        {
            // Stays null when neither order of the pair is in the table.
            JointInfo jointInfo = null;
            string key = endPrep1 + endPrep2;

            if (null == m_JointInfo)
                InitializeJointInfo();

            // The reversed key is tried only when the given order is absent. It mirrors how
            // InitializeJointInfo stores each pair once.
            if (!m_JointInfo.ContainsKey(key))
            {
                key = endPrep2 + endPrep1;
            }

            if (m_JointInfo.ContainsKey(key))
            {
                ArrayList arr = m_JointInfo[key] as ArrayList;
                // The loop ends on the last element, so when several joints share the pair, the
                // one added last to that list is returned.
                for (int i = 0; i < arr.Count; i++ )
                {
                    jointInfo = arr[i] as JointInfo;
                }
            }

            return jointInfo;

        }


        /// <summary>
        /// <c>GetPropertiesToMatchForJoint</c> method returns the Hastable of Properties that should match when jointType is chosen.
        /// </summary>

        static public Hashtable GetPropertiesToMatchForJoint(String jointType)
        {
            // Returned as an empty table when no joint with this name is found.
            Hashtable retList = new Hashtable();

            if (null == m_JointInfo)
                InitializeJointInfo();

            // Iterate through the hashTable m_JointInfo to find joint which has jointType
            System.Collections.IEnumerator myEnumerator = m_JointInfo.Values.GetEnumerator();
            bool jointTypeFound = false;
            while (myEnumerator.MoveNext() == true && jointTypeFound == false)
            {	
                ArrayList arr = (System.Collections.ArrayList)myEnumerator.Current;

                foreach (JointInfo joint in arr)
                {
                    if (joint.Name.Equals(jointType))
                    {
                        // GenerateFastenerQuery reads the keys of this table as raw MATCH_PROPERTY
                        // entries and its values as property names.
                        retList = joint.MatchProperty;
                        jointTypeFound = true;
                        break;
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// <c>IsJointSpecDriven</c> method to check if joint is spec driven
        /// </summary>
        /// <param name="endPrep1"></param>
        /// <param name="endPrep2"></param>
        /// <returns></returns>
        public static bool IsJointSpecDriven(string endPrep1, string endPrep2)
        {
            // Defaults to true when neither order of the pair is defined.
            bool retVal = true;
            string key1 = endPrep1 + endPrep2;
            string key = key1;
            string key2 = endPrep2 + endPrep1;

            if (null == m_JointInfo)
                InitializeJointInfo();

            if (!m_JointInfo.ContainsKey(key1))
            {
                key = key2;
            }

            if (m_JointInfo.ContainsKey(key))
            {
                ArrayList arr = m_JointInfo[key] as ArrayList;
                // The flag from the last joint in the pair's list is the one returned. For
                // example, [spec driven, not spec driven] gives false.
                for (int i = 0; i < arr.Count; i++)
                {
                    JointInfo joint = arr[i] as JointInfo;
                    retVal = joint.IsSpecDriven;
                }
            }

            return retVal;

        }




        /// <summary>
        /// Returns the index of the first joint whose isDefault flag is set, or -1 when none is
        /// flagged.
        /// </summary>
        private static int GetDefaultJoint(ArrayList joints)
        {
            for (int i = 0; i < joints.Count; i++)
            {
                JointInfo joint = joints[i] as JointInfo;
                if (joint.isDefault)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Compares names without regard to case and returns the first match, or -1 if there is
        /// none.
        /// </summary>
        private static int GetJointIndex(ArrayList joints, string jointName)
        {
            for (int i = 0; i < joints.Count; i++)
            {
                JointInfo joint = joints[i] as JointInfo;
                if (joint.Name.ToUpper() == jointName.ToUpper())
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// The JointInfo objects are shared across pair keys, so clearing them here also clears the
        /// flag for those joints under every other pair.
        /// </summary>
        private static void ResetDefaultJoints(ArrayList joints)
        {
            foreach(JointInfo joint in joints)
                 joint.isDefault = false;
            
        }


        /// <summary>
        /// <c>GetJointClassName<c> returns the joint class for the given end prep order. clients should then use this endprepname to
        /// create an instance of the joint class 
        /// </summary>
        static public bool GetJointClassName( string endPrep1, string endPrep2 , ref Hashtable AttrToCheck, ref string jointName, bool showDialog)
        {
            // Forwards to the six-argument overload with showJointError set to true.
            return GetJointClassName(endPrep1, endPrep2, ref AttrToCheck, ref jointName, showDialog, true);
        }

        /// <summary>
        /// <c>GetJointClassName<c> returns the joint class for the given end prep order. clients should then use this endprepname to
        /// create an instance of the joint class 
        /// </summary>
        static public bool GetJointClassName( string endPrep1, string endPrep2 , ref Hashtable AttrToCheck, ref string jointName, bool showDialog, bool showJointError)
        {
            // The given order is tried first and the reversed order second, the same lookup used
            // by GetJointInfo.
            string key = endPrep1 + endPrep2;

            if (null == m_JointInfo)
                InitializeJointInfo();

            if (!m_JointInfo.ContainsKey(key))
            {
                key = endPrep2 + endPrep1;
            }

            if (m_JointInfo.ContainsKey(key))
            {
                ArrayList arr = m_JointInfo[key] as ArrayList;

                // Holds a semicolon-separated list of preferred joint names. It is only consulted
                // when no flagged default joint was chosen.
                string defaultJointNames = WorkspaceUtilities.GetConfigVar("OPM_JOINTS_DEFAULT_OPTIONS");
                // In automation mode the joint selection dialog is suppressed, so a pair with
                // several joints falls through to the config names or to the first listed joint.
                bool isInAutomationMode = (WorkspaceUtilities.GetConfigVar("OPM_AUTOMATION_MODE") == "1");
                
                if (isInAutomationMode)
                    showDialog = false;

                string useDefaultSelectionOnly = WorkspaceUtilities.GetConfigVar("OPM_JOINTS_USE_DEFAULT_SELECTION");

                // An unset OPM_JOINTS_USE_DEFAULT_SELECTION is treated the same as "0".
                if ("" == useDefaultSelectionOnly)
                    useDefaultSelectionOnly = "0";

                int defaultJointIndex = -1;
                // "0" clears the remembered defaults so the name list or the dialog decides. "1"
                // uses the first flagged joint. Any other value leaves the flags untouched but
                // still selects by name list or dialog.
                switch (useDefaultSelectionOnly)
                {
                    case "0":
                        ResetDefaultJoints(arr);
                        defaultJointIndex = -1;
                        break;
                    case "1":
                        defaultJointIndex = GetDefaultJoint(arr);
                        break;

                    default:
                        break;
                }



                // A flagged default joint wins over both the configured names and the dialog.
                if (defaultJointIndex >= 0)
                {
                    JointInfo joint = arr[defaultJointIndex] as JointInfo;
                    AttrToCheck = joint.MatchProperty;
                    jointName = joint.Name;
                    return true;
                }
                else
                {

                    // The configured names are tried in their listed order, and the first one
                    // present in the pair's list wins. For example, "W;F" against the list [F, W]
                    // picks W.
                    if (defaultJointNames != "")
                    {
                        string[] defaultJoints = defaultJointNames.Split(';');
                        foreach (string defaultJoint in defaultJoints)
                        {
                            int index = GetJointIndex(arr, defaultJoint);

                            if (index != -1)
                            {
                                JointInfo joint = arr[index] as JointInfo;
                                AttrToCheck = joint.MatchProperty;
                                jointName = joint.Name;
                                return true;
                            }
                        }
                    }
                    
                    // The dialog appears only when the pair has more than one joint and dialogs
                    // are allowed.
                    if (arr.Count > 1)//multiple joints exist
                    {
                        if (showDialog)
                        {
                            JointSelectionDialog jointDlg = new JointSelectionDialog(endPrep1, endPrep2, arr);
                            jointDlg.ShowDialog();
                            // The selection is read after the modal dialog closes. Both ref
                            // outputs are assigned from it even when the method goes on to return
                            // false.
                            AttrToCheck = jointDlg.m_JointSelected.MatchProperty;
                            jointName = jointDlg.m_JointSelected.Name;

                            // An empty selected name means the user picked nothing, so the joint
                            // lookup fails.
                            if (jointName == "")
                                return false;

                            return true;
                        }
                    }


                    // Covers a single-joint pair and a suppressed dialog alike: the first joint
                    // stored for the pair is used.
                    JointInfo joint1 = arr[0] as JointInfo;
                    AttrToCheck = joint1.MatchProperty;
                    jointName = joint1.Name;
                    return true;
                }
            }
            else
            {
                // The ref outputs are left as the caller passed them, and only the error text
                // records which pair failed.
                m_JointValidationError = string.Format(LocalizableStrings.CompsIncompatible, endPrep1, endPrep2);
                return false;
            }
        }

        /// <summary>
        /// <c>CheckComponentsForAttributesDefined</c> Returns true
        /// if the list of attributes passed as a semicolon separated list match on the 
        /// two input components.
        /// </summary>

        static private bool CheckComponentsForAttributesDefined(IECInstance component1, IECInstance component1Port, 
            IECInstance component2, IECInstance component2Port, 
            String semiColonSeperatedAttributes, 
            bool isCfgVarOptional, WarningDialogOptions showWarningDialog) 
        {
            // An optional list is compared only under ShowOnAttributeMismatch. Under the other two
            // options it passes without any check.
            if (isCfgVarOptional)
            {
                if (WarningDialogOptions.NeverShow == showWarningDialog || WarningDialogOptions.DonotShowOnOptionalAttributeMismatch == showWarningDialog)
                {
                    return true;
                }
            }
            bool retVal = true;
            // Maps each mismatching property's display label to "v1|v2" for the allow-placement
            // dialog.
            Hashtable errorTable = new Hashtable();
            // This header is plain English text, and it becomes part of JointValidationError
            // through the localized format string below.
            StringBuilder error = new StringBuilder("Component properties do not match for: \n");
            // A trailing or doubled semicolon produces empty names, and those are skipped.
            foreach (string attr in semiColonSeperatedAttributes.Split(';'))
            {
                if (attr == "")
                    continue;

                string v1 = "", v2 = "";

                // On each side the port value takes precedence over the component value, and each
                // side falls back to its component on its own.
                IECPropertyValue prop = null;

                // check port first
                if(component1Port != null)
                    prop = component1Port.GetPropertyValue(attr);

                // if port is not defined, check component
                if (prop == null)                
                    prop = component1.GetPropertyValue(attr);              

                // An attribute missing on either side is not compared, so it counts as a match.
                if (prop != null)
                {
                    // Values are trimmed and then compared without regard to case, so " ab" and
                    // "AB " count as equal.
                    v1 = prop.StringValue.Trim();

                    // check port first
                    prop = null;
                    if (component2Port != null)
                        prop = component2Port.GetPropertyValue(attr);

                    // if port is not defined, check component
                    if (prop == null)
                        prop = component2.GetPropertyValue(attr);

                    if (prop != null)
                    {
                        v2 = prop.StringValue.Trim();

                        if (v1.ToUpper().CompareTo(v2.ToUpper()) != 0)
                        {
                            // The display label comes from the second side's property.
                            errorTable.Add(prop.Property.DisplayLabel, v1 + "|" + v2);
                            error.Append(prop.Property.DisplayLabel + ": " + v1 + "," + v2 + ".\n");

                            retVal = false;
                        }
                    }
                }
            }

            // The error text is only set on failure, so any earlier message stays when everything
            // matches.
            if (!retVal)
            {
                m_JointValidationError = string.Format(LocalizableStrings.CompsConnectionValidationFailed, error.ToString());
            }

            if (retVal == false && showWarningDialog == WarningDialogOptions.ShowOnAttributeMismatch)
            {
                AllowPlacementDetailDailog AllowPlacementDlg = new AllowPlacementDetailDailog(errorTable, component1.ClassDefinition.DisplayLabel, component2.ClassDefinition.DisplayLabel);
                // For required lists the allow-placement button is disabled, so the user cannot
                // override a required mismatch.
                if (!isCfgVarOptional)
                {
                    AllowPlacementDlg.DisableAllowPlacementButton();                    
                }
                AllowPlacementDlg.ShowDialog();
                // For optional lists the dialog result replaces the comparison result, so the user
                // can accept a mismatch.
                retVal = AllowPlacementDlg.m_AllowPlacement;
            }

            return retVal;




        }//end CheckComponentsForAttributesDefined


        /// <summary>
        /// Execute the validation script class from the given assembly on the two components and their ports.
        /// </summary>
        static private bool ExecuteScript( IECInstance component1, IECInstance component1Port,
                    IECInstance component2, IECInstance component2Port,
                    string actionString, string assemblyName, string className)
        {

            // Holds the script's Validate result, or false if the call fails.
            bool retVal = false;
            try
            {
                // Assembly.Load takes a display name, and the class is created as
                // assemblyName.className, so the script class has to live in a namespace equal to
                // the assembly name. If the type is not found, CreateInstance returns null and the
                // next GetType call throws.
                Assembly asm = Assembly.Load(assemblyName);
                object instance = asm.CreateInstance(assemblyName + "." + className);

                // Only the first instance created under this name is stored, and GetPropertyName
                // and GetCompatibleValues reuse stored instances.
                if (!m_JointValidationScripts.ContainsKey(assemblyName + "." + className))
                {
                    m_JointValidationScripts.Add(assemblyName + "." + className, instance);
                }

                object[] initializeParams = new object[1];
                object[] executeParams = new object[4];
                MethodInfo mi;
                // Initialize receives the full action string before Validate runs. Validate then
                // gets component1, its port, component2 and its port, in that order.
                initializeParams[0] = actionString;
                mi = instance.GetType().GetMethod("Initialize");
                object result = mi.Invoke(instance, initializeParams);

                mi = instance.GetType().GetMethod("Validate");
                executeParams[0] = component1;
                executeParams[1] = component1Port;
                executeParams[2] = component2;
                executeParams[3] = component2Port;
                result = mi.Invoke(instance, executeParams);

                // Validate has to return a bool. Any other result, or null, throws on this
                // unboxing cast.
                retVal = (bool)result;
            }
            catch (Exception e)
            {
                // Shows the class name and "Validate" in the message, then rethrows so the caller
                // still sees the failure.
                MessageBox.Show(string.Format(LocalizableStrings.FailedToExecute,  className , "Validate", e.Message));
                retVal = false;
                throw;
            }

            return retVal;
        }


        /// <summary>
        /// Get the property name from the string actionstring
        /// </summary>
        public static string GetPropertyName(string actionString)
        {
            // Set to the result of the script's GetPropertyName call.
            string retVal = "";
            string[] splitstrings;
            string strfuncName = "", strPropName = "", strAssemblyName = "";

            try
            {
                // A plain name such as "NOMINAL_DIAMETER" is returned as it is.
                if (!actionString.Contains("."))
                {
                    return actionString;
                }

                // The class name is the text after the last dot, up to the first '(', and the
                // assembly is everything before the last dot. For example,
                // "Lib.Checks.SizeRule(1,2)" gives assembly "Lib.Checks", class "SizeRule" and
                // type "Lib.Checks.SizeRule".
                splitstrings = actionString.Split('.');
                strfuncName = splitstrings.GetValue(splitstrings.GetUpperBound(0)).ToString();
                splitstrings = strfuncName.Split('(');

                strAssemblyName = actionString.Substring(0, actionString.LastIndexOf("."));
                strPropName = splitstrings[0];

                object oInstance = null;
                // A stored instance is used as it is, without Initialize being called again. A new
                // instance is initialized with this action string.
                if (m_JointValidationScripts.ContainsKey(strAssemblyName + "." + strPropName))
                {
                    oInstance = m_JointValidationScripts[strAssemblyName + "." + strPropName];
                }
                else
                {
                    Assembly asm = Assembly.Load(strAssemblyName);
                    oInstance = asm.CreateInstance(strAssemblyName + "." + strPropName);

                    //initialize this to pass the string.
                    object[] initializeParams = new object[1];
                    MethodInfo mi;
                    initializeParams[0] = actionString;
                    mi = oInstance.GetType().GetMethod("Initialize");
                    mi.Invoke(oInstance, initializeParams);
                }

                MethodInfo mi1;
                // Calls the script's parameterless GetPropertyName. The as-cast turns any
                // non-string result into null.
                mi1 = oInstance.GetType().GetMethod("GetPropertyName");
                object[] executeParams = new object[0];
                object result1 = mi1.Invoke(oInstance, executeParams);

                retVal = result1 as string;

            }
            catch (Exception e)
            {
                // Reports the class name and "GetPropertyName" in the message, then rethrows.
                MessageBox.Show(string.Format(LocalizableStrings.FailedToExecute, strPropName, "GetPropertyName", e.Message));
                retVal = "";
                throw;
            }

            return retVal;
        }


        /// <summary>
        /// Execute the input .dll file to check if 2 strings have similar properties or not. This is driven by Plant Schema
        /// </summary>
        static private ArrayList GetCompatibleValues( string actionString, string value1, string value2 )
        {
            // Remains null when the script returns something other than an ArrayList.
            ArrayList retVal = null;
            string[] splitstrings;
            string strfuncName = "", strPropName = "", strAssemblyName="";

            try
            {
                // Parsed the same way as in GetPropertyName: the assembly is the text before the
                // last dot, and the class is the text after it up to '('.
                splitstrings = actionString.Split('.');
                strfuncName = splitstrings.GetValue(splitstrings.GetUpperBound(0)).ToString();
                splitstrings = strfuncName.Split('(');

                //Eg: [Joint]OpenPlant_3D.OpenPlant_3D_EPFOROPJointExtension.dll method;1.2(70.0,70.0)

                strAssemblyName = actionString.Substring(0, actionString.LastIndexOf("."));    
                strPropName = splitstrings[0];

               // A stored instance is reused when one exists. Unlike GetPropertyName, Initialize
               // runs here in both cases, so a stored instance is reinitialized with this action
               // string.
               object oInstance = null;
               if (m_JointValidationScripts.ContainsKey(strAssemblyName + "." + strPropName))
               {
                   oInstance = m_JointValidationScripts[strAssemblyName + "." + strPropName];
               }
               else
               {
                   Assembly asm = Assembly.Load(strAssemblyName);
                   oInstance = asm.CreateInstance(strAssemblyName + "." + strPropName);
               }

               MethodInfo mi;
               //initialize this to pass the string.
               object[] initializeParams = new object[1];
               initializeParams[0] = actionString;
               mi = oInstance.GetType().GetMethod("Initialize");
               mi.Invoke(oInstance, initializeParams);

               MethodInfo mi1;
               // The script receives the two values in the caller's order and returns the extra
               // values it treats as compatible.
               mi1 = oInstance.GetType().GetMethod("GetCompatibleValues");
               object[] executeParams = new object[2];								
               executeParams[0] = value1;
               executeParams[1] = value2;
               
               object result1 = mi1.Invoke(oInstance, executeParams);

               retVal = result1 as ArrayList;

            }
            catch ( Exception e )
            {
                // Reports the class name and "GetCompatibleValues" in the message, then rethrows.
                MessageBox.Show(string.Format(LocalizableStrings.FailedToExecute, strPropName, "GetCompatibleValues", e.Message));
                throw;
            }

            return retVal;
        }






        /// <summary>
        /// Overloaded method : <c>CheckComponentsForAttributesDefined</c> Returns true
        /// if the Hashtable passed consists of properties in both component1 and component2
        /// and has similar values
        /// </summary>
        static private bool CheckComponentsForAttributesDefined(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, 
            Hashtable attributes, WarningDialogOptions showWarningDialog)
        {
            // Stays true unless a script check or the plain-name comparison fails.
            bool retVal = true;
            String semiColonSeperatedAttributes = "";

            //Iterate through hashtable
            StringBuilder error = new StringBuilder("");
            // Hashtable order is not defined, so the order in which scripts run is not fixed
            // either.
            foreach (DictionaryEntry entry in attributes)
            {
                string pName = entry.Key.ToString();

                if (pName == "")
                    continue;

                // A key with a dot is a script specification and is checked by running that script
                // rather than by comparing values.
                if (pName.Contains("."))
                {
                    //Eg + pName : "OpenPlant_3D.OpenPlant_3D_EPFOROPJointExtension.dll method;1.2(70.0,70.0)";

                    string moduleName = pName.Substring(0, pName.LastIndexOf("."));
                    // For "Lib.Checks.SizeRule(1,2)", tmp becomes "SizeRule(1,2", className
                    // "SizeRule" and classData "1,2". A dotted key with no '(' leaves
                    // splittedProps with one element, so reading index 1 throws.
                    string tmp = pName.Substring(pName.LastIndexOf(".") + 1).Replace(")", "");
                    string[] splittedProps = tmp.Split('(');
                    string className = splittedProps[0];
                    string classData = splittedProps[1];
                    string[] params1 = classData.Split(',');



                    // A key that starts with the dot skips the script and keeps the previous
                    // result.
                    if ( moduleName.Length > 0)
                        retVal = ExecuteScript(component1, component1Port,
                            component2, component2Port, pName, moduleName, className);



                    // The first failing script stops the loop, and the plain names collected so
                    // far are then never compared.
                    if (retVal == false)
                    {
                        // The message box appears only under ShowOnAttributeMismatch, but the
                        // error text is set under every option.
                        if (WarningDialogOptions.ShowOnAttributeMismatch == showWarningDialog)
                            WorkspaceUtilities.DisplayErrorMessage("Components not compatible. Component properties do not match: " + GetPropertyName(pName), "");
                        m_JointValidationError = string.Format(LocalizableStrings.CompsConnectionValidationFailed, GetPropertyName(pName));
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                // Plain names are gathered into a semicolon-terminated list, such as "A;B;", for
                // the string overload.
                error.Append(pName + ";" );

            }

            // All the attributes that can be used to validate; so they shouldn't be
            // displayed as a list.
            semiColonSeperatedAttributes = error.ToString();

            // Plain names are compared only when every script passed. They are passed as a
            // required list, so a mismatch cannot be overridden in the dialog.
            if (retVal && semiColonSeperatedAttributes.ToString().Length > 0)
            {
                retVal = CheckComponentsForAttributesDefined(component1, component1Port, component2, component2Port, semiColonSeperatedAttributes.ToString(), false, showWarningDialog);
            }

            return retVal;

        }//end CheckComponentsForAttributesDefined

        /// <summary>
        /// <c>GenerateFastenerQuery</c> adds to <paramref name="whereClauseList"/> the values of the properties
        /// that must match for the given joint type, taken from the two components or their ports.
        /// </summary>
        /// <returns></returns>
        static public Hashtable GenerateFastenerQuery(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, String JointType, ref Hashtable whereClauseList)
        {
            // Looks up the joint by name across every pair, as GetFastenerListForJoint does.
            Hashtable propertiesToMatch = GetPropertiesToMatchForJoint(JointType);

            // A missing or empty property table leaves whereClauseList unchanged.
            if (null != propertiesToMatch && 0 < propertiesToMatch.Count)
            {
                foreach (DictionaryEntry DictEntry in propertiesToMatch)
                {
                    string propertyValues = "";
                    string value1 = "";
                    string value2 = "";
                    // The value is the resolved property name to read, and the key is the raw
                    // entry, which may be a script specification.
                    string propertyName = DictEntry.Value.ToString();
                    string param = DictEntry.Key.ToString();

                    // RATING is always read from the components through StringValue. Other
                    // properties come from the second port when it defines them, otherwise from
                    // the second component. value1 always comes from the second side and value2
                    // from the first.
                    if (propertyName.Equals("RATING") && null != component2)
                    {
                        value1 = component2.GetPropertyValue(propertyName).StringValue;
                        if (null != component1)
                        {
                            value2 = component1.GetPropertyValue(propertyName).StringValue;
                        }
                    }
                    else if (null != component2Port && null != component2Port.GetPropertyValue(propertyName))
                    {
                        value1 = component2Port.GetPropertyValue(propertyName).NativeValue.ToString();

                        if (null != component1Port)
                            value2 = component1Port.GetPropertyValue(propertyName).NativeValue.ToString();
                    }
                    else if (null != component2 && null != component2.GetPropertyValue(propertyName))
                    {
                        value1 = component2.GetPropertyValue(propertyName).NativeValue.ToString();
                        if (null != component1)
                            value2 = component1.GetPropertyValue(propertyName).NativeValue.ToString();
                    }

                    // The set removes duplicates, so matching values from both sides appear only
                    // once.
                    Hashtable param1Val = new Hashtable();

                    // Both sides must supply a value. Otherwise nothing is written for this
                    // property.
                    if (value2 != "" && value1 != "")
                    {
                        if (!param1Val.ContainsKey(value2))
                            param1Val.Add(value2, value2);

                        if (!param1Val.ContainsKey(value1))
                            param1Val.Add(value1, value1);

                        // A script supplies further compatible values.
                        if (param.Contains("."))
                        {
                            // The first side's value is passed first. For example, values "A" and
                            // "B" with a script returning ["A", "C"] give the set {A, B, C}.
                            ArrayList retArr = GetCompatibleValues(param, value2, value1); //Pass the relevant strings to Execute function to check if the two strings are compatable

                            foreach (string compatableValue in retArr)
                            {
                                if (!param1Val.ContainsKey(compatableValue))
                                    param1Val.Add(compatableValue, compatableValue);
                            }
                        }
                    }

                    foreach (DictionaryEntry DictEntry1 in param1Val)
                    {
                        // Every value gets a leading bar, as in "|A|B|C", in hashtable order.
                        propertyValues = propertyValues + "|" + DictEntry1.Value.ToString();
                    }

                    // An entry already in the list for this property name is kept, so the first
                    // value written wins.
                    if ("" != propertyValues && !whereClauseList.ContainsKey(propertyName))
                        whereClauseList.Add(propertyName, propertyValues);
                }

            }
            // Returns the same table the caller passed by reference.
            return whereClauseList;
        }

        /// <summary>
        /// <c>ValidJointExists</c> returns true if a valid joint exists
        /// </summary>
        /// 
        /// <param name="component1"> should be the insert 
        /// component when routing, first in the list in other cases</param>
        /// <param name="component2"> should be the pre-placed component
        /// when routing seceond in the list in other cases</param>
        /// 
        /// <returns></returns>
        static public bool ValidJointExists(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog)
        {
            // Forwards with showJointErrors set to true.
            return ValidJointExists(component1, component1Port, component2, component2Port, showWarningDialog, true);
        }

        /// <summary>
        /// <c>ValidJointExists</c> returns true if a valid joint exists
        /// </summary>
        /// <param name="showJointErrors"></param>
        /// 
        /// <param name="component1"> should be the insert 
        /// component when routing, first in the list in other cases</param>
        /// <param name="component2"> should be the pre-placed component
        /// when routing seceond in the list in other cases</param>
        /// 
        /// <returns></returns>
        static public bool ValidJointExists(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog, bool showJointErrors)
        {
            bool retVal = false;

            // A value of "1" disables joint validation completely, and the ports are not even
            // read.
            string setValidatoinCfg = WorkspaceUtilities.GetConfigVar("OPM_DISABLEJOINTVALIDATION");

            if (setValidatoinCfg == "1")
            {
                return true; // we automatically exit, if the switch is set.
            }

            // Both ports are dereferenced directly, so the caller must pass non-null port
            // instances.
            IECPropertyValue epProp1 = component1Port.GetPropertyValue("END_PREPARATION");
            IECPropertyValue epProp2 = component2Port.GetPropertyValue("END_PREPARATION");

            // A port without END_PREPARATION fails without setting any error text.
            if (null == epProp1 || null == epProp2)
                return false;

            string propertyNamesToIterate = "";
            Hashtable AttrToCheck = new Hashtable();
            // The dialog is turned off here, so a pair with several joints and no configured
            // default uses its first stored joint. propertyNamesToIterate receives that joint's
            // name.
            retVal = GetJointClassName(epProp1.StringValue, epProp2.StringValue, ref AttrToCheck, ref propertyNamesToIterate, false, showJointErrors);

            if (retVal == false)
                return false;

            // Compares the chosen joint's match properties, running a script for each dotted
            // entry.
            retVal = CheckComponentsForAttributesDefined(component1, component1Port,
                component2, component2Port, AttrToCheck, showWarningDialog);

            if (retVal == false)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// <c>CheckComponentsForAttributesDefined</c> Returns true
        /// if the required list of attributes match on the 
        /// two input components.
        /// </summary>

        static public bool CheckComponentsForAttributesDefined(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog)
        {
            bool retVal = true;

            String semiColonSeperatedAttributes;

            // Tray components read their own configuration variable, and everything else uses the
            // general list.
            if (SchemaUtilities.IsTrayComponent(component1))
            {
                semiColonSeperatedAttributes = WorkspaceUtilities.GetConfigVar("OPM_TRAY_ATTRIBUTESTOCHECK");
            }
            else
            {
                semiColonSeperatedAttributes = WorkspaceUtilities.GetConfigVar("OPM_ATTRIBUTESTOCHECK");
            }

            // An empty list passes, and it is checked as required, so the allow-placement override
            // is disabled.
            if (semiColonSeperatedAttributes.Length > 0)
            {
                retVal = CheckComponentsForAttributesDefined(component1, component1Port,
                    component2, component2Port, semiColonSeperatedAttributes, false, showWarningDialog);
            }

            return retVal;
        }



        /// <summary>
        /// <c>CheckComponentsForOptionalAttributesDefined</c> Returns true
        /// if the optionalrequired list of attributes match
        ///  on both 
        /// input components.
        /// </summary>

        static public bool CheckComponentsForOptionalAttributesDefined(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog)
        {
            bool retVal = true;

            String semiColonSeperatedAttributes;
            // Uses the same tray rule as the required list, but reads the optional variables.
            if (SchemaUtilities.IsTrayComponent(component1))
            {
                semiColonSeperatedAttributes = WorkspaceUtilities.GetConfigVar("OPM_TRAY_OPTIONAL_ATTRIBUTESTOCHECK");
            }
            else
            {
                semiColonSeperatedAttributes = WorkspaceUtilities.GetConfigVar("OPM_OPTIONAL_ATTRIBUTESTOCHECK");
            }

            if (semiColonSeperatedAttributes.Length > 0)
            {
                // The list is passed as optional, so it is only compared under
                // ShowOnAttributeMismatch, where the user may still allow placement.
                retVal = CheckComponentsForAttributesDefined(component1, component1Port,
                    component2, component2Port, semiColonSeperatedAttributes, true, showWarningDialog);
            }

            return retVal;
        }
        

        /// <summary>
        /// <c>ValidateComponents</c> will take 2 components and 2 ports and validate the ports
        /// against each other.  The method checks the required attributes, then checks that a valid
        /// joint exists and finally checks the optional attributes.
        /// </summary>
        static public bool ValidateComponents(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog, bool showJointDialog)
        {
            // Forwards with showJointErrors set to true.
            return ValidateComponents(component1, component1Port, component2, component2Port, showWarningDialog, showJointDialog, true);
        }

        /// <summary>
        /// <c>ValidateComponents</c> will take 2 components and 2 ports and validate the ports
        /// against each other.  The method checks the required attributes, then checks that a valid
        /// joint exists and finally checks the optional attributes.
        /// </summary>
        static public bool ValidateComponents(IECInstance component1, IECInstance component1Port,
            IECInstance component2, IECInstance component2Port, WarningDialogOptions showWarningDialog, bool showJointDialog, bool showJointErrors)
        {
            bool retVal = true;

            // Each stage returns on its first failure: required attributes first, then the joint
            // check, then the optional attributes.
            retVal = CheckComponentsForAttributesDefined(component1, component1Port, component2, component2Port, showWarningDialog);

            if (retVal == false)
                return retVal;

            retVal = ValidJointExists(component1, component1Port, component2, component2Port, showWarningDialog, showJointErrors);

            if (retVal == false)
                return retVal;

            // Optional attributes are skipped when joint errors are off or under
            // DonotShowOnOptionalAttributeMismatch. Under NeverShow they pass through the early
            // return in the string overload.
            if (showJointErrors && WarningDialogOptions.DonotShowOnOptionalAttributeMismatch != showWarningDialog)
            {
                retVal = CheckComponentsForOptionalAttributesDefined(component1, component1Port, component2, component2Port, showWarningDialog);
            }
            return retVal;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// To check if an ArrayList contains a joint with the passed in name
        /// </summary>
        private static bool ArrayContainsJoint(ArrayList arr, string jointName)
        {
            // The name comparison is exact and case-sensitive, unlike GetJointIndex, so two names
            // that differ only in case are both stored under a pair.
            bool retVal = false;
            for (int i = 0; i < arr.Count; i++)
            {
                JointInfo joint = arr[i] as JointInfo;
                if (joint.Name == jointName)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        #endregion
    }//end class
}
