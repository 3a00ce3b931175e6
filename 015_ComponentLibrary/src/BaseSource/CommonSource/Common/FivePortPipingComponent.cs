/*
 * Places the five fluid ports of an abstract piping component in its local frame and records them
 * as placement points. The constructor adds five empty ports, and Setup fetches them by IDs 1 to 5
 * into named fields. A portInitializationSetup overload then stores lengths and either angles or
 * direction vectors, and calls portsinitialization. Setup has to run first, or every port field is
 * still null and is skipped. The main port sits at the origin pointing along -X, and every other
 * port is offset from a hub at mainLength minus the main port's engagement length on X. Any
 * exception thrown during placement is caught and discarded, leaving whatever was already set.
 */
using System;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common
  {
  public abstract class FivePortPipingComponent:PipingComponent
    {
    /// <summary>
    /// _mainLength runs from the origin to the hub before engagement is subtracted; run and branch
    /// lengths are measured outward from the hub.
    /// </summary>
    protected double _mainLength;
    protected double _runLength;
    protected double _branchLength;
    protected double _portOffset;
    /// <summary>
    /// The angles are in degrees in the XZ plane; every overload sets the run angle to 0, and the
    /// branch run angle is always the negated branch angle.
    /// </summary>
    protected Angle _runAngle=new Angle();
    protected Angle _branchAngle=new Angle();
    protected Angle _branchRunAngle=new Angle();
    /// <summary>
    /// Set true only by the vector overload, and it selects vector-based placement of the branch
    /// and branch run ports.
    /// </summary>
    protected bool coplanar;
    /// <summary>
    /// These vectors start at zero and are normalized in place at placement, so any nonzero length
    /// the caller passes works.
    /// </summary>
    protected DVector3d branchDirection=DVector3d.FromXYZ(0,0,0);
    protected DVector3d branchRunDirection=DVector3d.FromXYZ(0,0,0);
    protected DVector3d outletDirection=DVector3d.FromXYZ(0,0,0);
    protected FluidPort mainPort;
    protected FluidPort runPort;
    protected FluidPort branchPort;
    protected FluidPort branchRunPort;
    protected FluidPort sideOutletPort;

    /// <summary>
    /// Exactly five ports are added so that the IDs 1 to 5 looked up in Setup can each be found.
    /// </summary>
    public FivePortPipingComponent()
      : base()
      {
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      }

    public override void Setup()
      {
      base.Setup();
      // The "as" cast yields null when the returned port is not a FluidPort, and
      // portsinitialization tests these fields before using them.
      mainPort=BMEndPrepHelper.GetPortByID(this._ports,1) as FluidPort;
      runPort=BMEndPrepHelper.GetPortByID(this._ports,2) as FluidPort;
      branchPort=BMEndPrepHelper.GetPortByID(this._ports,3) as FluidPort;
      branchRunPort=BMEndPrepHelper.GetPortByID(this._ports,4) as FluidPort;    
      sideOutletPort=BMEndPrepHelper.GetPortByID(this._ports, 5) as FluidPort;
      }

    /// <summary>
    /// Branch 90 and branch run -90 make the two branch ports point along +Z and -Z respectively.
    /// </summary>
    protected void portInitializationSetup(double mainLength,double runLength,double branchLength, DVector3d outletDirection)
      {
      this._mainLength=mainLength;
      this._runLength=runLength;
      this._branchLength=branchLength;
      this._runAngle.Degrees=0;
      this._branchAngle.Degrees=90;
      this._branchRunAngle.Degrees=-90;
      this.outletDirection=outletDirection;
      this.coplanar=false;
      portsinitialization();
      }
    /// <summary>
    /// Example: a branchAngle of 45 gives directions (0.707,0,0.707) for the branch and
    /// (0.707,0,-0.707) for the branch run.
    /// </summary>
    protected void portInitializationSetup(double mainLength, double runLength, double branchLength, double branchAngle,DVector3d outletDirection)
      {
      this._mainLength = mainLength;
      this._runLength = runLength;
      this._branchLength = branchLength;
      this._runAngle.Degrees=0;
      this._branchAngle.Degrees=branchAngle;
      this._branchRunAngle.Degrees=-branchAngle;
      this.outletDirection=outletDirection;
      this.coplanar=false;
      portsinitialization();
      }

    /// <summary>
    /// The angle fields keep their old values here, but with coplanar true they are not read.
    /// </summary>
    protected void portInitializationSetup(double mainLength, double runLength, double branchLength, DVector3d branchDirection, DVector3d branchRunDirection, DVector3d outletDirection)
      {
      this._mainLength = mainLength;
      this._runLength = runLength;
      this._branchLength = branchLength;
      this._runAngle.Degrees=0;
      this.branchDirection=branchDirection;
      this.branchRunDirection=branchRunDirection;
      this.coplanar=true;
      this.outletDirection=outletDirection;
      portsinitialization();
      }

    protected void portsinitialization()
      {
      try 
        {
        // This stays 0 when there is no main port, putting the hub at exactly mainLength.
        double engagementLength=0;
        if(null != mainPort)
          {
          engagementLength = BMEndPrepHelper.GetEngagementLength(mainPort);
          mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
          mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
          mainPort.Location = DPoint3d.Zero;
          PlacementPoint pp = new PlacementPoint(mainPort);
          pp.IsPort = true;
          // Placement points are appended without clearing the list, so each call adds another
          // set.
          this._placementPoints.Add(pp);
          }
        if(null != runPort)
          {
          Angle portOrientation = new Angle();
          // The orientation is the direction turned +90 degrees in XZ; a run angle of 0 gives
          // direction (1,0,0) and orientation (0,0,1).
          portOrientation.Degrees = this._runAngle.Degrees + 90;
          runPort.Orientation = DVector3d.FromXYZ((portOrientation.Cos), 0, (portOrientation.Sin));
          runPort.Direction = DVector3d.FromXYZ(this._runAngle.Cos, 0, this._runAngle.Sin);
          // Example: mainLength 6, engagement 1 and runLength 4 pass the point (9,0,0) to
          // PortLocation.
          runPort.Location = BMEndPrepHelper.PortLocation(runPort, runPort.Direction, this._mainLength - engagementLength + this._runLength * _runAngle.Cos, 0, this._runLength * _runAngle.Sin);
          PlacementPoint pp = new PlacementPoint(runPort);
          pp.IsPort = true;
          this._placementPoints.Add(pp);
          }
        if(null != branchPort)
          {
          if(!coplanar)
            {
            Angle portOrientation = new Angle();
            portOrientation.Degrees = this._branchAngle.Degrees + 90;
            branchPort.Orientation = DVector3d.FromXYZ((portOrientation.Cos), 0, (portOrientation.Sin));
            branchPort.Direction = DVector3d.FromXYZ(this._branchAngle.Cos, 0, this._branchAngle.Sin);
            // At 90 degrees the branch gets direction (0,0,1), orientation (-1,0,0) and point
            // (mainLength-engagement, 0, branchLength), up to rounding.
            branchPort.Location = BMEndPrepHelper.PortLocation(branchPort, branchPort.Direction, this._mainLength - engagementLength + this._branchLength * _branchAngle.Cos, 0, this._branchLength * _branchAngle.Sin);
            Angle portOrientationRunBranch = new Angle();
            portOrientationRunBranch.Degrees = this._branchRunAngle.Degrees + 90;
            branchRunPort.Orientation = DVector3d.FromXYZ((portOrientationRunBranch.Cos), 0, (portOrientationRunBranch.Sin));
            branchRunPort.Direction = DVector3d.FromXYZ(this._branchRunAngle.Cos, 0, this._branchRunAngle.Sin);
            // The branch run reuses _branchLength, so at -90 degrees it lands at (hub, 0,
            // -branchLength).
            branchRunPort.Location = BMEndPrepHelper.PortLocation(branchRunPort, branchRunPort.Direction, this._mainLength - engagementLength + this._branchLength * _branchRunAngle.Cos, 0, this._branchLength * _branchRunAngle.Sin);
            }
          else
            {
            // Orientation is copied from the main port direction (-1,0,0), so this path reads
            // mainPort.
            branchPort.Orientation = mainPort.Direction;
            branchDirection.NormalizeInPlace();
            branchPort.Direction = branchDirection;
            // Example: branchDirection (0,3,4) normalizes to (0,0.6,0.8); with branchLength 5 the
            // offset from the hub is (0,3,4).
            DPoint3d temp = DPoint3d.FromXYZ(this._branchLength * branchDirection.X, this._branchLength * branchDirection.Y, this._branchLength * branchDirection.Z);
            branchPort.Location = BMEndPrepHelper.PortLocation(branchPort, branchPort.Direction, this._mainLength - engagementLength + temp.X, temp.Y, temp.Z);
            branchRunPort.Orientation = mainPort.Direction;
            branchRunDirection.NormalizeInPlace();
            branchRunPort.Direction = branchRunDirection;
            DPoint3d tempBranchRun = DPoint3d.FromXYZ(this._branchLength * branchRunDirection.X, this._branchLength * branchRunDirection.Y, this._branchLength * branchRunDirection.Z);
            branchRunPort.Location = BMEndPrepHelper.PortLocation(branchRunPort, branchRunPort.Direction, this._mainLength - engagementLength + tempBranchRun.X, tempBranchRun.Y, tempBranchRun.Z);
            }
          }
        if(null != sideOutletPort)
          {
          // The side outlet is also offset by _branchLength, along the normalized outletDirection.
          sideOutletPort.Orientation = mainPort.Direction;
          outletDirection.NormalizeInPlace();
          sideOutletPort.Direction = outletDirection;
          DPoint3d tempBranchRun = DPoint3d.FromXYZ(this._branchLength * outletDirection.X, this._branchLength * outletDirection.Y, this._branchLength * outletDirection.Z);
          sideOutletPort.Location = BMEndPrepHelper.PortLocation(sideOutletPort, sideOutletPort.Direction, this._mainLength - engagementLength + tempBranchRun.X, tempBranchRun.Y, tempBranchRun.Z);
          // The branch and branch run placement points are added only here, so the list order is
          // main, run, branch, branch run, outlet, hub.
          PlacementPoint pp = new PlacementPoint(branchPort);
          pp.IsPort = true;
          this._placementPoints.Add(pp);
          pp = new PlacementPoint(branchRunPort);
          pp.IsPort = true;
          this._placementPoints.Add(pp);
          pp = new PlacementPoint(sideOutletPort);
          pp.IsPort = true;
          this._placementPoints.Add(pp);
            {
            double mainEngagementLength = BMEndPrepHelper.GetEngagementLength(mainPort);
            // This non-port point marks the hub where all port offsets start.
            DPoint3d rightEndPt=new DPoint3d(_mainLength - mainEngagementLength, 0, 0);
            pp = new PlacementPoint(rightEndPt);
            pp.IsPort=false;
            this._placementPoints.Add(pp);
            }
          }
        // LengthAdjustment runs only after every port location has been set.
        LengthAdjustment();
      }
    catch(Exception)
      {
      }
    }
    }
  }
