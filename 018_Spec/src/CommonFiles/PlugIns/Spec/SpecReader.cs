/*
 * Reads piping specification data from whichever of four catalog sources the current-source
 * setting names (OPM, PSDS, PDW or PDX). Most public methods first call Initialize, which reads
 * that setting from a caller-supplied override table or from the host's config lookup and records
 * the matching provider assembly name. They then build a source-specific argument array and call a
 * same-named method on that provider's singleton through reflection, returning its ArrayList or
 * instance. GetConnection instead builds connection fields for the source's EC plug-in, opens a
 * repository connection and caches it in a hashtable. Config values handed to GetSpecs keep
 * overriding the host lookup for every later call on the same reader.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using Bentley.ECSystem;
using Bentley.ECSystem.Session;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Collections;
using Bentley.ECSystem.Extensibility;

namespace Bentley.Plant.SpecReader
{
    /// <summary>
    /// Holds per-reader state: the open-connection cache, the config override table, the provider
    /// singletons and the resolved PSDS project database all live on the instance, so separate
    /// readers share none of them.
    /// </summary>
    public class SpecReader
    {
        /// <summary>
        /// Accepted values of OPM_SPECPLUGIN_CURRENTSOURCE; for any other value no dispatch branch
        /// matches, so query methods return an empty list and GetConnection returns null because
        /// nothing is ever cached for that source.
        /// </summary>
        private const string PROVIDER_OPM = "OPM";
        private const string PROVIDER_PSDS = "PSDS";
        private const string PROVIDER_PDW = "PDW";
        private const string PROVIDER_PDX = "PDX";

        private const string PIPING_COMPONENT = "piping_component";

        /// <summary>
        /// Cached repository connections. Keys are the source name plus the spec name for OPM, PSDS
        /// and PDW, the concatenated field values for PDX, and "PROVIDER_PSDS_MIGRATE" plus the
        /// spec name for the migration overload.
        /// </summary>
        private Hashtable _specConnections;
        private PersistenceService _service;
        /// <summary>
        /// Opens every repository connection, always with _session and a plug-in identifier chosen
        /// per source.
        /// </summary>
        private RepositoryConnectionService _repService;
        private ECSession _session;

        /// <summary>
        /// Only a starting value; Initialize overwrites it from configuration on each call, even
        /// with an empty string.
        /// </summary>
        private string _specSystem = PROVIDER_OPM;
        /// <summary>
        /// Assembly name that is also the full name of the provider type; Initialize leaves the
        /// previous value in place when the source is not recognised.
        /// </summary>
        private string Provider;
        private string _specDir;
        /// <summary>
        /// Resolved PSDS project database source, empty until GetInstanceFromSpec validates a DSN
        /// once; ClearSpecCache does not reset it.
        /// </summary>
        private string _PSDSprojectDB;

        /// <summary>
        /// Overrides consulted before the host lookup by GetMSConfigVariable and Initialize; only
        /// GetSpecs replaces it, and only with a non-empty table.
        /// </summary>
        private Hashtable _ConfigVars = new Hashtable();
        /// <summary>
        /// Provider singletons keyed by type full name, filled lazily and shared by both reflection
        /// helpers so each provider's Instance property is read once per reader.
        /// </summary>
        private Hashtable ProviderObjects = new Hashtable();

        /// <summary>
        /// At construction _ConfigVars is still empty, so Initialize and the three copies below all
        /// go through the host lookup; if that lookup assembly cannot be loaded, construction
        /// throws.
        /// </summary>
        public SpecReader()
        {
            _session = SessionManager.CreateSession();
            _service = PersistenceServiceFactory.GetService();
            _repService = RepositoryConnectionServiceFactory.GetService();
            _specConnections = new Hashtable();
            _PSDSprojectDB = "";
            Initialize();

            // The variables are set at process scope, so any code in the process that reads the
            // environment sees these values, and a later reader instance overwrites them.
            Environment.SetEnvironmentVariable("OPM_SPECS_PLUGIN_DATABASES", GetMSConfigVariable("OPM_SPECS_PLUGIN_DATABASES"));
            Environment.SetEnvironmentVariable("OPM_SPECS_QUERY_REDUCING_SIZE", GetMSConfigVariable("OPM_SPECS_QUERY_REDUCING_SIZE"));
            Environment.SetEnvironmentVariable("OPM_SPECS_REDUCING_CLASSES", GetMSConfigVariable("OPM_SPECS_REDUCING_CLASSES"));
        }

        #region Destructor
        /// <summary>
        /// Clears the same three process-wide variables when the garbage collector finalizes this
        /// reader, at a time the program does not control and regardless of other live readers.
        /// </summary>
        ~SpecReader()
        {
            Environment.SetEnvironmentVariable("OPM_SPECS_PLUGIN_DATABASES", null);
            Environment.SetEnvironmentVariable("OPM_SPECS_QUERY_REDUCING_SIZE", null);
            Environment.SetEnvironmentVariable("OPM_SPECS_REDUCING_CLASSES", null);
        }
        #endregion

        #region ClearSpecCache
        /// <summary>
        /// Drops every cached connection so the next GetConnection call opens new ones; provider
        /// singletons and _PSDSprojectDB are kept.
        /// </summary>
        public void ClearSpecCache()
        {
            this._specConnections = new Hashtable();
        }
        #endregion

        #region GetConnection
        /// <summary>
        /// Returns a cached connection when one exists for the key, otherwise builds the field list
        /// for the current source, opens the matching plug-in and caches a non-null result. An
        /// unknown source falls through every branch and yields null.
        /// </summary>
        public RepositoryConnection GetConnection(string SpecFile)
        {
            RepositoryConnection repConnection = null;
            Initialize();
            // Example: source "OPM" and spec "A1" give the key "OPMA1".
            string hashKey = _specSystem + SpecFile;
            // PDX is excluded here because its cache key is rebuilt below from all connection
            // field values, so two PDX requests share a connection only when every field matches.
            if (_specConnections.Contains(hashKey) && _specSystem != PROVIDER_PDX)
            {
                return (RepositoryConnection)_specConnections[hashKey];
            }
            else if (_specSystem == PROVIDER_PDX)
            {
                //...Get the correct fields depending on which provider is selected
                ConnectionFieldInfo fileInfo = null, pcdOrMdbInfo = null;
                // A value of "1" reads spec data from the MDB directory and flags the source as
                // not being PCD files; any other value uses the PCD directory.
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PDX_USING_MDBSource") == "1")
                {
                    fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", GetMSConfigVariable("OPM_SPECPLUGIN_PDX_MDBDIR"));
                    pcdOrMdbInfo = new ConnectionFieldInfo("ConnectionFieldSelectPCDFile", "False");
                }
                else
                {
                    fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", GetMSConfigVariable("OPM_SPECPLUGIN_PDX_PCDDIR"));
                    pcdOrMdbInfo = new ConnectionFieldInfo("ConnectionFieldSelectPCDFile", "True");
                }
                // Units fall back to "IN" only when the config value is empty; any non-empty value
                // is passed through unchanged.
                string specUnits = "IN";
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PDX_UNITS") != "")
                    specUnits = GetMSConfigVariable("OPM_SPECPLUGIN_PDX_UNITS");

                string standard = "AMS";
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PDX_STANDARD") != "")
                    standard = GetMSConfigVariable("OPM_SPECPLUGIN_PDX_STANDARD");

                // Plain concatenation with no separator added, so the project path value must
                // already end with one for the file name to form a valid path.
                string projectPCF = GetMSConfigVariable("_USTN_PROJECT") + GetMSConfigVariable("_USTN_PROJECTNAME") + ".pcf";

                ConnectionFieldInfo loggingInfo = new ConnectionFieldInfo("ConnectionFieldLogging", "True");
                ConnectionFieldInfo readDataFilesInfo = new ConnectionFieldInfo("ConnectionFieldReadDataFiles", "True");
                ConnectionFieldInfo readIdentInfo = new ConnectionFieldInfo("ConnectionFieldReadIdentInfo", "False");
                ConnectionFieldInfo runFromExchangeInfo = new ConnectionFieldInfo("RunFromExchange", "False");
                ConnectionFieldInfo specNameInfo = new ConnectionFieldInfo("ConnectionFieldSpecName", SpecFile);
                ConnectionFieldInfo libLocationInfo = new ConnectionFieldInfo("ConnectionFieldLibraryLocation", GetMSConfigVariable("OPM_SPECPLUGIN_PDX_LIBDIR"));
                ConnectionFieldInfo specUnitsInfo = new ConnectionFieldInfo("ConnectionFieldSpecUnits", specUnits);
                ConnectionFieldInfo stdInfo = new ConnectionFieldInfo("ConnectionFieldStandard", standard);
                ConnectionFieldInfo projPCF = new ConnectionFieldInfo("ConnectionFieldProjectPCF", projectPCF);

                // Field order here follows the order used for the cache key below.
                ConnectionFieldInfo[] fields = new ConnectionFieldInfo[] { fileInfo,
                                                                           pcdOrMdbInfo,
                                                                           loggingInfo,
                                                                           readDataFilesInfo,
                                                                           readIdentInfo,
                                                                           runFromExchangeInfo,
                                                                           specNameInfo,
                                                                           libLocationInfo,
                                                                           specUnitsInfo,
                                                                           stdInfo,
                                                                           projPCF};
                // The values are joined without separators, replacing the earlier source-plus-spec
                // key; the cache insert at the end of the method uses this key.
                hashKey = fileInfo.Value + pcdOrMdbInfo.Value + loggingInfo.Value + readDataFilesInfo.Value + readIdentInfo.Value + runFromExchangeInfo.Value + specNameInfo.Value + libLocationInfo.Value + specUnitsInfo.Value + stdInfo.Value + projPCF.Value;
                if (_specConnections.Contains(hashKey))
                    return (RepositoryConnection)_specConnections[hashKey];

                ConnectionInfo info = new ConnectionInfo();
                info.Fields = fields;
                // An empty repository name is passed; the connection is described entirely by the
                // fields.
                repConnection = _repService.Open(_session, "Bentley.Catalog.PDS.ECPluginSource", string.Empty, info, null);
            }
            else if (_specSystem == PROVIDER_PSDS)
            {
                ConnectionFieldInfo fileInfo = null;
                ConnectionFieldInfo datInfo = null;
                // With "1" the source is an ODBC data source; otherwise a directory of DAT files
                // is read.
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USING_DataSource") == "1")
                {
                    string dataSourceEntry = GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_DSN");
                    // The DSN is looked up under the machine-wide ODBC.INI registry key; when that
                    // key is missing, the raw DSN name is passed on as the source unchanged.
                    RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBC.INI\\" + dataSourceEntry);
                    if (rKey != null)
                    {
                        // A DBQ value on the DSN replaces the entry with that value; without it a
                        // DSN connection string carrying the configured user and password is
                        // built.
                        if (rKey.GetValue("DBQ") != null)
                        {
                            dataSourceEntry = rKey.GetValue("DBQ").ToString();
                        }
                        else
                        {
                            dataSourceEntry = "DSN=" + dataSourceEntry +
                                              ";Uid=" + GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USER") +
                                              ";Pwd=" + GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_PWD");
                        }
                    }
                    fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", dataSourceEntry);
                    datInfo = new ConnectionFieldInfo("ConnectionFieldReadDatFiles", "False");
                }
                else
                {
                    // DAT-file mode sets ConnectionFieldReadDatFiles to "True", the opposite of
                    // the data source branch.
                    fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_DATDIR"));
                    datInfo = new ConnectionFieldInfo("ConnectionFieldReadDatFiles", "True");
                }

                if (fileInfo != null)
                {
                    ConnectionFieldInfo accessCatInfo = null;
                    // "1" sets ConnectionFieldReadSpec to "False"; every other value sets it to
                    // "True".
                    if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USING_Catalog") == "1")
                        accessCatInfo = new ConnectionFieldInfo("ConnectionFieldReadSpec", "False");
                    else
                        accessCatInfo = new ConnectionFieldInfo("ConnectionFieldReadSpec", "True");


                    string specUnits = "IN";
                    if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_UNITS") != "")
                        specUnits = GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_UNITS");

                    ConnectionFieldInfo loggingInfo = new ConnectionFieldInfo("ConnectionFieldLogging", "True");
                    ConnectionFieldInfo runFromExchangeInfo = new ConnectionFieldInfo("RunFromExchange", "False");
                    ConnectionFieldInfo specNameInfo = new ConnectionFieldInfo("ConnectionFieldSpecName", SpecFile);
                    ConnectionFieldInfo specUnitsInfo = new ConnectionFieldInfo("ConnectionFieldSpecUnits", specUnits);

                    ConnectionFieldInfo[] fields = new ConnectionFieldInfo[] { fileInfo,
                                                                               datInfo,
                                                                               loggingInfo,
                                                                               accessCatInfo,
                                                                               runFromExchangeInfo,
                                                                               specNameInfo,
                                                                               specUnitsInfo};

                    ConnectionInfo info = new ConnectionInfo();
                    info.Fields = fields;
                    // Opened only when a source field was built; the cache key remains the
                    // source-plus-spec key from the start of the method.
                    repConnection = _repService.Open(_session, "Bentley.Catalog.PSDS.ECPluginSource", string.Empty, info, null);
                }
            }
            else if (_specSystem == PROVIDER_OPM)
            {
                string specUnits = "IN";
                if (GetMSConfigVariable("OPM_SPECPLUGIN_OPM_UNITS") != "")
                    specUnits = GetMSConfigVariable("OPM_SPECPLUGIN_OPM_UNITS");

                // Example: a spec directory "Specs" and spec "A1" give "Specs\A1", which
                // UpdateFileExtension turns into "Specs\A1.accdb" when that file exists.
                string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecFile);

                ConnectionFieldInfo fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", specFile);
                ConnectionFieldInfo runFromExchangeInfo = new ConnectionFieldInfo("RunFromExchange", "False");
                ConnectionFieldInfo specUnitsInfo = new ConnectionFieldInfo("ConnectionFieldSpecUnits", specUnits);

                ConnectionFieldInfo[] fields = new ConnectionFieldInfo[] { fileInfo,
                                                                           runFromExchangeInfo,
                                                                           specUnitsInfo
											             	             };

                ConnectionInfo info = new ConnectionInfo();
                info.Fields = fields;
                repConnection = _repService.Open(_session, "Bentley.Catalog.OpenPlantPhysical.ECPluginSource", string.Empty, info, null);
            }
            else if (_specSystem == PROVIDER_PDW)
            {
                // Adds the trailing separator inline, the same way FixPath does for the other
                // sources.
                string specDir = GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER");
                if (!specDir.EndsWith("\\"))
                    specDir = specDir + "\\";

                string specFile = UpdateFileExtension(specDir + SpecFile);

                ConnectionFieldInfo fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", specFile);
                ConnectionFieldInfo runFromExchangeInfo = new ConnectionFieldInfo("RunFromExchange", "False");
                ConnectionFieldInfo[] fields = new ConnectionFieldInfo[] {  fileInfo,
                                                                            runFromExchangeInfo
												                        };

                ConnectionInfo info = new ConnectionInfo();
                info.Fields = fields;
                repConnection = _repService.Open(_session, "Bentley.Catalog.AutoPLANT.ECPluginSource", string.Empty, info, null);
            }

            // Only non-null connections are cached, so a failed open is retried on the next call.
            // The key was checked before opening, so Add does not meet a duplicate here.
            if (repConnection != null)
            {
                _specConnections.Add(hashKey, repConnection);
                return repConnection;
            }
            return null;
        }

        /// <summary>
        /// Migration overload: a null table delegates to the plain overload, and only the
        /// PSDS_MIGRATE key is acted on; any other non-null table returns null without calling
        /// Initialize.
        /// </summary>
        public RepositoryConnection GetConnection(string SpecFile, Hashtable CustomSettings)
        {
            RepositoryConnection repConnection = null;
            if (CustomSettings == null)
                return GetConnection(SpecFile);

            if (CustomSettings.ContainsKey("PSDS_MIGRATE"))
            {
                Initialize();
                string hashKey = "";
                string dataSourceEntry = "";
                ConnectionFieldInfo fileInfo = null;
                ConnectionFieldInfo datInfo = null;
                // The migration project database is resolved through the registry the same way as
                // the PSDS data source in the plain overload, but with the migration user and
                // password settings.
                dataSourceEntry = GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB");
                RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBC.INI\\" + dataSourceEntry);
                if (rKey != null)
                {
                    if (rKey.GetValue("DBQ") != null)
                        dataSourceEntry = rKey.GetValue("DBQ").ToString();
                    else
                    {
                        dataSourceEntry = "DSN=" + dataSourceEntry +
                                          ";Uid=" + GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB_USER") +
                                          ";Pwd=" + GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB_PWD");
                    }
                }

                fileInfo = new ConnectionFieldInfo("ConnectionFieldSourceFiles", dataSourceEntry);
                datInfo = new ConnectionFieldInfo("ConnectionFieldReadDatFiles", "False");

                if (fileInfo != null)
                {
                    ConnectionFieldInfo accessCatInfo = null;
                    // "1" reads the catalog and takes the spec name from STANDARD_NAME; "0" reads
                    // the spec and takes it from SPEC_NAME; any other value keeps the SpecFile
                    // argument.
                    if (GetMSConfigVariable("OPM_PSDS_MIGRATE_USING_CATALOG") == "1")
                    {
                        accessCatInfo = new ConnectionFieldInfo("ConnectionFieldReadSpec", "False");

                        if (CustomSettings.ContainsKey("STANDARD_NAME"))
                            SpecFile = CustomSettings["STANDARD_NAME"].ToString();
                    }
                    else if (GetMSConfigVariable("OPM_PSDS_MIGRATE_USING_CATALOG") == "0")
                    {
                        accessCatInfo = new ConnectionFieldInfo("ConnectionFieldReadSpec", "True");

                        if (CustomSettings.ContainsKey("SPEC_NAME"))
                            SpecFile = CustomSettings["SPEC_NAME"].ToString();
                    }

                    // A non-empty configured spec or standard name wins over both the argument and
                    // the custom settings.
                    if (GetMSConfigVariable("OPM_PSDS_MIGRATE_SPEC_STNDRD_NAME") != "")
                        SpecFile = GetMSConfigVariable("OPM_PSDS_MIGRATE_SPEC_STNDRD_NAME");

                    string specUnits = "IN";
                    if (GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_UNITS") != "")
                        specUnits = GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_UNITS");

                    // The prefix keeps migration connections apart from plain PSDS keys, which
                    // start with "PSDS"; the check runs after SpecFile is final, so the connection
                    // is cached under the resolved name, e.g. "PROVIDER_PSDS_MIGRATE" plus "STD1".
                    hashKey = "PROVIDER_PSDS_MIGRATE" + SpecFile;
                    if (_specConnections.Contains(hashKey))
                        return (RepositoryConnection)_specConnections[hashKey];

                    ConnectionFieldInfo loggingInfo = new ConnectionFieldInfo("ConnectionFieldLogging", "True");
                    ConnectionFieldInfo runFromExchangeInfo = new ConnectionFieldInfo("RunFromExchange", "False");
                    ConnectionFieldInfo specNameInfo = new ConnectionFieldInfo("ConnectionFieldSpecName", SpecFile);
                    ConnectionFieldInfo specUnitsInfo = new ConnectionFieldInfo("ConnectionFieldSpecUnits", specUnits);
                    // ConnectionFieldGetFirstMatch is sent only on this migration path.
                    ConnectionFieldInfo getFirstMatch = new ConnectionFieldInfo("ConnectionFieldGetFirstMatch", "True");

                    ConnectionFieldInfo[] fields = new ConnectionFieldInfo[] { fileInfo,
                                                                               datInfo,
                                                                               loggingInfo,
                                                                               accessCatInfo,
                                                                               runFromExchangeInfo,
                                                                               specNameInfo,
                                                                               specUnitsInfo,
                                                                               getFirstMatch};

                    ConnectionInfo info = new ConnectionInfo();
                    info.Fields = fields;
                    repConnection = _repService.Open(_session, "Bentley.Catalog.PSDS.ECPluginSource", string.Empty, info, null);
                }

                if (repConnection != null)
                {
                    _specConnections.Add(hashKey, repConnection);
                    return repConnection;
                }
                return null;
            }
            return null;
        }
        #endregion

        #region UpdateFileExtension
        /* 
         * This method attempts to find the correct data source, but at times
         * it appends the extension using the file name.  For example,
         * if the data source were 150#CS-NS-FF.MDB, but the
         * specification were called 150#CS-NS-FF, then it would
         * use the .MDB as it were the spec call and then append that to it.
         * We need to find the actual specification extension.
         */
        private string UpdateFileExtension(string file)
        {
            // FileInfo is used only for its directory name; Directory.GetFiles throws if that
            // directory does not exist.
            FileInfo fi = new FileInfo(file);
            const string FILE_EXTENSION = ".accdb";
            // Each file whose name without extension equals the whole input file name, compared
            // case-insensitively, is a candidate, so input "A1" matches "A1.mdb" and input
            // "A1.mdb" matches "A1.mdb.accdb"; files ending in .ldb are skipped.
            foreach (string item in Directory.GetFiles(fi.DirectoryName))
            {
                if (Path.GetFileNameWithoutExtension(item).ToUpper() == Path.GetFileName(file).ToUpper() &&
                    Path.GetExtension(item).ToLower() != ".ldb")
                {
                    // If both an .accdb and an .mdb candidate exist, whichever Directory.GetFiles
                    // lists first is returned.
                    if (Path.GetExtension(item).ToLower() == FILE_EXTENSION ||
                        Path.GetExtension(item).ToLower() == ".mdb")
                        return item;
                }    
            }
            // With no candidate the input is returned unchanged, so the caller's name passes
            // through as given.
            return file;
        }
        #endregion

        #region GetSpecs
        /// <summary>
        /// An empty spec name returns an empty list without calling a provider. OPM and PDW
        /// providers receive a resolved file path, PSDS and PDX receive the spec name as given.
        /// </summary>
        public ArrayList GetStandards(string SpecName, string NominaDia)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specPath = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specPath, NominaDia };
                    // Dispatches by reflection to the provider's GetStandards with the spec and
                    // nominal diameter.
                    results = GetValues(Provider, "GetStandards", args);
                }
                else if (_specSystem == PROVIDER_PDW)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER")) + SpecName);
                    object[] args = new object[] { specFile, NominaDia };
                    results = GetValues(Provider, "GetStandards", args);
                }
                else if (_specSystem == PROVIDER_PSDS)
                {
                    object[] args = new object[] { SpecName, NominaDia };
                    results = GetValues(Provider, "GetStandards", args);
                }
                else if (_specSystem == PROVIDER_PDX)
                {
                    object[] args = new object[] { SpecName, NominaDia };
                    results = GetValues(Provider, "GetStandards", args);
                }
            }
            return results;
        }

        /// <summary>
        /// A non-empty ConfigVars table replaces the override table for this and all later calls; a
        /// null or empty one keeps the current table.
        /// </summary>
        public ArrayList GetSpecs(Hashtable ConfigVars)
        {
            /* New for Catalog Spec Connections in SPO (NPDX/MDS) */
            if (ConfigVars != null && ConfigVars.Count > 0)
                _ConfigVars = ConfigVars;

            // Runs after the override table is stored, so a source named in ConfigVars decides
            // which provider is used.
            Initialize();
            ArrayList results = new ArrayList();
            if (_specSystem == PROVIDER_PDX)
            {
                object[] args = null;
                string libLocation = GetMSConfigVariable("OPM_SPECPLUGIN_PDX_LIBDIR");
                string specUnits = "IN";
                // Only "MM" is honoured for PDX here; every other value, including an empty one,
                // becomes "IN".
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PDX_UNITS") == "MM")
                    specUnits = "MM";
                else
                    specUnits = "IN";
                string projectPCF = GetMSConfigVariable("_USTN_PROJECT") + GetMSConfigVariable("_USTN_PROJECTNAME") + ".pcf";
                // The second argument is true for PCD sources and false for MDB sources, matching
                // ConnectionFieldSelectPCDFile in GetConnection.
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PDX_USING_MDBSource") == "1")
                    args = new object[] { GetMSConfigVariable("OPM_SPECPLUGIN_PDX_MDBDIR"), false, libLocation, specUnits, projectPCF };
                else
                    args = new object[] { GetMSConfigVariable("OPM_SPECPLUGIN_PDX_PCDDIR"), true, libLocation, specUnits, projectPCF };

                results = GetValues(Provider, "GetSpecs", args);
            }
            else if (_specSystem == PROVIDER_PSDS)
            {
                object[] args = null;

                string DSN = "";
                bool UsingDataSource = false;
                bool UsingCatalog = false;
                string UNITS = "IN";

                // The DSN string is resolved whatever the data source mode is; when the registry
                // key is missing it stays empty.
                string dataSourceEntry = GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_DSN");
                RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBC.INI\\" + dataSourceEntry);
                if (rKey != null)
                {
                    if (rKey.GetValue("DBQ") != null)
                        DSN = rKey.GetValue("DBQ").ToString();
                    else
                    {
                        DSN = "DSN=" + dataSourceEntry +
                                       ";Uid=" + GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USER") +
                                       ";Pwd=" + GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_PWD");
                    }
                }

                // The provider receives false when the config value is "1" and true otherwise, the
                // same mapping GetConnection uses for ConnectionFieldReadDatFiles; the catalog
                // flag below follows ConnectionFieldReadSpec the same way.
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USING_DataSource") == "1")
                    UsingDataSource = false;
                else
                    UsingDataSource = true;

                if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_USING_Catalog") == "1")
                    UsingCatalog = false;
                else
                    UsingCatalog = true;

                // Accepts "MM" and "MI"; every other value becomes "IN".
                if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_UNITS") == "MM")
                    UNITS = "MM";
                else if (GetMSConfigVariable("OPM_SPECPLUGIN_PSDS_UNITS") == "MI")
                    UNITS = "MI";
                else
                    UNITS = "IN";

                args = new object[] { DSN, UsingDataSource, UsingCatalog, UNITS };

                if (args != null)
                    results = GetValues(Provider, "GetSpecs", args);
            }
            else if (_specSystem == PROVIDER_OPM)
            {
                string specUnits = "IN";
                if (GetMSConfigVariable("OPM_SPECPLUGIN_OPM_UNITS") != "")
                    specUnits = GetMSConfigVariable("OPM_SPECPLUGIN_OPM_UNITS");

                // The raw spec directory is passed without FixPath, unlike the per-spec OPM
                // methods.
                object[] args = new object[] { GetMSConfigVariable("OPM_DIR_SPECS"), specUnits };
                results = GetValues(Provider, "GetSpecs", args);
            }
            else if (_specSystem == PROVIDER_PDW)
            {
                object[] args = new object[] { GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER") };
                results = GetValues(Provider, "GetSpecs", args);
            }
            // Raised on every call once the lists are built, whatever the source and even when the
            // list is empty.
            EventHookManager.TriggerEvent("StandPrefsLoaded.APPLICATION", 0, null, false);
            return results;
        }
        #endregion

        #region GetSizes
        /// <summary>
        /// Same dispatch pattern as GetStandards: OPM and PDW resolve a file path, PSDS and PDX
        /// pass the name, and an empty name gives an empty list.
        /// </summary>
        public ArrayList GetSizes(string SpecName)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specFile };
                    results = GetValues(Provider, "GetSizes", args);
                }
                else if (_specSystem == PROVIDER_PDW)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER")) + SpecName);
                    object[] args = new object[] { specFile };
                    results = GetValues(Provider, "GetSizes", args);
                }
                else if (_specSystem == PROVIDER_PSDS)
                {
                    object[] args = new object[] { SpecName };
                    results = GetValues(Provider, "GetSizes", args);
                }
                else if (_specSystem == PROVIDER_PDX)
                {
                    object[] args = new object[] { SpecName };
                    results = GetValues(Provider, "GetSizes", args);
                }
            }
            return results;
        }
        #endregion

        #region GetHVACSizes
        /// <summary>
        /// There is no PSDS branch, so a PSDS source returns an empty list.
        /// </summary>
        public ArrayList GetHVACSizes(string SpecName, string PropertyName)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specPath = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specPath, PropertyName };
                    results = GetValues(Provider, "GetHVACSizes", args);
                }
                else if (_specSystem == PROVIDER_PDW)
                {
                    string specPath = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER")) + SpecName);
                    object[] args = new object[] { specPath, PropertyName };
                    results = GetValues(Provider, "GetHVACSizes", args);
                }
                else if (_specSystem == PROVIDER_PDX)
                {
                    object[] args = new object[] { SpecName, PropertyName };
                    results = GetValues(Provider, "GetHVACSizes", args);
                }
            }

            return results;
        }
        #endregion

        #region GetValues
        /// <summary>
        /// Delegates to the string-query GetValues; kept as a separately named entry point.
        /// </summary>
        public ArrayList GetValuesByStringQuery(string SpecName, string PropertyName, string Query)
        {
            return GetValues(SpecName, PropertyName, Query);
        }

        /// <summary>
        /// Delegates to GetHvacValues with the same arguments.
        /// </summary>
        public ArrayList GetHVACValuesByStringQuery(string SpecName, string PropertyName, string Query)
        {
            return GetHvacValues(SpecName, PropertyName, Query);
        }

        /// <summary>
        /// Calls the provider's GetPropertyValues; OPM and PDW receive a resolved file path, PSDS
        /// the name, and PDX is not handled, so it yields an empty list.
        /// </summary>
        public ArrayList GetValues(string SpecName, string PropertyName, string Query)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specFile, PropertyName, Query };
                    results = GetValues(Provider, "GetPropertyValues", args);
                }
                else if (_specSystem == PROVIDER_PDW)
                {
                    string specPath = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER")) + SpecName);
                    object[] args = new object[] { specPath, PropertyName, Query };
                    results = GetValues(Provider, "GetPropertyValues", args);
                }
                else if (_specSystem == PROVIDER_PSDS)
                {
                    object[] args = new object[] { SpecName, PropertyName, Query };
                    results = GetValues(Provider, "GetPropertyValues", args);
                }
            }
            return results;
        }
        #endregion

        #region GetValues
        /// <summary>
        /// Only the OPM source is handled, and its provider is asked for GetValues with the ECQuery
        /// object; every other source returns an empty list.
        /// </summary>
        public ArrayList GetValues(string SpecName, string PropertyName, ECQuery Query)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specFile, PropertyName, Query };
                    results = GetValues(Provider, "GetValues", args);
                }
            }
            return results;
        }
        #endregion

        #region GetHvacValues
        /// <summary>
        /// Calls the provider's GetHvacPropertyValues for OPM and PDW only; other sources return an
        /// empty list.
        /// </summary>
        public ArrayList GetHvacValues(string SpecName, string PropertyName, string Query)
        {
            Initialize();
            ArrayList results = new ArrayList();
            if (SpecName != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + SpecName);
                    object[] args = new object[] { specFile, PropertyName, Query };
                    results = GetValues(Provider, "GetHvacPropertyValues", args);
                }
                else if (_specSystem == PROVIDER_PDW)
                {
                    string specPath = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_SPECPLUGIN_PDW_SPECFOLDER")) + SpecName);
                    object[] args = new object[] { specPath, PropertyName, Query };
                    results = GetValues(Provider, "GetHvacPropertyValues", args);
                }
            }
            return results;
        }
        #endregion

        /// <summary>
        /// Re-read on each call so a changed setting or override table takes effect at once. An
        /// override entry wins over the host lookup, and an unrecognised source leaves Provider
        /// unchanged.
        /// </summary>
        private void Initialize()
        {
            if (_ConfigVars.ContainsKey("OPM_DIR_SPECS"))
                _specDir = _ConfigVars["OPM_DIR_SPECS"].ToString();
            else
                _specDir = GetMSConfigVariable("OPM_DIR_SPECS");

            if (_ConfigVars.ContainsKey("OPM_SPECPLUGIN_CURRENTSOURCE"))
                _specSystem = _ConfigVars["OPM_SPECPLUGIN_CURRENTSOURCE"].ToString();
            else
                _specSystem = GetMSConfigVariable("OPM_SPECPLUGIN_CURRENTSOURCE");


            if (_specSystem == PROVIDER_PDX)
            {
                Provider = "Bentley.Catalog.PDS.PDStoEC";
            }
            else if (_specSystem == PROVIDER_OPM)
            {
                Provider = "Bentley.Catalog.OpenPlantPhysical.OPPtoEC";
            }
            else if (_specSystem == PROVIDER_PDW)
            {
                Provider = "Bentley.Catalog.AutoPLANT.APtoEC";
            }
            else if (_specSystem == PROVIDER_PSDS)
            {
                Provider = "Bentley.Catalog.PSDS.PSDStoEC";
            }
        }

        #region GetMSConfigVariable
        /// <summary>
        /// The override table is checked first; otherwise the lookup assembly is loaded and its
        /// static FindConfigVariableName is invoked with the name. Callers treat an empty string as
        /// unset.
        /// </summary>
        private string GetMSConfigVariable(string Var)
        {
            if (_ConfigVars.ContainsKey(Var))
                return _ConfigVars[Var].ToString();

            // Assembly.Load is repeated on every lookup; the runtime returns the already-loaded
            // assembly after the first call.
            Assembly assembly = Assembly.Load("Bentley.Building.Mechanical.Api");
            Type type = assembly.GetType("Bentley.Building.Mechanical.Api.BMECInstanceManager");
            MethodInfo Method = type.GetMethod("FindConfigVariableName");
            object[] args = new object[] { Var };
            return Method.Invoke(null, args).ToString();
        }
        #endregion

        #region GetValues
        /// <summary>
        /// The assembly name doubles as the provider type's full name. The singleton comes from the
        /// type's static Instance property and is cached in ProviderObjects.
        /// </summary>
        private ArrayList GetValues(string AssemblyName, string Method, object[] Params)
        {
            Assembly assembly = Assembly.Load(AssemblyName);
            Type type = assembly.GetType(AssemblyName);
            object obj = null;

            if (!ProviderObjects.ContainsKey(type.FullName))
            {
                PropertyInfo pi = type.GetProperty("Instance");
                obj = pi.GetValue(null, null);
                ProviderObjects.Add(type.FullName, obj);
            }
            obj = ProviderObjects[type.FullName];

            // GetMethod looks up by name alone; when the provider has no such method, an empty
            // list is returned instead of invoking anything.
            MethodInfo mi = type.GetMethod(Method);
            ArrayList results = new ArrayList();
            if (mi != null)
            {
                // Exceptions thrown by the provider arrive wrapped in TargetInvocationException,
                // and a null provider result is returned as null.
                results = (ArrayList)mi.Invoke(obj, Params);
            }
            return results;
        }
        #endregion

        #region GetInstance
        /// <summary>
        /// Shares the ProviderObjects cache with GetValues, so list and instance calls reach the
        /// same provider singleton.
        /// </summary>
        private IECInstance GetInstance(string AssemblyName, string Method, object[] Params)
        {
            Assembly assembly = Assembly.Load(AssemblyName);
            Type type = assembly.GetType(AssemblyName);
            object obj = null;

            if (!ProviderObjects.ContainsKey(type.FullName))
            {
                PropertyInfo pi = type.GetProperty("Instance");
                obj = pi.GetValue(null, null);
                ProviderObjects.Add(type.FullName, obj);
            }
            obj = ProviderObjects[type.FullName];

            MethodInfo mi = type.GetMethod(Method);
            return (IECInstance)mi.Invoke(obj, Params);
        }
        #endregion

        #region UpdateInstanceFromSpec
        /// <summary>
        /// Updates the given instance from its specification.  Only the OPM provider
        /// is handled; for other providers a null instance is returned.
        /// </summary>
        /// <param name="Instance">The instance to be updated.</param>
        /// <returns>The updated instance, or null</returns>
        public IECInstance UpdateInstanceFromSpec(IECInstance Instance)
        {
            // The SPECIFICATION property is read before anything else; an empty value returns null
            // without loading a provider.
            string Spec = Instance.GetPropertyValue("SPECIFICATION").StringValue;
            Initialize();

            IECInstance Result = null;
            if (Spec != "")
            {
                if (_specSystem == PROVIDER_OPM)
                {
                    // Only the OPM source is handled; the instance goes to the provider together
                    // with the resolved spec file path.
                    string specFile = UpdateFileExtension(FixPath(GetMSConfigVariable("OPM_DIR_SPECS")) + Spec);
                    object[] args = new object[] { specFile, Instance };
                    Result = GetInstance(Provider, "UpdateInstanceFromSpec", args);
                }
            }
            return Result;
        }
        #endregion

        #region GetInstanceFromSpec
        /// <summary>
        /// Always uses the PSDS provider, whatever the current source is, and reads the project
        /// database from the migration settings.
        /// </summary>
        public IECInstance GetInstanceFromSpec(IECClass ecClass, string sqlQuery, bool isSpec)
        {
            Initialize();
            string AssemblyName = "Bentley.Catalog.PSDS.PSDStoEC";
            string dataSourceEntry = "";
            IECInstance Result = null;
            if (sqlQuery != "")
            {
                // The project database is resolved once per reader; later calls reuse
                // _PSDSprojectDB without touching the registry or ODBC.
                if (_PSDSprojectDB == "")
                {
                    dataSourceEntry = GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB");
                    RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ODBC\\ODBC.INI\\" + dataSourceEntry);
                    if (rKey != null)
                    {
                        // Credentials are added only when a user is configured; otherwise the
                        // connection string is just "DSN=" plus the name.
                        if (GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB_USER") != "")
                        {
                            dataSourceEntry = "DSN=" + dataSourceEntry +
                                              ";Uid=" + GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB_USER") +
                                              ";Pwd=" + GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_DB_PWD");
                        }
                        else
                            dataSourceEntry = "DSN=" + dataSourceEntry;

                        // The string is cached only after an ODBC connection with it opens. After
                        // that, a DBQ value on the DSN replaces it, so the provider receives that
                        // value instead of the DSN string.
                        if (ValidateDSN(dataSourceEntry))
                        {
                            if (rKey.GetValue("DBQ") != null)
                                dataSourceEntry = rKey.GetValue("DBQ").ToString();
                            _PSDSprojectDB = dataSourceEntry;
                        }
                    }
                }
                else
                    dataSourceEntry = _PSDSprojectDB;

                // While no DSN has validated this stays empty and the method returns null,
                // retrying the resolution on the next call.
                if (_PSDSprojectDB != "")
                {
                    // The query names the single class passed in; the SQL text goes to the
                    // provider as a separate argument.
                    ECQuery Query = new ECQuery(new IECClass[] { ecClass });
                    string specUnits = "IN";
                    if (GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_UNITS") != "")
                        specUnits = GetMSConfigVariable("OPM_PSDS_MIGRATE_PROJECT_UNITS");

                    object[] args = new object[] { dataSourceEntry, Query, sqlQuery, isSpec, specUnits };
                    Result = GetInstance(AssemblyName, "GetInstanceFromSpec", args);
                }
            }
            return Result;
        }
        #endregion

        /// <summary>
        /// Opening and closing an ODBC connection is the whole test, and any exception, including a
        /// malformed string, gives false.
        /// </summary>
        public bool ValidateDSN(string DSN)
        {
            try
            {
                OdbcConnection conn = new OdbcConnection(DSN);
                conn.Open();
                conn.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The parameter named Path hides System.IO.Path inside this method. Example: "Specs"
        /// becomes "Specs\", while "Specs\" is returned unchanged.
        /// </summary>
        private string FixPath(string Path)
        {
            if (!Path.EndsWith("\\"))
                Path += "\\";
            return Path;
        }
    }
}
