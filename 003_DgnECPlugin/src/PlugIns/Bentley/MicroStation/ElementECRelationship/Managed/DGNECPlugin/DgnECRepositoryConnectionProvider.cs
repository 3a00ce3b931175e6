/*
 * Opens, creates, tracks and closes DGN repository connections for the EC framework through one
 * lazily created shared instance. Open turns a location into a file path and model name and builds
 * a RepositoryConnection. OpenAppropriateModel then chooses which persistence-provider call opens
 * the model, and the connection is recorded in a dictionary that Close, GetIdentifier and the
 * open-connection queries read. Create checks a location and a seed file, then copies the seed to
 * make a new design file, returning an identifier without opening anything. Every policy query
 * ends in GetRepositoryPolicy, which grants open and create only to identifiers carrying this
 * plugin's ID.
 */
namespace Bentley.DGNECPlugin
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Globalization;
    using System.Windows.Forms;

    using Bentley.Exceptions;
    using Bentley.MicroStation;
    using Bentley.Ustn;

    using Bentley.ECSystem;
    using Bentley.ECSystem.Extensibility;
    using Bentley.ECSystem.Repository;
    using Bentley.EC.Plugin;
    using Bentley.ECSystem.Session;

    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects;

    using Bentley.Collections;

    using Bentley.ECPlugin.Common;

    [ECExtension]
    public partial class DgnECRepositoryConnectionProvider : RepositoryConnectionProvider
    {
        /// <summary>
        /// Shared instance created by GetInstance; the constructor is private, so callers cannot
        /// make another.
        /// </summary>
        private static DgnECRepositoryConnectionProvider s_instance;
        private ECPluginIdentifier m_ecpluginIdentifier;
        /// <summary>
        /// Open connections, each keyed by itself so that a lookup tells whether this provider
        /// opened it; stays null until the first Open reaches it.
        /// </summary>
        private Dictionary<RepositoryConnection, RepositoryConnection> m_openConnections;
        private List<RepositoryIdentifier> m_knownRepositories;

        private DgnECRepositoryConnectionProvider ()
        {
            m_knownRepositories = new List<RepositoryIdentifier> ();
            // This plugin ID is the same string that Open validates against and that
            // GetRepositoryPolicy compares with.
            m_ecpluginIdentifier = new ECPluginIdentifier ("Bentley.DGNECPlugin", "DGN EC Repository");
        }
        
        /// <summary>
        /// A model name equal to one of the two pointer parameter keys means the caller passed a
        /// native cache or model reference in extendedParameters, and that object is opened
        /// directly. Any other case is decided by the location: an empty or active-model location
        /// opens the active model. Any other location first fills in a missing file path or model
        /// name from the active file, then opens either a model of the active file or a separate
        /// work file.
        /// </summary>
        private static unsafe void OpenAppropriateModel (RepositoryConnection connection, DgnECConnectionOptions options, RepositoryIdentifier repositoryIdentifier, 
                                                    string filePath, string modelName, IExtendedParameters extendedParameters)
        {
            if (!String.IsNullOrEmpty (modelName) && modelName.Equals (DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr))
                DgnECPersistenceProvider.GetInstance ().OpenModelConnectionFromCache (connection, Module1.getDgnCache (extendedParameters), options);
            else if (!String.IsNullOrEmpty (modelName) && modelName.Equals (DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr))
                DgnECPersistenceProvider.GetInstance ().OpenModelConnectionFromModelRef (connection, Module1.getDgnModelRef (extendedParameters), options);            
            else
            {
                
                // Raw location from the identifier; it is tested twice below with the same result
                // both times.
                string location = repositoryIdentifier.Location;
                bool fileIsRootModelOfActiveFile = false;

                // Missing parts are filled in only for a location that does not mean the active
                // model.
                if (!LocationExistsInActiveModel(location))
                {
                    //get current file
                    string currentFilePath;
                    unsafe
                    {
                        currentFilePath = String.Empty;
                        // With no active model, currentFilePath stays empty.
                        DgnModelRef* modelRef = Module1.mdlModelRef_getActive();
                        if (modelRef != (DgnModelRef*) IntPtr.Zero)
                        {
                            currentFilePath = Utils.GetFileName(modelRef);        
                        }
                    }
                                        
                    // Neither part given: both are taken from the active model, and without an
                    // active file no connection can be made.
                    if (String.IsNullOrEmpty(filePath) && String.IsNullOrEmpty(modelName))
                    {
                        if (String.IsNullOrEmpty (currentFilePath))
                            throw ThrowingPolicy.Apply (new FailedToOpenException (repositoryIdentifier, Resources.GetLocalizedString (LocalizedStrings.ExceptionNoActiveFileToWhichToConnect)));
                        unsafe
                        {
                            DgnModelRef* modelRef = Module1.mdlModelRef_getActive();
                            filePath = currentFilePath;
                            modelName = Utils.GetModelName(modelRef);
                        }
                    }
                    else if (String.IsNullOrEmpty (filePath) && !String.IsNullOrEmpty (modelName))
                    {
                        // Only a model name was given, so the model is looked for in the active
                        // file.
                        filePath = currentFilePath;
                    }
                    else if (!String.IsNullOrEmpty (filePath) && String.IsNullOrEmpty (modelName))
                    {
                        // Only a file was given, so its model named "Default" is used.
                        modelName = "Default"; 
                    }

                    //detect whether the file path supplied is the path of the active file, using FileInfo objects for better comparison accuracy.
                    FileInfo filePathToCheck = new FileInfo(filePath);

                    if (currentFilePath == filePathToCheck.FullName)  //currentFilePath is already fully qualified absolute path, so we can do the straight comparison.
                    {
                        fileIsRootModelOfActiveFile = true;
                    }
                }

                
                // Same test as above, so both branches agree on whether the active model is meant.
                if (!LocationExistsInActiveModel (location))
                {
                    if (!String.IsNullOrEmpty (filePath) || !String.IsNullOrEmpty (modelName))
                    {
                        if (String.IsNullOrEmpty (filePath))
                            DgnECPersistenceProvider.GetInstance ().OpenModelConnectionInActiveFile (connection, modelName, options);
                        else if (fileIsRootModelOfActiveFile == true)
                            DgnECPersistenceProvider.GetInstance ().OpenModelConnectionInActiveFile (connection, modelName, options);
                        else
                            DgnECPersistenceProvider.GetInstance ().OpenWorkDgnModelConnection (connection, filePath, modelName, options);
                    }
                    else
                        DgnECPersistenceProvider.GetInstance ().OpenActiveModelConnection (connection, options);
                }
                else
                    DgnECPersistenceProvider.GetInstance ().OpenActiveModelConnection (connection, options);
            }
        }

        /// <summary>
        /// Null, empty, the helper's active-model location, and "::" all count as the active model.
        /// </summary>
        private static Boolean LocationExistsInActiveModel(string location)
        {
            if (String.IsNullOrEmpty (location) || location == ECRepositoryConnectionHelper.ActiveModelLocation || location == "::")
                return true;
            else
                return false;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static DgnECRepositoryConnectionProvider GetInstance ()
        {
            if (null == s_instance) s_instance = new DgnECRepositoryConnectionProvider ();
            return s_instance;
        }

        /// <summary>
        /// The session and includeValues are ignored; only extendedParameters shapes the format.
        /// </summary>
        public override ConnectionFormatInfo GetConnectionFormat (ECSession session, [MarshalAs (UnmanagedType.U1)] Boolean includeValues, IExtendedParameters extendedParameters)
        {
            return DgnECConnectionOptions.GetConnectionFormat (extendedParameters);
        }

        /// <summary>
        /// Parses and validates the location, builds the connection, opens the model, records the
        /// connection, then applies rights and unit settings. An exception from any step after the
        /// connection is built goes through HandlingPolicy and is then rethrown.
        /// </summary>
        public override RepositoryConnection Open (ECSession session, string location, ConnectionInfo connectionInfo, IExtendedParameters extendedParameters)
        {
            string filePath = null;
            string modelName = null;
            // Both out variables are set again below before ParseAndPartiallyValidateLocation
            // fills them.
            if (null == location) throw ThrowingPolicy.Apply (new ArgumentNullException ("location"));

            filePath = null;
            modelName = null;

            ParseAndPartiallyValidateLocation (location, out filePath, out modelName);

            // Connection info is validated against this plugin's format only when it is supplied;
            // null passes through to the options.
            if (null != connectionInfo) GetConnectionFormat (session, false, extendedParameters).Validate (connectionInfo, "Bentley.DGNECPlugin");
            RepositoryIdentifier repositoryIdentifier = CreateRepositoryIdentifier (location);
            DgnECConnectionOptions options = new DgnECConnectionOptions (connectionInfo);

            RepositoryConnection connection = new RepositoryConnection (session, repositoryIdentifier, options.ConnectionInfoObject,
                                                                            Environment.UserName, extendedParameters);

            try
            {
                OpenAppropriateModel (connection, options, repositoryIdentifier, filePath, modelName, extendedParameters);
                // The dictionary is created here, so Close can tell whether any connection has
                // ever been opened.
                if (null == m_openConnections) m_openConnections = new Dictionary<RepositoryConnection, RepositoryConnection> ();

                // The connection is recorded only after OpenAppropriateModel returns without
                // throwing.
                m_openConnections.Add (connection, connection);

                DgnRepositoryConnection dgnRepositoryConnection = Utils.GetDgnRepositoryConnection (connection);
                // When export is not allowed, a rights-protected accessor holding false is stored
                // in the connection's extended data.
                if (!Utils.IsExportAllowed (dgnRepositoryConnection))
                {
                    RightsProtectedRepositoryConnectionAccessor b = new RightsProtectedRepositoryConnectionAccessor (false);
                    NamedValueAccessor<RightsProtectedRepositoryConnectionAccessor, RightsProtectedRepositoryConnectionAccessor>.SetIn (connection.ExtendedDataValueSetter, b);
                }

                Utils.RegisterUnitCustomizations (dgnRepositoryConnection);
                return connection;
            }
            catch (Exception ex)
            {
                HandlingPolicy.Apply (ex);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }
        
        /// <summary>
        /// Throws only if no connection was ever opened. A connection that is not recorded is
        /// ignored silently; a recorded one is closed in the persistence provider and then removed.
        /// </summary>
        public override void Close (RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            Dictionary<RepositoryConnection, RepositoryConnection> dict = this.m_openConnections;
            if (null == dict) throw ThrowingPolicy.Apply (new Exception ("Attempting to Close a connection, but we have never opened one."));
            RepositoryConnection val = null;
            dict.TryGetValue (connection, out val);
            if (null != val)
            {
                DgnECPersistenceProvider.GetInstance ().CloseModelConnection (connection);
                m_openConnections.Remove (connection);
            }
        }

        /// <summary>
        /// Returns the identifier of the first open connection whose location string matches
        /// exactly, or null; the location is not parsed or normalised.
        /// </summary>
        public override RepositoryIdentifier GetIdentifier (ECSession session, String location, IExtendedParameters extendedParameters)
        {
            if (null != m_openConnections)
            {
                foreach (RepositoryConnection connection in m_openConnections.Values)
                {
                    if (connection.RepositoryIdentifier.Location == location) return connection.RepositoryIdentifier;
                }
            }
            return null;
        }
            
        /// <summary>
        /// Returns a new list, so callers may change it without touching the recorded connections;
        /// it is empty when nothing was ever opened.
        /// </summary>
        public ICollection <RepositoryConnection> GetAllOpenConnections (IExtendedParameters extendedParameters)
        {
            List<RepositoryConnection> connectionList = new List<RepositoryConnection> ();
            Dictionary<RepositoryConnection, RepositoryConnection> dict = m_openConnections;
            if (null != dict)
            {
                connectionList.AddRange (dict.Values);
            }
            return connectionList;
        }

        /// <summary>
        /// Keeps connections whose session ID matches. When repository is null every such
        /// connection is kept; otherwise identifiers are compared with ==.
        /// </summary>
        public override ICollection<RepositoryConnection> GetOpenConnections (ECSession session, RepositoryIdentifier repository, IExtendedParameters extendedParameters)
        {
            if (null == session) throw ThrowingPolicy.Apply (new ArgumentNullException ("session"));

            List<RepositoryConnection> list = new List<RepositoryConnection> ();
            Dictionary<RepositoryConnection, RepositoryConnection> dict = m_openConnections;
            if (null != dict)
            {
                foreach (RepositoryConnection conn in dict.Values)
                {
                    if (session.ID == conn.Session.ID)
                    {
                        if ((null == repository) || (conn.RepositoryIdentifier == repository))
                        {
                            list.Add (conn);
                        }
                    }
                }
            }
            return list;
        }
        public override ICollection<RepositoryConnection> GetOpenConnections (ECSession session, IExtendedParameters extendedParameters)
        {
            // The cast picks the overload that takes an identifier, so null means every repository
            // of the session.
            return GetOpenConnections (session, (RepositoryIdentifier) null, extendedParameters);
        }
        public override ECPluginIdentifier GetECPluginIdentifier (ECSession session)
        {
            return m_ecpluginIdentifier;
        }
        /// <summary>
        /// Grants open and create for the provider as a whole, whatever the assertions or
        /// parameters.
        /// </summary>
        public override void GetProviderPolicy (RepositoryConnectionServicePolicy policy, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            PolicyAssertion trueBool = new PolicyAssertion ();
            policy.Openable = trueBool;
            policy.Creatable = trueBool;
        }
        /// <summary>
        /// Identifiers from any other plugin leave the policy unchanged.
        /// </summary>
        public override void GetRepositoryPolicy (RepositoryConnectionServicePolicy policy, RepositoryIdentifier repositoryIdentifier, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            if (repositoryIdentifier.ECPluginID == "Bentley.DGNECPlugin")
            {
                PolicyAssertion trueBool = new PolicyAssertion ();
                policy.Openable = trueBool;
                policy.Creatable = trueBool;                
            }
        }
        public override void GetRepositoryConnectionPolicy (RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Connection, class and both instance policies all reduce to the policy of the
            // connection's repository.
            GetRepositoryPolicy (policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }
        public override void GetClassPolicy (RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECClass ecClass, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            GetRepositoryPolicy (policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }

        public override void GetInstancePolicy (RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, ECTypedKey typedKey, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            GetRepositoryPolicy (policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }
        public override void GetInstancePolicy (RepositoryConnectionServicePolicy policy, RepositoryConnection repositoryConnection, IECInstance instance, ICollection<String> policyAssertions, IExtendedParameters extendedParameters)
        {
            GetRepositoryPolicy (policy, repositoryConnection.RepositoryIdentifier, policyAssertions, extendedParameters);
        }

        /// <summary>
        /// Checks the session and the Location and Seed properties, rejects pointer locations, and
        /// requires a non-empty file path that does not exist yet, an existing directory, only the
        /// default model, and an existing seed file. It then copies the seed to the file path and
        /// returns an identifier for the original location.
        /// </summary>
        public override RepositoryIdentifier Create (ECSession session, IECInstance propertiesInstance, IExtendedParameters extendedParameters)
        {
            // Never changes, so "badParam != IsNullOrEmpty(x)" reads as "x is not empty" and
            // "badParam == IsNullOrEmpty(x)" as "x is empty".
            bool badParam = true;
            string filePath = null;
            string modelName = null;

            if (null == session) throw ThrowingPolicy.Apply (new ArgumentNullException ("session"));
            if (null == propertiesInstance) throw ThrowingPolicy.Apply (new ArgumentNullException ("propertiesInstance"));

            // A properties instance that is not an ECInstance is reported the same way as a null
            // one.
            ECInstance instance = propertiesInstance as ECInstance;
            if (null == instance) throw ThrowingPolicy.Apply (new ArgumentNullException ("propertiesInstance"));

            IECPropertyValue locationProp = instance.GetPropertyValue ("Location");
            IECPropertyValue seedProp = instance.GetPropertyValue ("Seed");
            if (null == locationProp) throw ThrowingPolicy.Apply (new ArgumentNullException ("propertiesInstance"));
            if (null == seedProp) throw ThrowingPolicy.Apply (new ArgumentNullException ("propertiesInstance"));

            string location = locationProp.StringValue;
            if ((null != location) && (badParam != string.IsNullOrEmpty (location)))
            {
                filePath = "";
                modelName = "";
                ECRepositoryConnectionHelper.ParseLocation (location, out filePath, out modelName);

                // Pointer-based locations refer to objects already in memory, so they cannot name
                // a file to create.
                if (modelName.Equals (DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr))
                    throw ThrowingPolicy.Apply (new ProgrammerException ("A location of '" + DgnECPersistence.ConnectionLocation_DgnCacheP_as_IntPtr + "' cannot be used when creating a new DGN ECRepository"));
                if (modelName.Equals (DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr))
                    throw ThrowingPolicy.Apply (new ProgrammerException ("A location of '" + DgnECPersistence.ConnectionLocation_DgnModelRefP_as_IntPtr + "' cannot be used when creating a new DGN ECRepository"));
                
                if (badParam == string.IsNullOrEmpty (filePath)) throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateFilePathBlank)));

                // Refusing an existing file means a creation never overwrites a design file.
                if (File.Exists (filePath))
                    throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateDesignFileAlreadyExists), filePath)));
                if (!Directory.Exists (Path.GetDirectoryName (filePath)))
                    throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateDirectoryDoesNotExist), Path.GetDirectoryName (filePath))));

                // Only an empty name or "default" in any letter case passes; for example "DEFAULT"
                // is accepted and "Sheet1" is rejected.
                if (!string.IsNullOrEmpty (modelName) && "default" != modelName.ToLower (CultureInfo.CurrentCulture))
                    throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateCreationOfNamedModelsNotSupported), modelName)));

                string seedFilePath = seedProp.StringValue;
                if ((null != seedFilePath) && (badParam != string.IsNullOrEmpty (seedFilePath)))
                {
                    if (!File.Exists (seedFilePath))
                        throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateSeedFileNotFound), seedFilePath)));

                    // File.Copy throws if the destination exists; the existence check that follows
                    // reports a copy that produced no file.
                    File.Copy (seedFilePath, filePath);
                    if (!File.Exists (filePath))
                        throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateUnknownReason), filePath)));

                    // No connection is opened here; callers pass the same location to Open
                    // afterwards.
                    return CreateRepositoryIdentifier (location);
                }
                else
                    throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", Resources.GetLocalizedString (LocalizedStrings.ExceptionFailedToCreateNoSeedFileSpecified)));
            }
            else
                throw ThrowingPolicy.Apply (new FailedToCreateException ("Bentley.DGNECPlugin", Resources.GetLocalizedString (LocalizedStrings.ExceptionLocationShouldNotBeEmpty)));
        }
        /// <summary>
        /// Describes one class, DGNCreationProperties, with the Location and Seed string properties
        /// that Create reads by name.
        /// </summary>
        public override ICollection<IECClass> GetCreationProperties (ECSession session, IExtendedParameters extendedParameters)
        {
            if (null == session) throw ThrowingPolicy.Apply (new ArgumentNullException ("session"));

            ICollection<IECClass> collection = new List<IECClass> ();
            IECClass CreationProperties = new ECClass ("DGNCreationProperties", true);

            IECProperty LocationProp = new ECProperty ("Location", ECObjects.StringType);
            IECProperty SeedProp = new ECProperty ("Seed", ECObjects.StringType);
            CreationProperties.Add (LocationProp);
            CreationProperties.Add (SeedProp);

            collection.Add (CreationProperties);
            return collection;
        }
    }
}
