using System;
using System.Reflection;
using Bentley.DGNECPlugin;
using Xunit;

namespace DgnECPlugin.Tests
{
    // Job 5 (EC browser "DGN" tree): the context command "change threshold" on a tree's too-many-results item.
    public class DgnTreeCommandTests
    {
        // host answer OK maximumNumberOfItems_numericUpDown=25, then host dgnec treecommands ECBrowserTooManyResultsItem
        // COMMAND_CHANGETHRESHOLD: the DGN tree's menu offers the command; its tree manager sets the tree's maximum
        [Fact]
        public void ChangeThresholdOfATooManyResultsItemSetsTheTreesMaximum()
        {
            // Only an active file is needed here; no connection is opened.
            HostStandIn.Session.ActiveFile = HostStandIn.DesignFile.Parse("model Main\n", System.IO.Path.GetFullPath("start.dgn"));
            // The add-in is created once, through its non-public constructor.
            if (DgnECPluginAddIn.GetInstance() == null)
                Activator.CreateInstance(typeof(DgnECPluginAddIn), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero }, null);
            Bentley.ECSystem.Extensibility.ExtensionDirectory.AddSharedImplementation(DgnTreeSupplier.GetInstance());   // the browser's supplier
            // The answer is queued before Answering starts, so the dialog the command opens is
            // closed with OK and the box set to 25.
            Host.Program.GiveAnswer("OK maximumNumberOfItems_numericUpDown=25");
            string shown;
            using (Host.Program.Answering())
                shown = DgnECStartJobTests.Output(() => Host.Joins.DgnECPluginJoin.TreeCommands("ECBrowserTooManyResultsItem COMMAND_CHANGETHRESHOLD"));
            Assert.Contains("COMMAND_CHANGETHRESHOLD 'Change Threshold'", shown);
            // The last line of output reports the new maximum, 25.
            Assert.EndsWith("handled; maximum number of items 25", shown);
        }
    }
}
