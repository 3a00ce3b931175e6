/*
 * Holds GUID-formatted feature identifier strings and forwards feature marks to a mechanical API
 * object reached only through reflection. Each MarkFeature overload lazily loads the mechanical
 * API assembly and builds BMECApi through its parameterless constructor. It then caches the
 * matching MarkFeature MethodInfo in its own static field and invokes it on the shared
 * BMECAPI_Instance. Because the instance field is shared, whichever overload initializes later
 * replaces the object the other calls into. Every failure, from a missing assembly to an exception
 * inside the target method, is caught and dropped, so callers get no signal that a mark was not
 * recorded.
 */
using System;
using System.Reflection;

namespace OPMCommon
{
    /// <summary>
    /// All members are static. The identifier fields are plain public static strings rather than
    /// const or readonly, so any code in the process can reassign them and later readers see the
    /// new value.
    /// </summary>
    public static class FeaturesID
    {
        /// <summary>
        /// These are plain-text labels, unlike the GUID-formatted fields that follow; nothing in
        /// this class reads them.
        /// </summary>
        public static string OPM_USERDATA_CLASSNAME_Text = "Placed Component Class Name";
        public static string OPM_USERDATA_CUST_CLASSNAME_Text = "Placed Custom Component Class Name";
        public static string OPM_USERDATA_2D3D_CLASSNAME_Text = "Placed 2D3D Component Class Name";
        public static string OPM_USERDATA_NOTE_CLASSNAME_Text = "Placed Note Component Class Name";

        /// <summary>
        /// The GUID-formatted values are opaque keys to be compared or passed as whole strings;
        /// changing one changes the key every caller passes along.
        /// </summary>
        public static string OPM_USERDATA_PLACED_CLASSNAME = "066C59B1-BC41-4b02-8F40-C54BCFB6B572";
        public static string OPM_USERDATA_PLACED_CUSTOMCOMP_CLASSNAME = "7C3B96F1-ABC6-4c2f-AE5F-E22CBA3351A8";
        public static string OPM_USERDATA_PLACED_2D3D_CLASSNAME = "195B1905-4CB1-4b45-AEFC-ED5066D3B111";
        public static string OPM_USERDATA_PLACED_NOTETYPE_CLASSNAME = "395A36AC-5D3F-4438-8A62-B4DFA3C24C34";

        /// <summary>
        /// Each of these holds a GUID-formatted string. MarkFeature forwards whatever identifier it
        /// receives unchanged and never checks its format, so a mistyped value here is passed
        /// through as is.
        /// </summary>
        public static string OPM_2D3D_IMODEL_ATTACHED = "B0B1838B-9349-4AC4-AD03-6335555D9FFD";
        public static string OPM_2D3D_PLACE_ECINST = "FE023281-93E6-4641-878D-9D912526BC26";
        public static string OPM_3D_REFMODEL_ATTACHED = "8C4E4EC5-5EA7-4683-8749-F04B385120F2";
        public static string OPMS_CHECK_IN = "E9249E48-4C41-42BC-82A3-D458B8D37D64";
        public static string OPMS_CHECK_CONN = "1EAB08AE-0E09-4BE4-B607-E48971213E5B";
        public static string OPMS_SYNC = "D6B4A57E-3A10-46D0-85C1-41770642DFCB";
        public static string OPM_IMPORT_PDX_CONVERT_ALL = "EA2E05D8-154E-4842-9005-0EA2422A403D";
        public static string OPM_IMPORT_PDX_CONVERT_ELEM = "0FB0F5B4-687B-48A7-801B-57B6A62F0186";
        public static string OPM_IMPORT_PDX_CONVERT_SEL = "E1B108D6-AEB0-4A5A-84BF-5691F9E42C3E";
        public static string OPM_IMPORT_PDX_UPGRADE = "01B6CDB1-EEC6-4B26-9367-3E9300EABEE5";
        public static string OPM_IMPORT_PSDS_AUDIT = "6E793D85-022E-4A9E-9D25-33D5A61BF67F";
        public static string OPM_IMPORT_PSDS_CONVERT_ALL = "AF56C116-42F2-4F56-ADD6-8B9A17B35E06";
        public static string OPM_IMPORT_PSDS_UPGRADE = "D6E803C1-0391-417D-A5CC-BC0890F4C66B";
        public static string OPM_ISOSHM_AUTO_GENERATE = "6DCD5682-7FC9-407C-9C5A-8B576C025304";
        public static string OPM_ISOSHM_DELETE_ISOSH = "88A39BB2-847D-480E-8243-1D6E488E3B6F";
        public static string OPM_ISOSHM_EDIT_ISOSH = "D0CEED93-CF3C-4A42-A05B-AF655C3E878C";
        public static string OPM_ISOSHM_ISOSHM = "3964EC07-BB6F-4AF2-87BC-C160006B65DE";
        public static string OPM_ISOSHM_JOINT_ASSOC = "5DB92810-A88E-4301-AF66-8A2B3996E6B6";
        public static string OPM_ISOSHM_MOVE_COMP_ISOSH = "10C0A32A-0709-424C-9894-049C1505A9B1";
        public static string OPM_ISOSHM_NEW_ISOSH = "EBA6577B-8F13-4794-8412-55F42CB40162";
        public static string OPM_ISOSHM_REMOVE_COMP_ISOSH = "0275D1D2-F062-45DB-89DC-9A70F16173CF";
        public static string OPM_ISOSHM_SEL_CONN_COMP = "D594DA78-092B-46E6-A11F-99577BFD3ECD";
        public static string OPM_ISOSHM_SHOW_COMPS_CONN = "BA234DCA-4D5E-44F3-BD20-092123D3262D";
        public static string OPM_ISOSHM_SHOW_ISOSH_COMPS = "CC9A2C94-D6D0-4A1C-B03B-2E1DD7DC16F6";
        public static string OPM_ISOSHM_SHOW_NOT_ASSIGN = "9CD65539-9DF2-4FE3-A6F6-28FF15B5C3FD";
        public static string OPM_ISOSHM_SORT_CONN_COMP = "05A6EB08-BADD-4F30-BFCE-6829C96D7C08";
        public static string OPM_MECHADDIN_CONNECTIVITY_CHECKER = "6BB9F6AA-0638-4593-83AE-6625119E32FD";
        public static string OPM_MECHADDIN_CREATE_IMODEL = "299D6543-CD93-447E-B8D8-7BCDE852895E";
        public static string OPM_MECHADDIN_DASHBOARD = "3959BA62-E30A-47CE-8B60-ADD68A460A0D";
        public static string OPM_MECHADDIN_IL_MANAGER = "867FC9E8-8361-480B-99D3-4E978913D8AE";
        public static string OPM_MECHADDIN_MAKE_VOLUME = "F82EB00C-F64B-4FBD-8DAC-AA89812C633D";
        public static string OPM_MECHADDIN_REFRESH_VOLUME = "69ECEF3E-7E1E-4589-BCDF-23177B4DE71A";
        public static string OPM_MECHADDIN_NOZZLE_MGR = "EB8AD0C4-4726-457E-A31B-EF28E31FA8D0";
        public static string OPM_MECHADDIN_PLACE_CELL = "437AF0EF-B2EB-4D41-9336-3B3569EC8C08";
        public static string OPM_MECHADDIN_PLACE_CUST_COMP = "492D346E-5230-445D-A873-D3C4907C85EA";
        public static string OPM_MECHADDIN_PLACE_FREE_NOZZLE = "5F4E1D07-34B7-428B-B6B6-541D597E9CE5";
        public static string OPM_MECHADDIN_PLACE_EQUIP = "5D8E7A88-3320-44A8-9329-487B408A102A";
        public static string OPM_MECHADDIN_PLACE_NOTE = "740A79CC-28B9-4278-ACB7-B90F44D0F7C2";
        public static string OPM_MECHADDIN_PLACE_WELD = "F05185ED-1AB9-458F-AB45-030481534B9B";
        public static string OPM_MECHADDIN_PLACE_PIPING = "D7BF11E2-0D2E-43FF-9E02-9226B28E10B4";
        public static string OPM_MECHADDIN_PLACE_HVAC = "53B3974D-39D4-4C3B-B9C7-B8537D8C0B10";
        public static string OPM_MECHADDIN_PLACE_SUPPORT = "8F3823E7-EA68-4EC9-9788-F94B8BC8662D";
        public static string OPM_MECHADDIN_PLACE_TAP = "5A2C7228-0119-48D9-88A8-4B673C401B05";
        public static string OPM_MECHADDIN_REPLACE_COMP = "10611223-E3AC-4A60-9C76-4D2B514D410C";
        public static string OPM_PLACE_COSTOM_COMP = "671D7183-A8F3-48D4-B938-BC50F1FF17FC";
        public static string OPM_PLACE_CUSTOM_EQUIP = "59E44E7C-F0EE-4441-884D-1954EEA255D9";
        public static string OPM_PLM_OPIM_ISO = "8CDA3AA0-EFCC-4abd-A6FB-218F3289B114";
        public static string OPM_PLM_CHANGE_SIZE_SPEC = "115A91D7-CDE5-4A5C-B683-018E439656F3";
        public static string OPM_PLM_CONN_CHECK = "0B1F36B7-A608-4299-8195-FAB7BCE1AE83";
        public static string OPM_PLM_DELETE_PL = "F4DFD7B3-8389-4AEE-A2F8-7AE0FA592A35";
        public static string OPM_PLM_EDIT_BENDS = "407F70F7-8A03-459B-8F0F-A934DAF891B3";
        public static string OPM_PLM_EDIT_INSL = "E8859D80-3D28-464A-9E51-F377A39254E7";
        public static string OPM_PLM_EDIT_PL = "C908D4DB-8750-4144-98F4-463D05E3072B";
        public static string OPM_PLM_HIGHLIGHT = "29450DB7-EE9C-4989-BA62-D31D2F2281CD";
        public static string OPM_PLM_ISOLATE = "3E53F687-8011-4596-937C-A5B4A9489F0D";
        public static string OPM_PLM_ISOSHEET_MANAGER = "3A25EB56-1CE3-4A4F-AA82-55B3409BB980";
        public static string OPM_PLM_JOINT_ASSOC = "6E7842C1-7880-41C3-B4BA-6D9A28FF0D91";
        public static string OPM_PLM_MOV_COMP_PL = "BD64EF16-7035-4592-A398-0D13B6714760";
        public static string OPM_PLM_NEW_PIPELINE = "DD3AEE51-911E-49D5-86B7-85BFC3CC3750";
        public static string OPM_PLM_PLM = "E35B5797-348C-4921-8893-7373BFE9E221";
        public static string OPM_PLM_REPLACE_COMP = "D8C4950F-A868-49EE-98F8-3D7F1C133CCE";
        public static string OPM_PLM_SELECT = "FC16DB8A-E4C1-45D5-948C-9046039648AF";
        public static string OPM_PLM_SHOW_ACTIVE = "C870EE3B-87AD-4DE2-8F18-1360540151DF";
        public static string OPM_PLM_SHOW_REF = "99C3F267-01BB-4556-BF56-CBD9BDF25F81";
        public static string OPM_PLM_STRESS_ANALYSIS = "98377740-26CB-4D03-8089-F7D1DFF418D7";
        public static string OPM_PLM_VALID_COMP_SPEC = "75BE196E-4A9D-40A2-9409-D3CC6E7EE14C";
        public static string OPM_PLM_ZOOM = "A671B29C-758A-476E-A070-60C7AC137DF9";
        public static string OPM_STAND_PREF_AUTO_MATCH = "94C9DB78-A0AE-49D1-9647-7836542FA026";
        public static string OPM_STAND_PREF_AUTO_MRU = "C679668C-4AE1-42E2-9207-D0B3F53600D1";
        public static string OPM_STAND_PREF_RELOAD_SPECS = "8FBF46A8-72D9-43D7-AA84-191105037A17";
        public static string OPM_STAND_PREF_USE_AUTO_BRANCH = "DE18D74C-7422-453B-9B97-F5186251DF97";
        public static string OPM_STAND_PREF_USE_AUTO_ELBOW = "365BB9A1-28F3-4CCB-927C-A9F6BAD7C83A";
        public static string OPM_STAND_PREF_USE_AUTO_FLANGE = "73089FE0-7A55-47E8-8630-77E77CD2E8DC";
        public static string OPM_STAND_PREF_USE_SPEC_DEFAULTS = "0B8C4190-4D70-4D01-A535-BFD1067D9D3C";
        public static string OPM_COPY_OPERATION = "82C9A737-2284-4B47-A53C-38643C50617E";
        public static string OPM_MOVE_OPERATION = "A6BDC732-ABAF-49B7-80CE-BE1199D4BC3F";

        // MarkFeature method (id, key, value) of the mechanical API
        private static MethodInfo BMECAPI_MarkFeature = null;
        // MarkFeature method (id) of the mechanical API
        private static MethodInfo BMECAPI_MarkFeatureById = null;
        // Instance of Bentley.Building.Mechanical.Api.BMECApi
        private static Object BMECAPI_Instance = null;

        /// <summary>
        /// Records a feature together with one user-data key/value pair. On the first successful
        /// call it resolves the MarkFeature overload taking exactly three strings, so a target with
        /// different parameter types gives no match and the call fails into the catch. Later calls
        /// skip the reflection work and only invoke the cached method. Null arguments are packed
        /// into the argument array as they are, and what the target does with them is up to it.
        /// </summary>
        public static void MarkFeature(string faetureID, string featureUserDataKey, string featureUserDataValue)
        {
            // The whole body sits in one try, so a failure at any step ends in the catch rather
            // than reaching the caller. That includes a null type, constructor or method from the
            // lookups below.
            try
            {
                // The cache test looks only at this overload's MethodInfo. If an earlier attempt
                // failed before the assignment, the field is still null and the next call repeats
                // the whole load and construction.
                if(BMECAPI_MarkFeature == null)
                {
                    //Creating an instance of Assembly of type Bentley.Building.Mechanical.Api
                    Assembly currentAssembly = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");

                    //Getting Type Bentley.Building.Mechanical.Api.BMECApi
                    Type theType = currentAssembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");

                    //Getting Constructor of type Bentley.Building.Mechanical.Api.BMECApi
                    ConstructorInfo ctorInfo = theType.GetConstructor(Type.EmptyTypes);

                    //Creating an instance of type Bentley.Building.Mechanical.Api.BMECApi
                    BMECAPI_Instance = ctorInfo.Invoke(null);

                    //Getting the Method information
                    BMECAPI_MarkFeature = BMECAPI_Instance.GetType().GetMethod("MarkFeature", new Type[] { typeof(string), typeof(string), typeof(string) });
                }

                //Calling the Methods
                Object[] actionParams2 = { faetureID, featureUserDataKey, featureUserDataValue };
                // Invoke wraps any exception thrown by the target in a TargetInvocationException,
                // which the catch below also absorbs.
                BMECAPI_MarkFeature.Invoke(BMECAPI_Instance, actionParams2);
            }
            catch(Exception ex)
            {
                // The message is copied to a local and then discarded. The method returns normally
                // whether or not the mark was made.
                string exErrMessage = ex.Message;
            }
        }

        /// <summary>
        /// Records a feature by identifier alone. It follows the same load, construct, cache and
        /// invoke sequence as the three-argument overload but resolves the single-string
        /// MarkFeature.
        /// </summary>
        public static void MarkFeature(string faetureID)
        {
            try
            {
                // This test ignores BMECAPI_Instance. Even when the other overload has already
                // created one, a fresh instance is built here and overwrites the shared field.
                if (BMECAPI_MarkFeatureById == null)
                {
                    //Creating an instance of Assembly of type Bentley.Building.Mechanical.Api
                    Assembly currentAssembly = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");

                    //Getting Type Bentley.Building.Mechanical.Api.BMECApi
                    Type theType = currentAssembly.GetType("Bentley.Building.Mechanical.Api.BMECApi");

                    //Getting Constructor of type Bentley.Building.Mechanical.Api.BMECApi
                    ConstructorInfo ctorInfo = theType.GetConstructor(Type.EmptyTypes);

                    //Creating an instance of type Bentley.Building.Mechanical.Api.BMECApi
                    BMECAPI_Instance = ctorInfo.Invoke(null);

                    //Getting the Method information
                    BMECAPI_MarkFeatureById = BMECAPI_Instance.GetType().GetMethod("MarkFeature", new Type[] { typeof(string)});
                }

                //Calling the Methods
                Object[] actionParams2 = { faetureID };
                // Runs on whichever instance is currently in BMECAPI_Instance, which may be one
                // created later by the other overload.
                BMECAPI_MarkFeatureById.Invoke(BMECAPI_Instance, actionParams2);
            }
            catch (Exception ex)
            {
                // Failures end here too, so a caller cannot tell a recorded mark from a failed
                // one.
                string exErrMessage = ex.Message;
            }
        }
    }
}
