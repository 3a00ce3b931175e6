using System;
using System.Collections;

using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.Plant.Utilities;

namespace Bentley.Building.Mechanical.Api
{
    public partial class JointConnection
    {
        /// <summary>
        /// Returns the joint script of the end preparations: the script class the schema names for the first one
        /// (END_PREPARATION_SCRIPT_INFORMATION), when it is a joint script; else null.
        /// </summary>
        private IJointScript GetJointScriptForPreparations(string prepA, string prepB)
        {
            foreach (string prep in new string[] { prepA, prepB })
            {
                Hashtable info = SchemaUtilities.GetEndPrepScriptAssemblyInfo(prep);
                if (null == info)
                    continue;

                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load((string)info["ASSEMBLY_NAME"]);
                IJointScript script = assembly.CreateInstance((string)info["NAMESPACE"] + "." + (string)info["CLASS_NAME"]) as IJointScript;
                if (null != script)
                    return script;
            }
            return null;
        }

        /// <summary>
        /// Returns the joint of the port, or null.
        /// </summary>
        private IECInstance GetJointForPort(Port port)
        {
            return BMECApi.Instance.GetJointInstance(port);
        }
    }
}
