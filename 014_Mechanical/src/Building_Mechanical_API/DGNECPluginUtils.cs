/*
 * Calls public static methods of Bentley.DGNECPlugin types by name through reflection, so this
 * code needs no compile-time reference to that assembly. Each wrapper looks its method up through
 * Find on every call. When the type or method cannot be found, it returns false or null instead of
 * invoking.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.ECSystem.Repository;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// The members of 003's Bentley.DGNECPlugin.Utils and DgnECPersistence that 014 calls, reached by name at run time
    /// (as 016 does): 003's Utils.cs and its DgnECRepository.cs are not built.
    /// </summary>
    internal static class DGNECPluginUtils
    {
        static MethodInfo Find(string typeName, string methodName)
        {
            // Without a throwOnError argument, Type.GetType returns null when the assembly or type
            // cannot be resolved.
            Type type = Type.GetType(typeName + ", Bentley.DGNECPlugin");
            // If several public static overloads share the name, GetMethod throws
            // AmbiguousMatchException.
            return (null == type) ? null : type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
        }

        public static bool IsPersistentId(string instanceId)
        {
            MethodInfo method = Find("Bentley.DGNECPlugin.Utils", "IsPersistentId");
            // A missing method short-circuits to false, and the boxed result is unboxed as bool.
            return null != method && (bool)method.Invoke(null, new object[] { instanceId });
        }

        public static string AppendLocalKey(string instanceId, string localKey)
        {
            MethodInfo method = Find("Bentley.DGNECPlugin.Utils", "AppendLocalKey");
            return (null == method) ? null : (string)method.Invoke(null, new object[] { instanceId, localKey });
        }

        public static IList<IECInstance> GetAllInstancesOnElement(RepositoryConnection connection, IntPtr elementRef, IntPtr modelRef,
            LoadModifiers loadModifiersForInstances, LoadModifiers loadModifiersForRelatedInstances, int relationDepth, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            MethodInfo method = Find("Bentley.DGNECPlugin.DgnECPersistence", "GetAllInstancesOnElement");
            // Invoke binds positionally, so this array must follow the target's parameter order
            // exactly.
            return (null == method) ? null : (IList<IECInstance>)method.Invoke(null, new object[] { connection, elementRef, modelRef,
                loadModifiersForInstances, loadModifiersForRelatedInstances, relationDepth, extendedParameters });
        }
    }
}
