using System;
using System.IO;

using ECObjects = Bentley.ECObjects;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Api
    {
    /// <summary>
    /// Class implementing ECSchema locator to supplement the EC schemas shipped with the product.
    /// </summary>
    /// <remarks>
    /// After the EC 3 upgrade, if we've an existing supplemental Mechanical schema, newer releases will be aware of the new version of the same custom
    /// schema (as we upgrade the schema during deployment). In the plant world this used to cause issues but now we've developed an app locater that would 
    /// specifically find the the BuildingMechanical.ecschema.xml that is a part of this release and not the existing supplemental one. This app specifc locater
    /// is only aware of the locations of the existing supplemental schemas (which would include the old one), thereby not finding one.
    /// In such cases we need to ensure that we locate the BuildingMechanical.ecschema.xml specific to this release. The priority of this locater was raised from 101
    /// to 1001, so that when we have to locate our custom BuildingMechanical.ecschema.xml (and not picking up an existing supplemental one) we should get one in the 
    /// installation directory and not the old supp one.
    /// </remarks>
    public class BMECSchemaLocater : ECObjects.XML.SchemaFileLocater
        {
        private string m_opmSchemaPath;
        private string m_schemaVariable;

        /// <summary>
        /// schemaVar names the configuration variable that is resolved later. The flag is
        /// marshalled as one byte for unmanaged callers and passed straight to the base.
        /// </summary>
        public BMECSchemaLocater(string schemaVar, [MarshalAs(UnmanagedType.U1)]Boolean buildSupplementedSchemas) : base(buildSupplementedSchemas)
            {
            // Empty means the path has not been resolved yet.
            m_opmSchemaPath = String.Empty;
            m_schemaVariable = schemaVar;
            }

        public override int GetPriority(object context)
            {
            // The priority is the same for every context. It is kept at 1001 so this locater runs
            // ahead of lower-priority ones and finds the BuildingMechanical schema of this
            // release, not an older supplemental copy.
            return 1001;
            }

        public override Bentley.ECObjects.Schema.IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor, Bentley.ECObjects.Schema.SchemaMatchType matchType, Bentley.ECObjects.Schema.IECSchema parentSchema, object context)
            {
            return base.LocateSchema(schemaName, versionMajor, versionMinor, matchType, parentSchema, context);
            }

        protected override string GetDirectoryList(object context)
            {
            // The path is resolved on first use and then cached. If the lookup returns null or
            // empty, it is tried again on every call.
            if (String.IsNullOrEmpty(m_opmSchemaPath))
                {
                // Call the instance so that MicroStation configurations people know about OPM Schema Path is loaded.
                BMECInstanceManager mgr = BMECInstanceManager.Instance;
                m_opmSchemaPath = BMECInstanceManager.FindConfigVariableName(m_schemaVariable);
                }

            return m_opmSchemaPath;
            }
        }
    }
