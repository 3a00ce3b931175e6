// Stand-in for Bentley.OPMS.Client.Common.PWApiWrapper (ProjectWise client API): the ProjectWise session, its
// datasource, workflows and design states. ProjectWise is a server; here the design file says what it would hold:
//   config PW_DATASOURCE = NAME                    logged in to that datasource (no session without it)
//   config PW_WORKFLOW_<NAME> = STATE;STATE;...    a workflow of the datasource and its states, in order
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.OPMS.Client.Common
{
    public class PWApiWrapper
    {
        const string Workflow = "PW_WORKFLOW_";

        static Dictionary<string, string> Config => HostStandIn.Session.ActiveFile.ConfigVariables;

        public static UIntPtr GetCurrentSession() =>
            Config.TryGetValue("PW_DATASOURCE", out var datasource) && datasource.Length > 0 ? new UIntPtr(1) : UIntPtr.Zero;

        public static PWApiWrapper GetInstance(UIntPtr session) => new PWApiWrapper();

        public string GetDatasourceName() => Config.TryGetValue("PW_DATASOURCE", out var datasource) ? datasource : "";

        public List<string> GetWorkFlow() =>
            Config.Keys.Where(k => k.StartsWith(Workflow, StringComparison.OrdinalIgnoreCase)).Select(k => k.Substring(Workflow.Length)).ToList();

        public List<string> GetAllStates(string workflow) =>
            Config.TryGetValue(Workflow + workflow, out var states)
                ? states.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList() : new List<string>();
    }
}
