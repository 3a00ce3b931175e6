// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ElementPropertyPane (MicroStation property pane): lists
// the properties (class, property, value) the property manager gives for the elements of an element-list provider,
// without those its presentation filters hide; reloads when the list changes. Built with the part because it takes
// the part's IElementListProvider.
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation;
using Bentley.Properties;
using PropertyManager = Bentley.Properties.PropertyManager;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ElementPropertyPane : UserControl
    {
        readonly IElementListProvider provider;

        public ElementPropertyPane(IElementListProvider elementListProvider, string stateName, bool showCategories, AddIn addIn)
        {
            provider = elementListProvider;
            StateName = stateName;
            List = new ListView { View = System.Windows.Forms.View.Details, Dock = DockStyle.Fill };
            List.Columns.Add("Class");
            List.Columns.Add("Property");
            List.Columns.Add("Value");
            Controls.Add(List);
            provider.ElementListChanged += (sender, args) => Reload();
            Reload();
        }

        public string StateName { get; }
        public ListView List { get; }

        public void Reload()
        {
            List.Items.Clear();
            var filters = PropertyManager.Instance.PropertyFilters;
            foreach (object item in provider.GetElementList())
            {
                var element = item as Element;
                if (element == null) continue;
                var instances = PropertyManager.Instance.GetElementProperties(element, Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory.All, true);
                var set = new ECInstanceListSet { instances };
                foreach (IECInstance instance in instances)
                    foreach (IECPropertyValue value in instance)
                    {
                        if (filters != null && filters.FilterProperty("ElementPropertyPane", "ListView", instance.Enabler?.Name, null, StateName, value, set)
                                == PresentationFilterReturnValue.HiddenProperty)
                            continue;
                        string text;
                        try { text = value.StringValue; }
                        catch (System.Exception e) { text = e.Message; }
                        List.Items.Add(new ListViewItem(new[] { instance.ClassDefinition.Name, value.AccessString, text }));
                    }
            }
        }
    }
}
