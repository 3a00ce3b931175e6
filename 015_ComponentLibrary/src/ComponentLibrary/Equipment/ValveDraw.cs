using System;
using System.Collections.Generic;
using System.Linq;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
	#region ButterflyValveDraw

	/// <summary>
	/// The class to define drawing/geometry logic for a Butterfly valve.
	/// </summary>
	public class ButterflyValveDraw : ValveDraw
	{
		/// <summary>
		/// These diameters are kept in fields so that CreateInsulation can reuse the sizes worked
		/// out by the last Create3DElements call. Before any such call they are 0.0.
		/// </summary>
		protected double pipeDiameter;
		protected double mainDiameter;
		protected double runDiameter;

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public ButterflyValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength) { }
		
		/// <summary>
		/// Method to create the 3D geometry of Butterfly Valve.
		/// </summary>
		/// <returns>A list of ElementHolders</returns>
		public override List<ElementHolder> Create3DElements()
		{
			List<ElementHolder> lstElementHolders = new List<ElementHolder>();
			// Any exception is swallowed, so the caller gets whatever was added before the
			// failure. That may be an empty list, but never null. Elements added before an early
			// failure also miss the Primary graphics type set at the end.
			try
			{
				pipeDiameter = mainPort.Diameter;

                // Use default values for diameter of the flange end if not specified
                if (mainPort.DiameterFlangeEnd == 0.0)
                {
                    // Only the main port's flange value decides which branch runs. When it is 0.0,
                    // both ends use 1.5 times the main pipe diameter (100 gives 150). Otherwise
                    // each end takes its own port's flange value, even if the run port's is 0.0.
                    mainDiameter = 1.5 * pipeDiameter;
                    runDiameter = 1.5 * pipeDiameter;
                }
                else
                {
                    mainDiameter = mainPort.DiameterFlangeEnd;
                    runDiameter = runPort.DiameterFlangeEnd;
                }

				// zCenter is minus half the amount by which the flange diameter exceeds the pipe
				// diameter. It is zero or negative whenever mainDiameter is at least pipeDiameter:
				// 150 against 100 gives -25.
				double zCenter = -1.0 * (mainDiameter - pipeDiameter) / 2.0;
				// overallHeight always equals pipeDiameter, because mainDiameter + 2 * zCenter =
				// mainDiameter - (mainDiameter - pipeDiameter). The handle's top then sits at z =
				// mainDiameter / 2 + zCenter, which is half the pipe diameter, and the handle runs
				// down along -Z for that height. With pipeDiameter 100: mainDiameter 150, zCenter
				// -25, top at z 50, height 100.
				double overallHeight = mainDiameter - (-2.0) * zCenter; 

				//Creating 3d Cylinder for Housing
				DPoint3d location = DPoint3d.FromXYZ(mainLength, 0,
					mainDiameter / 2 - (-1.0 * zCenter));
				//Place Holder component for valve body
				Equipment.Cylindrical valveBody = new Equipment.Cylindrical(///based on pipe diameter
															mainDiameter,
															runDiameter,
															mainLength + runLength,
															DPoint3d.FromXYZ(0.0, 0.0, 0.0),
															DPoint3d.Zero,
															DVector3d.FromXYZ(1, 0, 0),
															zCenter);
				List<ElementHolder> holder = valveBody.Create3DElements();
				if (holder != null)
				{
					lstElementHolders.AddRange(holder);
				}

				//Placeholder component for handle
				Equipment.Cylindrical handle = new Equipment.Cylindrical(///based on pipe diameter
											0.05 * mainDiameter,
											0.05 * mainDiameter,
											overallHeight,
											DPoint3d.FromXYZ(0.0, 0.0, 0.0),
											location,
											DVector3d.FromXYZ(0, 0, -1));
				List<ElementHolder> holder2 = handle.Create3DElements();
				if (holder2 != null)
				{
					lstElementHolders.AddRange(holder2);
				}

				//Adding Balls
				DPoint3d center = DPoint3d.FromXYZ(mainLength, 0.0, 0.0);
				// The sphere sits at x = mainLength, the same x as the handle. A flange diameter
				// of 150 gives a sphere radius of 11.25 and a handle diameter of 7.5.
				ElementHolder holder3 = bmApp.CreateSphereElement(center, 0.075 * mainDiameter);
				if (holder3 != null)
				{
					lstElementHolders.Add(holder3);
				}

				// Setting Graphics type of all the ElementHolders as Primary
				foreach (var element in lstElementHolders)
				{
					element.SetGraphicsType(BMdGraphicsType.Primary, false);
				}
			}
			catch (Exception)
			{
			}
			return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Butterfly Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            // The stored diameters are grown in place. Each call without a fresh Create3DElements
            // in between adds another 2 * insulationThickness: thickness 5 turns 150 into 160,
            // then 170.
            mainDiameter += 2 * insulationThickness;
            runDiameter += 2 * insulationThickness;

            //Creating 3d Cylinder for Main Housing
            Equipment.Cylindrical valveBody = new Equipment.Cylindrical(///based on pipe diameter
                                                        mainDiameter,
                                                        runDiameter,
                                                        mainLength + runLength,
                                                        0,
                                                        mainPort.Location,
                                                        DVector3d.FromXYZ(1, 0, 0));
            // Nothing in this method is caught, unlike Create3DElements, so a failure while
            // building the insulation body reaches the caller. AddRange throws
            // ArgumentNullException if the cylinder returns null.
            lstElementHolders.AddRange(valveBody.Create3DElements());  

            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            return lstElementHolders;
        }
	}

	#endregion //ButterflyValveDraw

    #region PlugValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Plug valve.
    /// </summary>
    public class PlugValveDraw : ValveDraw
    {
        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public PlugValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength) { }

        /// <summary>
        /// Method to create the 3D geometry of Plug Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            try
            {
                // These assign the inherited offsets, so after a call mainOffset and runOffset
                // hold the end-prep lengths of the current ports.
                mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                #region 3d Cylinder for pipe component
                // Drawing for Main Port 
                Equipment.Cylindrical mainPipe = new Equipment.Cylindrical(//Diameter of pipe
                                                            mainPort.Diameter,
                                                            2 * insulationThickness,
                                                            (mainLength + runLength) - mainOffset - runOffset,
                                                            0,
                                                            DPoint3d.FromXYZ(mainOffset, 0, 0),
                                                            DVector3d.FromXYZ(1, 0, 0));
                // Both full-length cylinders span from mainOffset to mainLength + runLength -
                // runOffset. With lengths 200 and 200 and offsets of 10, they run from x 10 to x
                // 390.
                List<ElementHolder> mainList = mainPipe.Create3DElements();
                if (mainList != null)
                {
                    lstElementHolders.AddRange(mainList);
                }
                //Drawing For Run port
                Equipment.Cylindrical runPipe = new Equipment.Cylindrical(insulationThickness * 2,
                                                    runPort.Diameter,
                                                    (mainLength + runLength) - mainOffset - runOffset,
                                                    0,
                                                    DPoint3d.FromXYZ(mainOffset, 0, 0),
                                                    DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> runList = runPipe.Create3DElements();
                if (runList != null)
                {
                    lstElementHolders.AddRange(runList);
                }
                //Part Before main component
                Equipment.Cylindrical mainPortPart = new Equipment.Cylindrical(insulationThickness * 2,
                                                        runPort.Diameter,
                                                        mainLength - mainOffset,
                                                        0,
                                                        DPoint3d.FromXYZ(mainOffset, 0, 0),
                                                        DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> mainPortList = mainPortPart.Create3DElements();
                if (mainPortList != null)
                {
                    lstElementHolders.AddRange(mainPortList);
                }
                //Part After Run Component
                DPoint3d location = DPoint3d.FromXYZ(mainLength, 0, 0);
                // This part starts at mainLength and ends where the full-length cylinders end. The
                // part before it ends at mainLength, so the two meet there: x 200, ending at 390
                // with the numbers above.
                Equipment.Cylindrical runPortPart = new Equipment.Cylindrical(runPort.Diameter,
                                                        insulationThickness * 2,
                                                        runLength - runOffset,
                                                        0,
                                                        location,
                                                        DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> runPortList = runPortPart.Create3DElements();
                if (runPortList != null)
                {
                    lstElementHolders.AddRange(runPortList);
                }
                #endregion//3d Cylinder for pipe component

                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
                
            }
            catch (Exception)
            {
            }
            return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Plug Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            // The enlarged port diameters stay on mainPort and runPort after this method returns;
            // only insulationThickness is set back to 0.0. A later call therefore starts from the
            // already grown diameters.
            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            // Create3DElements reads this field for its cylinders, so it has to be set before that
            // call. It is reset to 0.0 at the end of this method.
            this.insulationThickness = insulationThickness;

            // Create3DElements marks every element Primary. The loop below has to run after it to
            // relabel them as Insulation.
            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation added to diameter.. so revert back
            return lstElementHolders;
        }
    }

    #endregion //PlugValveDraw

    #region DiaphragmValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Diaphragm valve.
    /// </summary>
    public class DiaphragmValveDraw : ValveDraw
    {
        /// <summary>
        /// radius is recomputed on every Create3DElements call.
        /// </summary>
        protected double radius;

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public DiaphragmValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength) { }
		
		/// <summary>
        /// Method to create the 3D geometry of Diaphragm Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
		public override List<ElementHolder> Create3DElements()
		{
			List<ElementHolder> lstElementHolders = new List<ElementHolder>();
			try
			{
                // tan(45°) is 1 up to rounding, so radius is about 0.42 * mainLength; mainLength
                // 100 gives 42. It depends only on mainLength, so insulation leaves it unchanged.
                radius = radius = 0.6 *mainLength* Math.Tan(45 * Math.PI / 180.0) *0.7;
                double totalLength = mainLength + runLength;

                // These locals hide the inherited mainOffset and runOffset. Unlike the other
                // valves, this method leaves those fields unchanged.
                double mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                double runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                #region Torus For Main Port and Run Port
                Angle revolveAngle = new Angle();
                revolveAngle.Degrees = 90;

                // Torus for main port
                DPoint3d mainPortOrigin = DPoint3d.FromXYZ(mainOffset, 0, 0);

				Equipment.Torus mainPortTorus = new Equipment.Torus(
                                                                  radius,
                                                                  mainPort.Diameter / 2,
                                                                  revolveAngle,
                                                                  mainPortOrigin,
                                                                  DVector3d.FromXYZ(1,0,0),
                                                                  DVector3d.FromXYZ(0,0,1));
                List<ElementHolder> torusList = mainPortTorus.Create3DElements();
                if (torusList != null)
                {
                    lstElementHolders.AddRange(torusList);
                }

                // Torus for run port
                DPoint3d runPortOrigin = DPoint3d.FromXYZ(totalLength - runOffset, 0, 0);

                // The run-end torus starts runOffset back from the far end and sweeps toward -X,
                // mirroring the main-end torus at mainOffset. Both sweep 90 degrees. With lengths
                // 100 and 100 and offsets of 10, the origins are x 10 and x 190.
                Equipment.Torus runPortTorus = new Equipment.Torus(
                                                                  radius,
                                                                  mainPort.Diameter / 2,
                                                                  revolveAngle,
                                                                  runPortOrigin,
                                                                  DVector3d.FromXYZ(-1, 0, 0),
                                                                  DVector3d.FromXYZ(0, 0, 1));
                List<ElementHolder> torusList1 = runPortTorus.Create3DElements();
                if (torusList1 != null)
                {
                    lstElementHolders.AddRange(torusList1);
                }
                #endregion //Torus For Main Port and Run Port

                #region Plate For Valve Body
                double midPoint = 0.5 * mainLength + 0.5 * runLength;
                DPoint3d origin = DPoint3d.FromXYZ(0.5 * mainLength - insulationThickness, 0, radius);
                DVector3d expan = DVector3d.FromXYZ(0, 0, 0);

                // Every plate size grows by 2 * insulationThickness, while the origin moves back
                // along X by insulationThickness. With lengths 100 and 100, midPoint is 100 and
                // the sizes are 100, 80 and 20 at (50, 0, 42). Thickness 5 gives 110, 90 and 30 at
                // (45, 0, 42).
                Equipment.Plate valveBody = new Equipment.Plate(midPoint + insulationThickness * 2,
                                                                0.8 * midPoint + insulationThickness * 2,
                                                                0.1 * totalLength + insulationThickness * 2,
                                                                0,
                                                                origin,
                                                                expan);
                List<ElementHolder> valveBodyList = valveBody.Create3DElements();
                if (valveBodyList != null)
                {
                    lstElementHolders.AddRange(valveBodyList);
                }
                #endregion //Plate For Valve Body

                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
			}
			catch (Exception)
			{
			}
			return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Diaphragm Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            this.insulationThickness = insulationThickness;

            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation has been added to diameters.. so revert back

            return lstElementHolders;
        }
    }
    #endregion //DiaphragmValveDraw

    #region MudValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Mud valve.
    /// </summary>
    public class MudValveDraw : ValveDraw
    {
        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public MudValveDraw(FluidPort mainPort, double compLength)
            : base(mainPort, compLength) { }

        /// <summary>
        /// Method to create the 3D geometry of Mud Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            try
            {
                mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                // This overwrites the port's own direction with +X before either cylinder is
                // built. Whatever direction the caller set is lost after the first call.
                mainPort.Direction = DVector3d.FromXYZ(1, 0, 0);    //No need to monitor the direction..as it will always be straight
                // handleDia scales with the port diameter, so under insulation the handle grows by
                // 0.6 times the thickness, not 2 times. Diameter 50 with thickness 5 takes the
                // handle from 15 to 18. overallHeight depends only on mainLength: 200 gives 160.
                double handleDia = mainPort.Diameter * 0.3;
                double overallHeight = mainLength * 0.8;

                #region 3d SolidCylinder for handle
                //Handle
                Equipment.SolidCylinder handleSlCylinder = new Equipment.SolidCylinder(//Diameter of pipe
                                                        handleDia,
                                                        handleDia,
                                                        mainLength ,
                                                        0,
                                                        DPoint3d.FromXYZ(mainOffset,0,0),
                                                        mainPort.Direction);
                List<ElementHolder> holder = handleSlCylinder.Create3DElements();
                if (holder != null)
                {
                    lstElementHolders.AddRange(holder);
                }
                // Stem
                Equipment.SolidCylinder sStemSlCylinder = new Equipment.SolidCylinder(//Diameter of pipe
                                                        mainPort.Diameter,
                                                        mainPort.Diameter,
                                                        overallHeight,
                                                        0,
                                                        DPoint3d.FromXYZ(mainOffset, 0, 0),
                                                        mainPort.Direction);
                List<ElementHolder> holder1 = sStemSlCylinder.Create3DElements();
                if (holder1 != null)
                {
                    lstElementHolders.AddRange(holder1);
                }

                #endregion//3d SolidCylinder for handle

                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
            }
            catch (Exception)
            {
            }
            return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Mud Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            // Add insulation for the extra diameter
            mainPort.Diameter += 2 * insulationThickness;
            // As with the other valves, the enlarged mainPort.Diameter is not restored; only
            // insulationThickness is reset at the end.
            this.insulationThickness = insulationThickness;

            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation added to diameter.. so revert back
            return lstElementHolders;
        }
    }
    #endregion //MudValveDraw

    #region PinchValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Pinch valve.
    /// </summary>
    public class PinchValveDraw : ValveDraw
    {
        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public PinchValveDraw(FluidPort mainPort, FluidPort runPort, double compLength)
            : base(mainPort, runPort, compLength) { }

        /// <summary>
        /// This takes the main and run lengths separately instead of one component length.
        /// </summary>
        public PinchValveDraw(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength)
            : base(mainPort, runPort, mainLength, runLength) { }
        
        /// <summary>
        /// Method to create the 3D geometry of Pinch Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            try
            {
                mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
                runOffset = BMEndPrepHelper.GetEndPrepLength(runPort);

                #region Main Port
                // leftMainLength is half of the main length left after the end prep, and pptOrigin
                // marks its middle. mainLength 100 with mainOffset 10 gives 45 and x 55.
                double leftMainLength = (mainLength - mainOffset) / 2.00;
                DPoint3d pptOrigin = DPoint3d.FromXYZ(leftMainLength + mainOffset, 0, 0);
                // Cylinder for Main Port
                Equipment.Cylindrical mainPipe = new Equipment.Cylindrical(//Diameter of pipe
                                                            mainPort.Diameter,
                                                            insulationThickness * 2.0,
                                                            -leftMainLength,
                                                            DPoint3d.FromXYZ(0.0, 0.0, 0.0),
                                                            DPoint3d.FromXYZ(mainOffset, 0, 0),
                                                            mainPort.Direction);
                List<ElementHolder> mainList = mainPipe.Create3DElements();
                if (mainList != null)
                {
                    lstElementHolders.AddRange(mainList);
                }


                #endregion//Main Port

                #region Run Port
                double rightRunLength =  (runLength - runOffset) / 2.00;
                // This origin comes from runPort.Location.X rather than from mainLength +
                // runLength, and Y and Z are forced to 0. runLength 100, runOffset 10 and
                // Location.X 200 give rightRunLength 45 and x 145.
                DPoint3d mrpOrigin = DPoint3d.FromXYZ(runPort.Location.X - runOffset - rightRunLength, 0, 0);
                //Cylinder for Run port
                Equipment.Cylindrical runPipe = new Equipment.Cylindrical( insulationThickness * 2.0,
                                                    runPort.Diameter,
                                                    rightRunLength,
                                                    DPoint3d.FromXYZ(0.0, 0.0, 0.0),
                                                    mrpOrigin,
                                                    runPort.Direction);
                List<ElementHolder> runList = runPipe.Create3DElements();
                if (runList != null)
                {
                    lstElementHolders.AddRange(runList);
                }
                #endregion//Run Port

                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }

                #region Gathered element for Valve Body
                {
                    // The body is added after the Primary loop, so its type comes from the
                    // AddRectangularSolid argument. CreateInsulation's loop still relabels it
                    // together with the pipes.
                    BMGatheredElement gatheredRectangle = bmApp.CreateGatheredElement();

                    {
                        BMechEndData heightEndData = new BMechEndData();
                        heightEndData.Width = mainPort.Diameter;
                        heightEndData.Depth = mainPort.Diameter;
                        heightEndData.Shape = BMdEndShape.Rectangular;

                        gatheredRectangle.Cursor.Initialize();
                        gatheredRectangle.Cursor.Location = pptOrigin;
                        // The block is as long as the two half lengths together, 45 + 45 = 90 with
                        // the numbers above. It takes its other two sizes from mainPort.Diameter,
                        // so insulation enlarges it too.
                        gatheredRectangle.AddRectangularSolid(mainPort.Diameter,
                                                leftMainLength + rightRunLength,
                                                mainPort.Diameter,
                                                BMdGraphicsType.Primary,
                                                BMdComponentType.PlaceHolder);

                        lstElementHolders.Add(gatheredRectangle.Create());
                    }

                }
                #endregion //Gathered element for Valve Body
            }
            catch (Exception)
            {
            }
            return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Pinch Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            this.insulationThickness = insulationThickness;

            // Add insulation for the extra diameter
            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation has been added to diameters.. so revert back
            return lstElementHolders;
        }
    }
    #endregion //PinchValveDraw

    #region ThreeWayValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Three way valve.
    /// </summary>
    public class ThreeWayValveDraw : ValveDraw
    {
        protected FluidPort branchPort;
        protected double branchLength;
        protected double branchOffset;

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public ThreeWayValveDraw(FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double mainLength, double runLength, double branchLength)
            : base(mainPort, runPort, mainLength, runLength)
        {
            // The port is copied, so growing branchPort.Diameter in CreateInsulation changes this
            // copy and not the object the caller passed.
            this.branchPort = new FluidPort(branchPort);
            this.branchOffset = BMEndPrepHelper.GetEndPrepLength(this.branchPort);
            // branchLength excludes the branch end prep: 80 with an offset of 5 gives 75.
            this.branchLength = branchLength - this.branchOffset;
            // The lengths are trimmed once here, so Create3DElements must not subtract the offsets
            // again. If mainOffset or runOffset is still 0.0 when the base constructor returns,
            // the lengths stay as passed.
            this.mainLength = this.mainLength - this.mainOffset;
            this.runLength = this.runLength - this.runOffset;
        }

        /// <summary>
        /// Method to create the 3D geometry of Three Way Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // All cylinders start at one centre point and run along their own port's direction.
            // mainLength was trimmed in the constructor, so mainLength + mainOffset gives back the
            // length as passed: 150 with offset 10 is trimmed to 140, and the centre sits at x
            // 150.
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            try
            {
                //Derive the origin from main length and main offset
                DPoint3d coPorigin = DPoint3d.FromXYZ(mainLength + mainOffset, 0, 0);

                #region 3d SolidCylinder for pipe component
                // build generalized cylinder in port direction
                // for main port
                Equipment.Cylindrical mainCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 mainPort.Diameter,
                                                                 mainLength,
                                                                 0,
                                                                 coPorigin,
                                                                 mainPort.Direction);
                List<ElementHolder> holder = mainCylinder.Create3DElements();
                if (holder != null)
                {
                    lstElementHolders.AddRange(holder);
                }
                // build generalized cylinder in port direction
                // for run port
                Equipment.Cylindrical runCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 runPort.Diameter,
                                                                 runLength,
                                                                 0,
                                                                 coPorigin,
                                                                 runPort.Direction);
                List<ElementHolder> runCylinderHolder = runCylinder.Create3DElements();
                if (runCylinderHolder != null)
                {
                    lstElementHolders.AddRange(runCylinderHolder);
                }
                // Branch
                // Cylinder in direction provided by branch port                                    
                Equipment.Cylindrical branchCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 branchPort.Diameter,
                                                                 branchLength,
                                                                 0,
                                                                 coPorigin,
                                                                 branchPort.Direction);
                List<ElementHolder> bplHolder = branchCylinder.Create3DElements();
                if (bplHolder != null)
                {
                    lstElementHolders.AddRange(bplHolder);
                }
                #endregion //3d SolidCylinder for pipe component
 
                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
            }
            catch (Exception)
            {
            }
            return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Three Way Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            branchPort.Diameter += 2 * insulationThickness;
            // Every diameter grows and is not restored afterwards; for the branch port only the
            // copy made in the constructor changes.
            this.insulationThickness = insulationThickness;

            // Add insulation for the extra diameter
            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation has been added to diameters.. so revert back
            return lstElementHolders;
        }
    }
    #endregion //ThreeWayValveDraw

    #region FourWayValveDraw

    /// <summary>
    /// The class to define drawing/geometry logic for a Four way valve.
    /// </summary>
    public class FourWayValveDraw : ThreeWayValveDraw
    {
        protected FluidPort branchRunPort;
        protected double branchRunLength;
        protected double branchRunOffset;

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public FourWayValveDraw(FluidPort mainPort, FluidPort runPort, FluidPort branchPort, FluidPort branchRunPort,
                                 double mainLength, double runLength, double branchLength, double branchRunLength)
            : base(mainPort, runPort, branchPort, mainLength, runLength, branchLength)
        {
            // This runs after the base constructor has already trimmed mainLength, runLength and
            // branchLength, so only the fourth port is trimmed here. It is copied the same way as
            // branchPort.
            this.branchRunPort = new FluidPort(branchRunPort);
            this.branchRunOffset = BMEndPrepHelper.GetEndPrepLength(this.branchRunPort);
            this.branchRunLength = branchRunLength - this.branchRunOffset;
        }
        /// <summary>
        /// Method to create the 3D geometry of Four Way Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // This repeats the three cylinders of ThreeWayValveDraw instead of calling the base
            // method. A change to those cylinders has to be made in both classes.
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();
            try
            {
                //Derive the origin from main length and main offset
                DPoint3d coPorigin = DPoint3d.FromXYZ(mainLength + mainOffset, 0, 0);
                #region 3d SolidCylinder for pipe component
                // build generalized cylinder in port direction
                // for main port
                Equipment.Cylindrical mainCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 mainPort.Diameter,
                                                                 mainLength,
                                                                 0,
                                                                 coPorigin,
                                                                 mainPort.Direction);
                List<ElementHolder> holder = mainCylinder.Create3DElements();
                if (holder != null)
                {
                    lstElementHolders.AddRange(holder);
                }
                // build generalized cylinder in port direction
                // for run port
                Equipment.Cylindrical runCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 runPort.Diameter,
                                                                 runLength,
                                                                 0,
                                                                 coPorigin,
                                                                 runPort.Direction);
                List<ElementHolder> runCylinderHolder = runCylinder.Create3DElements();
                if (runCylinderHolder != null)
                {
                    lstElementHolders.AddRange(runCylinderHolder);
                }
                // Branch
                // Cylinder in direction provided by branch port                                    
                Equipment.Cylindrical branchCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 branchPort.Diameter,
                                                                 branchLength,
                                                                 0,
                                                                 coPorigin,
                                                                 branchPort.Direction);
                List<ElementHolder> bplHolder = branchCylinder.Create3DElements();
                if (bplHolder != null)
                {
                    lstElementHolders.AddRange(bplHolder);
                }
                //branchRun
                Equipment.Cylindrical branchRunCylinder = new Equipment.Cylindrical(//Diameter of pipe
                                                                 insulationThickness * 2.0,
                                                                 branchRunPort.Diameter,
                                                                 branchRunLength,
                                                                 0,
                                                                 coPorigin,
                                                                 branchRunPort.Direction);
                // The fourth cylinder shares the centre point and uses the length already trimmed
                // in the constructor.
                List<ElementHolder> branchRunHolder = branchRunCylinder.Create3DElements();
                if (branchRunHolder != null)
                {
                    lstElementHolders.AddRange(branchRunHolder);
                }
                #endregion //3d SolidCylinder for pipe component

                
                // Setting Graphics type of all the ElementHolders as Primary
                foreach (var element in lstElementHolders)
                {
                    element.SetGraphicsType(BMdGraphicsType.Primary, false);
                }
            }
            catch (Exception)
            {
            }
            return lstElementHolders;
        }

        /// <summary>
        /// Method to create the 3D geometry of insulation for Four Way Valve.
        /// </summary>
        /// <returns>A list of ElementHolders</returns>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> lstElementHolders = new List<ElementHolder>();

            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;
            branchPort.Diameter += 2 * insulationThickness;
            // All four diameters grow and stay grown. For the two branch ports the growth lands
            // only on the copies made in the constructors.
            branchRunPort.Diameter += 2 * insulationThickness;
            this.insulationThickness = insulationThickness;

            // Add insulation for the extra diameter
            lstElementHolders.AddRange(this.Create3DElements());
            // Setting Graphics type of all the ElementHolders as Insulation
            foreach (var element in lstElementHolders)
            {
                element.SetGraphicsType(BMdGraphicsType.Insulation, false);
            }
            this.insulationThickness = 0.0;     //Insulation has been added to diameters.. so revert back

            return lstElementHolders;
        }
    }
    #endregion //FourWayValveDraw
}
