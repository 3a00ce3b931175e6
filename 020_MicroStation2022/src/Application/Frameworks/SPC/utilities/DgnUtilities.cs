/*
 * Reads, writes and deletes EC instances and relationships in the open design file through a
 * shared singleton that lazily opens two repository connections: one limited to directly attached
 * models and one whose reference scope comes from a workspace variable. Queries are built as
 * ECQuery objects, run through the persistence service and copied into instance lists; writes go
 * through change sets that skip instances from reference files, referenced-out, or read-only when
 * modifying or deleting. Export walks every instance, converts selected point and vector
 * properties to global coordinates, writes one XML file per class into a data folder, and starts
 * an external isometrics processor. UpgradeDGN reads instances under an older schema version and
 * copies mapped property values onto the current instances with the same GUID. Unit conversions,
 * modifiability checks and instance replacement are resolved at run time by reflection on a
 * mechanical API assembly.
 */
using System;
using System.Collections;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence;
using Bentley.Geometry;
using System.Windows.Forms;
using Bentley.EC.Persistence.Query;
using Bentley.Collections;
using Bentley.ECSystem.Session;
using System.Reflection;
using Bentley.ECObjects;
using System.Collections.Generic;
using Bentley.OPMS.Common;
using Bentley.OPMS.Client.Common;

using System.IO;
namespace Bentley.Plant.Utilities
{
    
    /// <summary>
    /// Utilities to fetch isntances from DGN file for different types.
    /// We can query instnaces user full CalssName or by Full Type.
    /// </summary>
    public class DgnUtilities
    {
        /// <summary>
        /// Single shared instance, created on the first GetInstance call; every caller then shares
        /// the two connection fields below.
        /// </summary>
        private static DgnUtilities m_dgnUtilities;
        
        /// <summary>
        /// Main connection used by GetDGNConnection and by the commit helpers; opened lazily with
        /// attached-only reference scope, or set from outside through SetDGNConnection.
        /// </summary>
        private RepositoryConnection m_dgnECConnection;
        /// <summary>
        /// Second connection used by Export and GetAllInstancesFromDgn; its reference scope depends
        /// on a workspace variable, and SetDGNConnection closes and clears it so that it reopens
        /// with fresh settings.
        /// </summary>
        private RepositoryConnection m_dgnECConnectionForPipelineManager;

        // Variable for faster query perfromance
        private PersistenceService m_persitenceService;
        /// <summary>
        /// Extended parameters passed to most ExecuteQuery calls in this class so the query is
        /// routed through the single provider named in the constructor.
        /// </summary>
        private IExtendedParameters m_providerFilterParam;

        #region DgnUtilitesProperties

        private Hashtable m_AllInstances;
        public Hashtable AllInstances
        {
            get { return m_AllInstances; }
            set { m_AllInstances = value; }
        }
        #endregion //DgnUtilitesProperties

        /// <summary>
        /// Private so that instances only come from GetInstance; it caches the persistence service
        /// and builds the provider filter once for every later query.
        /// </summary>
        private DgnUtilities()
        {
            m_persitenceService = PersistenceServiceFactory.GetService();


            // Create parameter to avoid computing provider
            m_providerFilterParam = ExtendedParameters.Create();

            List<string> destProvider = new List<string>();
            destProvider.Add("Bentley.DGNECPlugin");

            // Stores the provider filter inside the extended parameter set; the list holds exactly
            // one provider name, so queries carrying m_providerFilterParam target only that
            // plugin.
            NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(m_providerFilterParam, new ProviderFilter(
                true,
                destProvider
                ));
        }

        /// <summary>
        /// Lazily creates the shared instance on first call and returns the same object afterwards.
        /// </summary>
        public static DgnUtilities GetInstance()
        {
            if (m_dgnUtilities == null)
            {
                m_dgnUtilities = new DgnUtilities();
            }

            return m_dgnUtilities;
        }

        /// <summary>
        /// Closes any connection already held in either field before adopting the new one, so
        /// callers must not keep using the old connections afterwards. The pipeline-manager
        /// connection is set to null and reopens on its next request; the main field is simply
        /// overwritten by repConn.
        /// </summary>
        public void SetDGNConnection(RepositoryConnection repConn)
        {
            if (m_dgnECConnection != null)
            {
                RepositoryConnectionService rcService = RepositoryConnectionServiceFactory.GetService();
                rcService.Close(m_dgnECConnection, null);
            }

            if (m_dgnECConnectionForPipelineManager != null)
            {
                RepositoryConnectionService rcService = RepositoryConnectionServiceFactory.GetService();
                rcService.Close(m_dgnECConnectionForPipelineManager, null);
                m_dgnECConnectionForPipelineManager = null;
            }

            m_dgnECConnection = repConn;
        }

        /// <summary>
        /// Retrive the current DGN connection
        /// </summary>
        /// <returns></returns>
        public RepositoryConnection GetDGNConnection()
        {
            // Opens the main connection on first use if none is set, otherwise returns the stored
            // one.
            return GetModelerDgnConnection();
        }

        public RepositoryConnection GetDGNConnectionForPipelineManager()
        {
            // Opens the pipeline-manager connection on first use; its reference scope is read from
            // the workspace at that moment and kept until the connection is closed by
            // SetDGNConnection.
            return GetModelerDgnConnectionForPipelineManager();
        }

        /// <summary>
        /// Get the instance from the passed class name
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public ECInstanceList GetInstancesFromDgn(string className, RepositoryConnection dgnConnection)
        { 
            // Looks the class up by name in the plant schema and queries only instances of that
            // exact class (inherited instances excluded); if the lookup yields null, the overload
            // below returns null instead of a list.
            ECInstanceList ecInstList = null;
            IECClass ecClass = SchemaUtilities.PlantSchema.GetClass(className);
            ecInstList = GetInstancesFromDgn(ecClass, dgnConnection);            

            return ecInstList;
        }
        /// <summary>
        /// Returns false for a null instance or when any label already stored for the class,
        /// including subclasses and excluding reference-file instances, matches its display name
        /// ignoring case; an instance that is already in the file therefore clashes with its own
        /// label.
        /// </summary>
        public bool IsUniqueBusinessKey(IECInstance ecInstance, RepositoryConnection dgnConnection)
        {
            if (ecInstance == null)
                return false;

            string businessKey = SchemaUtilities.GetDisplayNameForECInstance(ecInstance, true);

            ArrayList labelList = GetECInstanceDisplayLabelsFromDgn(ecInstance.ClassDefinition.Name);
            for (int i = 0; i < labelList.Count; i++)
            {
                // ToUpper on both sides makes the comparison case-insensitive, so "P-101" and
                // "p-101" count as the same key.
                if (businessKey.ToUpper() == (labelList[i] as string).ToUpper())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the instances from passed class, optionally including inherited instances
        /// </summary>
        /// <param name="ecClass"></param>
        /// <returns></returns>
        public ECInstanceList GetInstancesFromDgn(IECClass searchClass,RepositoryConnection dgnConnection, bool getInheritedObjects)
        {

            // A null class gives null rather than an empty list, so callers must check for null.
            if (searchClass != null)
            {
                // Build search criteria ECQUery
                ECQuery qry = new ECQuery();
                // The second argument decides whether instances of derived classes are also
                // returned.
                qry.AddSearchClass(searchClass, getInheritedObjects);
                qry.SelectClause.SelectAllProperties = true;
             
                // Runs through the query overload, which uses the persistence service without the
                // provider filter and returns an empty list when nothing matches.
                return GetInstancesFromDgn(qry,dgnConnection);
            }
            return null;
        }
        /// <summary>
        /// Exports every instance of the pipeline-manager connection as per-class XML plus a
        /// runfile, then launches the isometrics processor on that folder. Steps must stay in this
        /// order: the export folder is wiped and recreated before data files are written, and the
        /// processor is started only after all files exist.
        /// </summary>
        public void Export()
        {
            // Default export folder under the user's local application data, ending in a backslash
            // because later paths are appended directly.
            string fsrPluginInstallLocation= Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Bentley\OPIM\OPMExport\";
            string strConfigVar = WorkspaceUtilities.GetConfigVar("OPM_OPIM_ECXML_EXPORT_PATH");
            if (!string.IsNullOrEmpty(strConfigVar))
            {
                // A configured path gets a trailing backslash if it lacks one, e.g. "C:\out"
                // becomes "C:\out\", so "data\" and "runfile.ini" append correctly.
                fsrPluginInstallLocation = strConfigVar.EndsWith(@"\") ? strConfigVar : strConfigVar + @"\";
            }

            string strInstall = string.Empty;
            // A 64-bit process (pointer size 8) or a 32-bit process on a 64-bit OS
            // (PROCESSOR_ARCHITEW6432 set) looks under ProgramFiles(x86); only a 32-bit process on
            // a 32-bit OS uses ProgramFiles.
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                strInstall = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + @"\Bentley\OpenPlantIsometricsManager V8i\OpenPlantIsometricsManager\";
            }
            else
            {
                strInstall = Environment.GetEnvironmentVariable("ProgramFiles") + @"\Bentley\OpenPlantIsometricsManager V8i\OpenPlantIsometricsManager\";
            }

            // If the processor's install folder is missing, the export stops before touching the
            // export folder, so no files are deleted.
            if (!Directory.Exists(strInstall))
            {
                return;
            }

            // Isometric style written into runfile.ini; the workspace variable overrides the
            // default when set to a non-empty value.
            string strStyle = "IFC";
            strConfigVar = WorkspaceUtilities.GetConfigVar("OPM_OPIM_ECXML_EXPORT_STYLE");
            if (!string.IsNullOrEmpty(strConfigVar))
            {
                strStyle = strConfigVar;
            }

            // Passed to the processor as its -wp argument; the current project name replaces the
            // default when the workspace defines one.
            string ustnUnit = "OPModeler_Imperial";
            string currentProjectName = WorkspaceUtilities.GetConfigVar("_USTN_PROJECTNAME");
            if (!string.IsNullOrEmpty(currentProjectName))
            {
                ustnUnit = currentProjectName;
            }

            // SetupOPIMExportDirectory returns true only after an IO error it has already
            // reported, so the export ends here without writing data.
            if (SetupOPIMExportDirectory(fsrPluginInstallLocation, strStyle))
            {
                return;
            }
            // Relationship instances can appear both in this list and as relationships of other
            // instances, so two dictionaries keyed by class name collect the XML text, and
            // alreadyaddedRelationshipInstance prevents writing the same relationship twice from
            // the second route.
            ArrayList additemList = GetEverythingFromDgn(GetDGNConnectionForPipelineManager());
            Dictionary<string, string> dictionaryInstance = new Dictionary<string, string>();
            Dictionary<string, string> dictionaryRelationshipInstance = new Dictionary<string, string>();
            List<string> alreadyaddedRelationshipInstance = new List<string>();
            IECInstance ecInst = null;
            for (int i = 0; i < additemList.Count; i++)
            {
                ecInst = additemList[i] as IECInstance;
                ECRelationshipInstance relationshipInstance = ecInst as ECRelationshipInstance;
                if (relationshipInstance == null)
                {
                    // Each class name gets its own accumulated XML text, later written to
                    // "<ClassName>.xml".
                    if (!dictionaryInstance.ContainsKey(ecInst.ClassDefinition.Name))
                    {
                        dictionaryInstance.Add(ecInst.ClassDefinition.Name, "");
                    }
                    string stringInstance = dictionaryInstance[ecInst.ClassDefinition.Name];
                    // Opening element carries the class name as tag and the instance id as
                    // attribute; the closing tag is added after all properties.
                    stringInstance += string.Format("<{0} instanceID=\"{1}\" xmlns=\"OpenPlant_3D.01.07\"> ", ecInst.ClassDefinition.Name, ecInst.InstanceId) + Environment.NewLine;

                    // Holds global coordinate values keyed by property name (e.g. "LOCATION_X");
                    // these replace the stored local values when properties are written below.
                    // Classes that match none of the branches keep an empty map and export their
                    // stored values unchanged.
                    Dictionary<string, double> transform = new Dictionary<string, double>();
                    List<string> ParentRelationships = new List<string>();
                    List<string> lPoint = new List<string>();
                    List<string> lVec = new List<string>();


                    // Ports read their transform from the parent component or nozzle reached
                    // through one of the two listed relationships, and convert LOCATION as a point
                    // plus DIRECTION and ORIENTATION as vectors.
                    if (SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "PORT"))
                    {
                        ParentRelationships.Add("PIPING_COMPONENT_HAS_PORT");
                        ParentRelationships.Add("NOZZLE_HAS_PORT");
                        lPoint.Add("LOCATION");
                        lVec.Add("DIRECTION");
                        lVec.Add("ORIENTATION");
                        transform = UpdateInstanceCoordToGlobal(ecInst, true, ParentRelationships, lPoint, false, lVec);
                    }
                    else if (SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "WELD") || SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "SEAL"))
                    {
                        // Welds and seals use their own transform and convert the P1 and P2 end
                        // points.
                        lPoint.Add("P1");
                        lPoint.Add("P2");
                        transform = UpdateInstanceCoordToGlobal(ecInst, false, ParentRelationships, lPoint, false, lVec);
                    }
                    else if (SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "BOLT") || SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "CLAMP_CONNECTOR")
                        || SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "GLAND") || SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "MECHANICAL_JOINT_KIT")
                        || SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "NUT"))
                    {
                        // Bolts, clamps, glands, joint kits and nuts convert only their P1 point
                        // with their own transform.
                        lPoint.Add("P1");
                        transform = UpdateInstanceCoordToGlobal(ecInst, false, ParentRelationships, lPoint, false, lVec);
                    }
                    else if (SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "SUPPORT"))
                    {
                        // Supports and notes pass OverwriteAsOrigin true: the named point is
                        // ignored and the transform applied to (0,0,0), so the exported point is
                        // the transform's image of the origin.
                        lPoint.Add("SUPPORT_POINT");
                        transform = UpdateInstanceCoordToGlobal(ecInst, false, ParentRelationships, lPoint, true, lVec);
                    }
                    else if (SchemaUtilities.IsClassOfType(ecInst.ClassDefinition, "NOTE"))
                    {
                        lPoint.Add("LOCATION");
                        transform = UpdateInstanceCoordToGlobal(ecInst, false, ParentRelationships, lPoint, true, lVec);
                    }
                    foreach (IECPropertyValue pv in ecInst)
                    {
                       
                        // Non-empty date-time values are written as DateTime tick counts rather
                        // than text; DateTime.Parse throws if the stored string cannot be parsed,
                        // which aborts the whole export.
                        if ("datetime" == pv.Type.Name.ToLower() && !pv.IsNull && !string.IsNullOrEmpty(pv.StringValue))
                        {
                            System.DateTime dt = System.DateTime.Parse(pv.StringValue);
                            stringInstance += "<" + pv.Property.Name + ">" + dt.Ticks + "</" + pv.Property.Name + ">" + Environment.NewLine;

                        }
                        else if(pv.Property.Name == "TRANSFORMATION_MATRIX")
                        {
                            // The transformation matrix value is written as its raw string,
                            // without an element wrapper or escaping.
                            stringInstance += pv.StringValue + Environment.NewLine;
                        }
                        else if (transform.ContainsKey(pv.Property.Name))
                        {
                            // Converted global coordinates replace the stored value for properties
                            // found in the transform map.
                            stringInstance += "<" + pv.Property.Name + ">" + transform[pv.Property.Name] + "</" + pv.Property.Name + ">" + Environment.NewLine;
                        }
                        else
                        {
                            // SecurityElement.Escape converts XML special characters, so a value
                            // "A<B" is written as "A&lt;B".
                            stringInstance += "<" + pv.Property.Name + ">" + System.Security.SecurityElement.Escape(pv.StringValue) + "</" + pv.Property.Name + ">" + Environment.NewLine;
                        }
                    }

                    stringInstance += "</" + ecInst.ClassDefinition.Name + ">" + Environment.NewLine;
                    dictionaryInstance[ecInst.ClassDefinition.Name] = stringInstance;
                    // Relationships reached from this instance are written as self-closing
                    // elements with source and target class and id attributes, grouped by
                    // relationship class name.
                    IECRelationshipInstanceCollection ecInst_Related_Relationship = ecInst.GetRelationshipInstances();
                    foreach (IECRelationshipInstance ecRelationshipInst in ecInst_Related_Relationship)
                    {
                        // Deduplication by relationship instance id, so a relationship met from
                        // both of its ends is written once.
                        if (!alreadyaddedRelationshipInstance.Contains(ecRelationshipInst.InstanceId))
                        {
                            if (!dictionaryRelationshipInstance.ContainsKey(ecRelationshipInst.ClassDefinition.Name))
                            {
                                dictionaryRelationshipInstance.Add(ecRelationshipInst.ClassDefinition.Name, string.Empty);
                            }
                            string relationshipInst = dictionaryRelationshipInstance[ecRelationshipInst.ClassDefinition.Name];
                            relationshipInst += string.Format("<{0} instanceID=\"{1}\" sourceClass=\"{2}\" sourceInstanceID=\"{3}\" targetClass=\"{4}\" targetInstanceID=\"{5}\" xmlns=\"OpenPlant_3D.01.07\" />",
                                                              ecRelationshipInst.ClassDefinition.Name, ecRelationshipInst.InstanceId, ecRelationshipInst.Source.ClassDefinition.Name,
                                                              ecRelationshipInst.Source.InstanceId, ecRelationshipInst.Target.ClassDefinition.Name, ecRelationshipInst.Target.InstanceId) + Environment.NewLine;
                            alreadyaddedRelationshipInstance.Add(ecRelationshipInst.InstanceId);
                            dictionaryRelationshipInstance[ecRelationshipInst.ClassDefinition.Name] = relationshipInst;

                        }
                    }
                }
                else
                {
                    // Relationship instances returned directly by the query are written with all
                    // their properties as child elements, like ordinary instances; they are not
                    // checked against alreadyaddedRelationshipInstance.
                    if (!dictionaryRelationshipInstance.ContainsKey(ecInst.ClassDefinition.Name))
                    {
                        dictionaryRelationshipInstance.Add(ecInst.ClassDefinition.Name, "");
                    }
                    string relationshipInst = dictionaryRelationshipInstance[ecInst.ClassDefinition.Name];

                    relationshipInst += string.Format("<{0} instanceID=\"{1}\" xmlns=\"OpenPlant_3D.01.07\"> ", ecInst.ClassDefinition.Name, ecInst.InstanceId) + Environment.NewLine;
                    foreach (IECPropertyValue pv in ecInst)
                    {
                            relationshipInst += "<" + pv.Property.Name + ">" + System.Security.SecurityElement.Escape(pv.StringValue) + "</" + pv.Property.Name + ">" + Environment.NewLine;
                        
                    }
                    relationshipInst += "</" + ecInst.ClassDefinition.Name + ">" + Environment.NewLine;
                    dictionaryRelationshipInstance[ecInst.ClassDefinition.Name] = relationshipInst;
                }
            }
            foreach (KeyValuePair<string, string> inst in dictionaryInstance)
            {
                // Each file wraps the accumulated elements in a single ECInstances root element;
                // WriteAllText overwrites any existing file of that name.
                string writestring = "<ECInstances>" + Environment.NewLine + inst.Value + "</ECInstances>";
                System.IO.File.WriteAllText(fsrPluginInstallLocation + @"data\" + inst.Key + @".xml", writestring);
            }
            foreach (KeyValuePair<string, string> inst in dictionaryRelationshipInstance)
            {
                string writestring = "<ECInstances>" + Environment.NewLine + inst.Value + "</ECInstances>";
                System.IO.File.WriteAllText(fsrPluginInstallLocation + @"data\" + inst.Key + @".xml", writestring);
            }
            // Appends the processor's folder to this process's PATH, so child processes inherit
            // it, unless it is already the last entry or appears between semicolons; e.g. "X;Y"
            // becomes "X;Y;<install>" only once across repeated exports.
            string path = Environment.GetEnvironmentVariable("Path") ?? string.Empty;
            if (!path.EndsWith(@";" + strInstall) && !path.Contains(@";" + strInstall + @";"))
            {
                path = path + @";" + strInstall;
                Environment.SetEnvironmentVariable("Path", path);
            }

            //Generate Isometrics.
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
            processStartInfo.WorkingDirectory = fsrPluginInstallLocation;
            processStartInfo.FileName = strInstall + "Bentley.Isometrics.Processor.exe";
            // Builds arguments like -wp"<project>" -ws"RUN_FILE=<export folder>\runfile.ini"; the
            // process is started without waiting for it to finish.
            processStartInfo.Arguments = "-wp\"" + ustnUnit + "\"  -ws\"RUN_FILE=" + processStartInfo.WorkingDirectory + "\\runfile.ini\"";
            System.Diagnostics.Process.Start(processStartInfo);

        }


        /// <summary>
        /// Converts named point and vector properties of ecInst from local to global coordinates
        /// and returns them keyed as "&lt;name&gt;_X/_Y/_Z". The transform comes from ecInst
        /// itself, or with bReadTranfFromPareant from the source of the first relationship whose
        /// class name is listed in lParentRelationships. Values are scaled to UORs before the
        /// transform and back afterwards; e.g. with 1000 UOR per sub-unit and a transform that
        /// moves points 500 UOR along X, LOCATION_X 2 becomes 2000, then 2500, and is returned as
        /// 2.5.
        /// </summary>
        private Dictionary<string, double> UpdateInstanceCoordToGlobal(IECInstance ecInst, bool bReadTranfFromPareant, ICollection<string> lParentRelationships,
                                                                        IEnumerable<string> lPointName, bool OverwriteAsOrigin, IEnumerable<string> lVecName)
        {
            Dictionary<string, double> result = new Dictionary<string, double>();

            IECInstance TransformInstance = null;
            if (bReadTranfFromPareant)
            {
                IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
                foreach (IECRelationshipInstance i in relInstances)
                {
                    if (lParentRelationships.Contains(i.ClassDefinition.Name))
                    {
                        TransformInstance = i.Source;
                        break;
                    }
                }
            }
            else
            {
                TransformInstance = ecInst;
            }
            // No matching parent relationship gives an empty map, so Export writes the stored
            // local values unchanged.
            if (TransformInstance == null)
            {
                return result;
            }

            // Without a TRANSFORMATION_MATRIX property the result is also empty.
            IECPropertyValue pvTransf = TransformInstance.GetPropertyValue("TRANSFORMATION_MATRIX");
            if (pvTransf == null)
            {
                return result;
            }

            // The property value is cast to a struct value and read as twelve named members M00 to
            // M11; a missing member or a non-struct value throws here.
            IECStructValue st = (IECStructValue)pvTransf;
            DTransform3d xf = new DTransform3d(st["M00"].DoubleValue, st["M01"].DoubleValue, st["M02"].DoubleValue, st["M03"].DoubleValue,
                st["M04"].DoubleValue, st["M05"].DoubleValue, st["M06"].DoubleValue, st["M07"].DoubleValue,
                st["M08"].DoubleValue, st["M09"].DoubleValue, st["M10"].DoubleValue, st["M11"].DoubleValue);

            // Resolved by reflection on each call; any error there is rethrown and stops the
            // export.
            double UORPerSub = GetUORPerSubForCurrentDgn();

            foreach (string pointName in lPointName)
            {
                DPoint3d point = DPoint3d.FromXYZ(0.0, 0.0, 0.0);

                // A missing or null X, Y or Z property leaves that coordinate at 0 before the
                // transform is applied.
                if (!OverwriteAsOrigin)
                {
                    IECPropertyValue pv = ecInst.GetPropertyValue(pointName + "_X");
                    if (pv != null && !pv.IsNull)
                    {
                        point.X = pv.DoubleValue * UORPerSub;
                    }

                    pv = ecInst.GetPropertyValue(pointName + "_Y");
                    if (pv != null && !pv.IsNull)
                    {
                        point.Y = pv.DoubleValue * UORPerSub;
                    }

                    pv = ecInst.GetPropertyValue(pointName + "_Z");
                    if (pv != null && !pv.IsNull)
                    {
                        point.Z = pv.DoubleValue * UORPerSub;
                    }

                }

                xf.MultiplyInPlace(ref point);

                // Keys that are already present are kept, so if a name appears twice in lPointName
                // only its first result is recorded.
                if (!result.ContainsKey(pointName + "_X"))
                    result.Add(pointName + "_X", point.X / UORPerSub);

                if (!result.ContainsKey(pointName + "_Y"))
                    result.Add(pointName + "_Y", point.Y / UORPerSub);

                if (!result.ContainsKey(pointName + "_Z"))
                    result.Add(pointName + "_Z", point.Z / UORPerSub);
            }

            foreach (string vecName in lVecName)
            {
                // Vectors follow the same read, scale, transform and unscale steps as points, but
                // are never overwritten with the origin.
                DVector3d vec = DVector3d.FromXYZ(0, 0, 0);

                IECPropertyValue pv = ecInst.GetPropertyValue(vecName + "_X");
                if (pv != null && !pv.IsNull)
                {
                    vec.X = pv.DoubleValue * UORPerSub;
                }

                pv = ecInst.GetPropertyValue(vecName + "_Y");
                if (pv != null && !pv.IsNull)
                {
                    vec.Y = pv.DoubleValue * UORPerSub;
                }

                pv = ecInst.GetPropertyValue(vecName + "_Z");
                if (pv != null && !pv.IsNull)
                {
                    vec.Z = pv.DoubleValue * UORPerSub;
                }

                // The vector overload of MultiplyInPlace is used here, as opposed to the point
                // overload above.
                xf.MultiplyInPlace(ref vec);

                if (!result.ContainsKey(vecName + "_X"))
                    result.Add(vecName + "_X", vec.X / UORPerSub);

                if (!result.ContainsKey(vecName + "_Y"))
                    result.Add(vecName + "_Y", vec.Y / UORPerSub);

                if (!result.ContainsKey(vecName + "_Z"))
                    result.Add(vecName + "_Z", vec.Z / UORPerSub);
            }

            return result;
        }

        /// <summary>
        /// Empties the export folder of all files and subfolders, recreates its "data" subfolder
        /// and writes runfile.ini with the isometric style, operation type and data directory.
        /// Returns true only when an IOException occurred (after showing its message), which tells
        /// Export to stop; other exception types propagate to the caller.
        /// </summary>
        static bool SetupOPIMExportDirectory(string fsrFolder, string strStyle)
        {
            try
            {
                if (Directory.Exists(fsrFolder))
                {
                    DirectoryInfo dir = new DirectoryInfo(fsrFolder);
                    foreach (FileInfo fileInfo in dir.GetFiles())
                        fileInfo.Delete();
                    foreach (DirectoryInfo directoryInfo in dir.GetDirectories())
                        directoryInfo.Delete(true);
                }
                System.IO.Directory.CreateDirectory(fsrFolder + @"\data");
                // The data directory is built as fsrFolder + "data", so fsrFolder must end with a
                // backslash for the path to be right, which Export ensures.
                string strWriteRunfile = @"ISOMETRIC_STYLE=" + strStyle + Environment.NewLine + "OPERATION_TYPE=ECXML" + Environment.NewLine + "ECXML_DIRECTORY=" + fsrFolder + @"data";

                System.IO.File.WriteAllText(fsrFolder + @"runfile.ini", strWriteRunfile);

            }
            catch (System.IO.IOException iex)
            {
                System.Windows.Forms.MessageBox.Show(iex.Message);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the instances from user defined ECQuery object.
        /// </summary>
        /// <param name="qry"></param>
        /// <returns></returns>
        public ECInstanceList GetInstancesFromDgn(ECQuery qry, RepositoryConnection dgnConnection)
        {
            // Returns an empty list, never null, when the query yields nothing.
            ECInstanceList ecInstList = new ECInstanceList();
            // Page size -1 is passed and every page is read through ElementsInAllPages; the using
            // block disposes the results even on the early return.
            using (QueryResults results = PersistenceServiceFactory.GetService().ExecuteQuery(dgnConnection, qry, -1))
            {
                if (results == null || results.Count == 0)
                {
                    return ecInstList;
                }
                // Iterate through all items.
                foreach (IECInstance ecInst in results.ElementsInAllPages)
                {
                    ecInstList.Add(ecInst);
                }
                results.Dispose();
            }

            return ecInstList;
        }

        /// <summary>
        /// Get the instances from passed class (non inherited instances)
        /// </summary>
        /// <param name="ecClass"></param>
        /// <returns></returns>
        public ECInstanceList GetInstancesFromDgn(IECClass searchClass, RepositoryConnection dgnConnection)
        {           
            // Non-inherited overload: only instances of exactly searchClass are returned.
            return GetInstancesFromDgn(searchClass, dgnConnection, false);
        }


        /// <summary>
        /// Queries the grandparent by its instance id with a nested related-instance selection
        /// (grandparent via RelationshipClass1 to ParentClass, then via RelationshipClass2 to
        /// ChildClass) plus all forward relationships, searching ParentClass polymorphically. From
        /// the results it keeps the targets of relationships whose source id equals the
        /// grandparent's id, and points each such relationship's Source at the passed grandparent
        /// object.
        /// </summary>
        public ECInstanceList GetRelatedInstances(IECInstance GrandParentInstance, string RelationshipClass1, string ParentClass, string RelationshipClass2, string ChildClass, RepositoryConnection dgnConnection)
        {
            ECInstanceList ecInstList = new ECInstanceList();

            IECSchema instSchema = SchemaUtilities.PlantSchema;

            // The base query targets the grandparent's class and is narrowed to its single id
            // below.
            ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { GrandParentInstance.ClassDefinition.Name });
            qry.SelectClause.SelectAllProperties = true;

            ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { GrandParentInstance.InstanceId });
            qry.WhereClause.Add(instanceIdExpr);

            QueryRelatedClassSpecifier relatedClassSpec1 = new QueryRelatedClassSpecifier(SchemaUtilities.PlantSchema, null, RelationshipClass1,
                            RelatedInstanceDirection.Forward, ParentClass);
            // Both polymorphic flags let derived relationship and related classes match, for this
            // and the second specifier.
            relatedClassSpec1.IsRelationshipPolyMorphic = true;
            relatedClassSpec1.IsRelatedPolyMorphic = true;
            RelatedInstanceSelectCriteria relatedInstCriteria1 = new RelatedInstanceSelectCriteria(relatedClassSpec1, true);           
            QueryRelatedClassSpecifier relatedClassSpec2 = new QueryRelatedClassSpecifier(SchemaUtilities.PlantSchema, null, RelationshipClass2,
                            RelatedInstanceDirection.Forward, ChildClass);
            relatedClassSpec2.IsRelationshipPolyMorphic = true;
            relatedClassSpec2.IsRelatedPolyMorphic = true;
            RelatedInstanceSelectCriteria relatedInstCriteria2 = new RelatedInstanceSelectCriteria(relatedClassSpec2, true);

            // Nesting the second criteria inside the first selects children of the parents rather
            // than further relatives of the grandparent.
            relatedInstCriteria1.SelectedRelatedInstances.Add(relatedInstCriteria2);
            qry.SelectClause.SelectedRelatedInstances.Add(relatedInstCriteria1);
             QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

            qry.AddSearchClass(SchemaUtilities.PlantSchema.GetClass(ParentClass), true);

            // LoadPrimaryClassOnly together with the provider filter is used for all filtered
            // queries in this class; a null result gives an empty list.
            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);
            if (results == null)
            {
                return ecInstList;
            }
            foreach (IECInstance ecInst in results.ElementsInAllPages)
            {
                IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
                if (relInstances != null)
                {
                    foreach (IECRelationshipInstance relInst in relInstances)
                    {
                        if (relInst.Source.InstanceId == GrandParentInstance.InstanceId)
                        {
                            // Replacing Source with the caller's object makes the returned targets
                            // hang off the same grandparent instance the caller holds.
                            relInst.Source = GrandParentInstance;
                            ecInstList.Add(relInst.Target);
                        }

                    }                    
                }
            }
            return ecInstList;
        }

        /// <summary>
        /// Re-reads ecInstance by id with every associated relationship selected forward, so the
        /// returned copy carries its related instances. Each associated-item string is split on '|'
        /// and its second part is the relationship class name; e.g. "X|REL" selects relationship
        /// "REL" with the first source class of that relationship as the related class. A string
        /// with no '|' throws IndexOutOfRangeException. When the query finds nothing, the passed
        /// instance is returned unchanged.
        /// </summary>
        public IECInstance FillAssociatedItemsFromDgn(IECInstance ecInstance, RepositoryConnection dgnConnection)
        {
            ArrayList associatedItems = SchemaUtilities.GetAssociatedItems(ecInstance.ClassDefinition);
            IECSchema instSchema = SchemaUtilities.PlantSchema;

            ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ecInstance.ClassDefinition.Name });
            qry.SelectClause.SelectAllProperties = true;

            ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ecInstance.InstanceId });
            qry.WhereClause.Add(instanceIdExpr);

            for (int i = 0; i < associatedItems.Count; i++)
            {
                string strAssociated = associatedItems[i] as string;
                char[] strSeparators = new char[] { '|' };
                string[] strAssociatedParts = strAssociated.Split(strSeparators);

                IECRelationshipClass relationShipClass = SchemaUtilities.PlantSchema.GetClass(strAssociatedParts[1]) as IECRelationshipClass;

                QueryRelatedClassSpecifier relatedClassSpec = new QueryRelatedClassSpecifier(SchemaUtilities.PlantSchema, null, strAssociatedParts[1],
                    RelatedInstanceDirection.Forward, relationShipClass.Source.GetClasses()[0].Class.Name);
                relatedClassSpec.IsRelationshipPolyMorphic = true;
                relatedClassSpec.IsRelatedPolyMorphic = true;
                RelatedInstanceSelectCriteria relatedInstCriteria = new RelatedInstanceSelectCriteria(relatedClassSpec, true);

                qry.SelectClause.SelectedRelatedInstances.Add(relatedInstCriteria);
            }

            // Uses the unfiltered query overload, so the provider filter is not applied here.
            ECInstanceList primaryInstances = GetInstancesFromDgn(qry, dgnConnection);

            // Get the inst with related associated items, if any
            if (primaryInstances.Count > 0)
            {
                return primaryInstances[0] as IECInstance;
            }

            return ecInstance;
        }

        /// <summary>
        /// Loads every instance of ParentClass (including derived classes) with all forward
        /// relationships and returns only relationships whose class name equals RelationshipClass
        /// exactly, so derived relationship classes are not included; ChildClass is not used in the
        /// filtering.
        /// </summary>
        public ECInstanceList GetRelationshipInstances(string ParentClass, string ChildClass, string RelationshipClass, RepositoryConnection dgnConnection)
        {
            ECInstanceList CompleteRelationshipList = new ECInstanceList();

            IECSchema searchSchema = SchemaUtilities.PlantSchema;
            ECQuery qry = QueryHelper.CreateQuery(searchSchema, new string[1] { ParentClass });
            qry.SelectClause.SelectAllProperties = true;

            QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

            qry.AddSearchClass(SchemaUtilities.PlantSchema.GetClass(ParentClass), true);

            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);
            if (results == null)
            {
                return CompleteRelationshipList;
            }

            // Reads results by index up to Count, then disposes them after the loop.
            for (int i = 0; i < results.Count; i++)
            {
                IECInstance ecInst = results[i];
                IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
                if (relInstances != null)
                {
                    foreach (IECRelationshipInstance relInst in relInstances)
                    {
                        if (relInst.ClassDefinition.Name == RelationshipClass)
                        {
                            CompleteRelationshipList.Add(relInst);
                        }
                    }
                }
            }

            results.Dispose();

            return CompleteRelationshipList;
        }

        /// <summary>
        /// Asks the provider for every instance in the repository by setting the
        /// "SelectAllFromDatabase" extended value on a query with no search class, and copies all
        /// pages into an ArrayList; Export relies on this list including relationship instances.
        /// </summary>
        public ArrayList GetEverythingFromDgn(RepositoryConnection dgnConnection)
        {
            ArrayList ecInstList = new ArrayList();
            ECQuery qry = new ECQuery();
            qry.ExtendedDataValueSetter["SelectAllFromDatabase"] = "yes";
            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, 0);
            foreach(IECInstance inst in results.ElementsInAllPages)
            {
                ecInstList.Add(inst);
            }
            results.Dispose();
            return ecInstList;
        }
        /// <summary>
        /// Maps instance id to GUID for every instance with a non-blank GUID, reading the
        /// select-all query page by page with a page size of 10000. Dictionary.Add throws
        /// ArgumentException if the same instance id is met twice.
        /// </summary>
        public Dictionary<string, string> GetAllGUIDsFromDgn(RepositoryConnection dgnConnection)
        {
            Dictionary<string, string> allInst = new Dictionary<string, string>();
            ECQuery qry = new ECQuery();
            qry.ExtendedDataValueSetter["SelectAllFromDatabase"] = "yes";
            
            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, 10000);

            for (int j = 0; j < results.PageCount; j++)
            {
                results.GotoPage(j);
                foreach (IECInstance ecInst in results.ElementsInCurrentPage)
                {
                    IECPropertyValue pvGUID = ecInst.GetPropertyValue("GUID");
                    // Null, missing, empty or whitespace-only GUID values are skipped.
                    if (pvGUID != null && !pvGUID.IsNull && pvGUID.StringValue.Trim() != string.Empty)
                    {
                        allInst.Add(ecInst.InstanceId, pvGUID.StringValue);
                    }
                }
            }
            results.Dispose();

            return allInst;
        }
        /// <summary>
        /// Same id-to-GUID map as GetAllGUIDsFromDgn, but built with one query per domain class of
        /// the plant schema and pages of 1000. An instance id returned by more than one class query
        /// makes Add throw; the finally block still disposes that class's results.
        /// </summary>
        public Dictionary<string, string> GetAllGUIDsFromDgnPerClass(RepositoryConnection dgnConnection)
        {
            Dictionary<string, string> allInst = new Dictionary<string, string>();
            //for each domain class
            foreach (IECClass domainClass in SchemaUtilities.PlantSchema.GetDomainClasses())
            {
                ECQuery qry;
                QueryResults results = null;
                qry = new ECQuery(new IECClass[] { domainClass });
                qry.SelectClause.SelectAllProperties = true;
                try
                {
                    results = m_persitenceService.ExecuteQuery(dgnConnection, qry, 1000);

                    for (int j = 0; j < results.PageCount; j++)
                    {
                        results.GotoPage(j);
                        foreach (IECInstance ecInst in results.ElementsInCurrentPage)
                        {
                            IECPropertyValue pvGUID = ecInst.GetPropertyValue("GUID");
                            if (pvGUID != null && !pvGUID.IsNull && pvGUID.StringValue.Trim() != string.Empty)
                            {
                                allInst.Add(ecInst.InstanceId, pvGUID.StringValue);
                            }
                        }
                    }
                }
                finally
                {
                    if (results != null)
                        results.Dispose();
                }
            }

            return allInst;
        }
                /// <summary>
                /// Loads ParentInstance by id with all forward relationships and returns the
                /// targets of relationships whose source id is the parent's id; RelationshipClass
                /// and ChildClass are not used to filter them, ChildClass only has to be non-null.
                /// A null parent or child class returns an empty list.
                /// </summary>
                public ECInstanceList GetRelatedInstances(IECInstance ParentInstance, IECRelationshipClass RelationshipClass, IECClass ChildClass, RepositoryConnection dgnConnection)
        {
            ECInstanceList ecInstList = new ECInstanceList();
            if (ParentInstance != null &&  ChildClass != null)
            {
                IECSchema instSchema = SchemaUtilities.PlantSchema;

                ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ParentInstance.ClassDefinition.Name });
                qry.SelectClause.SelectAllProperties = true;

                ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ParentInstance.InstanceId });
                qry.WhereClause.Add(instanceIdExpr);
                QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

                QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);

                if (results != null && results.Count > 0)
                {
                    // Only the first result is examined, since the query is narrowed to one
                    // instance id.
                    IECInstance ecInst = results[0];
                    IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
                    if (relInstances != null)
                    {
                        foreach (IECRelationshipInstance relInst in relInstances)
                        {
                            if (relInst.Source.InstanceId == ParentInstance.InstanceId)
                            {
                                ecInstList.Add(relInst.Target);
                            }
                        }
                    }
                }

                results.Dispose();
            }

            return ecInstList;
        }

        /// <summary>
        /// Finds the first relationship from ParentInstance to ChildInstance by instance ids and
        /// deletes it through the main connection from GetDGNConnection, then saves ParentInstance
        /// as modified on dgnConnection. Either commit is silently skipped when CommitECinstance's
        /// reference, referenced-out or read-only checks apply; a null argument does nothing.
        /// </summary>
        public void DeleteRelationshipForInstances(IECInstance ParentInstance, IECInstance ChildInstance, IECRelationshipClass RelationshipClass, RepositoryConnection dgnConnection)
        {
            if (ParentInstance == null || ChildInstance == null)
            {
                return;
            }

            IECSchema instSchema = SchemaUtilities.PlantSchema;

            ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ParentInstance.ClassDefinition.Name });
            qry.SelectClause.SelectAllProperties = true;

            ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ParentInstance.InstanceId });
            qry.WhereClause.Add(instanceIdExpr);
            QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);

            if (results == null || results.Count == 0)
            {
                return;
            }
            IECInstance ecInst = results[0]; 
            IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
            if (relInstances == null)
            {
                results.Dispose();
                return;
            }
            
                foreach (IECRelationshipInstance relInst in relInstances)
                {
                    // Matching is by source and target id only, so any relationship class between
                    // the two instances qualifies; the break limits deletion to one relationship.
                    if (relInst.Source.InstanceId == ParentInstance.InstanceId && relInst.Target.InstanceId==ChildInstance.InstanceId)
                    {
                        DeleteECInstanceFromDgn(relInst, GetDGNConnection());
                        break;
                    }

                }

            results.Dispose();
            SaveModifiedInstance(ParentInstance, dgnConnection);
        }

        /// <summary>
        /// Loads ChildInstance with its forward relationships and deletes, in a single change set
        /// on the main connection, every relationship whose target is the child and whose source
        /// class name equals ParentClass.Name exactly (derived parent classes are not matched).
        /// </summary>
        public void DeleteAllRelationshipsToParent(IECInstance ChildInstance, IECRelationshipClass RelationshipClass, IECClass ParentClass, RepositoryConnection dgnConnection)
        {
            if (ChildInstance == null || ParentClass == null)
            {
                return;
            }

            IECSchema instSchema = SchemaUtilities.PlantSchema;
            

            ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ChildInstance.ClassDefinition.Name });
            qry.SelectClause.SelectAllProperties = true;

            ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ChildInstance.InstanceId });
            qry.WhereClause.Add(instanceIdExpr);
            QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);
            ArrayList relInstListToDelete = new ArrayList();

            if (results == null || results.Count == 0)
            {
                return;
            }
            IECInstance ecInst = results[0];
            IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
            if (relInstances == null)
            {
                results.Dispose();
                return;
            }

            foreach (IECRelationshipInstance relInst in relInstances)
            {
                if (relInst.Target.InstanceId == ChildInstance.InstanceId && relInst.Source.ClassDefinition.Name == ParentClass.Name)
                {
                    relInstListToDelete.Add(relInst);
                }

            }

            // An empty list is passed on and CommitECInstances returns without committing
            // anything.
            if (relInstListToDelete != null)
            {
                DeleteECInstancesFromDgn(relInstListToDelete, GetDGNConnection());
            }

            results.Dispose();
        }

        /// <summary>
        /// Loads ParentInstance with its forward relationships and deletes, in one change set on
        /// the main connection, every relationship whose source is the parent; RelationshipClass
        /// and ChildClass are not used to choose them.
        /// </summary>
        public void DeleteAllChildRelationships(IECInstance ParentInstance, IECRelationshipClass RelationshipClass, IECClass ChildClass, RepositoryConnection dgnConnection)
        {
            if (ParentInstance == null || ChildClass == null)
            {
                return;
            }

           IECSchema instSchema = SchemaUtilities.PlantSchema;

           ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ParentInstance.ClassDefinition.Name });
            qry.SelectClause.SelectAllProperties = true;

            ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ParentInstance.InstanceId });
            qry.WhereClause.Add(instanceIdExpr);
            QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

            QueryResults results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);
            ArrayList relInstListToDelete = new ArrayList();

            if (results == null || results.Count == 0)
            {
                return;
            }
            IECInstance ecInst = results[0];
            IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
            if (relInstances == null)
            {
                results.Dispose();
                return;
            }

            foreach (IECRelationshipInstance relInst in relInstances)
            {
                if (relInst.Source.InstanceId == ParentInstance.InstanceId)
                {
                    relInstListToDelete.Add(relInst);
                }

            }

            if (relInstListToDelete != null)
            {
                DeleteECInstancesFromDgn(relInstListToDelete, GetDGNConnection());
            }

            results.Dispose();
        }


        /// <summary>
        /// Opens the main connection on first use for the active model, with reference scope
        /// limited to directly attached models and editing allowed, and tags it with the
        /// "DgnUtilitiesConnection" extended value. Later calls return the same connection until
        /// CloseDGNECConnection or SetDGNConnection replaces it.
        /// </summary>
        public RepositoryConnection GetModelerDgnConnection()
        {
            if (m_dgnECConnection == null)
            {
                ECSession session = SessionManager.CreateSession();
                RepositoryConnectionService repConnService = RepositoryConnectionServiceFactory.GetService();
                String hostParamKey = Bentley.DGNECPlugin.DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr;
                IExtendedParameters hostExtendedParams = ExtendedParameters.Create(hostParamKey, Bentley.DGNECPlugin.DgnECPersistence.ConnectionLocation_DgnModelRefP_as_IntPtr);
                Bentley.DGNECPlugin.DgnECConnectionOptions options = new Bentley.DGNECPlugin.DgnECConnectionOptions();
                options.ReferenceModelScope = Bentley.DGNECPlugin.ReferenceModelScopeOptions.AttachedOnly;
                options.AllowEditing = true;

                // Both location parts are empty strings, so the connection's target comes from the
                // options rather than from an explicit location.
                string location = Bentley.ECPlugin.Common.ECRepositoryConnectionHelper.BuildLocation("", ""); 
                m_dgnECConnection = repConnService.Open(session, Bentley.DGNECPlugin.DgnECPersistence.PluginID, location, options.ConnectionInfoObject, null);

                // Special Extended parameter for NonPartial Instance fix
                m_dgnECConnection.ExtendedDataValueSetter.Add("DgnUtilitiesConnection", 1);
            }

            return m_dgnECConnection;
        }

        /// <summary>
        /// Opens the second connection like the main one, except that its reference scope is
        /// AttachedOnly only when OPM_PIPELINEMANAGER_INCLUDE_REFERENCED is "false" or "0" (any
        /// case); any other value, or no value, selects all nested references.
        /// </summary>
        public RepositoryConnection GetModelerDgnConnectionForPipelineManager()
        {
            if (m_dgnECConnectionForPipelineManager == null)
            {
                ECSession session = SessionManager.CreateSession();
                RepositoryConnectionService repConnService = RepositoryConnectionServiceFactory.GetService();
                String hostParamKey = Bentley.DGNECPlugin.DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr;
                IExtendedParameters hostExtendedParams = ExtendedParameters.Create(hostParamKey, Bentley.DGNECPlugin.DgnECPersistence.ConnectionLocation_DgnModelRefP_as_IntPtr);
                Bentley.DGNECPlugin.DgnECConnectionOptions options = new Bentley.DGNECPlugin.DgnECConnectionOptions();
                string strConfigVar = WorkspaceUtilities.GetConfigVar("OPM_PIPELINEMANAGER_INCLUDE_REFERENCED");
                if (!string.IsNullOrEmpty(strConfigVar))
                {
                    if (0 == String.Compare("false", strConfigVar, StringComparison.OrdinalIgnoreCase) || 0 == String.Compare("0", strConfigVar, StringComparison.OrdinalIgnoreCase))
                    {
                        options.ReferenceModelScope = Bentley.DGNECPlugin.ReferenceModelScopeOptions.AttachedOnly;
                    }
                    else
                    {
                        options.ReferenceModelScope = Bentley.DGNECPlugin.ReferenceModelScopeOptions.AllNested;
                    }
                }
                else
                {
                    options.ReferenceModelScope = Bentley.DGNECPlugin.ReferenceModelScopeOptions.AllNested;
                }
                options.AllowEditing = true;

                string location = Bentley.ECPlugin.Common.ECRepositoryConnectionHelper.BuildLocation("", "");
                m_dgnECConnectionForPipelineManager = repConnService.Open(session, Bentley.DGNECPlugin.DgnECPersistence.PluginID, location, options.ConnectionInfoObject, null);

                // Special Extended parameter for NonPartial Instance fix
                m_dgnECConnectionForPipelineManager.ExtendedDataValueSetter.Add("DgnUtilitiesConnection", 1);
            }

            return m_dgnECConnectionForPipelineManager;
        }

        /// <summary>
        /// Calls the static GetUORPerSub of the mechanical API's instance manager through
        /// reflection, loading the assembly by name on each call; the result is cast to double. Any
        /// failure (missing assembly, type or method) is rethrown to the caller unchanged.
        /// </summary>
        public double GetUORPerSubForCurrentDgn()
        {

            try
            {
                System.Reflection.Assembly lib = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
                Type BMECApiType = lib.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");

                MethodInfo miGetUORPerSub = BMECApiType.GetMethod("GetUORPerSub");

                object opResult = miGetUORPerSub.Invoke(null, null);
                return (Double)opResult;
            }
            catch (Exception ex)
            {
                String str = ex.Message;
                    throw;
            }

        }

        /// <summary>
        /// Same reflection route as GetUORPerSubForCurrentDgn but calls the static GetUORString
        /// with uor as its single argument and casts the result to string; failures are rethrown.
        /// </summary>
        public string GetUORString(double uor)
        {
            try
            {
                System.Reflection.Assembly lib = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
                Type BMECApiType = lib.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");

                MethodInfo miGetUORString = BMECApiType.GetMethod("GetUORString");
                object[] param = { uor };
                object opResult = miGetUORString.Invoke(null, param);
                return (String)opResult;
            }
            catch (Exception ex)
            {
                String str = ex.Message;
                    throw;
            }

        }

        /// <summary>
        /// Asks the mechanical API singleton, read through its static Instance property, whether
        /// inst may be modified. The method is looked up by the runtime type of inst, so an
        /// overload must exist for that exact parameter type; a null inst throws before the lookup.
        /// Any failure shows a localized error box and is then rethrown, so no false result comes
        /// from an error.
        /// </summary>
        public bool IsInstanceModifiable(IECInstance inst)
        {
            bool bModifiable = false;
            try
            {

                System.Reflection.Assembly assemblyLib = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");
                Type BMECApiType = assemblyLib.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                object prop = BMECApiType.InvokeMember("Instance",
                      BindingFlags.GetProperty, null,
                      BMECApiType, null);


                Type[] ParamterTypes = { inst.GetType() };
                MethodInfo miIsInstanceModifiable = prop.GetType().GetMethod("IsInstanceModifiable", ParamterTypes);

                Object[] argss = { inst };
                Object returnStr = miIsInstanceModifiable.Invoke(prop, argss);
                bModifiable = (bool)returnStr;

            }
            catch (Exception e)
            {
                MessageBox.Show(
                     string.Format(LocalizableStrings.GeneralError, e.Message));
                throw;
            }

            return bModifiable;
        }

        /// <summary>
        /// Get the source instance.
        /// </summary>
        /// <param name="ecClass"></param>
        /// <returns></returns>
        public IECInstance GetSourceInstance(IECClass ecClass, string DisplayName)
        {
            // Returns the first non-inherited instance of ecClass on the main connection whose
            // display name equals DisplayName exactly (case-sensitive), or null when none matches.
            IECInstance ecInstance = null;
            ECInstanceList list = GetInstancesFromDgn(ecClass, GetDGNConnection());
            for (int j = 0; j < list.Count; j++)
            {
                if (DisplayName == SchemaUtilities.GetDisplayNameForECInstance(list[j], true))
                {
                    ecInstance = list[j];
                    break;
                }
            }
            return ecInstance;
        }


        /// <summary>
        /// Loads ChildInstance by id with its forward relationships and returns the source of each
        /// relationship that targets the child and whose source class passes
        /// SchemaUtilities.IsClassOfType against ParentClass.Name. A null child or parent class
        /// gives an empty list.
        /// </summary>
        public ECInstanceList GetParentInstances(IECInstance ChildInstance, IECRelationshipClass RelationshipClass, IECClass ParentClass, RepositoryConnection dgnConnection)
        {

            ECInstanceList ecInstList = new ECInstanceList();
            QueryResults results = null;
            if (ChildInstance != null && ParentClass != null)
            {

                IECSchema instSchema = SchemaUtilities.PlantSchema;

                ECQuery qry = QueryHelper.CreateQuery(instSchema, new string[1] { ChildInstance.ClassDefinition.Name });
                qry.SelectClause.SelectAllProperties = true;

                ECInstanceIdExpression instanceIdExpr = new ECInstanceIdExpression(new string[1] { ChildInstance.InstanceId });
                qry.WhereClause.Add(instanceIdExpr);
                QueryHelper.SelectAllRelatedInstances(qry, SchemaUtilities.PlantSchema, true, RelatedInstanceDirection.Forward);

                results = m_persitenceService.ExecuteQuery(dgnConnection, qry, -1, LoadModifiers.LoadPrimaryClassOnly, m_providerFilterParam);

                if (results != null && results.Count > 0)
                {
                    IECInstance ecInst = results[0];
                    IECRelationshipInstanceCollection relInstances = ecInst.GetRelationshipInstances();
                    if (relInstances != null)
                    {
                        foreach (IECRelationshipInstance relInst in relInstances)
                        {
                            if (relInst.Target.InstanceId == ChildInstance.InstanceId && SchemaUtilities.IsClassOfType(relInst.Source.ClassDefinition, ParentClass.Name))
                            {
                                ecInstList.Add(relInst.Source);
                            }
                        }
                    }
                }

                if (results != null)
                {
                    results.Dispose();
                    results = null;
                }
            }

            return ecInstList;
        }

        /// <summary>
        /// Get the instances using class name from DGN file.
        /// </summary>
        /// <param name="eClassName"></param>
        /// <returns></returns>
        public ECInstanceList GetAllInstancesFromDgn(string ecClassName)
        {
            // Defaults to excluding inherited instances.
            return GetAllInstancesFromDgn(ecClassName, false);
        }

        /// <summary>
        /// Get the instances using class name from DGN file.
        /// </summary>
        /// <param name="eClassName"></param>
        /// <returns></returns>
        public ECInstanceList GetAllInstancesFromDgn(string ecClassName, bool getInheritedInstances)
        {
            // Always queries through the pipeline-manager connection, so the result follows that
            // connection's reference scope setting.
            ECInstanceList ecInstListTemp = new ECInstanceList();

            DgnUtilities dgnUtilities = GetInstance();
            RepositoryConnection dgnConnection = dgnUtilities.GetDGNConnectionForPipelineManager();            
            ecInstListTemp = dgnUtilities.GetInstancesFromDgn(SchemaUtilities.PlantSchema.GetClass(ecClassName), dgnConnection, getInheritedInstances);

            ECInstanceList ecInstList = new ECInstanceList();

            for (int i = 0; i < ecInstListTemp.Count; i++)
            {
                IECInstance ecInst = ecInstListTemp[i] as IECInstance;

                // Skips entries that ECInstanceList.Contains reports as already present, so each
                // instance appears once even if the query returns it twice.
                if (!ecInstList.Contains(ecInst))
                {
                    ecInstList.Add(ecInst);
                }
            }

            return ecInstList;
        }

        /// <summary>
        /// Commits the change set for Write DB operation.
        /// </summary>
        /// <param name="ecInstances"></param>
        /// <returns></returns>
        public void WriteECInstanceToDgn(IECInstance ecInstance, RepositoryConnection RepConn)
        {
            // Single-instance writes go through CommitECinstance, which marks the instance as
            // owning its element; for Added no reference, referenced-out or read-only check is
            // made.
            CommitECinstance(ecInstance, RepConn, ChangeSetElementState.Added);
        }

        /// <summary>
        /// Commits the change set for Delete DB operation.
        /// </summary>
        /// <param name="ecInstances"></param>
        /// <returns></returns>
        public void DeleteECInstanceFromDgn(IECInstance ecInstance, RepositoryConnection RepConn)
        {
            // Does nothing when the instance comes from a reference file, is referenced out, or is
            // read-only.
            CommitECinstance(ecInstance, RepConn, ChangeSetElementState.Deleted);
        }
        /// <summary>
        /// Commits the change set for DB modify operation.
        /// </summary>
        /// <param name="ecInstances"></param>
        /// <returns></returns>
        public void SaveModifiedInstance(IECInstance ecInstance, RepositoryConnection RepConn)
        {
            // Skipped under the same three conditions as deletion.
            CommitECinstance(ecInstance, RepConn, ChangeSetElementState.Modified);
        }
        public void WriteECInstancesToDgn(ArrayList ecInstances, RepositoryConnection RepConn)
        {
            // Commits all instances in one change set; unlike the single-instance path, the
            // owns-element extended parameter is not passed.
            CommitECInstances(ecInstances, RepConn, ChangeSetElementState.Added);
        }
        /// <summary>
        /// Commits the change set for Delete DB operation.
        /// </summary>
        /// <param name="ecInstances"></param>
        /// <returns></returns>
        public void DeleteECInstancesFromDgn(ArrayList ecInstances, RepositoryConnection RepConn)
        {
            // Instances failing the reference, referenced-out or read-only checks are left out
            // individually while the rest are still deleted.
            CommitECInstances(ecInstances, RepConn, ChangeSetElementState.Deleted);
        }
        /// <summary>
        /// Commits the change set for DB modify operation.
        /// </summary>
        /// <param name="ecInstances"></param>
        /// <returns></returns>
        public void SaveModifiedInstances(ArrayList ecInstances, RepositoryConnection RepConn)
        {
            CommitECInstances(ecInstances, RepConn, ChangeSetElementState.Modified);
        }

        public IECInstance ShowECInstanceToDgnDialog(string ecClass)
        {
            // Shows the dialog modally for a class name and returns whatever instance the dialog
            // holds after it closes.
            ECInstanceDialog dlg = new ECInstanceDialog(ecClass);
            dlg.ShowDialog();
            return dlg.GetECInstance();
        }
        public IECInstance ShowECInstanceToDgnDialog(IECInstance ecInstance)
        {
            ECInstanceDialog dlg = new ECInstanceDialog(ecInstance);
            dlg.ShowDialog();
            return dlg.GetECInstance();
        }

        /// <summary>
        /// Commits one instance in its own change set with the given state. For Modified and
        /// Deleted it returns silently, without error, when the instance is from a reference file,
        /// referenced out, or read-only; for Added it commits without those checks.
        /// </summary>
        private void CommitECinstance(IECInstance ecInstance, RepositoryConnection RepConn, ChangeSetElementState Status)
        {
            if (Status == ChangeSetElementState.Modified || Status == ChangeSetElementState.Deleted)
            {
                if(IsECInstanceFromReferenceFile(ecInstance)||IsECInstanceReferencedOut(ecInstance)||ecInstance.IsReadOnly)
                {
                    return;
                }
            }

            using (ChangeSet changes = new ChangeSet())
            {
                bool ownerElement = true;
                IExtendedParameters ep = ExtendedParameters.Create();
                // Sets the "instance owns element" flag to true for this commit via the extended
                // parameters passed to CommitChangeSet.
                NamedValueAccessor<Bentley.DGNECPlugin.ECInstanceOwnsElementAccessor, bool>.SetIn(ep, ownerElement);
                changes.Add(ecInstance, Status, false);
                PersistenceService pService = PersistenceServiceFactory.GetService();
                pService.CommitChangeSet(RepConn, changes, ep);
            }
        }
        /// <summary>
        /// Returns true when the instance id split on "::" (empty parts dropped) has at least four
        /// parts and its second part is longer than ten characters; e.g. "a::12345678901::b::c"
        /// gives true, while "a::123::b::c" gives false. A null InstanceId throws.
        /// </summary>
        public bool IsECInstanceFromReferenceFile(IECInstance ecInstance)
        {
            bool returnval = false;
            string instanceId = ecInstance.InstanceId;
            string[] instIdPart = instanceId.Split(new string[] { "::" },System.StringSplitOptions.RemoveEmptyEntries);

            if (instIdPart.GetLength(0) >= 4 &&  instIdPart[1].Length>10)
            {
                returnval = true;
            }
            return returnval;
        }
        /// <summary>
        /// Returns true only when the adapter is initialized and reports the reference-out status
        /// for the instance; a null instance or an uninitialized adapter gives false.
        /// </summary>
        public bool IsECInstanceReferencedOut(IECInstance ecInstance)
        {          
            if (ecInstance == null)
                return false;

            if (OPMSAdapter.IsInitialized &&  OPMSAdapter.GetStatus(ecInstance) == OPMSStatusCode.ELEM_REFERENCE_OUT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same pattern for the marked-for-delete status, but any exception from the adapter is
        /// shown as a warning with its stack trace and treated as false.
        /// </summary>
        public bool IsECInstanceMarkedForDeletion(IECInstance ecInstance)
        {
            if (ecInstance == null)
                return false;

         
               try
               {
                   if (OPMSAdapter.IsInitialized && OPMSAdapter.GetStatus(ecInstance) == OPMSStatusCode.ELEM_MARKED_FOR_DELETE)
                   {
                       return true;
                   }
               }
               catch (Exception ex)
               {
                   MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace,
                                   "OpenPlant ModelServer", 
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Warning);

                   return false;
               }
            
            return false;
        }
        /// <summary>
        /// Collects the display names of all instances of ecClass and its derived classes from the
        /// pipeline-manager connection, skipping instances from reference files. Each label appears
        /// once; the Hashtable check is case-sensitive, so "P-1" and "p-1" are both kept.
        /// </summary>
        public ArrayList GetECInstanceDisplayLabelsFromDgn(string ecClass)
        {
            ArrayList displayLabels = new ArrayList();

            DgnUtilities eCUtilities = DgnUtilities.GetInstance();
            ECInstanceList ecInstList = eCUtilities.GetAllInstancesFromDgn(ecClass, true);

            Hashtable tempHash = new Hashtable();

            if (ecInstList != null)
            {
                for (int i = 0; i < ecInstList.Count; i++)
                {
                    IECInstance ecInstance = ecInstList[i];

                    if (!IsECInstanceFromReferenceFile(ecInstance))
                    {
                        string businessKey = SchemaUtilities.GetDisplayNameForECInstance(ecInstance, true);

                        //don't add the same business key more than once.
                        if (!tempHash.ContainsKey(businessKey))
                        {
                            displayLabels.Add(businessKey);
                            tempHash.Add(businessKey, businessKey);
                        }
                    }
                }
            }
            return displayLabels;
        }

        /// <summary>
        /// Builds a partial instance id tying the instance to the given model and element id,
        /// overwrites the instance's InstanceId with it, and then writes the instance as Added on
        /// repConn.
        /// </summary>
        public void AssosiateECInstanceToElement(IECInstance ecInstance, IntPtr ModleRef, UInt64 ElementID, RepositoryConnection repConn)
        {
            string instanceId = Bentley.DGNECPlugin.DgnECPersistence.CreatePartialInstanceId(repConn, ModleRef, ElementID);
            ecInstance.InstanceId = instanceId;
            WriteECInstanceToDgn(ecInstance, repConn);
        }

        /// <summary>
        /// Commits the change set for the passed instances with the given state.
        /// </summary>
        private void CommitECInstances(ArrayList ecInstances, RepositoryConnection RepConn, ChangeSetElementState Status)
        {
            // A null or empty list returns without opening a change set.
            if (ecInstances is null)
            {
                return;
            }

            if (ecInstances.Count == 0)
            {
                return;
            }

            using (ChangeSet changes = new ChangeSet())
            {
                IECInstance ecInstance = null;
                for (int i = 0; i < ecInstances.Count; i++)
                {
                    ecInstance = ecInstances[i] as IECInstance;
                    // For Modified and Deleted each instance is filtered separately; an entry that
                    // is not an IECInstance becomes null and makes the checks throw.
                    if (Status == ChangeSetElementState.Modified || Status == ChangeSetElementState.Deleted)
                    {
                        if (!IsECInstanceFromReferenceFile(ecInstance) && !IsECInstanceReferencedOut(ecInstance) && !ecInstance.IsReadOnly)
                        {
                            changes.Add(ecInstance, Status, false);
                        }
                    }
                    else
                    {
                        changes.Add(ecInstance, Status, false);
                    }
                }
                // When every instance was filtered out, nothing is committed.
                if (changes.Count == 0)
                {
                    return;
                }
                PersistenceService pService = PersistenceServiceFactory.GetService();
                pService.CommitChangeSet(RepConn, changes);
            }            
        }

        #region  Updated Database Operation Methods
        /// <summary>
        /// Close the DGN connection.
        /// </summary>
        public void CloseDGNECConnection()
        {
            // Closes and clears only the main connection; the next GetDGNConnection reopens it,
            // and the pipeline-manager connection stays open.
            if (m_dgnECConnection is null)
            {
                return;
            }

            RepositoryConnectionService rcService = RepositoryConnectionServiceFactory.GetService();
            rcService.Close(m_dgnECConnection, null);
            m_dgnECConnection = null;
        }

        /// <summary>
        /// Modify the (upgrade)DGN connection.
        /// </summary>
        public void ModifyDGNECConnection(RepositoryConnection connection)
        {
        }

        /// <summary>
        /// Upgrade old Schema
        /// Return the following code:
        /// 0 - success
        /// 1 - upgrade not required.
        /// 2 - invalid or missing entries in K File.
        /// 3 - upgrade map not available.
        /// </summary>
        /// <returns></returns>
        public int UpgradeDGN()
        {
            // Returns 0 after updating, 1 when no usable old-schema directory is configured or
            // exists, 2 when the version variables are missing or invalid, and 3 when no upgrade
            // map is configured. All configuration checks run before any schema locater or
            // connection is added, so the early returns leave no state behind.
            string oldSchemaLocations = WorkspaceUtilities.GetConfigVar("OPM_UPGRADE_OLD_SCHEMA_PATHS");
            if (string.IsNullOrEmpty(oldSchemaLocations))
            {
                return 1;
            }

            string strPathSeparator = oldSchemaLocations;
            // Semicolon-separated list with empty entries dropped, e.g. "C:\a;;C:\b" yields two
            // directories.
            string[] upgradeDirs = strPathSeparator.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if ((upgradeDirs == null) || (upgradeDirs.Length == 0))
            {
                return 1;
            }

            CustomSchemaFileLocator customSchemaFileLocator = new CustomSchemaFileLocator();

            foreach (string dirString in upgradeDirs)
            {
                string dirStringFull = dirString;
                // Existence is checked on the path with a trailing backslash, while the entry
                // added to the locator keeps its original form.
                if (!dirString.EndsWith("\\"))
                {
                    dirStringFull += "\\";
                }
                if (Directory.Exists(dirStringFull))
                {
                    customSchemaFileLocator.Directories.Add(dirString);
                }
            }

            if (customSchemaFileLocator.Directories.Count == 0)
            {
                return 1;
            }

            int OldSchemaVerMajor = 0;
            int OldSchemaVerMinor = 0;

            string strConfigVar = WorkspaceUtilities.GetConfigVar("OPM_UPGRADE_OLD_SCHEMA_VER_MAJOR");
            // The major version must parse as a non-zero integer; the minor version may be zero.
            if (string.IsNullOrEmpty(strConfigVar) || !int.TryParse(strConfigVar, out OldSchemaVerMajor) || OldSchemaVerMajor == 0)
            {
                return 2;
            }

            strConfigVar = WorkspaceUtilities.GetConfigVar("OPM_UPGRADE_OLD_SCHEMA_VER_MINOR");
            if (string.IsNullOrEmpty(strConfigVar) || !int.TryParse(strConfigVar, out OldSchemaVerMinor))
            {
                return 2;
            }

            Dictionary<string, List<string>> dictUpgradeMap = GetUpgradeMappings();
            if (dictUpgradeMap.Count == 0)
            {
                return 3;
            }

            // The locater must be registered before the old schema is located below and is removed
            // once the old instances have been read.
            Bentley.ECObjects.ECObjects.AddSchemaLocater(customSchemaFileLocator);

            ECSession session = SessionManager.CreateSession();                                             // ECSession
            RepositoryConnectionService repConnService = RepositoryConnectionServiceFactory.GetService();   // RepositoryConnectionService
            String hostParamKey = Bentley.DGNECPlugin.DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr;
            IExtendedParameters hostExtendedParams = ExtendedParameters.Create(hostParamKey, Bentley.DGNECPlugin.DgnECPersistence.ConnectionLocation_DgnModelRefP_as_IntPtr);
            // Marks this extra connection as an upgrade connection; it is opened alongside the
            // normal ones and closed right after reading.
            hostExtendedParams.Add("IsUpgradeConnection", "TRUE");
            Bentley.DGNECPlugin.DgnECConnectionOptions options = new Bentley.DGNECPlugin.DgnECConnectionOptions();
            options.ReferenceModelScope = Bentley.DGNECPlugin.ReferenceModelScopeOptions.AttachedOnly;
            options.AllowEditing = true;
            string location = Bentley.ECPlugin.Common.ECRepositoryConnectionHelper.BuildLocation("", "");
            RepositoryConnection oldSchemaConnection = repConnService.Open(session, Bentley.DGNECPlugin.DgnECPersistence.PluginID, location, options.ConnectionInfoObject, hostExtendedParams);

            // Locates "OpenPlant_3D" under the configured major and minor version with the Latest
            // match type, resolved through the added locater directories.
            IECSchema searchSchema = Bentley.ECObjects.ECObjects.LocateSchema("OpenPlant_3D", OldSchemaVerMajor, OldSchemaVerMinor,
                                                             Bentley.ECObjects.Schema.SchemaMatchType.Latest, null, null);

            // Keys are the lists of old instances read per mapped class and values the property
            // names to copy; all reading finishes before the old connection is closed and the
            // locater removed.
            Dictionary<ECInstanceList, List<string>> dictModified = new Dictionary<ECInstanceList, List<string>>();
            foreach (KeyValuePair<string, List<string>> item in dictUpgradeMap)
            {
                // Get all the exisitng instances from the upgrade DGN
                IECClass ecClass = searchSchema.GetClass(item.Key);
                ECInstanceList originalECInstanceList = GetInstancesFromDgn(ecClass, oldSchemaConnection);
                dictModified.Add(originalECInstanceList, item.Value);
            }
            // Updates run only after the upgrade connection is closed; they query and commit
            // through the main connection.
            repConnService.Close(oldSchemaConnection, null);

            Bentley.ECObjects.ECObjects.RemoveSchemaLocater(customSchemaFileLocator);

            oldSchemaConnection = null;
            foreach (KeyValuePair<ECInstanceList, List<string>> item in dictModified)
            {
                UpdateInstances(item.Key, item.Value);
            }

            return 0;
        }

        /// <summary>
        /// Asks the mechanical API singleton, obtained from its static Instance property getter, to
        /// replace the instance with instOld's id by instNew, using the ReplaceInstance(string,
        /// IECInstance) overload. Errors are shown with their stack trace and then thrown again.
        /// </summary>
        public void ReplaceInstance(IECInstance instOld, IECInstance instNew)
        {
            try
            {
                System.Reflection.Assembly assemblyLib = System.Reflection.Assembly.Load("Bentley.Building.Mechanical.Api");

                Type BMECApiType = assemblyLib.GetType("Bentley.Building.Mechanical.Api.BMECApi");

                PropertyInfo pinfoInstance = BMECApiType.GetProperty("Instance");
                System.Reflection.MethodInfo getPropMethod = pinfoInstance.GetGetMethod();
                Object[] pargs = { };
                Object instanceObj = getPropMethod.Invoke(null, pargs);
                Type instanceType = instanceObj.GetType();


                Type[] ParamterTypes = { typeof(String), typeof(IECInstance) };
                MethodInfo miReplaceInstance = instanceType.GetMethod("ReplaceInstance", ParamterTypes);

                Object[] argss = { instOld.InstanceId, instNew };
                miReplaceInstance.Invoke(instanceObj, argss);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + Environment.NewLine + e.StackTrace);
                throw e;
            }
        }

        /// <summary>
        /// Parses OPM_UPGRADE_MODIFIED_MAP into class name to property list. Entries are separated
        /// by ';', class and properties by ':', properties by '|'; e.g. "PIPE:SPEC|SIZE;VALVE:TAG"
        /// gives PIPE → [SPEC, SIZE] and VALVE → [TAG]. Entries without ':' or without properties
        /// are skipped, and a repeated class name makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, List<string>> GetUpgradeMappings()
        {
            Dictionary<string, List<string>> dictMap = new Dictionary<string, List<string>>();

            string modified = WorkspaceUtilities.GetConfigVar("OPM_UPGRADE_MODIFIED_MAP");
            if (string.IsNullOrEmpty(modified))
            {
                return dictMap;
            }

            string[] modified_classes = modified.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strClass in modified_classes)
            {
                string[] strTuple = strClass.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
      
                if (strTuple.Length >= 2)
                {
                    string[] strProperties = strTuple[1].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strProperties.Length > 0)
                    {
                        List<string> props = new List<string>();
                        props.AddRange(strProperties);
                        dictMap.Add(strTuple[0], props);
                    }
                }
            }
            return dictMap;
        }

        /// <summary>
        /// For each old instance with a non-empty GUID, finds the current instance with that GUID
        /// and copies each listed property whose old value is non-empty and whose old and new types
        /// are both primitive. Every matched instance is added as Modified, even when no property
        /// was copied, and all changes are committed in one change set on the main connection.
        /// </summary>
        private void UpdateInstances(ECInstanceList listOld, List<string> properties)
        {
            ChangeSet changes = new ChangeSet();

            for (int i = 0; i < listOld.Count; i++)
            {
                IECInstance oldInst = listOld[i];

                IECPropertyValue oldGUIDValue = oldInst.FindPropertyValue("GUID");
                if (oldGUIDValue == null || oldGUIDValue.IsNull || oldGUIDValue.StringValue == string.Empty)
                    continue;

                // Instances with no current counterpart are skipped without error.
                IECInstance newInst = QueryInstanceUsingGUID(oldInst["GUID"]);
                if (newInst == null)
                    continue;

                foreach (string strProp in properties)
                {
                    IECPropertyValue oldPropertyValue = oldInst.FindPropertyValue(strProp);
                    if (oldPropertyValue == null || oldPropertyValue.IsNull || oldPropertyValue.StringValue == string.Empty)
                        continue;

                    // The second argument lets FindPropertyValue create the value when the new
                    // instance has none yet; null is still skipped.
                    IECPropertyValue newPropertyValue = newInst.FindPropertyValue(strProp, true);
                    if (newPropertyValue == null)
                        continue;

                    if (!ECTypeHelper.IsPrimitive(oldPropertyValue.Type) || !ECTypeHelper.IsPrimitive(newPropertyValue.Type))
                        continue;

                    if (newPropertyValue.IsReadOnly)
                    {
                        // Removing a read-only value first lets the indexer below yield a value
                        // that can be assigned.
                        newInst.RemoveValue(newPropertyValue);
                    }
                    SyncProperties(oldPropertyValue, newInst[strProp]);
                }

                changes.Add(newInst, ChangeSetElementState.Modified);

            }
            if (changes.Count > 0)
            {
                PersistenceServiceFactory.GetService().CommitChangeSet(GetDGNConnection(), changes);
            }

            changes.Dispose();
            changes = null;
        }

        /// <summary>
        /// Copies pvOld into pvNew: when both properties have the same type the native value is
        /// copied directly. A string source is parsed into an integer, long, double or boolean
        /// target, and a failed parse leaves the target unchanged, e.g. "42" sets an integer target
        /// to 42 while "abc" changes nothing. Long targets are parsed with int.TryParse, so values
        /// outside the int range are not copied. Any non-string source goes to a string target as
        /// its string value; other type pairs are left alone.
        /// </summary>
        private void SyncProperties(IECPropertyValue pvOld, IECPropertyValue pvNew)
        {
            if (pvOld.Property.Type == pvNew.Property.Type)
            {
                pvNew.NativeValue = pvOld.NativeValue;
                return;
            }

            if (ECTypeHelper.IsString(pvOld.Type))
            {
                double dbValue = 0.0;
                int intValue = 0;
                bool boolValue = false;

                if (ECTypeHelper.IsInteger(pvNew.Type) || ECTypeHelper.IsLong(pvNew.Type))
                {
                    if (int.TryParse(pvOld.StringValue, out intValue))
                    {
                        pvNew.IntValue = intValue;
                        return;
                    }
                }
                else if (ECTypeHelper.IsDouble(pvNew.Type))
                {
                    if (double.TryParse(pvOld.StringValue, out dbValue))
                    {
                        pvNew.DoubleValue = dbValue;
                        return;
                    }
                }
                else if (ECTypeHelper.IsBoolean(pvNew.Type))
                {
                    if (bool.TryParse(pvOld.StringValue, out boolValue))
                    {
                        pvNew.NativeValue = boolValue;
                    }
                }
            }
            else if (ECTypeHelper.IsString(pvNew.Type))
            {
                pvNew.StringValue = pvOld.StringValue;
            }
        }

        /// <summary>
        /// Runs a query with no search class, filtered on the GUID property equal to pvGUID's
        /// string value, on the main connection, and returns the first result or null when there is
        /// none; if several instances share the GUID, only the first is used.
        /// </summary>
        private IECInstance QueryInstanceUsingGUID(IECPropertyValue pvGUID)
        {
            ECQuery qry = new ECQuery();
            PropertyExpression propExpr = new PropertyExpression(RelationalOperator.EQ, pvGUID.Property, pvGUID.StringValue);
            qry.WhereClause.Add(propExpr);
            qry.SelectClause.SelectAllProperties = true;
            IExtendedParameters queryopts = ExtendedParameters.Create();
            QueryResults results = PersistenceServiceFactory.GetService().ExecuteQuery(GetDGNConnection(), qry, -1, LoadModifiers.Default, queryopts);
            if (results.Count <= 0)
                return null;
            return results[0];
        }
        #endregion
    }
}
