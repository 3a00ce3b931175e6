using Bentley.Ustn;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The moniker of an element that holds EC data: its element ref and model, the cache of the connection's root
    /// model it was resolved from, and the local key of an instance on it (null when none).
    /// </summary>
    public unsafe class ElementKey
    {
        Bentley.DgnCache* m_rootCache;
        IElementRef* m_elementRef;
        DgnModelRef* m_elementModel;
        string m_localKey;

        public ElementKey (Bentley.DgnCache* rootCache, IElementRef* elementRef, DgnModelRef* elementModel, string localKey)
        {
            m_rootCache = rootCache;
            m_elementRef = elementRef;
            m_elementModel = elementModel;
            m_localKey = localKey;
        }

        public Bentley.DgnCache* RootCache { get { return m_rootCache; } }
        public IElementRef* ElementRef { get { return m_elementRef; } }
        public DgnModelRef* ElementModel { get { return m_elementModel; } }
        public string LocalKey { get { return m_localKey; } set { m_localKey = value; } }
        public bool LocalKeyDefined { get { return !string.IsNullOrEmpty (m_localKey); } }
    }
}
