/*
 * Holds per-property display overrides that ReflectedTypeHelper applies on top of a property's
 * ECPanePropertyAttribute. It can override a category, a sort priority, an extended type and an
 * IgnoreZ flag. A null category or extended type means the attribute's value is used. The two
 * value-type settings each carry a separate flag that records whether their setter was ever
 * called, so a default 0 or false is not mistaken for an explicit choice.
 */
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;


namespace Bentley.Properties.Model
    {
    /// <summary>
    /// This class stores a string overloads for the known reserved values
    /// </summary>
    class ReflectedPropertyOverrides
        {
        #region data
        IECInstance m_catergory;
        int m_sortPriority;
        /// <summary>
        /// Set only by the SortPriority setter, so an explicit priority of 0 can be told apart from
        /// the unset default of 0.
        /// </summary>
        bool m_sortPrioritySet = false;
        IECInstance m_etype;
        bool m_ignoreZ;
        /// <summary>
        /// Set only by the IgnoreZ setter, so an explicit false can be told apart from the unset
        /// default.
        /// </summary>
        bool m_ignoreZSet = false;
        #endregion Data
        #region Constructor
        public ReflectedPropertyOverrides()
            {

            }

        // for future use
        public ReflectedPropertyOverrides(IECInstance category, int sortpriority, IECInstance extType)            
            {
            m_catergory = category;
            m_sortPriority = sortpriority;
            m_etype = extType;
            }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// True while no category has been assigned; SetCategory in ReflectedTypeHelper then falls
        /// back to the attribute's category.
        /// </summary>
        public bool IsStandardCategory
            {
            get { return null == m_catergory; }
            }
        public IECInstance Catergory
            {
            get { return m_catergory; }
            set { m_catergory = value; }
            }
        public int SortPriority
            {
            get
                {
                return m_sortPriority;
                }
            set
                {
                m_sortPriority = value;
                m_sortPrioritySet = true;
                }
            }
        public bool IsSortPrioritySet
            {
            get
                {
                return m_sortPrioritySet;
                }
            }
        /// <summary>
        /// True while no extended type has been assigned; SetExtendedType then uses the attribute's
        /// extended type, if it names one.
        /// </summary>
        public bool IsStandardType
            {
            get 
                {
                return null == m_etype;
                }
            }
        public IECInstance ExtendedType
            {
            get
                {
                return m_etype;
                }
            set
                {
                m_etype = value;
                }
            }

        public bool IgnoreZ
            {
            get
                {
                return m_ignoreZ;
                }
            set
                {
                m_ignoreZ = value;
                // The flag is recorded even for false, but ReflectedTypeHelper.SetIgnoreZ only
                // acts on an override whose value is true.
                m_ignoreZSet = true;
                }
            }

        public bool IsIgnoreZSet
            {
            get
                {
                return m_ignoreZSet ;
                }
            }

        #endregion Properties
        }
    }
