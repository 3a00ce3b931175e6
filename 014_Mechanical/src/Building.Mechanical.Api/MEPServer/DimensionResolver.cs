/*
 * Reads the end size of a port from its EC instance into a BMechEndData, and can write edited
 * sizes back. The constructor picks a shape and a port kind from the port's runtime type. Init
 * then reads the matching diameter, or width and height, properties and keeps the instance.
 * UpdateInstance later writes EndData's Width and Depth back to those same properties. After
 * Dispose, EndData returns null.
 */
using System;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.Api
{
    public class DimensionResolver : IDisposable
    {
        private BMechEndData _endData = null;
        /// <summary>
        /// Set once in the constructor; Init and UpdateInstance both switch on it, so the
        /// properties read and the properties written always match.
        /// </summary>
        PortType _portType;

        // Keep instance for saving back.
        private IECInstance _instance = null;

        private void Init(IECInstance instance)
        {
            _instance = instance;
            switch (_portType)
            {
                case PortType.Fluid:
                    // A round end has one size, so Depth copies Width: an outside diameter of 50
                    // gives Width 50 and Depth 50.
                    _endData.Width = instance.GetDoubleValue("OUTSIDE_DIAMETER");
                    _endData.Depth = _endData.Width;
                    // Each port kind sets its own Discipline value in EndData, and UpdateInstance
                    // does not write it back.
                    _endData.Discipline = 3;
                    break;
                case PortType.RoundGas:
                    _endData.Width = instance.GetDoubleValue("NOMINAL_DIAMETER");
                    _endData.Depth = _endData.Width;
                    _endData.Discipline = 0;
                    break;
                case PortType.RoundGasDuct:
                case PortType.NonRoundGasDuct:
                    _endData.Width = instance.GetDoubleValue("NOMINAL_WIDTH");
                    _endData.Depth = instance.GetDoubleValue("NOMINAL_HEIGHT");
                    _endData.Discipline = 0;
                    break;
                case PortType.Tray:
                    _endData.Width = instance.GetDoubleValue("NOMINAL_WIDTH");
                    _endData.Depth = instance.GetDoubleValue("NOMINAL_HEIGHT");
                    _endData.Discipline = 6;
                    break;
                default:
                    break;
            }
        }

        public DimensionResolver(Port port)
        {
            _endData = new BMechEndData();
            FluidPort fluidPort = port as FluidPort;
            if (null != fluidPort)
            {
                _endData.Shape = BMdEndShape.ROUND;
                _portType = PortType.Fluid;
            }
            else
            {
                RoundGasPort roundGasPort = port as RoundGasPort;
                if (null != roundGasPort)
                {
                    _endData.Shape = BMdEndShape.ROUND;
                    _portType = PortType.RoundGas;
                }
                else
                {
                    NonRoundGasPort nonRoundGasPorts = port as NonRoundGasPort;
                    if (null != nonRoundGasPorts)
                    {
                        // Rectangular ports get RECTANGULAR and every other non-round gas port
                        // gets OVAL. The two resulting port kinds share one case in both Init and
                        // UpdateInstance, so either way NOMINAL_WIDTH and NOMINAL_HEIGHT are used.
                        RectangularGasPort rectGasPorts = port as RectangularGasPort;
                        _endData.Shape = (null != rectGasPorts) ? BMdEndShape.RECTANGULAR : BMdEndShape.OVAL;
                        _portType = (BMdEndShape.RECTANGULAR != _endData.Shape) ? PortType.NonRoundGasDuct : PortType.RoundGasDuct;
                    }
                    else
                    {
                        // Any port not matched above is sized as a tray; only a TrayPort gets the
                        // TRAY shape, and the others keep ROUND.
                        TrayPort trayPort = port as TrayPort;
                        if (null != trayPort)
                        {
                            _endData.Shape = BMdEndShape.TRAY;
                        }
                        else
                        {
                            _endData.Shape = BMdEndShape.ROUND;
                        }
                        _portType = PortType.Tray;
                    }
                }
            }
            // Init runs last because its switch needs _portType, and it is the only place
            // _instance is stored for UpdateInstance.
            Init(port.Instance);
        }

        private void OnDispose()
        {
            IDisposable disposable = null;
            BMechEndData tempEndData = _endData;
            if (null != tempEndData)
            {
                disposable = tempEndData as IDisposable;
                if (null != disposable)
                {
                    disposable.Dispose();
                }
                _endData = null;
            }
        }

        /// <summary>
        /// Writes only the properties Init read. Round kinds write Width alone, since Depth mirrors
        /// it, and nothing is written for any other kind.
        /// </summary>
        public void UpdateInstance()
        {
            switch (_portType)
            {
                case PortType.Fluid:
                    _instance.SetDoubleValue("OUTSIDE_DIAMETER", _endData.Width);
                    break;
                case PortType.RoundGas:
                    _instance.SetDoubleValue("NOMINAL_DIAMETER", _endData.Width);
                    break;
                case PortType.RoundGasDuct:
                case PortType.NonRoundGasDuct:
                case PortType.Tray:
                    _instance.SetDoubleValue("NOMINAL_WIDTH", _endData.Width);
                    _instance.SetDoubleValue("NOMINAL_HEIGHT", _endData.Depth);
                    break;
                default:
                    break;
            }
        }

        public BMechEndData EndData
        {
            get
            {
                return _endData;
            }
        }

        // Below, we have the IDisposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose state.
                OnDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
