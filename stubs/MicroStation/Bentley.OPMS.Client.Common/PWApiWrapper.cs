// Stand-in for Bentley.OPMS.Client.Common.PWApiWrapper (ProjectWise client API): the ProjectWise session, its
// datasource, workflows and design states. The stand-in host has no ProjectWise login: the current session is zero
// unless a caller logs one in with its datasource.
using System;
using System.Collections.Generic;

namespace Bentley.OPMS.Client.Common
{
    public class PWApiWrapper
    {
        static readonly Dictionary<UIntPtr, PWApiWrapper> sessions = new Dictionary<UIntPtr, PWApiWrapper>();
        static UIntPtr current = UIntPtr.Zero;

        public string DatasourceName = "";
        /// <summary>Design states per workflow name.</summary>
        public Dictionary<string, List<string>> Workflows = new Dictionary<string, List<string>>();

        public static UIntPtr Login(PWApiWrapper datasource)
        {
            current = new UIntPtr((uint)sessions.Count + 1);
            sessions[current] = datasource;
            return current;
        }

        public static UIntPtr GetCurrentSession() => current;

        public static PWApiWrapper GetInstance(UIntPtr session) => sessions[session];

        public string GetDatasourceName() => DatasourceName;

        public List<string> GetWorkFlow() => new List<string>(Workflows.Keys);

        public List<string> GetAllStates(string workflow) =>
            Workflows.TryGetValue(workflow, out var states) ? new List<string>(states) : new List<string>();
    }
}
