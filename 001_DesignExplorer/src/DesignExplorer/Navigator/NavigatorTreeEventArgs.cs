/*
 * Carries the nodes of a navigator tree event. NavigatorTree creates one for each selection change
 * or reload and passes it to every event it fires for that change.
 */
using System;
using System.Collections.Generic;

namespace Bentley.DesignExplorer
    {
    //=================================================================================
    // @class       NavigatorTreeEventArgs
    //=================================================================================
    public class NavigatorTreeEventArgs : EventArgs
        {
        private List<NavigatorNode> m_nodes;

        public NavigatorTreeEventArgs (List<NavigatorNode> nodesIn)
            {
            // The list is kept by reference, not copied, so handlers see the same list object the
            // sender passed in.
            m_nodes = nodesIn;
            }

        // the nodes the event is about
        public List<NavigatorNode> Nodes { get { return m_nodes; } }
        }

    //=================================================================================
    // @class       NavigatorTreePathEventArgs
    //=================================================================================
    public class NavigatorTreePathEventArgs : EventArgs
        {
        }
    }
