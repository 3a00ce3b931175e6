using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// The property grid of the customize editors: it edits the EC instances of the selected data tree nodes and
    /// tells its owner when a value changed.
    /// </summary>
    public class TemplateDataGrid : UserControl
    {
        private ECInstanceListSet           m_instanceListSet;
        private List<ECXDataTreeNode>       m_selectedDataTreeNodes = new List<ECXDataTreeNode>();
        private IPropertyGridParent         m_gridParent;
        private ECMenuProviderList          m_menuProviders;
        private string                      m_stateName;

        public event TemplateDataGridDataChangedEventHandler DataGridDataChanged;

        public TemplateDataGrid (ECMenuProviderList menuProviders, string name, string stateName, IPropertyGridParent gridParent)
        {
            m_menuProviders = menuProviders;
            Name            = name;
            m_stateName     = stateName;
            m_gridParent    = gridParent;
            AllowRefreshes  = true;
        }

        /// <summary>The instance lists being edited, one per selected node.</summary>
        public ECInstanceListSet InstanceListSet { get { return m_instanceListSet; } }

        /// <summary>The data tree nodes whose instances are edited.</summary>
        public List<ECXDataTreeNode> SelectedDataTreeNodes { get { return m_selectedDataTreeNodes; } }

        /// <summary>False while a menu entry changes several values, so the grid is not refreshed for each.</summary>
        public bool AllowRefreshes { get; set; }

        public bool IgnoreShowNullsCustomAttribute { get; set; }

        public void SetDataToEdit (ECInstanceListSet instanceListSet)
        {
            m_instanceListSet = instanceListSet;
            RefreshData ();
        }

        public void RefreshData ()
        {
            if (AllowRefreshes)
                Invalidate ();
        }

        /// <summary>A value of an edited instance changed: tell the owner and refresh.</summary>
        public void InstanceDataChanged (object sender, ECPropertyValueChangedEventArgs args)
        {
            if (null != DataGridDataChanged)
                DataGridDataChanged (this, args);
            if (null != m_gridParent)
                m_gridParent.SyncyPropertyGridData ();
            RefreshData ();
        }

        /// <summary>Drops the instances being edited, without telling the owner.</summary>
        public void ClearECInstanceChangeProcessing ()
        {
            m_instanceListSet = null;
            m_selectedDataTreeNodes.Clear ();
        }
    }

    /// <summary>
    /// The property grid of the detailing symbol style editor.
    /// </summary>
    public class StyleTemplateDataGrid : TemplateDataGrid
    {
        public StyleTemplateDataGrid (object owner, ECMenuProviderList menuProviders, string name, string stateName, IPropertyGridParent gridParent)
            : base (menuProviders, name, stateName, gridParent)
        {
        }
    }
}
