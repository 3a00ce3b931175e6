using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// An element of specs query cache.
    /// </summary>
    internal class QueryCacheEntry
    {
        #region MEMBERS
        //The name of a spec.
        string _specName;
        //the key.
        string _key;
        //The list of the seleted instance.
        ECInstanceList _instanceList;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="key"></param>
        /// <param name="specName"></param>
        /// <param name="instanceList"></param>
        public QueryCacheEntry(string key, string specName, ECInstanceList instanceList)
        {
            // Key and spec name are stored as given, with no validation. Lookups compare against
            // Key.
            _key = key;
            _specName = specName;
            _instanceList = instanceList;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Retrieve the key.
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Retrieve the spec name.
        /// </summary>
        public string SpecName
        {
            get { return _specName; }
        }
        
        /// <summary>
        /// Retrive the instance list
        /// </summary>
        public ECInstanceList InstanceList
        {
            // The same list object passed to the constructor is returned.
            get { return _instanceList; }
        }

        #endregion

    }
}
