/*
 * Builds the 3D model of a round pipe elbow from its design lengths, bend radius and angle, adding
 * a rectangular hub at the main end for 90-degree elbows that have hub sizes. Setup reads the
 * object's properties, writes the total LENGTH back and initialises the two ports.
 * Create3DElements calls Setup, then passes the ports and lengths to DrawElbow for the body,
 * centerline and insulation. Each group of elements gets its graphics type before end preparations
 * and symbology are applied. The degree-named subclasses add nothing, so the angle comes from the
 * ANGLE property.
 */
#region Using Statements
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using Bentley.MicroStation.Application;

using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary;
   
#endregion Using Statements 
 
namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
  {
  public class PipeElbow : TwoPortPipingComponent
    {
    /// <summary>
    /// Read from ANGLE; the hub branch compares it with exactly 90.
    /// </summary>
    protected double angle;
    /// <summary>
    /// Values below 0.001 select the DrawElbow constructor without a radius.
    /// </summary>
    protected double radius;

    // Elbow with hub and flat end created when angle = 90
    protected double hubWidth;
    protected double hubDepth;
    /// <summary>
    /// Distance the hub profile is projected, and the depth of the run-end leftover cut.
    /// </summary>
    protected double flatLength;

    public PipeElbow () { }

    public override List<ElementHolder> Create3DElements()
      {
      elements = new List<ElementHolder>();

      BMApplication app = new BMApplication();
      Setup();

      // A zero main length shows the same message as Setup and returns null instead of a list.
      if (_mainLength == 0)
        {
        MessageCenter.ShowErrorMessage (((IECNamedValueContainer) _bmECObject.Instance).ClassDefinition.DisplayLabel + 
                                                        ": " + ((IECValueContainer) _bmECObject.Instance)["DESIGN_LENGTH_CENTER_TO_OUTLET_END"].Property.DisplayLabel
                                                              + /* Resource */ CommonLocalized.VALUE_SET_IS_INVALID,
                                                        null, false );
        return null;
        }

      //Find the class with which to create the elbow
      DrawElbow elbow = null;
      // For example, a MAJOR_RADIUS of 0 takes this branch, and 0.5 takes the one below.
      if (radius < 0.001) 
        {
        elbow = new DrawElbow (mainPort, runPort, _mainLength, _runLength, angle);
        } 
      else 
        {
        elbow = new DrawElbow (mainPort, runPort, _mainLength, _runLength, angle, radius);
        }

      //Make the elbow that joins the ports.
      List<ElementHolder>elbowElements = elbow.Create3DElements();
      // The hub is built only when the angle is exactly 90 and all three hub dimensions are
      // positive; any zero dimension leaves a plain elbow.
      if (angle == 90 && hubDepth > 0.0 && hubWidth > 0.0 && flatLength > 0.0)  
        {
        // Make the hub
        ElementHolder eHolder;
        DPoint3d[] pts = new DPoint3d[4];
        double leftLength = 0;
        if(mainPort.EndPreparation == "THREADED_FEMALE" ||
           mainPort.EndPreparation == "THREADED_MALE")
          {
          leftLength = mainPort.GetEndPrepLength(); // including ENGAGE and TAPER
          }
        else
          {
          leftLength = BMEndPrepHelper.GetEndPrepLength(mainPort); //including ENGAGE for slip on, including ENGAGE and TAPER for threaded, 0 for no_conn
          }

        // Rectangle in the plane X = leftLength, hubWidth across Y and hubDepth across Z: with
        // width 4, depth 2 and leftLength 0.5 the corners are (0.5, ±2, ±1).
        pts[0] = DPoint3d.FromXYZ (leftLength, -hubWidth/2, hubDepth/2);
        pts[1] = DPoint3d.FromXYZ (leftLength, hubWidth/2, hubDepth/2);
        pts[2] = DPoint3d.FromXYZ (leftLength, hubWidth/2, -hubDepth/2);
        pts[3] = DPoint3d.FromXYZ (leftLength, -hubWidth/2, -hubDepth/2);
        eHolder = _app.CreateShapeElement (pts, 0);

        // Gathered element used to difference hub leftover
        BMGatheredElement gE = _app.CreateGatheredElement();
        gE.Cursor.Initialize ();

        DPoint3d[] runLine = new DPoint3d[2];
        runLine[0] = DPoint3d.FromXYZ (leftLength, 0, 0);
        runLine[1] = DPoint3d.FromXYZ (_mainLength, 0, hubDepth/2); // geometry adjusted later for branch taper
        // Projects the hub profile flatLength along +X, guided by the run line from leftLength to
        // (_mainLength, 0, hubDepth/2).
        gE.AddProjectedSurfaceWithFaceRemoval (
                    eHolder,         // profile
                    runLine,         // points - directional
                    BMdGraphicsType.Default,
                    default(BMdComponentType),
                    flatLength,     // planar projection distance
                     DPoint3d.FromXYZ (1, 0, 0) // projection vector
                     );

        // Remove leftover in main end
        BMechEndData csDataMainHub = new BMechEndData();
        BMechEndData csDataMainPipe = new BMechEndData();

        csDataMainHub.Width   = hubWidth;
        csDataMainHub.Depth   = hubDepth;
        csDataMainHub.Shape   = BMdEndShape.Rectangular;

        csDataMainPipe.Width  = mainPort.Diameter; 
        csDataMainPipe.Depth  = mainPort.Diameter; 
        csDataMainPipe.Shape  = BMdEndShape.Circular;

        gE.Cursor.Initialize ();
        gE.Cursor.Location = DPoint3d.FromXYZ (leftLength, 0, 0);
        // Cuts the circular section of the main port's diameter out of the rectangular hub section
        // at the main end.
        gE.AddDifference (csDataMainHub,
                          csDataMainPipe,
                          DPoint3d.Zero,
                          default(BMdComponentType),
                          BMdGraphicsType.Default);

        // Remove leftover in run end
        // W/D swap
        csDataMainHub.Width   = hubWidth;
        csDataMainHub.Depth   = flatLength;
        csDataMainHub.Shape   = BMdEndShape.Rectangular;

        csDataMainPipe.Width  =  runPort.Diameter; 
        csDataMainPipe.Depth  =  runPort.Diameter;                   
        csDataMainPipe.Shape  =  BMdEndShape.Circular;

        gE.Cursor.Initialize ();
        // The cursor is turned 90 degrees about East before the second cut, which is placed at the
        // bend raised by half the hub depth.
        gE.Cursor.Rotate (BMdCursorDirection.East, Angle.DegreesToRadians (90));
        gE.Cursor.Location = DPoint3d.FromXYZ (_mainLength, 0, hubDepth/2);
        gE.AddDifference (csDataMainHub,
                          csDataMainPipe,
                          DPoint3d.Zero,
                          default(BMdComponentType),
                          BMdGraphicsType.Default);

        elements.Add(gE.Create());
        }

      // The body is added after the hub and marked Default; centerlines get Ancillary and
      // insulation gets Insulation, so each group keeps its own graphics type.
      if (elbowElements != null)
        {
        foreach (ElementHolder holder in elbowElements)
          {
          holder.SetGraphicsType(BMdGraphicsType.Default, false);
          }
        elements.AddRange(elbowElements);
        }

      elbowElements = elbow.CreateCenterLineElements();
      if (elbowElements != null)
        {
        foreach (ElementHolder holder in elbowElements)
          {
          holder.SetGraphicsType(BMdGraphicsType.Ancillary, false);
          }
          elements.AddRange(elbowElements);
        }

      // Insulation is created only when the thickness is above 0.001.
      if (insulationThickness > 0.001)
        {
          elbowElements = elbow.CreateInsulation(insulationThickness);

          if (elbowElements != null)
            {
            foreach(ElementHolder eh in elbowElements)
              {
              eh.SetGraphicsType(BMdGraphicsType.Insulation, false);
              }
            elements.AddRange(elbowElements);
            }
        }

      // Center point at the bend, _mainLength along X.
      AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0, 0));

      AdjustGeometryForFemaleEndPreps(mainPort);

      CreateEndPreps();
      
      // Applied once to the whole list after every group has been added.
      BaseGeometry.SetSymbologyForElementTypes( elements, 0, -1,  BMSymbolBasisType.Component, _bmECObject);
      return elements ; 
      }

    /// <summary>
    /// A zero main design length shows an error and returns before the angle, hub sizes, ports and
    /// placement point are set, so those keep their earlier values.
    /// </summary>
    public override void Setup()
      {
      base.Setup();

      double mainDesignLen = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
      double runDesignLen = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");

      radius      = _bmECObject.GetDoubleValue("MAJOR_RADIUS");

      if (mainDesignLen == 0) 
        {
        MessageCenter.ShowErrorMessage (((IECNamedValueContainer) _bmECObject.Instance).ClassDefinition.DisplayLabel + 
                                                        ": " + ((IECValueContainer) _bmECObject.Instance)["DESIGN_LENGTH_CENTER_TO_OUTLET_END"].Property.DisplayLabel
                                                              + /* Resource */ CommonLocalized.VALUE_SET_IS_INVALID,
                                                        null, false );
        return;
        }

      angle       = _bmECObject.GetDoubleValue("ANGLE");
      hubWidth    = _bmECObject.GetDoubleValue("HUB_WIDTH");
      hubDepth    = _bmECObject.GetDoubleValue("HUB_DEPTH");
      flatLength  = _bmECObject.GetDoubleValue("FLAT_LENGTH");

      // A zero run length makes the elbow symmetric: main 6 and run 0 become 6 and 6, and LENGTH
      // is written as 12 unless the instance is read-only.
      if (runDesignLen == 0) 
        {
        runDesignLen = mainDesignLen;
        }

      if (!_bmECObject.Instance.IsReadOnly)
        {
        _bmECObject.SetDoubleValue("LENGTH", mainDesignLen + runDesignLen);
        }

      // Ports are set up from both lengths and the angle before the placement point below reads
      // mainPort.
      portInitializationSetup(mainDesignLen, runDesignLen, angle);

      // Non-port placement point on X at the main design length minus the main port's engagement
      // length.
      PlacementPoint structure = new PlacementPoint(DPoint3d.FromXYZ(mainDesignLen - BMEndPrepHelper.GetEngagementLength(mainPort), 0, 0));
      structure.IsPort = false;
      _placementPoints.Add(structure);
      }
    }

  /// <summary>
  /// Adds no behaviour, like the three classes below; the bend still comes from the ANGLE property
  /// read in Setup, not from the class name.
  /// </summary>
  public class PipeElbow90Degree : PipeElbow
    {
    public PipeElbow90Degree() : base() { }
    }

  public class PipeElbow45Degree : PipeElbow
    {
    public PipeElbow45Degree() : base() { }
    }

  public class PipeElbow60Degree : PipeElbow
    {
    public PipeElbow60Degree() : base() { }
    }

  public class PipeElbow30Degree : PipeElbow
    {
    public PipeElbow30Degree() : base() { }
    }
  }//Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
