// Stand-in for Bentley.OPMS.Client.Common.PWApiWrapper (ProjectWise client API): the ProjectWise session, its
// datasource, workflows and design states. The stand-in host has no ProjectWise login: the current session is zero
// and a wrapper knows no datasource, workflow or state.
using System;
using System.Collections.Generic;

namespace Bentley.OPMS.Client.Common
{
    public class PWApiWrapper
    {
        public static UIntPtr GetCurrentSession() => UIntPtr.Zero;

        public static PWApiWrapper GetInstance(UIntPtr session) => new PWApiWrapper();

        public string GetDatasourceName() => "";

        public List<string> GetWorkFlow() => new List<string>();

        public List<string> GetAllStates(string workflow) => new List<string>();
    }
}
