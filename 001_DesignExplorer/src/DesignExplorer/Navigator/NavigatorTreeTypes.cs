using System;
using System.Collections.Generic;

namespace Bentley.DesignExplorer
    {
    //=================================================================================
    // @class       ActionGeneratorManager
    //
    // @remarks     Collects the actions of the action generators added to it.
    //=================================================================================
    public class ActionGeneratorManager
        {
        private List<IActionGenerator> m_generators = new List<IActionGenerator> ();

        public void Add (IActionGenerator generatorIn)
            {
            m_generators.Add (generatorIn);
            }

        public List<Action> GetActionList (NavigatorNode nodeIn)
            {
            List<Action> actions = new List<Action> ();
            foreach (IActionGenerator generator in m_generators)
                generator.GetActionList (nodeIn, actions);
            return actions;
            }
        }

    //=================================================================================
    // @class       NavigatorGridColumn
    //
    // @remarks     A column of the grid view (INavigatorGridHandler).
    //=================================================================================
    public class NavigatorGridColumn
        {
        }

    //=================================================================================
    // @class       ProviderToolItem
    //
    // @remarks     A tool box item a provider supplies (IProviderToolBoxHandler).
    //=================================================================================
    public class ProviderToolItem
        {
        }
    }
