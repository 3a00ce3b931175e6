/*
 * Holds the settings of a DgnEC repository connection and turns them to and from named string
 * fields. Field initializers give the defaults; the ConnectionInfo constructor overwrites only the
 * fields whose names it finds, and ConnectionInfoObject writes all five back with ToString. A
 * round trip therefore gives back the same settings. GetConnectionFormat publishes the field names
 * with the values of a fresh default instance.
 */
using System;
using Bentley.Collections;
using Bentley.ECSystem.Repository;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Options of a DgnEC repository connection, handed to RepositoryConnectionService.Open as its connection info.
    /// </summary>
    public class DgnECConnectionOptions
    {
        public ReferenceModelScopeOptions ReferenceModelScope = ReferenceModelScopeOptions.AttachedOnly;
        public bool AllowEditing;
        public bool ChangeNotifications = true;
        public DiscoverComponentTypesOptions DiscoverComponentTypes = DiscoverComponentTypesOptions.DCT_All;
        public PropertyEnablerSearchSupportOptions PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.PESS_All;

        public DgnECConnectionOptions ()
        {
        }

        /// <summary>
        /// The options read back from connection fields; fields it lacks keep their defaults.
        /// </summary>
        public DgnECConnectionOptions (ConnectionInfo connectionInfo)
        {
            // A null info or a null field list leaves every setting at its default instead of
            // failing.
            if (null == connectionInfo || null == connectionInfo.Fields)
                return;
            foreach (ConnectionFieldInfo field in connectionInfo.Fields)
            {
                // Names that match no case are skipped. When a name appears twice, the later field
                // wins. bool.Parse and Enum.Parse throw on text they cannot read: "yes" for
                // AllowEditing raises a FormatException.
                switch (field.Name)
                {
                    case "ReferenceModelScope": ReferenceModelScope = (ReferenceModelScopeOptions)Enum.Parse (typeof (ReferenceModelScopeOptions), field.Value); break;
                    case "AllowEditing": AllowEditing = bool.Parse (field.Value); break;
                    case "ChangeNotifications": ChangeNotifications = bool.Parse (field.Value); break;
                    case "DiscoverComponentTypes": DiscoverComponentTypes = (DiscoverComponentTypesOptions)Enum.Parse (typeof (DiscoverComponentTypesOptions), field.Value); break;
                    case "PropertyEnablerSearchSupport": PropertyEnablerSearchSupport = (PropertyEnablerSearchSupportOptions)Enum.Parse (typeof (PropertyEnablerSearchSupportOptions), field.Value); break;
                }
            }
        }

        /// <summary>
        /// The options as connection fields.
        /// </summary>
        public ConnectionInfo ConnectionInfoObject
        {
            get
            {
                ConnectionInfo info = new ConnectionInfo();
                // These names must match the constructor's case labels, or that setting falls back
                // to its default on the way back. bool.ToString gives "True", which bool.Parse
                // reads.
                info.Fields = new ConnectionFieldInfo[] {
                    new ConnectionFieldInfo("ReferenceModelScope", ReferenceModelScope.ToString()),
                    new ConnectionFieldInfo("AllowEditing", AllowEditing.ToString()),
                    new ConnectionFieldInfo("ChangeNotifications", ChangeNotifications.ToString()),
                    new ConnectionFieldInfo("DiscoverComponentTypes", DiscoverComponentTypes.ToString()),
                    new ConnectionFieldInfo("PropertyEnablerSearchSupport", PropertyEnablerSearchSupport.ToString()) };
                return info;
            }
        }

        /// <summary>
        /// The fields a DgnEC connection accepts, with their default values.
        /// </summary>
        public static ConnectionFormatInfo GetConnectionFormat (IExtendedParameters extendedParameters)
        {
            // A fresh instance supplies the default values, so ChangeNotifications shows "True"
            // and AllowEditing shows "False".
            return new ConnectionFormatInfo (new DgnECConnectionOptions ().ConnectionInfoObject.Fields);
        }
    }
}
