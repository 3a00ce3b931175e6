/*
 * Places the four fluid ports of an abstract piping component in its local frame and exposes their
 * centerline. The constructor adds four empty ports, and Setup fetches them by IDs 1 to 4. A
 * portInitializationSetup overload then stores lengths and either angles or direction vectors
 * before calling portsinitialization, so Setup must run first. All ports except the main one are
 * offset from a hub at mainLength minus the main port's engagement length on X.
 * GetCenterlineTraversal joins each port's world location to that same hub.
 */
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common
  {
  public abstract class FourPortPipingComponent:PipingComponent
    {
    /// <summary>
    /// _mainLength is the origin-to-hub distance before engagement; _runLength and _branchLength
    /// are measured from the hub.
    /// </summary>
    protected double _mainLength;
    protected double _runLength;
    protected double _branchLength;
    protected double _portOffset;
    /// <summary>
    /// The angles are in degrees in the XZ plane; the overloads fix the run angle at 0 and set the
    /// branch run angle to minus the branch angle.
    /// </summary>
    protected Angle _runAngle=new Angle();
    protected Angle _branchAngle=new Angle();
    protected Angle _branchRunAngle=new Angle();
    /// <summary>
    /// True only after the vector overload, and it switches branch placement from angles to the
    /// stored vectors.
    /// </summary>
    protected bool coplanar;
    protected DVector3d branchDirection=DVector3d.FromXYZ(0,0,0);
    protected DVector3d branchRunDirection=DVector3d.FromXYZ(0,0,0);
    protected FluidPort mainPort;
    protected FluidPort runPort;
    protected FluidPort branchPort;
    protected FluidPort branchRunPort;

    /// <summary>
    /// The four ports added here are what Setup later finds by IDs 1 to 4.
    /// </summary>
    public FourPortPipingComponent()
      : base()
      {
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      this._ports.Add(new FluidPort());
      }

    public override void Setup()
      {
      base.Setup();
      // The "as" cast gives null for a port that is not a FluidPort; null fields are skipped
      // during placement.
      mainPort=BMEndPrepHelper.GetPortByID(this._ports,1) as FluidPort;
      runPort=BMEndPrepHelper.GetPortByID(this._ports, 2) as FluidPort;
      branchPort=BMEndPrepHelper.GetPortByID(this._ports,3) as FluidPort;
      branchRunPort=BMEndPrepHelper.GetPortByID(this._ports,4) as FluidPort;  
      }

    /// <summary>
    /// With branch 90 and branch run -90, the branch ports end up on +Z and -Z above and below the
    /// hub.
    /// </summary>
    protected void portInitializationSetup(double mainLength,double runLength,double branchLength)
      {
      this._mainLength=mainLength;
      this._runLength=runLength;
      this._branchLength=branchLength;
      this._runAngle.Degrees=0;
      this._branchAngle.Degrees=90;
      this._branchRunAngle.Degrees=-90;
      this.coplanar=false;
      portsinitialization();
      }

    /// <summary>
    /// Example: branchAngle 30 gives branch direction (0.866,0,0.5) and branch run direction
    /// (0.866,0,-0.5).
    /// </summary>
    protected void portInitializationSetup(double mainLength, double runLength, double branchLength, double branchAngle)
      {
      this._mainLength = mainLength;
      this._runLength = runLength;
      this._branchLength = branchLength;
      this._runAngle.Degrees=0;
      this._branchAngle.Degrees=branchAngle;
      this._branchRunAngle.Degrees=-branchAngle;
      this.coplanar=false;
      portsinitialization();
      }

    /// <summary>
    /// The branch angles keep stale values here, but coplanar true keeps them from being read.
    /// </summary>
    protected void portInitializationSetup(double mainLength, double runLength, double branchLength, DVector3d branchDirection, DVector3d branchRunDirection)
      {
      this._mainLength = mainLength;
      this._runLength = runLength;
      this._branchLength = branchLength;
      this._runAngle.Degrees=0;
      this.branchDirection=branchDirection;
      this.branchRunDirection=branchRunDirection;
      this.coplanar=true;
      portsinitialization();
      }

    protected void portsinitialization()
      {
      // With no main port this remains 0, and the hub falls at mainLength.
      double engagementLength=0;
      if(null != mainPort)
        {
        engagementLength=BMEndPrepHelper.GetEngagementLength(mainPort);
        // The main port is fixed at the origin facing -X; every other location is relative to it.
        mainPort.Orientation=DVector3d.FromXYZ(0,0,1);
        mainPort.Direction=DVector3d.FromXYZ(-1,0,0);
        mainPort.Location=DPoint3d.Zero;
        PlacementPoint pp=new PlacementPoint(mainPort);
        pp.IsPort=true;
        // Placement points are appended to the existing list, so repeated calls add duplicates.
        this._placementPoints.Add(pp);
        }
      if(null != runPort)
        {
        Angle portOrientation=new Angle();
        // The orientation is the direction rotated +90 degrees: a run angle 0 gives direction
        // (1,0,0) and orientation (0,0,1).
        portOrientation.Degrees=this._runAngle.Degrees+90;
        runPort.Orientation=DVector3d.FromXYZ((portOrientation.Cos),0,(portOrientation.Sin));
        runPort.Direction=DVector3d.FromXYZ(this._runAngle.Cos,0,this._runAngle.Sin);
        // Example: mainLength 8, engagement 2 and runLength 5 give the point (11,0,0), which
        // PortLocation receives with the port and its direction.
        runPort.Location=BMEndPrepHelper.PortLocation(runPort,runPort.Direction,this._mainLength-engagementLength+this._runLength*_runAngle.Cos,0,this._runLength*_runAngle.Sin);
        PlacementPoint pp=new PlacementPoint(runPort);
        pp.IsPort=true;
        this._placementPoints.Add(pp);
        }
      if(null != branchPort)
        {
        if(!coplanar)
          {
          Angle portOrientation=new Angle();
          portOrientation.Degrees=this._branchAngle.Degrees+90;
          branchPort.Orientation=DVector3d.FromXYZ((portOrientation.Cos),0,(portOrientation.Sin));
          branchPort.Direction=DVector3d.FromXYZ(this._branchAngle.Cos,0,this._branchAngle.Sin);
          // With branch 90, the coordinates are (mainLength-engagement, 0, branchLength) and the
          // orientation is (-1,0,0).
          branchPort.Location=BMEndPrepHelper.PortLocation(branchPort,branchPort.Direction,this._mainLength-engagementLength+this._branchLength*_branchAngle.Cos,0,this._branchLength*_branchAngle.Sin);
          Angle portOrientationRunBranch=new Angle();
          portOrientationRunBranch.Degrees=this._branchRunAngle.Degrees+90;
          branchRunPort.Orientation=DVector3d.FromXYZ((portOrientationRunBranch.Cos),0,(portOrientationRunBranch.Sin));
          branchRunPort.Direction=DVector3d.FromXYZ(this._branchRunAngle.Cos,0,this._branchRunAngle.Sin);
          // The branch run is offset by _branchLength as well, mirrored below the hub.
          branchRunPort.Location=BMEndPrepHelper.PortLocation(branchRunPort,branchRunPort.Direction,this._mainLength-engagementLength+this._branchLength*_branchRunAngle.Cos,0,this._branchLength*_branchRunAngle.Sin);
          }
        else
          {
          // In the vector path, both branch orientations copy the main port direction, so mainPort
          // is read here.
          branchPort.Orientation=mainPort.Direction;
          branchDirection.NormalizeInPlace();
          branchPort.Direction=branchDirection;
          // Normalizing first makes _branchLength the true offset: (0,0,2) becomes (0,0,1),
          // placing the port branchLength above the hub.
          DPoint3d temp=DPoint3d.FromXYZ(this._branchLength*branchDirection.X,this._branchLength*branchDirection.Y,this._branchLength*branchDirection.Z);
          branchPort.Location=BMEndPrepHelper.PortLocation(branchPort,branchPort.Direction,this._mainLength-engagementLength+temp.X,temp.Y,temp.Z);
          branchRunPort.Orientation=mainPort.Direction;
          branchRunDirection.NormalizeInPlace();
          branchRunPort.Direction=branchRunDirection;
          DPoint3d tempBranchRun=DPoint3d.FromXYZ(this._branchLength*branchRunDirection.X,this._branchLength*branchRunDirection.Y,this._branchLength*branchRunDirection.Z);
          branchRunPort.Location=BMEndPrepHelper.PortLocation(branchRunPort,branchRunPort.Direction,this._mainLength-engagementLength+tempBranchRun.X,tempBranchRun.Y,tempBranchRun.Z);
          }
        
        // These are added whenever branchPort exists, giving the list order main, run, branch,
        // branch run, hub.
        PlacementPoint pp=new PlacementPoint(branchPort);
        pp.IsPort=true;
        this._placementPoints.Add(pp);
        pp=new PlacementPoint(branchRunPort);
        pp.IsPort=true;
        this._placementPoints.Add(pp);
          {
          double mainEngagementLength=BMEndPrepHelper.GetEngagementLength(mainPort);
          // This non-port point at the hub gives a placement handle at the branch junction.
          DPoint3d rightEndPt=new DPoint3d(_mainLength - mainEngagementLength, 0, 0);
          pp = new PlacementPoint(rightEndPt);
          pp.IsPort=false;
          this._placementPoints.Add(pp);
          }
        }
      // LengthAdjustment runs last, after all ports have their final locations.
      this.LengthAdjustment();
      }

    public override CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
		  {
			// This stays null, returning no traversal, unless all four ports were found in Setup.
			CenterlineTraversal ct=null;

      if(null!= this.mainPort && null != this.runPort && null != this.branchPort && null != this.branchRunPort)
        {
        ct = new CenterlineTraversal();

        double engagementLength=BMEndPrepHelper.GetEngagementLength(mainPort);
        // This recomputes the same hub that portsinitialization offsets ports from, so the
        // segments meet where the ports were placed.
        double xDistanceFromOrigin=_mainLength-engagementLength;
        double yDistanceFromOrigin=0;
        double zDistanceFromOrigin=0;
        DPoint3d centerInsideMainPoint=new DPoint3d(xDistanceFromOrigin, yDistanceFromOrigin, zDistanceFromOrigin);

        // Local locations are mapped to world space, scaled to UORs when requested, before
        // segments are built.
        DPoint3d endPointInWorld=this.TransformPointWorld(this.mainPort.Location,scaleToUORs);
        DPoint3d runPointInWorld=this.TransformPointWorld(this.runPort.Location,scaleToUORs);
        DPoint3d branchPointInWorld=this.TransformPointWorld(this.branchPort.Location,scaleToUORs);
        DPoint3d endBranchRunPointInWorld=this.TransformPointWorld(this.branchRunPort.Location,scaleToUORs);
        
        DPoint3d centerInsideMainPointInWorld=this.TransformPointWorld(centerInsideMainPoint,scaleToUORs);

        // There are four segments: main port to hub, then hub out to run, branch and branch run.
        ct.AddSegment(new CenterlineTraversalSegment(endPointInWorld, centerInsideMainPointInWorld));
        ct.AddSegment(new CenterlineTraversalSegment(centerInsideMainPointInWorld, runPointInWorld));
        ct.AddSegment(new CenterlineTraversalSegment(centerInsideMainPointInWorld, branchPointInWorld));
        ct.AddSegment(new CenterlineTraversalSegment(centerInsideMainPointInWorld, endBranchRunPointInWorld));

        // Add in any segments required for the Tap type of port connections
        this.AddSegmentsForTapPortConnectionsToCenterlineTraversal(ct,scaleToUORs);
        }
      return ct;
      }
    }
  }
