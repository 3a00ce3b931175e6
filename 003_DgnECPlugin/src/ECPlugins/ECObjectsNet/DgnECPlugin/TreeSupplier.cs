/*
 * Supplies two EC extensions that open repository connections for loading tree definitions. The
 * DGN library extension opens one connection per file listed in the MS_ECTREE_LIBRARIES
 * configuration variable, but its IsEnabled returns false unconditionally. The active drawing
 * extension opens a single connection to the active model. If an old tree supplier schema is
 * upgraded, that connection is closed and reopened. When opening fails, both providers show the
 * error in the message center and rethrow. Both return null instead of an empty list when no
 * connection is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Windowing;
using Bentley.ECObjects.XML;

using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Controls;

using Bentley.UI;
using Bentley.UI.Controls;
using Bentley.ECObjects;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECPlugin.Common;

namespace Bentley.DGNECPlugin
    {
    #region DgnTreeDefinitionPersistenceExtension

    /// <summary>
    /// Has no command name and no tooltip, reports itself disabled, and hands out a
    /// DGNLibConnectionProvider.
    /// </summary>
    [ECExtension]
    public class DGNLibTreeDefinitionPersistenceExtension : TreeDefinitionPersistenceExtension
        {
        /// <summary>
        /// Opens the tree-definition library files as an all-or-nothing set: if any one fails, the
        /// connections already opened are closed.
        /// </summary>
        private class DGNLibConnectionProvider : ConnectionProvider
            {
            /// <summary>
            /// This method closes the connections opened during <see cref="OpenConnections"/>
            /// </summary>
            /// <param name="openConnectionList"></param>
            /// <param name="extendedParameters"></param>
            private static void CloseAllConnections(List<RepositoryConnection> openConnectionList, IExtendedParameters extendedParameters)
                {
                if (null != openConnectionList)
                    {
                    using (RepositoryConnectionService connectionService = RepositoryConnectionServiceFactory.GetService())
                        {
                        foreach (RepositoryConnection connection in openConnectionList)
                            connectionService.Close(connection, extendedParameters);
                        }
                    // Clearing the list ensures the caller never receives connections that have
                    // already been closed.
                    openConnectionList.Clear();
                    }
                }

            /// <summary>
            /// Builds a new options object for each file: component types and property enablers are
            /// searched only in embedded dictionary files, all models in the file are searched,
            /// change notifications are off and editing is allowed.
            /// </summary>
            private static DgnECConnectionOptions GetDefaultOptions()
                {
                DgnECConnectionOptions connectionOptions = new DgnECConnectionOptions();

                connectionOptions.DiscoverComponentTypes = DiscoverComponentTypesOptions.SearchEmbeddedDictionaryFilesOnly;

                connectionOptions.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.SearchEmbeddedDictionaryFilesOnly;
                connectionOptions.ReferenceModelScope = ReferenceModelScopeOptions.SearchAllModelsInTheFile;
                connectionOptions.ChangeNotifications = false;
                connectionOptions.AllowEditing = true;

                return connectionOptions;
                }    

            /// <summary>
            /// Name of the configuration variable whose value lists the library files; it is read
            /// on every OpenConnections call.
            /// </summary>
            static string ECTREES_DGNLIB_VARIABLE = "MS_ECTREE_LIBRARIES";

            /// <summary>
            /// Returns null when the variable lists no files, and also when every listed file has a
            /// null stored name. Otherwise it returns one open connection per usable file.
            /// </summary>
            public override List<RepositoryConnection> OpenConnections(ECSession session, IExtendedParameters extendedParameters)
                {
                string exceptionMessage = null;
                DgnECConnectionOptions connectionOptions = null;
                Exception lastException = null;

                Bentley.Internal.MicroStation.FileNameList filenameList = new Bentley.Internal.MicroStation.FileNameList();

                // Read the config variables into the FileNameList
                filenameList.LoadUsingCfgVariable(ECTREES_DGNLIB_VARIABLE, true);

                // return null if filenameList is empty
                if (filenameList.Count < 1)
                    return null;

                List<RepositoryConnection> result = new List<RepositoryConnection>();

                foreach (Bentley.Internal.MicroStation.FileName filename in filenameList)
                    {
                    // The stored name, not a resolved path, becomes the repository location.
                    string nativePath = filename.StoredName;

                    if (null == nativePath)
                        continue;

                    try
                        {
                        string description = "Tree Definition Library Repository";
                        // Each library connection uses the plugin id and a location built from the
                        // file path, plus the same text for both description fields.
                        RepositoryIdentifier identifier = new RepositoryIdentifier("Bentley.DGNECPlugin",
                                                                                    ECRepositoryConnectionHelper.BuildLocation (nativePath, ""), description, 
                                                                                    description,
                                                                                    "ECRepositoryImage://MicroStationDocument");

                        // Set the connection options.
                        connectionOptions = GetDefaultOptions();

                        // and create a connection using the options
                        result.Add(RepositoryConnectionServiceFactory.GetService().Open(session, identifier, connectionOptions.ConnectionInfoObject, null));
                        }
                    catch (Exception ex)
                        {
                        lastException = ex;
                        // The shown message has the inner exception's text appended, while the
                        // first argument keeps only the outer message.
                        exceptionMessage = lastException.Message;
                        Bentley.Exceptions.ExceptionPolicyConfiguration.AppendInnerExceptionMessage(ref exceptionMessage, lastException);
                        Bentley.DGNECPlugin.Utils.MessageCenterShowError(lastException.Message, exceptionMessage);

                        // Close and remove any connections previously opened and then get out with the exception.
                        CloseAllConnections(result, extendedParameters);

                        // A bare throw keeps the original stack trace after the partial
                        // connections have been closed.
                        throw;
                        }
                    catch
                        {
                        throw;
                        }
                    }

                // only return results if we actually opened some connections
                if (result.Count > 0)
                    return result;
                else
                    return null;
                }
            }
        /// <summary>
        /// Null, because this extension exposes no command.
        /// </summary>
        public override string CommandName
            {
            get { return null; }
            }
        public override string ToolTipText
            {
            get { return null; }
            }

        public override TreeDefinitionPersistenceExtension.ConnectionProvider GetDefaultConnectionProvider(ECSession session, IExtendedParameters extendedParameters)
            {
            return new DGNLibConnectionProvider();
            }

        /// <summary>
        /// Always one provider, the same value the active drawing extension reports.
        /// </summary>
        public override int ConnectionProviderCount
            {
            get
                {
                // Because the LocationProvider is "Best Effort", there is only one connection available  
                return 1;
                }
            }

        /// <summary>
        /// Priority 1, below the active drawing extension's 2.
        /// </summary>
        public override int LoadingPriority
            {
            get
                {
                // We prefer the active drawing repository to any other repositor tree customizations
                return 1;
                }
            }

        /// <summary>
        /// Returns false unconditionally, so this extension reports itself disabled whatever the
        /// library configuration holds.
        /// </summary>
        public override bool IsEnabled()
            {
            //  For DGNLibRepository, returns false because ECID system has not been set fully set up at this point.
            //  Caution must be made here and repositories ought to determine that ECID and/or another appropriate 
            //  ECRepositoryExtended Option is set up at this stage.
            return false;
            }
        }
    #endregion

    #region ActiveDrawingTreeDefinitionPersistenceExtension

    [ECExtension]
    public class ActiveDrawingTreeDefinitionPersistenceExtension : TreeDefinitionPersistenceExtension
        {
        /// <summary>
        /// Opens the single connection to the active drawing's model.
        /// </summary>
        private class ActiveDrawingConnectionProvider : ConnectionProvider
            {
            /// <summary>
            /// Reports read-only when no drawing is active; otherwise it follows the active model's
            /// read-only state.
            /// </summary>
            public override bool IsReadOnly
                {
                get
                    {
                    // Check if a drawing is currently active and whether it is read-only
                    if (Bentley.DGNECPlugin.Utils.ActiveDrawing == IntPtr.Zero)
                        return true;
                    else
                        return Bentley.DGNECPlugin.Utils.ActiveModelIsReadOnly;
                    }
                }

            /// <summary>
            /// Ignores the caller's extendedParameters and uses a new set tagged with the
            /// TreeDefinitionLoading context. The location is built from empty strings, and
            /// reference models are excluded, so only the active model is reached. The result holds
            /// one connection or the method throws.
            /// </summary>
            public override List<RepositoryConnection> OpenConnections(ECSession session, IExtendedParameters extendedParameters)
                {
                string exceptionMessage = null;
                // Open up the ActiveDrawing repository
                List<RepositoryConnection> result = new List<RepositoryConnection>();

                string description = "DGN Model Repository";
                RepositoryIdentifier identifier = new RepositoryIdentifier("Bentley.DGNECPlugin", 
                                                                            ECRepositoryConnectionHelper.BuildLocation ("", ""),
                                                                           description, 
                                                                           description,
                                                                           "ECRepositoryImage://MicroStationDocument");

                // Set the default connection options.
                DgnECConnectionOptions connectionOptions = new DgnECConnectionOptions();
                connectionOptions.DiscoverComponentTypes = DiscoverComponentTypesOptions.SearchEmbeddedDictionaryFilesOnly;
                connectionOptions.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.SearchEmbeddedDictionaryFilesOnly;
                // DgnModelRepository only connects to the active model
                connectionOptions.ReferenceModelScope = ReferenceModelScopeOptions.NoReferenceModels;
                connectionOptions.ChangeNotifications = false;
                connectionOptions.AllowEditing = true;

                // and create a connection using the options
                try
                    {
                    using (RepositoryConnectionService service = RepositoryConnectionServiceFactory.GetService())
                        {
                        // The caller's parameter object is replaced, not modified.
                        extendedParameters = ExtendedParameters.Create();
                        extendedParameters.Set(DgnConnectionCreateContextAccessor.Value, DgnConnectionCreateContext.TreeDefinitionLoading);

                        RepositoryConnection connection = service.Open(session, identifier, connectionOptions.ConnectionInfoObject, extendedParameters
                            );

                        // Check for upgrade from old tree supplier schemas
                        if (DgnTreeSupplier.UpgradeOldTreeSupplierSchema (connection))
                            {
                            // When the upgrade check returns true, the first connection is closed
                            // and only the reopened one is returned.
                            service.Close (connection, null);

                            // A new parameter set is built for the reopen instead of reusing the
                            // first one.
                            extendedParameters = ExtendedParameters.Create();
                            extendedParameters.Set(DgnConnectionCreateContextAccessor.Value, DgnConnectionCreateContext.TreeDefinitionLoading);

                            connection = service.Open(session, identifier, connectionOptions.ConnectionInfoObject, extendedParameters);
                            }

                        result.Add(connection);
                        }
                    }
                catch (Exception ex)
                    {
                    exceptionMessage = ex.Message;
                    // Appends the inner exception text for the detailed message; the short message
                    // stays the outer one.
                    Bentley.Exceptions.ExceptionPolicyConfiguration.AppendInnerExceptionMessage(ref exceptionMessage, ex);
                    Bentley.DGNECPlugin.Utils.MessageCenterShowError(ex.Message, exceptionMessage);

                    // Rethrown after the user has been told, so the caller still sees the failure.
                    throw;
                    }
                catch
                    {
                    throw;
                    }
                // only return results if we actually opened some connections
                if (result.Count > 0)
                    return result;
                else
                    return null;
                }
            }

        public override string CommandName
            {
            get 
                { 
                // Asserts that a drawing is active before returning the localized repository name.
                Utils.Assert (IsEnabled(), "No active drawing");
                return Resources.GetLocalizedString(LocalizedStrings.TreeDefinitionRepositoryName); 
                }
            }

        public override string ToolTipText
            {
            get 
                {
                Utils.Assert (IsEnabled(), "No active drawing");
                return Resources.GetLocalizedString(LocalizedStrings.TreeDefinitionRepositoryToolTip); 
                }
            }

        /// <summary>
        /// Asserts that a drawing is active before handing out the provider.
        /// </summary>
        public override TreeDefinitionPersistenceExtension.ConnectionProvider GetDefaultConnectionProvider(ECSession session, IExtendedParameters extendedParameters)
            {
            Utils.Assert (IsEnabled(), "No active drawing");

            return new ActiveDrawingConnectionProvider();
            }

        public override int ConnectionProviderCount
            {
            get
                {
                // Because the LocationProvider is "Best Effort", there is only one connection available  
                return 1;
                }
            }

        /// <summary>
        /// Priority 2, above the DGN library extension's 1.
        /// </summary>
        public override int LoadingPriority
            {
            get
                {
                // We prefer the active drawing repository to any org repository tree customizations
                return 2;
                }
            }

        /// <summary>
        /// Enabled exactly when Utils.ActiveDrawing is a non-zero pointer.
        /// </summary>
        public override bool IsEnabled()
            {
            //  For a DgnRepository, there must be an open Formatted drawing for it to be discovered.
            return (IntPtr.Zero != Bentley.DGNECPlugin.Utils.ActiveDrawing);
            }
        }
    #endregion
    }
