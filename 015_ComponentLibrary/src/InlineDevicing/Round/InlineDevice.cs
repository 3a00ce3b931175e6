/*
 * Implements IBMechComponent with inert defaults. Every element-creating method returns null, and
 * so do BMECObject, PlacementPoints, EndDataCollection and Ports. The flow-break and
 * non-discipline-port queries return false, Setup does nothing, and Discipline is the only member
 * that keeps a value.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.InlineDevices.Round
{
    public class InlineDevice : IBMechComponent
    {
        public InlineDevice()
        {
        }
        #region IBMechInterface
        public List<Components.ElementHolder> Create3DElements()
        {
            return null;
        }

        public List<Components.ElementHolder> CreateKeyPoints()
        {
            return null;
        }

        public List<Components.ElementHolder> CreateDimensions()
        {
            return null;
        }

        public Components.DrawingSymbol CreateDrawingSymbol(Components.DrawingSymbolArgs settings)
        {
            return null;
        }

        public List<Components.ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }

        public Components.IBMECObject BMECObject { get { return null; } set { } }
        public List<Components.PlacementPoint> PlacementPoints { get { return null; } }
        /// <summary>
        /// This backing field is the only state kept. By contrast, the BMECObject setter discards
        /// the value it is given.
        /// </summary>
        private ushort _discipline;
        public ushort Discipline { get { return _discipline; } set { _discipline = value; } }
        public List<BMechEndData> EndDataCollection { get { return null; } }
        public List<Components.Port> Ports { get { return null; } }
        #endregion IBMechInterface
        #region IComponent
        public void Setup()
        {
        }

        public bool IsFlowBreak()
        {
            return false;
        }

        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        /// <summary>
        /// Convert and GetCenterlineTraversal are the only virtual members, so they are the only
        /// defaults a subclass can replace by overriding.
        /// </summary>
        public virtual bool Convert()
        {return false;}

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }

        #endregion IComponent
    }
}
