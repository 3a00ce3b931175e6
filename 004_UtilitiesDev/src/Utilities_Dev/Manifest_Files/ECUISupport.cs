/*
 * Wraps a list of AUI display items so it can be handed out as an IAUISelectionControl. The
 * selection is whatever list the constructor received, held by reference.
 */
using System;
using System.Collections.Generic;
using Bentley.Exceptions;

using Bentley.Logging;

using Bentley.DesignExplorer;

using Bentley.MicroStation;
using Bentley.ECUISupport;

using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;

using Bentley.ECSystem;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;

using Bentley.EC;

using Bentley.EC.Plugin;
using Bentley.EC.Controls;

using Bentley.EC.AbstractUI;

using Bentley.Windowing;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    internal class SelectionControl : IAUISelectionControl
    {
        #region IAUISelectionControl Members

        public virtual void SelectIECInstances(IEnumerable<Bentley.ECObjects.Instance.IECInstance> instances)
        {

            throw ThrowingPolicy.Apply(new NotImplementedException(@"SelectIECInstances method is not implemented!"));
        }

        /// <summary>
        /// Returns the stored list as given, so the result can be null.
        /// </summary>
        public virtual IEnumerable<AUIDisplayItem> SelectedDisplayItems
        {
            get { return this.m_displayItems; }
        }

        /// <summary>
        /// A null list counts as zero selected items rather than throwing.
        /// </summary>
        public virtual int SelectedDisplayItemsCount
        {
            get 
            { 
                IList<AUIDisplayItem> displayItems = this.m_displayItems;
                if(null==displayItems)
                return 0;
                return displayItems.Count; 
            }
        }

        #endregion

        #region Constructor
        public SelectionControl(IList<AUIDisplayItem> displayItems)
        {
            this.m_displayItems = displayItems;
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Set once in the constructor and neither copied nor modified here, so any changes the
        /// caller makes to the list show through in the selection.
        /// </summary>
        private IList<AUIDisplayItem> m_displayItems;
        #endregion // Private Member
    }

}
