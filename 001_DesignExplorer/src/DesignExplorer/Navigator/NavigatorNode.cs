using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.DesignExplorer
    {
    //=================================================================================
    // @class       NavigatorNode
    //
    // @remarks     A node of a navigator tree. What it shows and holds comes from the
    //              handler interfaces that its provider implements.
    //=================================================================================
    public class NavigatorNode
        {
        private INavigatorTreeProvider m_provider;
        private NavigatorNode m_parent;
        private string m_text;
        private object m_tag;
        private List<NavigatorNode> m_children;

        public NavigatorNode (INavigatorTreeProvider providerIn, NavigatorNode parentIn, string textIn, object tagIn)
            {
            m_provider = providerIn;
            m_parent = parentIn;
            m_text = textIn;
            m_tag = tagIn;
            }

        public INavigatorTreeProvider Provider { get { return m_provider; } }
        public NavigatorNode Parent { get { return m_parent; } }
        public string Text { get { return m_text; } }
        public object Tag { get { return m_tag; } }

        // the name of the domain object; the text of the node when the provider has no IGetNameHandler
        public string Name
            {
            get
                {
                IGetNameHandler handler = m_provider as IGetNameHandler;
                return null != handler ? handler.GetName (this) : m_text;
                }
            }

        // the text shown; the text of the node when the provider has no IDisplayNameHandler
        public string DisplayName
            {
            get
                {
                IDisplayNameHandler handler = m_provider as IDisplayNameHandler;
                return null != handler ? handler.GetDisplayName (this) : m_text;
                }
            }

        // names of the ancestors, each followed by a backslash
        public string PathName { get { return null == m_parent ? "" : m_parent.PathName + m_parent.Name + "\\"; } }

        // null until FillChildren is called
        public List<NavigatorNode> Children { get { return m_children; } }

        public void FillChildren ()
            {
            IChildHandler handler = m_provider as IChildHandler;
            if (null == handler || !handler.CanHaveChildren (this))
                {
                m_children = new List<NavigatorNode> ();
                return;
                }
            m_children = handler.GetChildren (this, ChildrenType.All) ?? new List<NavigatorNode> ();
            foreach (NavigatorNode child in m_children)
                m_provider.RegisterNode (child);
            }

        public ECInstanceList PropertyList
            {
            get
                {
                IPropertyGenerator generator = m_provider as IPropertyGenerator;
                return null != generator ? generator.GetPropertyList (this) : null;
                }
            }

        public bool PassesThruChildrenProperties
            {
            get
                {
                IPropertyGenerator generator = m_provider as IPropertyGenerator;
                return null != generator && generator.PassesThruChildrenProperties (this);
                }
            }

        public object DomainObject
            {
            get
                {
                IDomainObjectHandler handler = m_provider as IDomainObjectHandler;
                return null != handler ? handler.GetDomainObject (this) : null;
                }
            }
        }
    }
