/*
 * Builds a round inline fan as a library component: a cylinder of the main diameter running along
 * X from the origin, plus a box-shaped motor housing on top when the drive type property is
 * exactly BELT_DRIVE. Create3DElements runs Setup first. Setup reads the EC properties into
 * fields, reduces oversized housing sizes, and places the main and run ports at the two cylinder
 * ends and the electrical supply port beside the fan or housing. The geometry methods read those
 * same fields, so calling them without Setup uses whatever the last Setup left.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class CentrifugalInlineFanRound : HvacComponent
    {
        #region common properties
        /// <summary>
        /// initialized flag
        /// </summary>
        private Boolean _initialized = false;
        #endregion common properties

        #region instance variables
        #region Public Inputs
        /// <summary>
        /// Filled by Setup from properties; the three motor housing values may be reduced by
        /// ValidateProperties before geometry uses them, and m_eleSupplyDia is always set to 1.
        /// </summary>
        private double fanLength, airflowDia, motorHousingWidth, motorHousingDepth, motorHousingLength, m_eleSupplyDia;
        private string type;
        #endregion Public Inputs
        #region Public Outputs ---Ports---
        private RoundGasPort mainPort, runPort, eleSupplyPort;
        #endregion Public Outputs ---Ports---
        #endregion instance variables

        /// <summary>
        /// setup ports
        /// </summary>
        public CentrifugalInlineFanRound()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            _app = new BMApplication();
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            // Order matters here: Setup takes the main and run ports back out by list positions 0
            // and 1, so they must be added first.
            _ports.Add(mainPort);
            _ports.Add(runPort);
              
            // The electrical supply port gets a fixed plain end preparation here; its diameter and
            // position are set later, in Setup.
            eleSupplyPort = new RoundGasPort();
            eleSupplyPort.ID = 3;
            eleSupplyPort.Name = "ELE_SUPPLY_PORT";

            eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
            eleSupplyPort.EndPreparationLength = 0;
            eleSupplyPort.EndPreparationSize = 0;
            eleSupplyPort.isFixedEndprep = true;

             _ports.Add(eleSupplyPort);
        }
        
        #region 3D model
        /// <summary>
        /// Create 3D elements
        /// </summary>
        /// <returns>list of 3d elements</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Refresh fields and ports from the current properties before any geometry is built.
            Setup();
            List<ElementHolder> retVal = new List<ElementHolder>();
            
            retVal.AddRange(CreateFanBody());
            // Exact, case-sensitive match; any other drive type, or none, produces no motor
            // housing.
            if (type == "BELT_DRIVE")
            {
                retVal.AddRange(MotorHousing());
            }
            retVal.AddRange(CreateHvacEndPreps());
            return retVal;
        }
        #endregion 3D model

        #region User Defined Methods
        /// <summary>
        ///  limits the motor housing sizes so that the motor housing stays within the fan body
        /// </summary>
        public void ValidateProperties()
        {
            // Each housing size that reaches or exceeds its limit is cut to 87.5% of it, e.g. a
            // depth of 12 on a diameter of 10 becomes 8.75. Keeping the width below the diameter
            // also keeps the square root in MotorHousing from getting a negative argument.
            if (motorHousingDepth >= airflowDia)
            {
                motorHousingDepth = airflowDia * 0.875;
            }
            if (motorHousingWidth >= airflowDia)
            {
                motorHousingWidth = airflowDia * 0.875;
            }
            if (motorHousingLength >= fanLength)
            {
                motorHousingLength = fanLength * 0.875;
            }
        }
        /// <summary>
        ///  Creating Fan Body based on the properties 
        /// </summary>
        /// <returns>List of fan body Components</returns>
        public List<ElementHolder> CreateFanBody()
        {
            List<ElementHolder> ret = new List<ElementHolder>();
            BMGatheredElement ge = _app.CreateGatheredElement();
            BMechEndData port1endData = new BMechEndData();

            port1endData.Width = airflowDia;
            port1endData.Depth = airflowDia;
            port1endData.Shape = BMdEndShape.Round;
            // Equal round end profiles extruded fanLength from the origin give a plain cylinder;
            // Setup puts the run port at its far end.
            ge.AddSurface(port1endData, port1endData, DPoint3d.Zero, BMdGraphicsType.Solid, 0, fanLength);
            ret.Add(ge.Create());
           
            return ret;
        }
        /// <summary>
        ///  Creating Motor Housing based on the properties 
        /// </summary>
        /// <returns>List of Motor Housing Components</returns>
        public List<ElementHolder> MotorHousing()
        {
            List<ElementHolder> ret = new List<ElementHolder>();
            // Height above the axis where a chord as wide as the housing meets the fan circle:
            // diameter 10 and width 8 give sqrt(25 - 16) = 3, leaving a gap of 5 - 3 = 2 under
            // each housing edge.
            double height = Math.Sqrt(Math.Pow(airflowDia * 0.5, 2) - Math.Pow(motorHousingWidth * 0.5, 2));
            
            BMGatheredElement ge = _app.CreateGatheredElement();
            BMechEndData port1endData = new BMechEndData();

            port1endData.Width = motorHousingWidth;
            port1endData.Depth = motorHousingDepth;
            port1endData.Shape = BMdEndShape.Rectangle;
            ge.Cursor.Initialize();
            // Offsets the box so its length is centred along the fan and its underside sits on the
            // top of the cylinder at z = airflowDia / 2.
            ge.Cursor.Translate(DPoint3d.FromXYZ((fanLength - motorHousingLength) * 0.5, 0, (airflowDia * 0.5) + (motorHousingDepth * 0.5)));
            ge.AddSolid(port1endData, port1endData, DPoint3d.Zero, BMdGraphicsType.Solid, 0, motorHousingLength);  
            
            ret.Add(ge.Create());

            ge.Cursor.Initialize();
            // Two 0.05-wide strips, inset 0.025 from each housing side, fill the gap between the
            // fan surface and the housing underside; in the example above each is 2 deep and
            // centred at z = 5 - 1 = 4.
            ge.Cursor.Translate(DPoint3d.FromXYZ((fanLength - motorHousingLength) * 0.5, (motorHousingWidth * 0.5)-.025, (airflowDia * 0.5) - ((airflowDia * 0.5) - height) * 0.5));
            BMechEndData port2endData = new BMechEndData();
            port2endData.Width=.05;
            port2endData.Depth= (airflowDia * 0.5) - height;
            port2endData.Shape = BMdEndShape.Rectangle;
            ge.AddSolid(port2endData, port2endData, DPoint3d.Zero, BMdGraphicsType.Solid, 0, motorHousingLength);
            ret.Add(ge.Create());

            ge.Cursor.Initialize();
            ge.Cursor.Translate(DPoint3d.FromXYZ((fanLength - motorHousingLength) * 0.5, (-motorHousingWidth * 0.5) + .025, (airflowDia * 0.5) - ((airflowDia * 0.5) - height)*0.5));
            ge.AddSolid(port2endData, port2endData, DPoint3d.Zero, BMdGraphicsType.Solid, 0, motorHousingLength);
            ret.Add(ge.Create());

            return ret;
        }
        #endregion User Defined Methods

        #region Common Methods
        /// <summary>
        /// Setup method that updates members based on ec properties
        /// </summary>
        public override void Setup()
        {

            if (!_initialized)
            {
                _initialized = true;
            }
           
            fanLength = GetPropertyAsDouble("FAN_LENGTH",false);
            airflowDia = GetPropertyAsDouble("MAIN_DIAMETER", false);
            motorHousingWidth = GetPropertyAsDouble("MOTOR_HOUSING_WIDTH",false); 
            motorHousingDepth = GetPropertyAsDouble("MOTOR_HOUSING_DEPTH",false);
            motorHousingLength = GetPropertyAsDouble("MOTOR_HOUSING_LENGTH",false);
            type = GetPropertyAsString("TYPE_OF_DRIVE", false);
            // The supply port diameter does not come from any property.
            m_eleSupplyDia=1;
            ValidateProperties();
            //ports and placement points
            mainPort = _ports[0] as RoundGasPort;
            runPort = _ports[1] as RoundGasPort;
                
            DVector3d orientation;
            DPoint3d location;
            DVector3d direction;

            orientation = DVector3d.FromXYZ(0, 0, 1);
            location = DPoint3d.FromXYZ(0, 0, 0);
            direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Location = location;
            mainPort.Orientation = orientation;
            mainPort.Direction = direction;
            mainPort.Diameter = airflowDia;
            DPoint3d location_Run;
            location_Run = DPoint3d.FromXYZ(fanLength, 0, 0);
            DVector3d direction_Run = DVector3d.FromXYZ(1, 0, 0);
            runPort.Location = location_Run;
            runPort.Orientation = orientation;
            runPort.Direction = direction_Run;
            runPort.Diameter = airflowDia;

            // Rebuilt from every port on each call so entries from earlier calls do not remain.
            _placementPoints.Clear();
            foreach (RoundGasPort prt in _ports)
            {
                PlacementPoint pp = new PlacementPoint(prt);
                pp.IsPort=true;
                _placementPoints.Add(pp);
            }
            // With a belt drive the supply port sits on the -Y face of the housing at mid-length
            // and housing mid-height; otherwise it sits on the -Y side of the fan cylinder at
            // mid-length.
            if (type == "BELT_DRIVE")
            {
                location = DPoint3d.FromXYZ(fanLength * 0.5, -motorHousingWidth * 0.5, (airflowDia * 0.5) + (motorHousingDepth * 0.5));
            }
            else
            {
                location = DPoint3d.FromXYZ(fanLength * 0.5, -airflowDia * 0.5, 0);
            }
            direction = DVector3d.FromXYZ(0, -1, 0);
            eleSupplyPort.Diameter = m_eleSupplyDia;
            eleSupplyPort.Direction = direction;
            eleSupplyPort.Orientation = orientation;
            eleSupplyPort.Location = location;
        }
        #endregion Common Methods
    }
}
