using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    /// Stores event data about the placement event.
    /// 
    public class PlacementEventArgs
    {
        #region "Private Variables"
        private IECInstance _instance; // We need the instance to find the element.
        #endregion

        #region "Constructors"
        /// <summary>
        /// Keeps a reference to the caller's instance rather than a copy, so later changes to it
        /// are seen through Instance.
        /// </summary>
        public PlacementEventArgs(IECInstance instance)
        {
            _instance = instance;
        }
        #endregion

        #region "Public Properties"
        /// Gets the IECInstance that was just placed.
        /// 
        /// Gets a IECInstance object specified by the client to pass back and forth.
        /// 
        public IECInstance Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion
    }
}
