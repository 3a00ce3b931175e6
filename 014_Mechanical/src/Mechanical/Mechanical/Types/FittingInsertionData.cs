using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECSystem;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// A wrapper class for the auto fitting rule and the inserted instance
    /// </summary>
    internal partial class FittingInsertionData : System.IDisposable
    {
        #region MEMBERS
        //The rule being used to insert the auto fitting success.
        private AutoFittingRule _rule;

        //The instance inserted for auto fitting success.
        private IECInstance _instance;

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Constructor for class FittingInsertionData
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="instance"></param>
        public FittingInsertionData(AutoFittingRule rule, IECInstance instance)
        {
            // Both values are stored as given, with no null check.
            _rule = rule;
            _instance = instance;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Accesses to the rule used to auto fit the onstance
        /// </summary>
        public AutoFittingRule Rule
        {
            get { return _rule; }
        }
        /// <summary>
        /// Accesss to the instance
        /// </summary>
        public IECInstance Instance
        {
            get { return _instance; }
        }
        #endregion
    }
}
