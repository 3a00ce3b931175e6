/*
 * Builds a gas detector as a piping component with one fluid port: a rectangular box, a round
 * gauge with two rings and a pointer on its front face, and, for male socket-weld or threaded
 * ends, a connection stub on its back face. Setup reads the port diameter and socket depth from
 * the port instance, then calls setFittingDefaults, which reads the box sizes from the component
 * object, replaces non-positive values with unit-scaled defaults, clamps the sizes against each
 * other and writes changed values back. Setup then places the port and its placement point from
 * those sizes. Create3DElements calls Setup first, so the geometry always uses freshly validated
 * values.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// GasDetector class
    /// </summary>
    public class GasDetector:PipingComponent
    {
        #region Indexer Constants
        /// <summary>
        /// The box spans X from 0 to length, Y from -width/2 to +width/2 and Z from -height/2 to
        /// +height/2, as the shapes in Create3DElements show.
        /// </summary>
        double m_boxLength;
        double m_boxHeight;
        double m_boxWidth;
        double m_bottomOffset;
        double m_gaugeDia;
        double m_portDia;
        double m_connLength;
        const int ID_MAIN_PORT = 1;

        #endregion
        /// <summary> constructor </summary>
        public GasDetector()
        {

         
            // The only port; Setup and Create3DElements reach it as _ports[0], so it must stay
            // first in the list.
            FluidPort mPort = new FluidPort();
            mPort.ID = ID_MAIN_PORT;
            mPort.Name = "MAIN_PORT";
            _ports.Add(mPort);

        }
        /// <summary>setup</summary>
        public override void Setup()
        {
            base.Setup();
            // A null diameter is written back as 0.0, so setFittingDefaults later derives the port
            // diameter from the box length; if the property is absent, the previous field value is
            // kept.
            IECPropertyValue prop1 = _ports[0].Instance.GetPropertyValue("OUTSIDE_DIAMETER");
            if (prop1 != null)
            {
                if (prop1.IsNull)
                {
                    prop1.DoubleValue=0.0;
                }
                m_portDia = prop1.DoubleValue;
            }
            // The socket depth becomes the stub length and pushes the port out along +Y by that
            // amount.
            IECPropertyValue prop2 = _ports[0].Instance.GetPropertyValue("SOCKET_DEPTH");
            if (prop2 != null)
            {
                if (prop2.IsNull)
                {
                    prop2.DoubleValue = 0.0;
                }
                m_connLength = prop2.DoubleValue;
            }
                
            // Must run after the port reads, because the defaults and clamps depend on m_portDia.
            setFittingDefaults();

            FluidPort mPort = _ports[0] as FluidPort;
            mPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
            mPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            // Example: length 5, width 4, height 10, socket depth 0.5, bottom offset 1 give a port
            // at (2.5, 2.5, -4), which is the far end of the stub.
            mPort.Location = DPoint3d.FromXYZ(m_boxLength / 2.0, m_boxWidth / 2.0 + m_connLength, -m_boxHeight / 2.0 + m_bottomOffset);
            // Cleared first so repeated Setup calls, including the one in Create3DElements, do not
            // pile up placement points.
            _placementPoints.Clear();
            PlacementPoint pP = new PlacementPoint(mPort);
            pP.IsPort = true;
            _placementPoints.Add(pP);

        }
        private void setFittingDefaults()
        {
            m_boxLength = _bmECObject.GetDoubleValue("LENGTH");
            m_boxHeight = _bmECObject.GetDoubleValue("HEIGHT");
            m_boxWidth = _bmECObject.GetDoubleValue("WIDTH");
            m_gaugeDia = _bmECObject.GetDoubleValue("GAUGE_DIA");
            m_bottomOffset = _bmECObject.GetDoubleValue("BOTTOM_OFFSET");
            //if values are empty clear items
            if (m_boxLength <= 0.0)
            {
                // Non-positive sizes get a default scaled by the unit factor, for example 5 × 25.4
                // = 127 for a metric length, and the value is saved to the object.
                m_boxLength = 5.0 * Utils.GetUnitScaleFactor(_app);
                _bmECObject.SetDoubleValue("LENGTH", m_boxLength);
            }
            if (m_boxHeight <= 0.0)
            {
                m_boxHeight = 10.0 * Utils.GetUnitScaleFactor(_app);
                _bmECObject.SetDoubleValue("HEIGHT", m_boxHeight);
            }
            if (m_boxWidth <= 0.0)
            {
                m_boxWidth = 4.0 * Utils.GetUnitScaleFactor(_app);
                _bmECObject.SetDoubleValue("WIDTH", m_boxWidth);
            }
            if (m_gaugeDia <= 0.0)
            {
                m_gaugeDia = 4.0 * Utils.GetUnitScaleFactor(_app);
                _bmECObject.SetDoubleValue("GAUGE_DIA", m_gaugeDia);
            }
            if (m_portDia <= 0.0)
            {
                // The derived port diameter is not saved; for a length of 127 it is 10.16.
                m_portDia = m_boxLength * .08;
            }

            //check if property values make sense	
            if (m_boxLength < m_portDia * 1.5)
            {
                m_boxLength = m_portDia * 1.5;
                _bmECObject.SetDoubleValue("LENGTH", m_boxLength);
            }
            if (m_boxHeight < m_portDia * 1.5)
            {
                m_boxHeight = m_portDia * 1.5;
                _bmECObject.SetDoubleValue("HEIGHT", m_boxHeight);
            }
            // Because height is at least 1.5d, the upper limit height - 0.6d is at least 0.9d,
            // which is above the lower limit 0.6d applied below, so the two offset clamps never
            // conflict. With height 10 and d 0.4, the offset stays within 0.24 to 9.76.
            if (m_bottomOffset > (m_boxHeight - (m_portDia * 0.6)))
            {
                m_bottomOffset = (m_boxHeight - (m_portDia * 0.6));
                _bmECObject.SetDoubleValue("BOTTOM_OFFSET", m_bottomOffset);
            }
            if (m_gaugeDia > (m_boxLength * 0.9))
            {
                m_gaugeDia = (m_boxLength * 0.9);
                _bmECObject.SetDoubleValue("GAUGE_DIA", m_gaugeDia);
            }
            if (m_bottomOffset < (m_portDia * 0.6))
            {
                m_bottomOffset = (m_portDia * 0.6);
                _bmECObject.SetDoubleValue("BOTTOM_OFFSET", m_bottomOffset);
            }
            // After both caps, the gauge is at most the smaller of 0.9 × length and 0.45 × height;
            // with length 5 and height 10, a gauge of 4 passes both.
            if (m_gaugeDia > (m_boxHeight * 0.45))
            {
                m_gaugeDia = (m_boxHeight * 0.45);
                _bmECObject.SetDoubleValue("GAUGE_DIA", m_gaugeDia);
            }
        }
        /// <summary>Create isometric Graphics for this component</summary>
        /// <returns> list of isometric parts for this component</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> parts = new List<ElementHolder>();
            Setup();

            BMGatheredElement gatheredElement=_app.CreateGatheredElement();

            // This rectangle lies in the front plane y = -width/2 and is projected along +Y by the
            // width to form the box.
            DPoint3d[] polyPoints = new DPoint3d[4];
            polyPoints[0] = DPoint3d.FromXYZ(0, -m_boxWidth / 2, m_boxHeight / 2);
            polyPoints[1] = DPoint3d.FromXYZ(m_boxLength, -m_boxWidth / 2, polyPoints[0].Z);
            polyPoints[2] = DPoint3d.FromXYZ(m_boxLength, -m_boxWidth / 2, -m_boxHeight / 2);
            polyPoints[3] = DPoint3d.FromXYZ(0, -m_boxWidth / 2, polyPoints[2].Z);

            ElementHolder rectPolyElem = _app.CreateShapeElement(polyPoints, 0);
            gatheredElement.Cursor.Initialize();
            gatheredElement.AddProjectedSurfaceWithFaceRemoval(rectPolyElem,null,  BMdGraphicsType.Main, BMdComponentType.Tee, m_boxWidth, DPoint3d.FromXYZ(0, 1, 0));
            
            FluidPort port = _ports[0] as FluidPort;
            // Only male ends get a stub.
            if (port.EndPreparation == "SOCKET_WELD_MALE" || port.EndPreparation == "THREADED_MALE")
            {
                DPoint3d centerLeft = gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.Up, m_portDia);
                gatheredElement.SaveBodySet(centerLeft, 0);
                BMechEndData end = new BMechEndData();
                end.Width = m_portDia;
                end.Depth = m_portDia;
                end.Shape = BMdEndShape.Circular;
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(90.0));
                // The stub starts on the back face at the port's X and Z and runs m_connLength, so
                // it ends at the port location set in Setup.
                gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_boxLength / 2.0, m_boxWidth / 2.0, -(m_boxHeight / 2.0) + m_bottomOffset);
                gatheredElement.AddSurface(end, end, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.Tee, m_connLength);

                DPoint3d centerRight = gatheredElement.Cursor.TranslatePointByDirection(gatheredElement.Cursor.Location, BMdCursorDirection.Up, m_portDia);
                gatheredElement.SaveBodySet(centerRight, 0);
            }

            BMechEndData gaugeend = new BMechEndData();
            gaugeend.Width = m_gaugeDia;
            gaugeend.Depth = m_gaugeDia;
            gaugeend.Shape = BMdEndShape.Circular;
            gatheredElement.Cursor.Initialize();
            // The gauge disc is turned opposite to the stub, is centred at height/4 on the front
            // face, and is a quarter of its diameter deep.
            gatheredElement.Cursor.Rotate(BMdCursorDirection.Up, Angle.DegreesToRadians(-90.0));
            gatheredElement.Cursor.Location = DPoint3d.FromXYZ(m_boxLength / 2.0, -m_boxWidth / 2.0, m_boxHeight / 4.0);
            gatheredElement.AddSurface(gaugeend, gaugeend, DPoint3d.Zero, BMdGraphicsType.Main, BMdComponentType.Tee, m_gaugeDia / 4);

            DMatrix3d ell1RotMatrix = new DMatrix3d();
            double angle = Angle.DegreesToRadians(90);
            Angle rotAngle1 = Angle.FromRadians(angle);
            ell1RotMatrix.InitRotation(0, rotAngle1);
            ElementHolder ellipse1 = null;
            // Both rings are centred on the disc's outer face (y = -width/2 - gauge/4) and share
            // the same rotation.
            ellipse1 = _app.CreateEllipseElement(DPoint3d.FromXYZ(m_boxLength / 2.0, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, m_boxHeight / 4.0), m_gaugeDia / 2.0, m_gaugeDia / 2.0,
                ell1RotMatrix, 0);

            parts.Add(ellipse1);
            // The inner ring is 95% of the gauge diameter.
            double glassDia = m_gaugeDia * .95;
            ellipse1 = _app.CreateEllipseElement(DPoint3d.FromXYZ(m_boxLength / 2.0, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, m_boxHeight / 4.0), glassDia / 2.0, glassDia / 2.0,
                ell1RotMatrix, 0);
            parts.Add(ellipse1);

            DPoint3d[] polyPoints2 = new DPoint3d[4];
            // The pointer is 2% of the length wide and is centred on X at length/2. It rises from
            // the gauge centre by 85% of the gauge radius, so a gauge of 4 gives a pointer 1.7
            // long.
            polyPoints2[0] = DPoint3d.FromXYZ((m_boxLength / 2.0) - m_boxLength * .01, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, m_boxHeight / 4.0);
            polyPoints2[1] = DPoint3d.FromXYZ((m_boxLength / 2.0) - m_boxLength * .01, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, ((m_boxHeight / 4.0) + (m_gaugeDia / 2.0 * 0.85)));
            polyPoints2[2] = DPoint3d.FromXYZ((m_boxLength / 2.0) + m_boxLength * .01, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, ((m_boxHeight / 4.0) + (m_gaugeDia / 2.0 * 0.85)));
            polyPoints2[3] = DPoint3d.FromXYZ((m_boxLength / 2.0) + m_boxLength * .01, -m_boxWidth / 2.0 - m_gaugeDia / 4.0, m_boxHeight / 4.0);
            ElementHolder pointerPolyElem = _app.CreateShapeElement(polyPoints2, 0);
            parts.Add(pointerPolyElem);
            // The box, stub and disc are built into one gathered element, which is added after the
            // loose ellipses and pointer.
            parts.Add(gatheredElement.Create());

            // Symbology is applied to every part collected so far.
            Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(parts, 0, -1, BMSymbolBasisType.ByDiscipline, _bmECObject);

            // ends:
            this.CreateEndPreps();
            return parts;
        }
    }
}
