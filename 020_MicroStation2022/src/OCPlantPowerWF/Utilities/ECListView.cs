/*
 * List view item that carries an EC instance and a custom group label alongside its sub-item
 * texts. Both start as null and empty and are set after construction.
 */
using System.Windows.Forms;
using Bentley.ECObjects.Instance;

namespace Bentley.Plant.Utilities
{
    public class EnhancedECListViewItem : ListViewItem
    {
        private IECInstance _ECInstance = null;

        private string _CustomGroup = "";
        public EnhancedECListViewItem(string[] subitems)
            : base(subitems)
        {
        }

        public string CustomGroup
        {
            get { return _CustomGroup; }
            set { _CustomGroup = value; }
        }

        public IECInstance Instance
        {
            get { return _ECInstance; }
            set { _ECInstance = value; }
        }
    }
}
