/*
 * Implements IBMechComponent with members that produce nothing. Every list, symbol, object and
 * traversal getter or factory returns null, and IsFlowBreak, HasNonDisciplinePorts and Convert
 * return false. Setup does nothing and the BMECObject setter discards its value. The only state
 * kept is the discipline code, which Discipline reads and writes through the private field.
 * Callers of this component get null rather than empty lists.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Grille.Round
{
    public class SideMesh : IBMechComponent
    {
        /// <summary>
        /// Backing store for Discipline; starts at zero until a caller assigns it.
        /// </summary>
        private UInt16 _discipline;
        public List<BMechEndData> EndDataCollection
        {
            get
            {
                return null;
            }
        }
        public UInt16 Discipline
        {
            get
            {
                return _discipline;
            }
            set
            {
                _discipline = value;
            }     
        }
        public List<ElementHolder> Create3DElements()
        {
            return null;
        }
        public List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }
        public List<ElementHolder> CreateDimensions()
        {
            return null;
        }
        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            return null;
        }
        public List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }
        /// <summary>
        /// Assignments are dropped, so reading BMECObject after setting it still yields null.
        /// </summary>
        public IBMECObject BMECObject
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public List<Port> Ports
        {
            get
            {
                return null;
            }
        }
        public List<PlacementPoint> PlacementPoints
        {
            get
            {
                return null;
            }
        }
        public void Setup()
        {
        }
        public Boolean IsFlowBreak()
        {
            return false;
        }
        public Boolean HasNonDisciplinePorts()
        {
            return false;
        }
        /// <summary>
        /// These two are virtual, so a derived class can override them; here they report false and
        /// null.
        /// </summary>
        public virtual Boolean Convert()
        {
            return false;
        }
        public virtual CenterlineTraversal GetCenterlineTraversal(Boolean scaleToUORs)
        {
            return null;
        }
    }
}
