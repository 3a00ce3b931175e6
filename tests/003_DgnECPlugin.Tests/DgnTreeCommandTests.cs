using System;
using System.Reflection;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.ECSystem.Session;
using Xunit;

namespace DgnECPlugin.Tests
{
    // Job 5 (EC browser "DGN" tree): the context command "change threshold" on a tree's too-many-results item.
    public class DgnTreeCommandTests
    {
        static readonly Assembly Plugin = typeof(Bentley.DGNECPlugin.DgnECPersistence).Assembly;

        static object Create(string name) => Activator.CreateInstance(Plugin.GetType("Bentley.DGNECPlugin." + name), true);

        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method).Invoke(target, args);

        static AUIDisplayItem Item(string type)
        {
            var item = new AUIDisplayItem(new AUIDisplayItemKey("ECInstance", "S", "C", "1"));
            item.ExtendedDataValueSetter["Bentley.ConfigurableECPlugin.DisplayItemType"] = type;
            return item;
        }

        [Fact]
        public void ChangeThresholdMenuOpensTheTreeManager()
        {
            var menu = Create("DgnTreeContextMenuExtension");
            var dgnTree = ExtendedParameters.Create("Bentley.DgnECPlugin.DgnTreeDefinition.DgnTree_Identificator", true);
            var items = (AUICommandItemList)Call(menu, "GetCommandItems", new ECSession(), Item("ECBrowserTooManyResultsItem"), dgnTree);
            Assert.NotNull(items);

            InvokeTreeManagerDialog opened = null;
            Action<InvokeTreeManagerDialog> seen = d => opened = d;
            InvokeTreeManagerDialog.Invoked += seen;
            try
            {
                Assert.True((bool)Call(Create("DgnTreeCommandExecutor"), "ExecuteCommand", null, "COMMAND_CHANGETHRESHOLD", null));
                Assert.NotNull(opened);
                Assert.False((bool)Call(Create("DgnTreeCommandExecutor"), "ExecuteCommand", null, "OTHER", null));
            }
            finally { InvokeTreeManagerDialog.Invoked -= seen; }
        }

        [Fact]
        public void NoMenuOutsideTheDgnTreeOrForOtherItems()
        {
            var menu = Create("DgnTreeContextMenuExtension");
            var dgnTree = ExtendedParameters.Create("Bentley.DgnECPlugin.DgnTreeDefinition.DgnTree_Identificator", true);
            Assert.Null(Call(menu, "GetCommandItems", new ECSession(), Item("ECBrowserTooManyResultsItem"), ExtendedParameters.Create()));
            Assert.Null(Call(menu, "GetCommandItems", new ECSession(), Item("ECInstanceItem"), dgnTree));
        }
    }
}
