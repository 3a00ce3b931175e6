// Stand-in for the EC framework's property pane control (Bentley.ECObjects.UI.ECPropertyPane). In selection mode it
// lists the primitive property values of the instances it is given that its presentation filters do not hide, and
// reports the one selected.
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public partial class ECPropertyPane : UserControl
    {
        readonly ECFilterList filterList;
        readonly string requestor, stateFileName;
        readonly ListBox propertyList = new ListBox { Dock = DockStyle.Fill, DisplayMember = "AccessString" };
        ECInstanceListSet instanceListSet;

        public ECPropertyPane() { }

        public ECPropertyPane(ECInstanceListSet instanceListSet, ECFilterList filterList, ECMenuProviderList menuProviders, string requestor,
            bool showCategories, bool readOnly, bool showDescription, string stateFileName, int labelWidth)
        {
            this.filterList = filterList;
            this.requestor = requestor;
            this.stateFileName = stateFileName;
            Controls.Add(propertyList);
            propertyList.SelectedIndexChanged += (sender, args) => PropertySelectedChanged?.Invoke(this, args);
            if (instanceListSet != null) SetInstanceListSet(instanceListSet);
        }

        /// <summary>The difference pane: the first set of instances shown, the second kept to compare with.</summary>
        public ECPropertyPane(ECInstanceListSet instanceListSet, ECInstanceListSet compareListSet, ECFilterList filterList, ECMenuProviderList menuProviders,
            string requestor, bool showCategories, bool readOnly, bool showDescription, bool showSecond, bool showDifferences, string stateFileName, int labelWidth)
            : this(instanceListSet, filterList, menuProviders, requestor, showCategories, readOnly, showDescription, stateFileName, labelWidth)
        {
            CompareListSet = compareListSet;
        }

        public ECInstanceListSet CompareListSet { get; }

        /// <summary>The captions of the two sets of a difference pane.</summary>
        public string[] Descriptions { get; private set; }

        public void SetDescriptions(string description1, string description2) => Descriptions = new[] { description1, description2 };

        /// <summary>Whether the pane is used to pick a property rather than edit values.</summary>
        public bool SelectionMode { get; set; }

        public event PropertySelectedChangedHandler PropertySelectedChanged;

        /// <summary>The property values listed (those the filters do not hide).</summary>
        public IEnumerable<IECPropertyValue> ShownProperties
        {
            get { foreach (IECPropertyValue value in propertyList.Items) yield return value; }
        }

        public IECPropertyValue SelectedProperty => propertyList.SelectedItem as IECPropertyValue;

        public void SetInstanceListSet(ECInstanceListSet instanceListSet)
        {
            this.instanceListSet = instanceListSet;
            propertyList.Items.Clear();
            foreach (ECInstanceList list in instanceListSet)
                foreach (IECInstance instance in list)
                    foreach (IECPropertyValue value in instance)
                        if (filterList == null || filterList.FilterProperty(requestor, "ECPropertyPane", instance.Enabler?.Name, null, stateFileName, value, instanceListSet) != PresentationFilterReturnValue.Hide)
                            propertyList.Items.Add(value);
        }

        /// <summary>Selects the listed value of that class and access string (none when it is not listed).</summary>
        public void SelectProperty(string className, string accessString)
        {
            foreach (IECPropertyValue value in propertyList.Items)
                if (value.Instance.ClassDefinition.Name == className && value.AccessString == accessString)
                {
                    propertyList.SelectedItem = value;
                    return;
                }
            propertyList.SelectedIndex = -1;
        }

        /// <summary>Raised before and after an editor changes a property in every instance shown (one undo step).</summary>
        public static event System.Action<ECEnumerablePropertyDescriptor> MultiInstanceBeforeChange, MultiInstanceAfterChange;

        public static void CallMultiInstanceBeforeChangeEvent(ECEnumerablePropertyDescriptor propertyDescriptor) => MultiInstanceBeforeChange?.Invoke(propertyDescriptor);

        public static void CallMultiInstanceAfterChangeEvent(ECEnumerablePropertyDescriptor propertyDescriptor) => MultiInstanceAfterChange?.Invoke(propertyDescriptor);
    }
}
