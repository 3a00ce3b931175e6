using Bentley.ConfigurableECPlugin;
using Bentley.Collections;
using Bentley.ECSystem.Session;
using Bentley.MicroStation;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Supplies the details-pane toolbar to the EC browser and records whether the user closed the
    /// pane by hand.
    /// </summary>
    public class DPToolBarProvider : IECToolBarProvider
    {
        /// <summary>
        /// The tool-bars offered by this provider.
        /// </summary>
        private AUICommandItemList[] m_instanceToolBar;
        /// <summary>
        /// The single instance.
        /// </summary>
        static private DPToolBarProvider s_instance;

        /// <summary>
        /// Holds if the user closed details-pane manually.
        /// </summary>
        static private bool s_detailsClosedManually;

        /// <summary>
        /// Returns global Instance of DPToolBarProvider,
        /// which also means that a toolbar provider exists.
        /// </summary>
        static internal DPToolBarProvider Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Returns if the detail-pane was manually closed or not.
        /// </summary>
        static internal bool DetailsClosedManually
        {
            get { return s_detailsClosedManually; }
        }

        /// <summary>
        /// Initializes the tool-bar holding the details-pane command.
        /// </summary>
        public DPToolBarProvider()
        {
            // Each new provider replaces the static instance, so Instance refers to the most
            // recently constructed one.
            s_instance = this;
            AUICommandItemList detailsList = new AUICommandItemList("DetailsPaneSwitchingToolBar", "Commands for switching on/off DetailsPane");
            // This command ID must match the one CommandExecutor.ExecuteCommand checks for the
            // details-pane toggle.
            detailsList.Add(new AUICommandItem("DetailsPaneSwitchingOnOffCommand", MSAUICommandManagerExtension.GetParametersWithImage("DetailPane"), ECUISupportResourceManager.GetLocalizedString(Constants.LSID_ECUISupportCommandDetailsPaneOnOffLabel), ECUISupportResourceManager.GetLocalizedString(Constants.LSID_ECUISupportCommandDetailsPaneOnOffDetails), "DetailPane", false, true, true));
            m_instanceToolBar = new AUICommandItemList[] { detailsList };
        }

        /// <summary>
        /// Handle the request for toolBar commands.
        /// </summary>
        /// <param name="session">The currently logged in session - if no session is active this will be null</param>
        /// <param name="extendedParameters">A list of parameters - each provider is provided with the list, in order to determine
        /// which commands to offer to the context.</param>
        /// <returns>Given a set of extendedParameters, the provider will return a set of commands to the caller to present to the end-user</returns>
        virtual public AUICommandItemList[] GetToolBars(ECSession session, IExtendedParameters extendedParameters)
        {
            // Other hosts get null, which means this provider offers them no toolbar.
            if (!extendedParameters.ContainsKey(ECBrowser.ECBrowserId)) //not the ECBrowser - then don't provide any commands
                return null;
            // Syncs the check mark with the pane before the toolbar is shown. This is also where a
            // manual close is detected.
            ChangeCommandState(KeyinCommands.IsDetailsFormVisible);
            return m_instanceToolBar;
        }

        /// <summary>
        /// Switches the DetailsPaneForm on or off.
        /// </summary>
        static public void SwitchDetailsPaneOnOff()
        {
            if (KeyinCommands.IsDetailsFormVisible)
            {
                KeyinCommands.CloseDetails();
            }
            else
            {
                // Opens the pane and moves focus to it.
                KeyinCommands.ShowDetails("");
                KeyinCommands.FocusDetails();
            }
        }

        /// <summary>
        /// Changes the state of the toolbar item.
        /// </summary>
        /// <param name="state">True to turn item on, false otherwise.</param>
        public void ChangeCommandState(bool state)
        {
            // A checked item that becomes unchecked is taken as a manual close. The flag is never
            // reset, so from then on the pane no longer opens by itself for a search root.
            if (m_instanceToolBar[0][0].Checked && !state)
            {
                s_detailsClosedManually = true;
            }
            AUICommandItemList[] toolBar = m_instanceToolBar;
            if (null != toolBar)
                toolBar[0][0].Checked = state;
        }
    }
}
