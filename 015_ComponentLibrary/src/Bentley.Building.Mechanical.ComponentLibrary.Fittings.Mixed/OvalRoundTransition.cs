/*
 * Gives the oval-to-round concentric transition fixed answers to the IBMechComponent queries: no
 * end data, never a flow break, no non-discipline ports, no conversion and no centerline
 * traversal, while the discipline number is kept in a field.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Mixed
{
    ///!<summary>
    ///!Class for generating geometry for OvalToRound Concentric Transition
    ///!</summary>
    public partial class OvalRoundTransition : IBMechComponent
    {
        private ushort _discipline;

        public List<BMechEndData> EndDataCollection
        {
            get
            {
                // Returns null, not an empty list, so callers must test for null before iterating.
                return null;
            }
        }

        public ushort Discipline
        {
            get { return _discipline; }
            set { _discipline = value; }
        }

        public bool IsFlowBreak()
        {
            return false;
        }

        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        public virtual bool Convert()
        {
            return false;
        }

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }

    }
}
