/*
 * Pairs an EC instance, given directly or taken from a port, with a change-set element state. Both
 * fields are set once in a constructor and exposed read-only. Neither argument is checked, and a
 * null port makes the second constructor throw.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;

namespace Bentley.Building.Mechanical.Api
{
    internal class PortChangesEntry
    {
        private IECInstance _instance;
        private ChangeSetElementState _state;

        public PortChangesEntry(IECInstance instance, ChangeSetElementState state)
        {
            _instance = instance;
            _state = state;
        }

        public PortChangesEntry(Port port, ChangeSetElementState state)
        {
            _instance = port.Instance;
            _state = state;
        }

        public IECInstance Instance
        {
            get
            {
                return _instance;
            }
        }

        public ChangeSetElementState State
        {
            get
            {
                return _state;
            }
        }
    }
}
