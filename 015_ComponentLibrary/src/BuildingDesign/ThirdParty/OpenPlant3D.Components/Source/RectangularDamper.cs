/*
 * Turns the damper's stored properties into 3D graphics and two connection ports for a rectangular
 * duct damper whose end connections can be rectangular, round or oval. setFittingDefaults reads
 * each property from the backing EC object, clamps it to a range, and writes any corrected value
 * back. It also fills the fields that every later method reads. Setup runs base setup and then
 * setFittingDefaults, swaps in ports of the right shape if the connection type changed, and places
 * the main port at the origin and the run port at the far end. Create3DElements calls Setup first,
 * then assembles the body, end collars, symbol cells, blades, control drive, insulation, end preps
 * and centerline. CreateBlades, CreateControlDrive, CreateInsulation and CreateCenterLine read
 * those fields and ports, so they only give sensible geometry after Setup has run.
 */
using System;
using System.Collections.Generic;
using BMD = Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// The order of _ports matters throughout: index 0 is always the main port at x = 0 and index 1
    /// the run port at x = length, and the centerline, end-connection lengths and cast blocks all
    /// index them that way.
    /// </summary>
    public class RectangularDamper : HvacComponent
    {
        #region Member Declarations
        /// <summary>
        /// Body offsets shift the damper body relative to the main port, which sits at the origin;
        /// setFittingDefaults derives Y and Z from the connection distances and always sets X to 0.
        /// </summary>
        private double m_body_offset_X;
        private double m_body_offset_Y;
        private double m_body_offset_Z;
        /// <summary>
        /// Set from TYPE to a value from 0 to 4; Create3DElements only checks that it is not
        /// negative before drawing symbol cells.
        /// </summary>
        private int m_damper_Type;
        /// <summary>
        /// Holds the CONNECTION_TYPE text as read; Setup keeps the value left by the previous run
        /// to detect a change of connection shape.
        /// </summary>
        private string m_connection_type;
        private double m_blade_angle;
        private double m_blade_axis_distance;
        private double m_blade_depth;
        private string m_blade_orientation;
        private double m_blade_thickness;
        private double m_blade_width;
        private double m_connection_distance_side;
        private double m_connection_distance_top;
        private double m_control_height;
        private bool m_control_drive;
        private double m_control_length;
        private string m_control_location_side;
        private double m_control_distance_from_main_end;
        private double m_control_side_offset;
        private double m_control_top_offset;
        private double m_control_width;
        private double m_height;
        private double m_length;
        private double m_width;
        private double m_main_connection_length;
        private int m_number_of_blades;
        private double m_run_connection_length;

        private double m_main_width;
        private double m_main_height;
        private double m_main_diameter;

        private double m_run_width;
        private double m_run_height;
        private double m_run_diameter;

        /// <summary>
        /// Numeric form of the connection type used by the geometry methods: 1 rectangular, 2
        /// round, 3 oval.
        /// </summary>
        private int m_connection_Type = 1;

        private string m_cellLibName;
        private string m_cellSymbolName;
        /// <summary>
        /// Filled by GetCellNamesFromSymbol from m_cellSymbolName, which also returns m_scale;
        /// Create3DElements reads entries 0 and 2.
        /// </summary>
        private List<string> m_cellNames;
        private double m_scale;

        /// <summary>
        /// One pair of port objects is kept per shape, so switching the connection type back reuses
        /// the earlier objects instead of creating new ones.
        /// </summary>
        private RectangularGasPort mainPort_rect;
        private RectangularGasPort runPort_rect;

        private RoundGasPort mainPort_round;
        private RoundGasPort runPort_round;

        private OvalGasPort mainPort_oval;
        private OvalGasPort runPort_oval;
        #endregion

        /// <summary>
        /// Starts with a rectangular port pair, IDs 1 and 2, so before any property has been read
        /// Setup treats the component as rectangular from the type of _ports[0].
        /// </summary>
        public RectangularDamper()
        {
            _discipline = (ushort)BMdDiscipline.DiscMech;

            mainPort_rect = new RectangularGasPort();
            mainPort_rect.ID = 1;
            mainPort_rect.Name = "MAIN_PORT";

            runPort_rect = new RectangularGasPort();
            runPort_rect.ID = 2;
            runPort_rect.Name = "RUN_PORT";

            _ports.Add (mainPort_rect);
            _ports.Add (runPort_rect);
        }     

        public override void Setup()
        {

            // Captured before setFittingDefaults overwrites m_connection_type, so the value left
            // by the previous Setup can be compared with the freshly read one; it is null on the
            // first run.
            string startConnectionType = m_connection_type;
            // With no previous value, the shape is taken from the port class already in _ports[0];
            // for a new component that is the constructor's rectangular port, giving
            // "RECTANGULAR".
            if (startConnectionType == null) //Handles the default component for palette.
            {
                if (_ports[0].GetType() == typeof (RectangularGasPort))
                {
                    startConnectionType = "RECTANGULAR";
                }
                else if (_ports[0].GetType() == typeof (RoundGasPort))
                {
                    startConnectionType = "ROUND";
                }
                else if (_ports[0].GetType() == typeof (OvalGasPort))
                {
                    startConnectionType = "OVAL";
                }
            }

            base.Setup();

            // Must follow the capture above and come before everything below, since it sets
            // m_connection_type, all sizes and the body offsets that the port code uses.
            setFittingDefaults();

            // Checking to see if user replaced component with other physical connection
            if (m_connection_type.Equals("RECTANGULAR") && startConnectionType != null && startConnectionType != m_connection_type)
            {
                // Runs only when the connection type changed to rectangular; the port list and the
                // EC object's ports are both switched to the rectangular pair so the two stay
                // matched.
                if (mainPort_rect == null)
                {
                    mainPort_rect = new RectangularGasPort();
                }
                if (runPort_rect == null)
                {
                    runPort_rect = new RectangularGasPort();
                }
                
                mainPort_rect.Width = m_main_width;
                mainPort_rect.Height = m_main_height;
                runPort_rect.Width = m_run_width;
                runPort_rect.Height = m_run_height;

                _ports.Clear(); // removing other ports for other systems
                _ports.Add(mainPort_rect);
                _ports.Add(runPort_rect);

                _bmECObject.ReplacePort(mainPort_rect, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_rect, _bmECObject.Ports[1]);
            }
            else if (m_connection_type.Equals("ROUND")                         // Round
                        && startConnectionType != null && startConnectionType != m_connection_type)
            {
                // Round replacement: ports are sized by diameter, and the main and run width and
                // height are set to the diameter so code that reads width and height sees the
                // round size.
                if (mainPort_round == null)
                {
                    mainPort_round = new RoundGasPort();
                }
                if (runPort_round == null)
                {
                    runPort_round = new RoundGasPort();
                }

                mainPort_round.Diameter = m_main_diameter;
                runPort_round.Diameter = m_run_diameter;
                // For example, a main diameter of 25 makes m_main_width and m_main_height both 25,
                // so the run fields copied from them match as well.
                m_main_width = m_main_diameter;
                m_main_height = m_main_diameter;
                m_run_width = m_run_diameter;
                m_run_height = m_run_diameter;

                _ports.Clear(); // removing other ports for other systems
                _ports.Add(mainPort_round);
                _ports.Add(runPort_round);

                _bmECObject.ReplacePort(mainPort_round, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_round, _bmECObject.Ports[1]);
            }
            else if (m_connection_type.Equals("OVAL") // OVAL
                && startConnectionType != null && startConnectionType != m_connection_type)
            {
                // Oval replacement mirrors the rectangular one, with width and height taken from
                // the main and run fields set by setFittingDefaults.
                if (mainPort_oval == null)
                {
                    mainPort_oval = new OvalGasPort();
                }
                if (runPort_oval == null)
                {
                    runPort_oval = new OvalGasPort();
                }

                mainPort_oval.Width = m_main_width;
                mainPort_oval.Height = m_main_height;
                runPort_oval.Width = m_run_width;
                runPort_oval.Height = m_run_height;

                _ports.Clear(); // removing other ports for other systems
                _ports.Add(mainPort_oval);
                _ports.Add(runPort_oval);

                _bmECObject.ReplacePort(mainPort_oval, _bmECObject.Ports[0]);
                _bmECObject.ReplacePort(runPort_oval, _bmECObject.Ports[1]);
            }

            // Port setups
            DVector3d zeroZVector = DVector3d.FromXYZ(0, 0, 1);

            // Port 1
            DPoint3d pointLocation1 = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            // The main port sits at the origin and points along -X, away from the body, which
            // extends toward +X.
            DVector3d xVector1 = DVector3d.FromXYZ(-1, 0, 0);

            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = pointLocation1;
            _ports[0].Orientation = zeroZVector;
            _ports[0].Direction = xVector1;

            // The casts depend on _ports holding the class that matches m_connection_type, which
            // the replacement blocks above arrange whenever the type changed.
            if (m_connection_type.Equals("RECTANGULAR"))
            {
                ((RectangularGasPort)_ports[0]).Width = m_main_width;
                ((RectangularGasPort)_ports[0]).Height = m_main_height;
            }
            else if (m_connection_type.Equals("ROUND"))
            {
                ((RoundGasPort)_ports[0]).Diameter = m_main_diameter;
            }
            else if (m_connection_type.Equals("OVAL"))
            {
                ((OvalGasPort)_ports[0]).Width = m_main_width;
                ((OvalGasPort)_ports[0]).Height = m_main_height;
            }

            // Port 2
            DPoint3d pointLocation2 = DPoint3d.FromXYZ(m_length, 0.0, 0.0);
            // The run port sits at (m_length, 0, 0) and points along +X; with a length of 25 it is
            // at x = 25, facing out of the far end.
            DVector3d xVector2 = DVector3d.FromXYZ(1, 0, 0);

            // Guards the second port's setup in case the list holds only one port;
            // CreateCenterLine and Create3DElements still index _ports[1] without this check.
            if (_ports.Count > 1)
            {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = pointLocation2;
                _ports[1].Orientation = zeroZVector;
                _ports[1].Direction = xVector2;

                if (m_connection_type.Equals("RECTANGULAR"))
                {
                    ((RectangularGasPort)_ports[1]).Width = m_run_width;
                    ((RectangularGasPort)_ports[1]).Height = m_run_height;
                }
                else if (m_connection_type.Equals("ROUND"))
                {
                    ((RoundGasPort)_ports[1]).Diameter = m_run_diameter;
                }
                else if (m_connection_type.Equals("OVAL"))
                {
                    ((OvalGasPort)_ports[1]).Width = m_run_width;
                    ((OvalGasPort)_ports[1]).Height = m_run_height;
                }
            }
            // Placement points are rebuilt on every Setup, one per port and each marked as a port,
            // so they follow the new port locations and sizes.
            _placementPoints.Clear();
            foreach (GasPort p in _ports)
            {
                PlacementPoint pp = new PlacementPoint(p);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
            // The EC object's port list is replaced with the current _ports, so both lists hold
            // the same port objects after Setup.
            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
        }

        /// <summary>
        /// Builds a shell around the body that is grown by the insulation thickness on every side
        /// and tagged as symbology graphics rather than physical graphics.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationElements = new List<ElementHolder>();
            BMGatheredElement physicalGathered = _app.CreateGatheredElement();
            double insuOffsetWidth = 0.0;
            BMechEndData end1 = new BMechEndData();
            // Thickness is added on both sides: a 30 by 60 body with 2 of insulation gives a 34 by
            // 64 profile.
            end1.Width = m_width + 2.0 * _insulationThickness;
            end1.Depth = m_height + 2.0 * _insulationThickness;
            end1.Shape = BMdEndShape.Rectangle;

            bool drawinglet = false;
            // The negative body offset moves a profile placed at the cursor back onto the port
            // axis, because the cursor itself stands at the body offset.
            DPoint3d point = DPoint3d.FromXYZ(0, -m_body_offset_Y, -m_body_offset_Z);
            BMechEndData end2 = new BMechEndData();

            // For a rectangular connection, end2 gets a size only when the main size differs from
            // the body; otherwise it keeps its default values.
            if (m_connection_Type == 1) //rectangular
            {
                if ((Math.Abs(m_width - m_main_width) > 0) || (Math.Abs(m_height - m_main_height) > 0)) //If not common with damper
                {
                    end2.Width = m_main_width;
                    end2.Depth = m_main_height;
                    end2.Shape = BMdEndShape.Rectangle;
                }
            }
            else if (m_connection_Type == 2) //round
            {
                end2.Width = m_main_diameter;
                end2.Depth = m_main_diameter;
                end2.Shape = BMdEndShape.Circle;
            }
            else // Oval
            {
                end2.Width = m_main_width;
                end2.Depth = m_main_height;
                end2.Shape = BMdEndShape.Oval;
            }

            // When set, the start is moved back by one thickness and the swept length below grows
            // by twice the thickness through insuOffsetWidth.
            if (drawinglet)
            {
                insuOffsetWidth = _insulationThickness * 2.0;
                physicalGathered.Cursor.Initialize();
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(m_body_offset_X - _insulationThickness, m_body_offset_Y, m_body_offset_Z);
                physicalGathered.AddDifference(end1, end2, point, BMdComponentType.Main, BMdGraphicsType.Physical);
            }
            else
            {
                // The shell starts at the body offset, so it lines up with the body drawn in
                // Create3DElements.
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(m_body_offset_X, m_body_offset_Y, m_body_offset_Z);
            }

            // Sweeps the enlarged profile along the body length from the cursor, giving the
            // insulation jacket.
            physicalGathered.AddSurface(end1, end1, DPoint3d.FromXYZ(0.0, 0.0, 0.0), BMdGraphicsType.Symbology, BMdComponentType.Attachment, m_length + insuOffsetWidth);

            if (drawinglet)
            {
                physicalGathered.AddDifference(end1,end2, point, BMdComponentType.Main, BMdGraphicsType.Physical);
            }

            insulationElements.Add(physicalGathered.Create());

            // Marks the insulation as symbology graphics; Create3DElements adds these elements
            // after its own physical tagging, so this setting is not overwritten.
            SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.Symbology);

            return insulationElements;
        }

        /// <summary>
        /// Draws one straight line between the two port locations, so it relies on Setup having
        /// placed both ports: from (0,0,0) to (m_length,0,0).
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {

            List<ElementHolder> components = new List<ElementHolder>();

            components.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));       
            if (components != null)
            {
                SetTypeAndSymbology(ref components, BMdGraphicsType.Centerline);
            }

            return components;
        }

        /// <summary>
        /// Draws the actuator box on one face of the body. It can add a round stem that holds the
        /// box off the face by m_control_side_offset.
        /// </summary>
        public List<ElementHolder> CreateControlDrive()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            BMGatheredElement physicalGathered = _app.CreateGatheredElement();

            // Along the duct axis the drive sits at the body's start plus the distance from the
            // main end, which setFittingDefaults limits to the range 0 to m_length.
            double x = m_body_offset_X + m_control_distance_from_main_end;
            double y = m_body_offset_Y;
            double z = m_body_offset_Z;
            double angleYZ = 0.0;
            double angleXZ = 0.0;
            // FRONT and BACK put the drive on a side face at ±width/2, lowered from the top edge
            // by the top offset. Any other value is handled as TOP or bottom below.
            if (m_control_location_side.ToUpper() == "BACK" || m_control_location_side.ToUpper() == "FRONT")
            {
                // For example, with a height of 60 and a top offset of 5, z ends 25 above the body
                // centre; FRONT then puts y 15 below the centre for a width of 30.
                z += m_height*0.5 - m_control_top_offset;
                if (m_control_location_side.ToUpper() == "FRONT")
                {
                    y -= m_width*0.5;
                    angleXZ = Angle.DegreesToRadians(270.0);
                }
                else
                {
                    y += m_width*0.5;
                    angleXZ = Angle.DegreesToRadians(90.0);
                }
            }
            else
            {
                // On the top or bottom faces, the top offset is measured in from the +Y side edge
                // instead, and the rotation is about Y rather than X.
                y += m_width*0.5 - m_control_top_offset;
                if (m_control_location_side.ToUpper() == "TOP")
                {
                    z += m_height*0.5;
                    angleYZ = Angle.DegreesToRadians(270.0);
                }
                else
                {
                    z -= m_height*0.5;
                    angleYZ = Angle.DegreesToRadians(90.0);
                }
            }

            // The stem is only drawn when there is a side offset; its diameter is (control width +
            // control depth) / 40, so 10 and 30 give a stem of 1.
            if (m_control_side_offset > 0)
            {
                var end1 = new BMechEndData();
                end1.Width = (m_control_width + m_control_height)/40;
                end1.Depth = end1.Width;
                end1.Shape = BMdEndShape.Circle;

                physicalGathered.Cursor.Initialize();
                // angleXZ is non-zero only for FRONT or BACK, which is what selects the X
                // rotation; TOP and the bottom use the Y rotation.
                if (angleXZ > 0)
                {
                    physicalGathered.Cursor.Rotate(BMdCursorDirection.X, angleXZ);
                }
                else
                {
                    physicalGathered.Cursor.Rotate(BMdCursorDirection.Y, angleYZ);
                }
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(x, y, z);

                physicalGathered.AddSurface(end1, end1, DPoint3d.Zero, BMdGraphicsType.Physical,
                    BMdComponentType.Main, m_control_side_offset);
                // y and z are taken from the cursor after the stem has been added, so the box
                // below starts wherever the cursor now stands instead of on the face.
                DPoint3d loc = physicalGathered.Cursor.Location;
                y = loc.Y;
                z = physicalGathered.Cursor.Location.Z;
            }

            var end2 = new BMechEndData();
            end2.Width = m_control_length;
            end2.Depth = m_control_height;
            end2.Shape = BMdEndShape.Rectangle;  

            // The cursor is reset before the box is placed, so the stem's rotation is not carried
            // over into the box's orientation.
            physicalGathered.Cursor.Initialize();
            if (angleXZ > 0)
            {
                end2.Width = m_control_length;
                end2.Depth = m_control_height;
                physicalGathered.Cursor.Rotate(BMdCursorDirection.X, angleXZ);
            }
            else
            {
                // For top or bottom placement the profile's width and depth are swapped, to suit
                // the different rotation axis.
                end2.Width = m_control_height;
                end2.Depth = m_control_length;
                physicalGathered.Cursor.Rotate(BMdCursorDirection.Y, angleYZ);
            }
            physicalGathered.Cursor.Location = DPoint3d.FromXYZ(x, y, z);


            // The box profile is swept by the control width, which setFittingDefaults caps at the
            // damper length.
            physicalGathered.AddSolid(end2, end2, DPoint3d.Zero, BMdGraphicsType.Physical,
                BMdComponentType.Attachment, m_control_width);

            components.Add(physicalGathered.Create());

            return components;
        }
   
        /// <summary>
        /// Draws one round shaft per blade, then the blades themselves: tilted plate solids when
        /// m_blade_thickness is positive, otherwise flat four-point outlines.
        /// </summary>
        public List<ElementHolder> CreateBlades()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            BMGatheredElement physicalGathered = _app.CreateGatheredElement();
            DPoint3d[] points = new DPoint3d[4];
            // Shafts are centred on the body's mid-length and start at the body's -Y side and
            // bottom edge.
            double x = m_length*0.5 + m_body_offset_X;
            double y = -m_width*0.5 + m_body_offset_Y;
            double z = -m_height*0.5 + m_body_offset_Z;
            // Shafts stick out by 5% of the blade depth on each side: a blade depth of 20 gives
            // prot = 1 and a shaft 2 longer than the width.
            double prot = m_blade_depth*0.05;
            // dir stays 1 unless the orientation reads OPPOSING; -1 reverses the tilt of alternate
            // blades.
            double dir = 1;
            if (m_blade_orientation.ToUpper() == "OPPOSING")
            {
                dir = -1;
            }

            //Create shaft
            var end2 = new BMechEndData();
            // The shaft diameter is 10% of the blade depth, for example 2 for a depth of 20.
            end2.Width = m_blade_depth*0.1;
            end2.Depth = end2.Width;
            end2.Shape = BMdEndShape.Circle;

            physicalGathered.Cursor.Initialize();
            // The rotation of 90 degrees about X makes each shaft sweep across the width of the
            // duct.
            physicalGathered.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(90.0));
            for (int i = 1; i <= m_number_of_blades; i++)
            {
                // Shafts are spaced evenly up the height: a height of 60 with 2 blades gives a
                // spacing of 20, so the shafts sit 10 below and 10 above the body centre.
                z += m_blade_axis_distance;
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(x, y - prot, z);

                physicalGathered.AddSolid(end2, end2, DPoint3d.Zero, BMdGraphicsType.Physical,
                    BMdComponentType.Attachment, m_width + prot*2.0);
            }

            // The check uses m_blade_thickness as set in setFittingDefaults.
            if (m_blade_thickness > 0.0)
            {
                // create plate blades
                var end1 = new BMechEndData();
                // The blade profile is the blade width by the blade thickness, swept by the blade
                // depth in the direction the rotated cursor faces.
                end1.Width = m_blade_width;
                end1.Depth = m_blade_thickness;
                end1.Shape = BMdEndShape.Rectangle;
                physicalGathered.Cursor.Initialize();
                // The start point moves back and up by half of the blade depth's projection: a
                // depth of 20 at 45 degrees shifts it about 7.07 in both x and z.
                x = m_length*0.5 - m_blade_depth*0.5*Math.Cos(m_blade_angle*Math.PI/180.0) + m_body_offset_X;
                y = m_body_offset_Y;
                z = -m_height*0.5 + m_blade_depth*0.5*Math.Sin(m_blade_angle*Math.PI/180.0) + m_body_offset_Z;


                // z moves up by one axis spacing per blade, so blade i lies i spacings above the
                // starting level.
                for (int i = 1; i <= m_number_of_blades; i++)
                {
                    // Odd-numbered blades always tilt by +angle; even-numbered blades tilt by
                    // angle*dir, so with opposing blades neighbours tilt in opposite directions.
                    if ((i%2) == 1)
                    {
                        physicalGathered.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(m_blade_angle));
                        z += m_blade_axis_distance;
                        physicalGathered.Cursor.Location = DPoint3d.FromXYZ(x, y, z);
                    }
                    else
                    {
                        // For a reversed blade, z is dropped by the blade's full vertical
                        // projection to place it, then restored, so later blades still step
                        // evenly.
                        physicalGathered.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(m_blade_angle*dir));
                        z += m_blade_axis_distance;
                        if (dir < 0)
                            z -= m_blade_depth*Math.Sin(m_blade_angle*Math.PI/180.0);
                        physicalGathered.Cursor.Location = DPoint3d.FromXYZ(x, y, z);
                        if (dir < 0)
                            z += m_blade_depth*Math.Sin(m_blade_angle*Math.PI/180.0);
                    }

                    physicalGathered.AddSolid(end1, end1, DPoint3d.Zero, BMdGraphicsType.Physical,
                        BMdComponentType.Attachment, m_blade_depth);
                    // The cursor is reset after each blade so that the rotations do not add up
                    // from one blade to the next.
                    physicalGathered.Cursor.Initialize();
                }
            }
            else
            {
                // These are half of the blade's projections on X and Z and half of its width
                // across Y, used as offsets from each blade's centre.
                double deltaX = m_blade_depth*0.5*Math.Cos(m_blade_angle*Math.PI/180.0);
                double deltaY = m_blade_width*0.5;
                double deltaZ = m_blade_depth*0.5*Math.Sin(m_blade_angle*Math.PI/180.0);

                // trapeziums
                x = m_length*0.5 + m_body_offset_X;
                // The four corners form a rectangle around the mid-length and the port axis in Y;
                // only their Z values change per blade.
                z = -m_height*0.5 + m_body_offset_Z;
                points[0] = DPoint3d.FromXYZ(x - deltaX, -deltaY + m_body_offset_Y, 0);
                points[1] = DPoint3d.FromXYZ(x + deltaX, -deltaY + m_body_offset_Y, 0);
                points[2] = DPoint3d.FromXYZ(x + deltaX, deltaY + m_body_offset_Y, 0);
                points[3] = DPoint3d.FromXYZ(x - deltaX, deltaY + m_body_offset_Y, 0);

                physicalGathered.Cursor.Initialize();
                // Blade i is centred at the bottom plus i spacings, so with 2 blades on a height
                // of 60 the centres are 10 below and 10 above the body centre.
                for (int i = 1; i <= m_number_of_blades; i++)
                {
                    // Even blades raise the corners at x - deltaX and lower those at x + deltaX;
                    // odd blades do the same multiplied by dir, so dir = -1 flips them.
                    if ((i%2) == 0)
                    {
                        points[0].Z = z + deltaZ + m_blade_axis_distance*i;
                        points[1].Z = z - deltaZ + m_blade_axis_distance*i;
                        points[2].Z = z - deltaZ + m_blade_axis_distance*i;
                        points[3].Z = z + deltaZ + m_blade_axis_distance*i;
                    }
                    else
                    {
                        points[0].Z = z + deltaZ*dir + m_blade_axis_distance*i;
                        points[1].Z = z - deltaZ*dir + m_blade_axis_distance*i;
                        points[2].Z = z - deltaZ*dir + m_blade_axis_distance*i;
                        points[3].Z = z + deltaZ*dir + m_blade_axis_distance*i;
                    }

                    // Each outline becomes its own shape element in the result list, separate from
                    // the gathered element.
                    var loop = _app.CreateShapeElement(points, -1);

                    physicalGathered.Cursor.Initialize();

                    components.Add(loop);
                }
            }

            // The gathered element holding the shafts and any plate blades is added after the
            // outline shapes.
            components.Add(physicalGathered.Create());

            return components;
        }

        /// <summary>
        /// Produces the full set of elements for the component. It calls Setup itself, so the
        /// fields and ports always reflect the current properties before any geometry is drawn.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            // Everything below reads fields filled by setFittingDefaults during Setup, so this
            // call has to come first.
            Setup();

            // The connection lengths are replaced with each port's end preparation length,
            // overriding the clamped property values read in setFittingDefaults.
            GasPort physP = (GasPort)_ports[0];
            m_main_connection_length = physP.EndPreparationLength;
            physP = (GasPort)_ports[1];
            m_run_connection_length = physP.EndPreparationLength;
            // Main body
            BMGatheredElement physicalGathered = _app.CreateGatheredElement();
            physicalGathered.Cursor.Initialize();


            // The body profile is the full damper width by height, swept over m_length further
            // down.
            BMechEndData end1 = new BMechEndData();
            end1.Width = m_width;
            end1.Depth = m_height;
            end1.Shape = BMdEndShape.Rectangle;  

            bool drawinglet = false;
            // The negative body offset brings the collar profile back onto the port axis relative
            // to a cursor placed at the body offset.
            DPoint3d point = DPoint3d.FromXYZ(0, -m_body_offset_Y, -m_body_offset_Z);

            BMechEndData end2 = new BMechEndData();

            // A rectangular end only gets a collar when its size differs from the body; for
            // example, main 30 by 60 on a 30 by 60 body draws none.
            if (m_connection_Type == 1) //rectangular
            {
                if ((Math.Abs(m_width - m_main_width) > 0) || (Math.Abs(m_height - m_main_height) > 0)) //If not common with damper
                {
                    drawinglet = true;
                    end2.Width = m_main_width;
                    end2.Depth = m_main_height;
                    end2.Shape = BMdEndShape.Rectangle;  
                }
            }
            else //round or oval
            {
                // Round and oval ends always get a collar, because their shape never matches the
                // rectangular body.
                drawinglet = true;
                if (m_connection_Type == 2)
                {
                    end2.Width = m_main_diameter;
                    end2.Depth = m_main_diameter;
                    end2.Shape = BMdEndShape.Circle;
                }
                else
                {
                    end2.Width = m_main_width;
                    end2.Depth = m_main_height;
                    end2.Shape = BMdEndShape.Oval;  
                }
            }

            // The collar at the main end sits at the body's start, and the one at the run end sits
            // one body length further along X.
            if (drawinglet)
            {
                physicalGathered.Cursor.Initialize();
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(m_body_offset_X, m_body_offset_Y, m_body_offset_Z);
                physicalGathered.AddDifference(end1, end2, point, BMdComponentType.Main, BMdGraphicsType.Physical);
            }

            // The cursor is set again before the body sweep, so the body starts at the body offset
            // whether or not a collar was drawn.
            physicalGathered.Cursor.Location = DPoint3d.FromXYZ(m_body_offset_X, m_body_offset_Y, m_body_offset_Z);

            physicalGathered.AddSurface(end1, end1, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Physical,
                      BMdComponentType.Attachment, m_length);
            if (drawinglet)
            {
                // The second collar is only needed at the far end because the run connection
                // copies the main connection's size.
                physicalGathered.Cursor.Location = DPoint3d.FromXYZ(m_body_offset_X + m_length, m_body_offset_Y, m_body_offset_Z);
                physicalGathered.AddDifference(end1, end2, point, BMdComponentType.Main, BMdGraphicsType.Physical);
            }
            
            // Symbol cells are only drawn when both the symbol text and the library name are
            // non-empty and the type is not negative.
            if (m_cellSymbolName.Length > 0 && m_cellLibName.Length > 0 && m_damper_Type >= 0)
            {
                DPoint3d point2 = DPoint3d.FromXYZ(0, m_body_offset_Y, m_body_offset_Z);
                DMatrix3d matrix = default(DMatrix3d);
                matrix.InitIdentity();
                // Cell 0 is placed at the body's Y and Z offset with the identity orientation and
                // the scale parsed from the symbol text.
                var element1 = _app.DisplayCellByView(m_cellLibName, m_cellNames[0], m_width, m_height, m_length, 1, matrix, point2, m_scale);
                
                components.Add(element1);
                // The copy is moved by the full height down in Z, so the same cell appears a
                // second time.
                ElementHolder element = (ElementHolder)element1.Clone();
                _app.TranslateElement(element, matrix, DPoint3d.FromXYZ(0, 0, -m_height));
                components.Add(element);

                // Cell 2 is handled the same way, with its copy moved across by the full width in
                // Y.
                element1 = _app.DisplayCellByView(m_cellLibName, m_cellNames[2], m_width, m_height, m_length, 5, matrix, point2, m_scale);
                components.Add(element1);
                element = (ElementHolder)element1.Clone();
                 _app.TranslateElement(element, matrix, DPoint3d.FromXYZ(0, m_width, 0));
                components.Add(element);
            }

            // Opposing/Parallel blades
            if (m_number_of_blades > 0)
            {
                // With zero blades, CreateBlades is not called at all.
                components.AddRange(CreateBlades());
            }

            if (m_control_drive)
            {
                // The drive is added only when the CONTROL_DRIVE property is non-zero.
                components.AddRange(CreateControlDrive());
            }

            // The body goes into the list after the blades and drive, then all physical elements
            // are tagged together in one call.
            components.Add(physicalGathered.Create());

            // Set the graphics type and symbology
            SetTypeAndSymbology(ref components, BMdGraphicsType.Physical);
            // Insulation is added after the physical tagging so it keeps the symbology tag that
            // CreateInsulation gave it.
            if (_insulationThickness > 0.0)
            {
                // We add the insualtion elements so that they get deleted when the component gets deleted. 
                List<ElementHolder> findIns = CreateInsulation();
                components.AddRange(findIns);
            }

            // Preps
            components.AddRange(CreateHvacEndPreps());

            if (_addcenterline || m_connection_Type == 2) // Always add centerline if round
            {
                components.AddRange(CreateCenterLine());
            }

            return (components);
           
        }

        /// <summary>
        /// Reads, clamps and writes back every property in a fixed order: body height, length and
        /// width come first, because the control, blade and connection limits depend on them.
        /// </summary>
        public void setFittingDefaults()
        {
            // Shared limits: sizes below 1 are corrected, and body sizes above 9999 are cut to
            // 9999.
            double minHeight = 1;
            double minWidth = 1;
            double minLength = 1;
            double maxSize = 9999;
            double bladeAngleMax = 90.0;
            double bladeAngleMin = 0.0;

            // Geometric Data
            // Damper Type
            string damper_type = GetPropertyAsString("TYPE", false);
            // The type is compared in upper case; any value that matches none of the named types
            // falls to the last branch with type 1.
            if (damper_type.ToUpper() == "FIRE_DAMPER")
            {
                m_damper_Type = 0;
                m_cellSymbolName = "DS049;DS049;DS046;DS046;scale=0.99";
            }
            else if (damper_type.ToUpper() == "MOTORIZED_DAMPER")
            {
                m_damper_Type = 2;
                m_cellSymbolName = "DS033;DS033;DS033;DS033;scale=0.99";
            }
            else if (damper_type.ToUpper() == "SMOKE_DAMPER")
            {
                m_damper_Type = 3;
                m_cellSymbolName = "DS050;DS050;DS047;DS047;scale=0.99";
            }
            else if (damper_type.ToUpper() == "VOLUME_DAMPER")
            {
                m_damper_Type = 4;
                m_cellSymbolName = "DS034;DS034;DS034;DS034;scale=0.99";
            }
            else //FIRE_OR_SMOKE_DAMPER
            {
                m_damper_Type = 1;
                m_cellSymbolName = "DS051;DS051;DS051;DS051;scale=0.99";
            }
            // GetCellNamesFromSymbol splits the symbol text into cell names and returns the scale
            // through the out parameter.
            m_cellLibName = "HVACDuctSYMBOLS.cel";
            m_cellNames = GetCellNamesFromSymbol(m_cellSymbolName, out m_scale);

            // Connection Type //Do not change names for this section. This is needed for the computed OPM properties under the connection data.
            m_connection_Type = 1; // Rectangular
            // The text is kept as read, while the numeric code is chosen from its upper-case form;
            // ROUND gives 2, OVAL gives 3, and anything else gives 1.
            m_connection_type = GetPropertyAsString("CONNECTION_TYPE", false);
            if (m_connection_type.ToUpper() == "ROUND")
            {
                m_connection_Type = 2;
            }
            else if (m_connection_type.ToUpper() == "OVAL")
            {
                m_connection_Type = 3;
            }
            // COMPONENT_SHAPE mirrors the connection text.
            SetPropertyAsString("COMPONENT_SHAPE", m_connection_type, true);

            // A height below 1 is replaced with a default of 60 rather than with the minimum;
            // likewise length falls back to 25 and width to 30.
            m_height = _bmECObject.GetDoubleValue("HEIGHT");
            if (m_height < minHeight)
            {
                m_height = 60;
                _bmECObject.SetDoubleValue("HEIGHT", m_height);
            }

            if (m_height > maxSize)
            {
                m_height = maxSize;
                _bmECObject.SetDoubleValue("HEIGHT", m_height);
            }
            m_length = _bmECObject.GetDoubleValue("LENGTH");
            if (m_length < minLength)
            {
                m_length = 25;
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }
            if (m_length > maxSize)
            {
                m_length = maxSize;
                _bmECObject.SetDoubleValue("LENGTH", m_length);
            }

            m_width = _bmECObject.GetDoubleValue("WIDTH");
            if (m_width < minWidth)
            {
                m_width = 30;
                _bmECObject.SetDoubleValue("WIDTH", m_width);
            }
            if (m_width > maxSize)
            {
                m_width = maxSize;
                _bmECObject.SetDoubleValue("WIDTH", m_width);
            }

            
            // Control depth is kept between 1 and the body height, while control length and
            // control width are both kept between 1 and the body length.
            m_control_height = _bmECObject.GetDoubleValue("CONTROL_DEPTH");
            if (m_control_height < minHeight)
            {
                m_control_height = minHeight;
                _bmECObject.SetDoubleValue("CONTROL_DEPTH", m_control_height);
            }
            if (m_control_height > m_height)
            {
                m_control_height = m_height;
                _bmECObject.SetDoubleValue("CONTROL_DEPTH", m_control_height);
            }
            m_control_length = _bmECObject.GetDoubleValue("CONTROL_LENGTH");
            if (m_control_length < minLength)
            {
                m_control_length = minLength;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", m_control_length);
            }
            if (m_control_length > m_length)
            {
                m_control_length = m_length;
                _bmECObject.SetDoubleValue("CONTROL_LENGTH", m_control_length);
            }
            m_control_width = _bmECObject.GetDoubleValue("CONTROL_WIDTH");
            if (m_control_width < minWidth)
            {
                m_control_width = minWidth;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", m_control_width);
            }
            if (m_control_width > m_length)
            {
                m_control_width = m_length;
                _bmECObject.SetDoubleValue("CONTROL_WIDTH", m_control_width);
            }
            // The location text is compared in upper case in CreateControlDrive.
            m_control_location_side = GetPropertyAsString("CONTROL_LOCATION", false);
            // The distance is kept between 0 and the length, so the drive starts within the body
            // along X.
            m_control_distance_from_main_end = _bmECObject.GetDoubleValue("CONTROL_DISTANCE_FROM_MAIN_END");
            if (m_control_distance_from_main_end < 0)
            {
                m_control_distance_from_main_end = 0;
                _bmECObject.SetDoubleValue("CONTROL_DISTANCE_FROM_MAIN_END", m_control_distance_from_main_end);
            }
            if (m_control_distance_from_main_end > m_length)
            {
                m_control_distance_from_main_end = m_length;
                _bmECObject.SetDoubleValue("CONTROL_DISTANCE_FROM_MAIN_END", m_control_distance_from_main_end);
            }

            // The side offset is kept between 0 and the control width; it becomes the length of
            // the stem in CreateControlDrive.
            m_control_side_offset = _bmECObject.GetDoubleValue("CONTROL_SIDE_OFFSET");
            if (m_control_side_offset < 0)
            {
                m_control_side_offset = 0;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", m_control_side_offset);
            }
            if (m_control_side_offset > m_control_width)
            {
                m_control_side_offset = m_control_width;
                _bmECObject.SetDoubleValue("CONTROL_SIDE_OFFSET", m_control_side_offset);
            }
            // Negative top offsets become 0.
            m_control_top_offset = _bmECObject.GetDoubleValue("CONTROL_TOP_OFFSET");
            if (m_control_top_offset < 0)
            {
                m_control_top_offset = 0;
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", m_control_top_offset);
            }
            // The top offset is only capped when it exceeds both the height and the width, and
            // then it becomes the larger of the two: height 60, width 30 and offset 70 give 60,
            // while an offset of 50 stays unchanged.
            if (m_control_top_offset > m_height && m_control_top_offset > m_width)
            {
                if (m_height > m_width)
                {
                    m_control_top_offset = m_height;
                }
                else
                {
                    m_control_top_offset = m_width;
                }
                _bmECObject.SetDoubleValue("CONTROL_TOP_OFFSET", m_control_top_offset);
            }

            // Any non-zero integer turns the drive on.
            int control_drive_int = _bmECObject.GetIntValue("CONTROL_DRIVE");
            m_control_drive = false;
            if (control_drive_int != 0)
            {
                m_control_drive = true;
            }

            // Blade angle is kept between 0 and 90 degrees.
            m_blade_angle = _bmECObject.GetDoubleValue("BLADE_ANGLE");
            if (m_blade_angle < bladeAngleMin)
            {
                m_blade_angle = bladeAngleMin;
                _bmECObject.SetDoubleValue("BLADE_ANGLE", m_blade_angle);
            }
            if (m_blade_angle > bladeAngleMax)
            {
                m_blade_angle = bladeAngleMax;
                _bmECObject.SetDoubleValue("BLADE_ANGLE", m_blade_angle);
            }
            // These three blade values are fixed here, not read from properties; the blade width
            // is 0.002 less than the body width, so 30 gives 29.998.
            m_blade_orientation = "According";
            m_blade_thickness = 0.001;
            m_blade_width = m_width - 0.002;
            // Blade count is kept between 0 and 23.
            m_number_of_blades = _bmECObject.GetIntValue("NUMBER_OF_BLADES");
            if (m_number_of_blades < 0)
            {
                m_number_of_blades = 0;
                _bmECObject.SetIntValue("NUMBER_OF_BLADES", m_number_of_blades);
            }

            // Arbitary limit
            if (m_number_of_blades > 23)
            {
                m_number_of_blades = 23;
                _bmECObject.SetIntValue("NUMBER_OF_BLADES", m_number_of_blades);
            }
            // Blade depth is the height divided into count + 1 parts, capped at the body length: a
            // height of 60 with 2 blades gives 20, or 15 if the length is 15. With no blades the
            // depth equals the height.
            m_blade_depth = m_height/(m_number_of_blades + 1);
            if (m_blade_depth > m_length)
            {
                m_blade_depth = m_length;
            }
            // The same height/(count + 1) spacing, without the length cap, leaves equal gaps above
            // the top blade and below the bottom one.
            m_blade_axis_distance = m_height/(m_number_of_blades + 1);

            // Negative connection lengths are made positive, and both lengths are capped at the
            // body length.
            m_main_connection_length = Math.Abs(_bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH"));
            if (m_main_connection_length > m_length)
            {
                m_main_connection_length = m_length;
                _bmECObject.SetDoubleValue("MAIN_CONNECTION_LENGTH", m_main_connection_length);
            }
            m_run_connection_length = Math.Abs(_bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH"));
            if (m_run_connection_length > m_length)
            {
                m_run_connection_length = m_length;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", m_run_connection_length);
            }
            // Both connection distances are measured from the body's edges and must not be
            // negative.
            m_connection_distance_top = _bmECObject.GetDoubleValue("CONNECTION_DISTANCE_TOP");
            if (m_connection_distance_top < 0)
            {
                m_connection_distance_top = 0;
                _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_TOP", m_connection_distance_top);
            }
            m_connection_distance_side = _bmECObject.GetDoubleValue("CONNECTION_DISTANCE_SIDE");
            if (m_connection_distance_side < 0)
            {
                m_connection_distance_side = 0;
                _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_SIDE", m_connection_distance_side);
            }

            if (m_connection_Type == 2)
            {
                // Round: the diameter comes from MAIN_DIAMETER; the main width and height fields
                // are only read here through the fallback below.
                m_main_diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");

                if (m_main_diameter < minWidth) //Sometimes extracting from body Width and Height instead of Diameter if the Diameter Value is null
                {
                    m_main_width = Math.Abs(_bmECObject.GetDoubleValue("MAIN_WIDTH"));
                    m_main_height = Math.Abs(_bmECObject.GetDoubleValue("MAIN_HEIGHT"));
                    // The fallback takes the smaller of the stored main width and height, for
                    // example 15 from 20 by 15, and never less than 1.
                    if (m_main_width < m_main_height)
                    {
                        m_main_diameter = m_main_width;
                    }
                    else
                    {
                        m_main_diameter = m_main_height;
                    }

                    if (m_main_diameter < minWidth)
                    {
                        m_main_diameter = minWidth;
                    }
                    _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_diameter);
                }

                // The diameter is cut to the smaller body dimension, so a circle of 40 on a 30 by
                // 60 body becomes 30.
                if ((m_main_diameter > m_width) || (m_main_diameter > m_height))
                {
                    if (m_width < m_height)
                    {
                        m_main_diameter = m_width;
                    }
                    else
                    {
                        m_main_diameter = m_height;
                    }
                    _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_diameter);
                }

                // The distances are capped so the circle stays inside the body: height 60,
                // diameter 25 and top distance 40 give 35, and never less than 0.
                if (m_connection_distance_top > (m_height - m_main_diameter))
                {
                    m_connection_distance_top = m_height - m_main_diameter;

                    if (m_connection_distance_top < 0)
                    {
                        m_connection_distance_top = 0;
                    }

                    _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_TOP", m_connection_distance_top);
                }

                if (m_connection_distance_side > (m_width - m_main_diameter))
                {
                    m_connection_distance_side = m_width - m_main_diameter;

                    if (m_connection_distance_side < 0)
                    {
                        m_connection_distance_side = 0;
                    }
                    _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_SIDE", m_connection_distance_side);
                }

                // The offsets put the body centre relative to the circle's centre at the origin:
                // width 30, diameter 20 and side distance 0 give Y = 15 - 10 = 5.
                m_body_offset_Y = (-m_connection_distance_side + m_width * 0.5) - m_main_diameter * 0.5;
                m_body_offset_Z = (m_connection_distance_top  - m_height * 0.5) + m_main_diameter * 0.5;
            }
            else
            {
                // Rectangular and oval ends are each limited to between 1 and the matching body
                // dimension.
                m_main_width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
                if (m_main_width < minWidth)
                {
                    m_main_width = minWidth;
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_width);
                }
                if (m_main_width > m_width)
                {
                    m_main_width = m_width;
                    _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_width);
                }
                m_main_height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");

                if (m_main_height < minWidth)
                {
                    m_main_height = minWidth;
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_height);
                }

                if (m_main_height > m_height)
                {
                    m_main_height = m_height;
                    _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_height);
                }

                // The distances are capped so the main opening fits inside the body; a height of
                // 60, a main height of 40 and a top distance of 30 give 20.
                if (m_connection_distance_top > (m_height - m_main_height))
                {
                    m_connection_distance_top = m_height - m_main_height;

                    if (m_connection_distance_top < 0)
                    {
                        m_connection_distance_top = 0;
                    }

                    _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_TOP", m_connection_distance_top);
                }

                if (m_connection_distance_side > (m_width - m_main_width))
                {
                    m_connection_distance_side = m_width - m_main_width;

                    if (m_connection_distance_side < 0)
                    {
                        m_connection_distance_side = 0;
                    }
                    _bmECObject.SetDoubleValue("CONNECTION_DISTANCE_SIDE", m_connection_distance_side);
                }

                // For a height of 60, a main height of 40 and a top distance of 0, Z = 0 - 30 + 20
                // = -10, which puts the body's top edge level with the opening's top edge.
                m_body_offset_Y = (-m_connection_distance_side + m_width * 0.5) - m_main_width * 0.5;
                m_body_offset_Z = (m_connection_distance_top - m_height * 0.5) + m_main_height * 0.5;
            }

            // The run connection always copies the main connection, so both ports and both collars
            // are the same size.
            m_run_diameter = m_main_diameter;
            m_run_width = m_main_width;
            m_run_height = m_main_height;

            // The body starts exactly at the main port along X, matching the port positions set in
            // Setup.
            m_body_offset_X = 0;
        
        }
    }
}
