/*
 * Implements the tool-state interfaces with one record per state and a dictionary keyed by name. A
 * lookup under an unknown name yields null, and adding under an existing name replaces the earlier
 * instance.
 */
using System;
using System.Collections.Generic;

using Bentley.ApplicationFramework.Interfaces;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// A named tool state of the BMEC tools (e.g. COMPONENT_TYPE, CURRENT_INSTANCE_CHANGED) with its value.
    /// </summary>
    public class BMToolStateInstance : IToolStateInstance
    {
        public BMToolStateInstance(string name, string description, string value)
        {
            Name = name;
            Description = description;
            Value = value;
        }

        /// <summary>
        /// Name and Description are set only by the constructor, while Value stays writable for the
        /// tools.
        /// </summary>
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The tool states of BMECApi, by name.
    /// </summary>
    public class BMToolStateInstanceContainer : IToolStateInstanceContainer
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparison. A null name makes lookup, add and
        /// remove throw ArgumentNullException.
        /// </summary>
        Dictionary<string, IToolStateInstance> _instances = new Dictionary<string, IToolStateInstance>();

        public IToolStateInstance this[string name]
        {
            get
            {
                IToolStateInstance instance;
                return _instances.TryGetValue(name, out instance) ? instance : null;
            }
        }

        public void Add(string name, IToolStateInstance toolStateInstance)
        {
            // Assigning through the indexer overwrites a duplicate name, where Dictionary.Add
            // would throw.
            _instances[name] = toolStateInstance;
        }

        public void Remove(string name)
        {
            // Removing a name that is not present does nothing.
            _instances.Remove(name);
        }
    }
}
