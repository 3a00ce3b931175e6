/*
 * Loads, on first use, the workflow named by the PROJECTWISE_ISOMETRIC_WORKFLOW_NAME setting and
 * that workflow's design states from the current session. Each property calls Initialize while its
 * backing value is still empty, so a failed load is retried on later access, and ShowError shows
 * at most one warning per instance.
 */
namespace Bentley.Plant.Utilities
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Bentley.OPMS.Common;
    using Bentley.OPMS.Client.Common;

    public class PWDesignStatesProvider
    {
        #region Public Members

        public string Workflow
        {
            get
            {
                if (m_wrkFlowName.Trim() == "")
                    Initialize();

                return m_wrkFlowName;
            }
        }

        public List<string> DesignStates
        {
            get
            {
                if (m_designStates.Count == 0)
                    Initialize();

                return m_designStates;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each check must pass before the next: pwc.exe exists under PWDIR, a session is open, the
        /// datasource has workflows, and the setting names one of them exactly, case-sensitively.
        /// Any failure returns with the state still empty.
        /// </summary>
        private void Initialize()
        {
            string PWDir = WorkspaceUtilities.GetMSConfigVariable("PWDIR");
            string pwcExe = PWDir + "bin\\pwc.exe";

            if (!File.Exists(pwcExe))
                return;

            m_currentSession = PWApiWrapper.GetCurrentSession();
            if (m_currentSession == UIntPtr.Zero)
            {
                ShowError(LocalizableStrings.NotConnectedToPW);
                return;
            }

            List<string> workflows = PWApiWrapper.GetInstance(m_currentSession).GetWorkFlow();
            if (workflows.Count == 0)
            {
                ShowError(string.Format(LocalizableStrings.DefinePWWorkflow, PWApiWrapper.GetInstance(m_currentSession).GetDatasourceName()));
                return;
            }

            m_wrkFlowName = WorkspaceUtilities.GetMSConfigVariable("PROJECTWISE_ISOMETRIC_WORKFLOW_NAME");

            if (m_wrkFlowName.Trim() == "")
            {
                ShowError(string.Format(LocalizableStrings.SpecifyPWWorkflow, "PROJECTWISE_ISOMETRIC_WORKFLOW_NAME"));
                return;
            }

            string mtch = workflows.Find(delegate(string match)
            {
                if (String.Compare(match, m_wrkFlowName, false) == 0)
                   return true;
                return false;
            });

            // An unmatched name is cleared, so the Workflow getter reports empty and retries later
            // instead of returning an unvalidated name.
            if (null == mtch || mtch.Trim() == "")
            {
                ShowError(string.Format(LocalizableStrings.NotValidPWWorkflow, "PROJECTWISE_ISOMETRIC_WORKFLOW_NAME", m_wrkFlowName));
                m_wrkFlowName = "";
                return;
            }

            // Initialize runs only while the list is empty, because states are added only after
            // the name is set and Workflow re-runs it only while the name is empty, so AddRange
            // never appends to already loaded states.
            m_designStates.AddRange(PWApiWrapper.GetInstance(m_currentSession).GetAllStates(m_wrkFlowName));
            if (m_designStates.Count == 0)
                ShowError(string.Format(LocalizableStrings.DesignStatesNotDefined, PWApiWrapper.GetInstance(m_currentSession).GetDatasourceName(), m_wrkFlowName));
        }

        private void ShowError(string errorMessage)
        {
            // Only the first error per instance is shown, so retries through the getters do not
            // keep opening message boxes.
            if (!m_showError)
                return;

            m_showError = false;
            MessageBox.Show(errorMessage, LocalizableStrings.PWDStates, MessageBoxButtons.OK, MessageBoxIcon.Warning); 
        }
        #endregion

        #region Private Members

        string m_wrkFlowName = "";
        List<string> m_designStates = new List<string>();
        UIntPtr m_currentSession = UIntPtr.Zero;
        bool m_showError = true;

        #endregion
    }
}
