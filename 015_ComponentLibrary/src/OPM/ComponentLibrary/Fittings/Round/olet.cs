/*
 * Lays out a straight two-port olet along the X axis and exposes its centerline. Setup finds ports
 * 1 and 2 by ID and takes their diameters. It sets the body length to LENGTH minus both ports'
 * engagement lengths. It then puts port 1 at the origin and port 2 that far along +X, and
 * registers both as port placement points. CreateCenterline draws a line between the two port
 * locations into elements, so it needs Setup to have run and elements to exist.
 * GetCenterlineTraversal reports the same port-to-port segment in world coordinates, plus tap-port
 * segments.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
  /// <summary>
  ///Inline Olet 
  /// </summary>
  public class Inlineolet : Olet
  {

    public Inlineolet()
      : base()
    {
    }
    public override void Setup()
    {
      base.Setup();
      //Get Ports 
      FluidPort port1 = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
      FluidPort port2 = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;

      double engLength1 = BMEndPrepHelper.GetEngagementLength(port1);
      double engLength2 = BMEndPrepHelper.GetEngagementLength(port2);
      
      // If either port is missing, nothing below runs: the diameters, compLength and port
      // positions are left as they were and no placement points are added.
      if (port1 == null || port2 == null)
        return;

      mainDiameter = port1.Diameter;
      runDiameter = port2.Diameter;

      // Example: LENGTH 100 with engagement lengths 10 and 15 gives compLength 75, which becomes
      // the X distance between the two port locations.
      compLength = _bmECObject.GetDoubleValue("LENGTH") - engLength1 - engLength2;

      //Get insertion point
      DPoint3d pt = DPoint3d.FromXYZ(0, 0, 0);
      BMCursor c = new BMCursor();
      c.Location = pt;

      // Port 1 sits at the origin and faces -X, away from the body; both ports use +Z as
      // orientation.
      port1.Location = DPoint3d.FromXYZ(0, 0, 0);
      port1.Direction = DVector3d.FromXYZ(-1, 0, 0);
      port1.Orientation = DVector3d.FromXYZ(0, 0, 1);

      // pt is the origin, so port 2 ends up at (compLength, 0, 0) facing +X.
      port2.Location = DPoint3d.FromXYZ(pt.X + compLength, pt.Y, pt.Z);
      port2.Direction = DVector3d.FromXYZ(1, 0, 0);
      port2.Orientation = DVector3d.FromXYZ(0, 0, 1);

      PlacementPoint startPt = new PlacementPoint(port1);

      //setting the snapping to origin of the ports
      startPt.IsPort = true;

      // Port 1 is added before port 2, so the placement point list follows port ID order.
      _placementPoints.Add(startPt);

      startPt = new PlacementPoint(port2);
      startPt.IsPort = true;
      _placementPoints.Add(startPt);
    }

    /// <summary>
    /// Creates a centerline from port 1 to port 2. 
    /// </summary>
    public virtual void CreateCenterline()
    {
      // Both ports must be found, because their Location values are read below without a null
      // check.
      FluidPort port1 = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
      FluidPort port2 = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;
      List<ElementHolder> centerline = new List<ElementHolder>();
      double engLength2 = BMEndPrepHelper.GetEngagementLength(port1);

      DPoint3d pt2 = port2.Location;
      DPoint3d center = DPoint3d.FromXYZ(pt2.X, port2.Location.Y, port2.Location.Z);
      DPoint3d pt1 = port1.Location;
      // This replaces the value computed two lines up, so the line runs from port 1's location to
      // port 2's.
      center = DPoint3d.FromXYZ(pt1.X, port1.Location.Y, port1.Location.Z);

      centerline.Add(_app.CreateLineElement(center, pt2));

      foreach (ElementHolder line in centerline)
      {
        // A line the application failed to create is skipped when setting the centerline graphics
        // type.
        if (line != null)
          line.SetGraphicsType(BMdGraphicsType.Centerline, false);
      }
      // The centerline is appended to elements, so the caller must have created that list first.
      elements.AddRange(centerline);
    }

    /// <summary>
    /// Gets the centerline traversal. An Olet will have a single centerline segment between port 1 and port 2, plus
    /// segments for any tap port connections
    /// </summary>
    /// <param name="scaleToUORs">if true, scale to UORs (normally true)</param>
    /// <returns></returns>
    public override CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
    {
      // Stays null, and is returned as null, when either port is missing.
      CenterlineTraversal traversal = null;

      FluidPort port1 = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
      FluidPort port2 = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;

      if (port1 != null && port2 != null)
      {
        traversal = new CenterlineTraversal();

        // Port locations are converted to world coordinates, scaled to UORs when scaleToUORs is
        // true.
        DPoint3d port1Location = this.TransformPointWorld(port1.Location, scaleToUORs);
        DPoint3d port2Location = this.TransformPointWorld(port2.Location, scaleToUORs);

        traversal.AddSegment(new CenterlineTraversalSegment(port1Location, port2Location));

        // Tap-port segments are added after the main port 1 to port 2 segment.
        this.AddSegmentsForTapPortConnectionsToCenterlineTraversal(traversal, scaleToUORs);
      }

      return traversal;
    }
  }
}
