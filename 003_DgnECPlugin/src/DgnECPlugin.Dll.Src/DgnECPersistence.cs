/*
 * Holds the plugin's public string keys and a helper that builds a partial instance id. Each
 * ConnectionLocation constant is built at compile time by putting "|" in front of the matching
 * extended-parameter key, so the pair always stays in step. CreatePartialInstanceId adds nothing
 * of its own and passes its arguments straight to Utils.
 */
using System;
using Bentley.ECSystem.Repository;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Public constants and helpers of the DgnEC persistence plugin.
    /// </summary>
    public static partial class DgnECPersistence
    {
        public const string PluginID = "Bentley.DGNECPlugin";
        public const string ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr = "DgnModelRefP_as_IntPtr";
        /// <summary>
        /// Evaluates to "|DgnModelRefP_as_IntPtr", so renaming the key constant above also changes
        /// this location string.
        /// </summary>
        public const string ConnectionLocation_DgnModelRefP_as_IntPtr = "|" + ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr;
        public const string ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr = "DgnCacheP_as_IntPtr";
        /// <summary>
        /// Built the same way from the cache key, giving "|DgnCacheP_as_IntPtr".
        /// </summary>
        public const string ConnectionLocation_DgnCacheP_as_IntPtr = "|" + ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr;
        public const string InstanceIdPrefix = "DGNEC::";
        public const string LocalKeySeparator = "::";
        public const string InstanceIdSeparatorInRelationshipId = "|";
        public const string DoNotTraverseOneDirectionalBackwardRelationships = "DoNotTraverseOneDirectionalBackwardRelationships";
        public const string DgnRepositoryConnectionDisableAutomaticClose = "DgnRepositoryConnectionDisableAutomaticClose";
        public const string DgnPersistenceProviderImportSchemaReplaceExistingSchemaKey = "DgnPersistenceProviderImportSchemaReplaceExistingSchema";
        public const string ECQueryExtendedDataKey_ModelFilter_AsIntPtr = "ModelFilter_AsIntPtr";
        public const string ECQueryExtendedDataKey_ModelScannerCriteria = "ModelScannerCriteria";
        public const string NamedRelationshipKey = "NamedRelationship";
        public const string ExternalSchema = "ExternalSchema";
        public const string SelectAllFromDatabase = "SelectAllFromDatabase";
        public const string SelectAllFromDatabase_ProcessSelectedProperties = "SelectAllFromDatabase_ProcessSelectedProperties";
        public const string ShowWarningIfConnectingToRightsProtectedFile = "ShowWarningIfConnectingToRightsProtectedFile";

        /// <summary>
        /// The partial instance id of an element of a model (its path, no local key): an instance inserted with it is stored on that element.
        /// </summary>
        public static string CreatePartialInstanceId(RepositoryConnection connection, IntPtr modelRef, UInt64 elementId)
        {
            // The model ref is taken as an IntPtr, so callers need no unsafe context; Utils builds
            // the whole id.
            return Utils.CreatePartialInstanceId(connection, modelRef, elementId);
        }
    }
}
