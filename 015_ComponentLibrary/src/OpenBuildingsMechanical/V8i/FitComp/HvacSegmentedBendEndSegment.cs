/*
 * Builds a round HVAC segmented bend end segment. The segment is a mitred bend that turns through
 * a clamped angle while its diameter tapers from the main size to the run size and its axis shifts
 * sideways by an offset. Setup calls setFittingDefaults to read and clamp the instance properties
 * into the fields, then places both ports and their placement points from those fields.
 * Create3DElements calls Setup first, so every rebuild uses freshly clamped values. It then stacks
 * an opening half segment, the full segments and a closing half segment into one gathered element.
 * CreateInsulation repeats that path with widened diameters, and CreateCenterLine traces the same
 * tangent points directly in port coordinates.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
  /// <summary>
  /// Class to create an End Segment for a Segmented Bend.
  /// </summary>

  public class HvacSegmentedBendEndSegment : HvacComponent
  {
    #region Fields

    bool m_initialized;
    /// <summary>
    /// Angles here are in degrees. These fields stay zero until setFittingDefaults fills them
    /// during Setup. CreateInsulation and CreateCenterLine do not call Setup, so they rely on it
    /// having run already.
    /// </summary>
    double m_angle, m_endSegment_Angle, m_main_Diameter;
    int m_numberOfSegments;
    /// <summary>
    /// m_offset is the sideways shift of the run port along Y. m_radius is the bend centerline
    /// radius, derived from the larger diameter times m_rad_To_Dia.
    /// </summary>
    double m_radius, m_rad_To_Dia, m_run_Diameter, m_segment_Angle, m_offset;

    /// <summary>
    /// Setup reads these again from _ports after base.Setup, so they follow whatever the list holds
    /// at index 0 and 1.
    /// </summary>
    protected RoundGasPort mainPort, runPort;

    #endregion Fields

    #region Constructor

    public HvacSegmentedBendEndSegment()
    {
      _discipline = 0;

      mainPort = new RoundGasPort();
      mainPort.ID = 1;
      mainPort.Name = "MAIN_PORT";
      
      runPort = new RoundGasPort();
      runPort.ID = 2;
      runPort.Name = "RUN_PORT";

      // Main port (ID 1) goes in first and run port (ID 2) second; Setup relies on this order when
      // it reads _ports[0] and _ports[1].
      _ports.Add(mainPort);
      _ports.Add(runPort);
    }

    #endregion Constructor

    #region Overridden Methods

    /// <summary>
    ///Setup and place elements 
    /// </summary>
    public override void Setup()
    {
      if (!m_initialized)
      {
        m_initialized = true;
      }
      base.Setup();

      // The as cast yields null if the entry is not a RoundGasPort; the null checks below then
      // skip that port and its placement point.
      mainPort = _ports[0] as RoundGasPort;

      if (_ports.Count > 1)
      {
        runPort = _ports[1] as RoundGasPort;
      }
      // Must run before the ports are placed, because their positions and diameters come from the
      // clamped fields.
      setFittingDefaults();

      // place a cursor at the main port
      DVector3d runDirection = DVector3d.FromXYZ(-1, 0, 0);
      DPoint3d runLocation = DPoint3d.FromXYZ(0, 0, 0);

      // The main port sits at the origin facing -X with +Z as its orientation, so the bend starts
      // along the X axis and rises in Z.
      if ((mainPort) != null)
      {
        mainPort.Location = runLocation;
        mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
        mainPort.Direction = runDirection;
        mainPort.Diameter = m_main_Diameter;
      }

      // place a cursor at the run port
      double runAngleR = m_angle * Math.PI / 180;
      double cosRunR = Math.Cos(runAngleR);
      double sinRunR = Math.Sin(runAngleR);

      // The run port lies on the bend arc of radius m_radius in the XZ plane, shifted by m_offset
      // in Y. For R = 100 and 90 degrees: X = 100·sin90 = 100 and Z = 100 − 100·cos90 = 100,
      // giving (100, offset, 100).
      double runX = m_radius * sinRunR;
      double runY = m_offset;
      double runZ = m_radius - m_radius * cosRunR;


      BMCursor runCursor = new BMCursor();
      // Rotating a fresh cursor about Y by the negative bend angle turns its X column into the run
      // direction and its Z column into the run orientation. Both are normalised before use.
      runCursor.Rotate(BMdCursorDirection.Y, -runAngleR);

      DMatrix3d runOrientation = runCursor.Orientation;
      runDirection = runOrientation.GetColumn(0);
      DVector3d runOrientAlt = runCursor.Orientation.GetColumn(2);
      runOrientAlt.NormalizeInPlace();
      runDirection.NormalizeInPlace();

      runLocation.X += runX;
      runLocation.Y += runY;
      runLocation.Z += runZ;

      if ((runPort) != null)
      {
        runPort.Location = runLocation;
        runPort.Orientation = runOrientAlt;
        runPort.Direction = runDirection;
        runPort.Diameter = m_run_Diameter;
      }

      // Placement points are rebuilt on every Setup, main first then run, so repeated calls do not
      // accumulate points.
      _placementPoints.Clear();

      if ((mainPort) != null)
      {
        PlacementPoint mainPoint = new PlacementPoint(mainPort);
        mainPoint.IsPort = true;
        _placementPoints.Add(mainPoint);
      }
      if ((runPort) != null)
      {
        PlacementPoint runPoint = new PlacementPoint(runPort);
        runPoint.IsPort = true;
        _placementPoints.Add(runPoint);
      }
    }

    /// <summary>
    /// Create the segmented end segment geometry
    /// </summary>
    public override List<ElementHolder> Create3DElements()
    {
      surfaceArea = 0;
      List<ElementHolder> holder = new List<ElementHolder>();

      // Setup re-reads and clamps the properties here, so the body below always matches the
      // current ports.
      Setup();

      //Set the main data
      BMechEndData dataOut = new BMechEndData();
      dataOut.Width = m_main_Diameter;
      dataOut.Depth = dataOut.Width;
      dataOut.Shape = BMdEndShape.Round;


      // This is the diameter change per segment. Because setFittingDefaults keeps run ≤ main, it
      // is zero or negative, and the minimum of 2 segments keeps the divisor at least 1. Example:
      // main 20, run 10 and 3 segments give −5, so widths go 20 → 17.5 → 12.5 → 10 across the
      // half, full and closing half pieces.
      double endSegmentSize = (m_run_Diameter - m_main_Diameter) / (m_numberOfSegments - 1);

      BMechEndData dataIn = new BMechEndData();
      // The first piece is only half a segment, so it takes half the step.
      dataIn.Width = dataOut.Width + endSegmentSize / 2;
      dataIn.Depth = dataIn.Width;
      dataIn.Shape = BMdEndShape.Round;

      BMGatheredElement app = _app.CreateGatheredElement();
      app.isHVAC = true;
      app.Cursor.Initialize();

      //Set center
      app.Cursor.Location = DPoint3d.Zero;
      double rotAngle = 0;
      double distance = 0;
      //Round Fitting_ManualRadius_Cosine
      double initcenterX = m_radius * Math.Tan((m_endSegment_Angle * Math.PI / 180));
      double centerX = initcenterX;
      double centerY = 0;
      // This is half of the per-segment offset step, because the first piece covers half a
      // segment; the build frame carries the offset along −Z.
      double centerZ = m_offset * 0.5 / (m_numberOfSegments - 1);

      DVector3d vector = DVector3d.FromXYZ(0, 0, -centerZ);
      // Opening half segment: straight at its start (cut angle 0) and mitred by
      // −m_endSegment_Angle where it meets the next piece.
      app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                     initcenterX, distance, 0, -m_endSegment_Angle, true);

      app.Cursor.Location = DPoint3d.Zero;
      app.SaveBodySet(app.Cursor.TranslatePointByDirection(app.Cursor.Location, BMdCursorDirection.Y, dataOut.Width / 2), 0);

      // Full segments shift by a whole offset step.
      vector = DVector3d.FromXYZ(0, 0, -centerZ * 2);

      // Runs n−2 times. With 2 segments it is skipped, and the two half pieces meet at a single
      // mitre.
      for (int k = 1; k < m_numberOfSegments - 1; k++)
      {
        rotAngle = m_segment_Angle * k;

        app.Cursor.Initialize();
        // Each full segment turns a further m_segment_Angle and starts at the accumulated center
        // point. Its dataIn width becomes the next piece's dataOut, so the diameter tapers without
        // jumps.
        app.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(-rotAngle));
        app.Cursor.Location = DPoint3d.FromXYZ(centerX, -centerY, -centerZ);

        dataOut.Width = dataIn.Width;
        dataOut.Depth = dataOut.Width;
        dataIn.Width = dataOut.Width + endSegmentSize;
        dataIn.Depth = dataIn.Width;

        // The full length is two tangent lengths, mitred at both ends.
        app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                       initcenterX * 2.0, distance, -m_endSegment_Angle, -m_endSegment_Angle, true);

        app.SaveBodySet(app.Cursor.Location, 0);

        // Advances the center along the current segment direction by its full length, and down one
        // offset step, ready for the next piece.
        centerX += initcenterX * 2 * Math.Cos(rotAngle * Math.PI / 180);
        centerY += initcenterX * 2 * Math.Sin(rotAngle * Math.PI / 180);
        centerZ += m_offset / (m_numberOfSegments - 1);
      }

      distance = 0;

      rotAngle = m_angle;

      // Create end fitting
      app.Cursor.Initialize();
      // The closing half segment is turned through the whole bend angle. The pieces then total
      // half + (n−2) full + half = (n−1) segment angles = m_angle.
      app.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(-m_angle));
      app.Cursor.Location = DPoint3d.FromXYZ(centerX, -centerY, -centerZ);

      dataOut.Width = dataIn.Width;
      dataOut.Depth = dataOut.Width;
      // Sets the last width straight to the run diameter rather than adding another step.
      dataIn.Width = m_run_Diameter;
      dataIn.Depth = dataIn.Width;

      // Reset to the half step for the closing half segment.
      centerZ = m_offset * 0.5 / (m_numberOfSegments - 1);

      vector = DVector3d.FromXYZ(0, 0, -centerZ);
      // Mitred where it meets the previous piece and straight (0) at the run end.
      app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                     initcenterX, distance, -m_endSegment_Angle, 0, true);
      app.SaveBodySet(app.Cursor.Location, 0);
      app.Cursor.Location = DPoint3d.Zero;

      holder.Add(app.Create());

      // Calculate library object surface area
      CalculateOutsideSurfaceArea(app.SurfaceArea);
      SetTypeAndSymbology(ref holder, BMdGraphicsType.Calculate);
      // Insulation is added before the rotation below, so it turns together with the body.
      if (_insulationThickness != 0)
      {
        List<ElementHolder> insulElement = CreateInsulation();
        if (insulElement != null)
        {
          holder.AddRange(insulElement);
        }
      }


      DPoint3d destination = DPoint3d.Zero;
      DMatrix3d orientation = DMatrix3d.Zero;

      //Align the problem aong all 3 axis.
      DVector3d row0 = DVector3d.FromXYZ(1, 0, 0);
      DVector3d row1 = DVector3d.FromXYZ(0, 0, 1);
      DVector3d row2 = DVector3d.FromXYZ(0, -1, 0);
      // This fixed rotation swaps the build frame's Y and Z axes with one sign flip. That lines
      // the body, built with its bend in XY and its offset along −Z, up with the ports from Setup,
      // which bend in XZ and offset along Y.
      orientation.InitRows(ref row0, ref row1, ref row2);

      _app.TranslateElement(holder, orientation, destination);


      holder.AddRange(CreateHvacEndPreps());

      // Added after the rotation because CreateCenterLine builds its points directly in port
      // coordinates.
      holder.AddRange(CreateCenterLine());

      return holder;
    }

    /// <summary>
    /// Repeats the body construction with every diameter grown by twice _insulationThickness. The
    /// taper step is unchanged, so the wrap keeps a constant thickness. The result stays in the
    /// build frame; Create3DElements adds it before its rotation.
    /// </summary>
    public override List<ElementHolder> CreateInsulation()
    {
      List<ElementHolder> insulationHolder = new List<ElementHolder>();

      BMGatheredElement app = _app.CreateGatheredElement();
      app.Cursor.Initialize();
      app.Cursor.Location = DPoint3d.Zero;

      BMechEndData dataOut = new BMechEndData();
      dataOut.Width = m_main_Diameter + _insulationThickness * 2;
      dataOut.Depth = dataOut.Width;
      dataOut.Shape = BMdEndShape.Round;

      double endSegmentSize = (m_run_Diameter - m_main_Diameter) / (m_numberOfSegments - 1);

      BMechEndData dataIn = new BMechEndData();
      dataIn.Width = m_main_Diameter + endSegmentSize / 2 + _insulationThickness * 2;
      dataIn.Depth = dataIn.Width;
      dataIn.Shape = BMdEndShape.Round;



      //Set center
      double rotAngle = 0;
      double distance = 0;
      //Round Fitting_ManualRadius_Cosine
      double initcenterX = m_radius * Math.Tan((m_endSegment_Angle * Math.PI / 180));
      double centerX = initcenterX;
      double centerY = 0;
      double centerZ = m_offset * 0.5 / (m_numberOfSegments - 1);

      DVector3d vector = DVector3d.FromXYZ(0, 0, -centerZ);
      
      app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                     initcenterX, distance, 0, -m_endSegment_Angle, true);

      app.Cursor.Location = DPoint3d.Zero;
      app.SaveBodySet(app.Cursor.TranslatePointByDirection(app.Cursor.Location, BMdCursorDirection.Y, dataOut.Width / 2), 0);

      vector = DVector3d.FromXYZ(0, 0, -centerZ * 2);

      // Uses the same n−2 full segments and center advance as the body, so the insulation shares
      // its joints.
      for (int k = 1; k < m_numberOfSegments - 1; k++)
      {
        rotAngle = m_segment_Angle * k;

        app.Cursor.Initialize();
        app.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(-rotAngle));
        app.Cursor.Location = DPoint3d.FromXYZ(centerX, -centerY, -centerZ);

        dataOut.Width = dataIn.Width;
        dataOut.Depth = dataOut.Width;
        dataIn.Width = dataOut.Width + endSegmentSize;
        dataIn.Depth = dataIn.Width;

        app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                       initcenterX * 2.0, distance, -m_endSegment_Angle, -m_endSegment_Angle, true);

        app.SaveBodySet(app.Cursor.Location, 0);

        centerX += initcenterX * 2 * Math.Cos(rotAngle * Math.PI / 180);
        centerY += initcenterX * 2 * Math.Sin(rotAngle * Math.PI / 180);
        centerZ += m_offset / (m_numberOfSegments - 1);
      }

      distance = 0;

      rotAngle = m_angle;

      // Create end fitting
      app.Cursor.Initialize();
      app.Cursor.Rotate(BMdCursorDirection.X, Angle.DegreesToRadians(-m_angle));
      app.Cursor.Location = DPoint3d.FromXYZ(centerX, -centerY, -centerZ);

      dataOut.Width = dataIn.Width; 
      dataOut.Depth = dataOut.Width;

      // The closing width is the run diameter plus insulation on both sides.
      dataIn.Width = m_run_Diameter + _insulationThickness * 2;
      dataIn.Depth = dataIn.Width;

      centerZ = m_offset * 0.5 / (m_numberOfSegments - 1);

      vector = DVector3d.FromXYZ(0, 0, -centerZ);
      app.AddSurface(dataOut, dataIn, vector, BMdGraphicsType.Calculate, BMdComponentType.Throat,
                     initcenterX, distance, -m_endSegment_Angle, 0, true);
      app.SaveBodySet(app.Cursor.Location, 0);
      app.Cursor.Location = DPoint3d.Zero;

      insulationHolder.Add(app.Create());
      if (insulationHolder != null)
      {
        SetTypeAndSymbology(ref insulationHolder, BMdGraphicsType.Insulation);
      }

      return insulationHolder;
    }

    /// <summary>
    /// Method to create the center line based on the endsegmnets
    /// </summary>
    public List<ElementHolder> CreateCenterLine()
    {
      // Draws the bend axis as a polyline through the tangent points: a half-length first line,
      // n−2 full lines, then a half-length closing line. X and Z follow the turn, while Y climbs
      // one offset step per full line and half a step on each end line.
      List<ElementHolder> centerLineHolder = new List<ElementHolder>();

      double rotAngle = 0;
      //Round Fitting_ManualRadius_Cosine
      double initcenterX = m_radius * Math.Tan((m_endSegment_Angle * Math.PI / 180));

      // This is the per-segment offset step, used as the Y increment.
      double centerY = m_offset / (m_numberOfSegments - 1);
      DPoint3d startPoint = DPoint3d.FromXYZ(0, 0, 0);
      DPoint3d endPoint = DPoint3d.FromXYZ(initcenterX, centerY * 0.5, 0);
      centerLineHolder.Add(_app.CreateLineElement(startPoint, endPoint));

      for (int k = 1; k < m_numberOfSegments - 1; k++)
      {
        rotAngle = m_segment_Angle * k;
        startPoint = endPoint;
        endPoint.X += initcenterX * 2 * Math.Cos(rotAngle * Math.PI / 180);
        endPoint.Y += centerY;
        endPoint.Z += initcenterX * 2 * Math.Sin(rotAngle * Math.PI / 180);
        centerLineHolder.Add(_app.CreateLineElement(startPoint, endPoint));
      }

      rotAngle = m_angle;
      startPoint = endPoint;
      // For 90 degrees and 2 segments, initcenterX = R·tan45 = R, so the points go (R, offset/2,
      // 0) and then (R, offset, R), matching the run port placed in Setup.
      endPoint.X += initcenterX * Math.Cos(rotAngle * Math.PI / 180);
      // Y is set directly to m_offset so the line ends at the run port's Y.
      endPoint.Y = m_offset;
      endPoint.Z += initcenterX * Math.Sin(rotAngle * Math.PI / 180);
      centerLineHolder.Add(_app.CreateLineElement(startPoint, endPoint));

      if (centerLineHolder != null)
      {
        SetTypeAndSymbology(ref centerLineHolder, BMdGraphicsType.CenterLine);
      }

      return centerLineHolder;
    }

    /// <summary>
    /// Reads the fitting properties and limits them to valid values
    /// </summary>
    public void setFittingDefaults()
    {
      #region Defaults
      // Limits: diameters at least 1, angle 30 to 90 degrees, and 2 to 19 segments.
      double minimumSize = 1;
      double maximumAngle = 90;
      double minimumAngle = 30;
      int minimumNoOfSegments = 2, maximumNoOfSegments = 19;
      #endregion Defaults

      // Each value corrected below is written back to the instance, so the stored properties show
      // what the geometry uses.
      m_angle = _bmECObject.GetDoubleValue("ANGLE");
      m_main_Diameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
      m_run_Diameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
      m_numberOfSegments = _bmECObject.GetIntValue("NUMBER_OF_SEGMENTS");
      m_rad_To_Dia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");

      m_offset = GetPropertyAsDouble("OFFSET", false);

      #region Validation

      //Set possible Defaults
      if (m_main_Diameter < minimumSize)
      {
        m_main_Diameter = minimumSize;
        _bmECObject.SetDoubleValue("MAIN_DIAMETER", m_main_Diameter);
      }

      if (m_run_Diameter < minimumSize)
      {
        m_run_Diameter = minimumSize; 
        _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
      }
      // Run may not exceed main, which keeps the taper step in Create3DElements zero or negative.
      if (m_run_Diameter > m_main_Diameter)
      {
        m_run_Diameter = m_main_Diameter;
        _bmECObject.SetDoubleValue("RUN_DIAMETER", m_run_Diameter);
      }

      // The radius-to-diameter ratio is held between 1 and 9.
      if (m_rad_To_Dia < 1)
      {
        m_rad_To_Dia = 1; 
        _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
      }
      if (m_rad_To_Dia > 9)
      {
        m_rad_To_Dia = 9;
        _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
      }
      
      string cType =  GetPropertyAsString("COMPONENT_TYPE", false);
      cType = cType.ToLower();
      // The radius is the larger diameter times the ratio; for a doublewall type, that diameter
      // first gains twice _insulationThickness. Example: main 12 with ratio 1.5 gives 18, and with
      // doublewall and thickness 1 it gives 14 × 1.5 = 21.
      if (m_main_Diameter >= m_run_Diameter)
      {
        if (cType.Contains("doublewall"))
          m_radius = (m_main_Diameter + 2 * _insulationThickness) * m_rad_To_Dia;
        else
          m_radius = m_main_Diameter * m_rad_To_Dia;
      }
      else
      {
        if (cType.Contains("doublewall"))
          m_radius = (m_run_Diameter + 2 * _insulationThickness) * m_rad_To_Dia;
        else
          m_radius = m_run_Diameter * m_rad_To_Dia;
      }
      _bmECObject.SetDoubleValue("RADIUS", m_radius);


      if (m_angle < minimumAngle)
      {
        m_angle = minimumAngle; 
        _bmECObject.SetDoubleValue("ANGLE", m_angle);
      }
      if (m_angle > maximumAngle)
      {
        m_angle = maximumAngle;
        _bmECObject.SetDoubleValue("ANGLE", m_angle);
      }

      if (m_numberOfSegments > maximumNoOfSegments) 
      {
        m_numberOfSegments = maximumNoOfSegments;
        _bmECObject.SetIntValue("NUMBER_OF_SEGMENTS", m_numberOfSegments);
      }
      // The segment minimum keeps n − 1 at least 1, which every division by (m_numberOfSegments −
      // 1) in this class needs.
      if (m_numberOfSegments < minimumNoOfSegments)
      {
        m_numberOfSegments = minimumNoOfSegments; 
        _bmECObject.SetIntValue("NUMBER_OF_SEGMENTS", m_numberOfSegments);
      }

      // Example: 90 degrees over 5 segments gives 22.5 per full segment and 11.25 for each end
      // mitre. The two half pieces plus 3 full pieces add up to 90.
      m_segment_Angle = m_angle / (m_numberOfSegments - 1);
      _bmECObject.SetDoubleValue("SEGMENT_ANGLE", m_segment_Angle);

      m_endSegment_Angle = m_segment_Angle * 0.5;
      _bmECObject.SetDoubleValue("ENDSEGMENT_ANGLE", m_endSegment_Angle);

      #endregion Validation
    }

    #endregion Overridden Methods
  }
}
