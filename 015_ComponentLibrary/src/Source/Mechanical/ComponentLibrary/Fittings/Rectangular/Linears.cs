/*
 * Models a straight rectangular duct segment as a two-port component whose size comes from the
 * NOMINAL_WIDTH, NOMINAL_HEIGHT and LENGTH properties of its attached object. BMECObject must be
 * assigned before anything else runs, because every geometry method reads those properties from
 * it. Setup binds the port instances from the object's port relationships, places the two ports at
 * opposite ends along X and rebuilds the placement points. Create3DElements calls Setup itself,
 * then builds the extruded body with a flange at each port. CreateDrawingSymbol draws 2D
 * top/bottom and front/rear symbols: an outline in hidden mode, otherwise a centerline with end
 * lines.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Application;
using Bentley.Geometry;

using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
#endregion Using Statements
 
namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Rectangular
  {
  public class Linear : IBMechComponent
    {
    //*********************************
    //           fields
    //*********************************
    IBMECObject     _bmECObject ;

    /// <summary>
    /// Holds the two ports made in the constructor; index 0 is MAIN_PORT and index 1 is RUN_PORT,
    /// and PopulatePorts, Setup and Create3DElements all depend on that order.
    /// </summary>
    List<Port>  _gasPorts = null;
    bool         _initialized = false;
    /// <summary>
    /// Copied into each end data entry built by EndDataCollection; it stays 0 until the Discipline
    /// setter is used.
    /// </summary>
    ushort       _discipline = 0 ;
    BMApplication _app;
    /// <summary>
    /// Cleared and refilled by every Setup call with one port-marked point per port, so repeated
    /// calls do not pile up entries.
    /// </summary>
    private List<PlacementPoint>    _placementPoints = null;

    /// <summary>
    /// The ports exist before any object is attached, but they have no Instance until PopulatePorts
    /// runs.
    /// </summary>
    public Linear () 
      {
      _app = new BMApplication ();
      _gasPorts = new List<Port> ();
      _gasPorts.Add (new RectangularGasPort ());
      _gasPorts.Add (new RectangularGasPort ());

      _gasPorts [0].ID     = 1;
      _gasPorts [0].Name   = "MAIN_PORT";
      
      _gasPorts [1].ID     = 2;
      _gasPorts [1].Name   = "RUN_PORT";

      _placementPoints = new List<PlacementPoint> ();
      }

    //*********************************
    //           methods
    //*********************************
    public void PopulatePorts ()
      {
      // portInstances were obtained earlier
      // they are in the same order as found in the class
      int index = 0;

      // Port relationship targets are handed out in the order the relationships are returned, and
      // other relationship classes are skipped: the first goes to MAIN_PORT, the second to
      // RUN_PORT.
      foreach (IECRelationshipInstance relation in this.BMECObject.Instance.GetRelationshipInstances ())
        {
        if (relation.ClassDefinition.Name == "HVAC_COMPONENT_HAS_PORT")
          _gasPorts [index++].Instance = relation.Target;
        }
      }

    #region IBMechComponent Members
    /// <summary>
    /// Gets the end listing
    /// </summary>
    public List<BMechEndData> EndDataCollection
        {
        // Builds a new list on every read, holding one rectangular end whose depth is the nominal
        // height; both ends of a straight segment share this size.
        get
        {
          List<BMechEndData> collection = new List<BMechEndData>();

          BMechEndData endData = new BMechEndData();
          endData.Width = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
          endData.Depth = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
          endData.Shape = BMdEndShape.Rectangular;
          endData.Discipline = _discipline;

            collection.Add(endData);

          return collection; ;
        }
        }

    public ushort Discipline
      {
      get { return _discipline; }
      set { _discipline = value; }
      }

    public List<Port> Ports
      {
      get { return _gasPorts; }
      }

    public IBMECObject BMECObject
      {
      get { return _bmECObject; }
      set { _bmECObject = value; }
      }

    public void Setup()
      {
      if (!_initialized)
        {
        _initialized = true;
        }

      // Port instances are bound first, so the geometry written below lands on ports that already
      // carry their instances.
      PopulatePorts();

      // reset list of structures to start
      _placementPoints.Clear();

      // The first port gets the origin and -X; after each port the direction is reversed and X
      // advances by LENGTH. With LENGTH 1000, MAIN_PORT is at (0,0,0) facing (-1,0,0) and RUN_PORT
      // at (1000,0,0) facing (1,0,0).
      DVector3d direction = DVector3d.FromXYZ(-1, 0, 0);
      DPoint3d vertex = DPoint3d.FromXYZ(0, 0, 0);

      foreach (RectangularGasPort port in _gasPorts)
        {
        port.Location = vertex;
        // Both ports share +Z as orientation; only their location and direction differ.
        port.Orientation = DVector3d.FromXYZ(0, 0, 1);
        port.Direction = direction;
        port.Width  = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
        port.Height = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
        direction.ScaleInPlace(-1);
        vertex.X += _bmECObject.GetDoubleValue("LENGTH");

        PlacementPoint structure = new PlacementPoint(port);
        structure.IsPort = true;
        _placementPoints.Add(structure);
        }
      }

    /// <summary>
    /// Calls Setup first so that port locations match the current LENGTH before flanges are placed
    /// at them. The body is one surface from the origin along LENGTH with the same rectangular
    /// profile at both ends. A flange with the literal 2.0 is then added at each port location, and
    /// everything is gathered into a single element.
    /// </summary>
    public List<ElementHolder> Create3DElements()
      {
      List<ElementHolder> elements = new List<ElementHolder>();

      Setup();
      BMechEndData endData = new BMechEndData();
      endData.Width   = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
      endData.Depth   = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
      endData.Shape   = BMdEndShape.Rectangular;
      //gererate gathered element
      BMGatheredElement gElement = _app.CreateGatheredElement();
      gElement.AddSurface(endData, endData, DPoint3d.FromXYZ(0,0,0), BMdGraphicsType.Default, BMdComponentType.Body, _bmECObject.GetDoubleValue("LENGTH"));

      //gererate flange from first to next vertex
      gElement.Cursor.Initialize();

      // Indexes the port list directly, so it relies on the list holding at least two ports.
      for (int ii = 0; ii < 2; ii++)
        {
        gElement.Cursor.Location = _gasPorts[ii].Location;
        gElement.AddFlange(endData, 2.0 , BMdComponentType.Body, BMdGraphicsType.Default);
        }
      elements.Add(gElement.Create());
      return elements;
      }

    /// <summary>
    /// Returns null rather than an empty list, as do CreateDimensions and CreateLabel, so callers
    /// must check for null.
    /// </summary>
    public List<ElementHolder> CreateKeyPoints()
        {
            return null;
        }

    public List<ElementHolder> CreateDimensions()
      {
      return null;
      }

    /// <summary>
    /// In hidden mode draws a closed rectangle spanning the nominal height (Up) and LENGTH (North)
    /// at half the width on Y, plus two end lines that overhang it by 2. Other modes draw a
    /// centerline and both end lines. Either way the parent element is left out of the symbol.
    /// </summary>
    private void createFrontBackDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
      {
      double nomHeight = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
      // Half width; it becomes the Y offset of the outline and is negated for the rear view.
      double nomWidth  = _bmECObject.GetDoubleValue("NOMINAL_WIDTH") / 2;
      double length = _bmECObject.GetDoubleValue("LENGTH");
      BMCursor cursor = new BMCursor();
      DPoint3d[] points = new DPoint3d[4];

      if (BMdDrawingMode.Hidden == settings.DrawingMode)
        {
        DrawingElement element = new DrawingElement();
        // Corners run top-near, top-far, bottom-far, bottom-near: with height 400 and length 1000
        // they are Up 200/North 0, Up 200/North 1000, Up -200/North 1000, Up -200/North 0.
        points[0] = cursor.TranslatePointByDirection (DPoint3d.Zero, BMdCursorDirection.Up, nomHeight/2 );
        points[1] = cursor.TranslatePointByDirection (points [0], BMdCursorDirection.North , length);
        points[2] = cursor.TranslatePointByDirection (points [1], BMdCursorDirection.Up, - nomHeight);
        points[3] = cursor.TranslatePointByDirection (points [0], BMdCursorDirection.Up, - nomHeight);

        if(BMdDrawingSymbol.Rear == settings.SymbolType)
          {
          nomWidth = nomWidth * -1;
          }

        for (int ii = 0; ii < 4; ii ++)
          {
          points[ii].Y = nomWidth;
          }

        element.GraphicsType = BMdGraphicsType.Default;
        element.Elements.Add (_app.CreateShapeElement (points, 0));

        DPoint3d[] line = new DPoint3d[2];
        // The near end line overhangs the top and bottom edges by 2, so with height 400 it runs
        // from Up 202 to Up -202; the next pair repeats it LENGTH further North.
        line[0] = cursor.TranslatePointByDirection (points [0], BMdCursorDirection.Up, 2);
        line[1] = cursor.TranslatePointByDirection (points [3], BMdCursorDirection.Up, -2);
        element.Elements.Add (_app.CreateLineElement (line [0], line [1]));

        line[0] = cursor.TranslatePointByDirection (line [0], BMdCursorDirection.North, length);
        line[1] = cursor.TranslatePointByDirection (line [1], BMdCursorDirection.North, length);
        element.Elements.Add (_app.CreateLineElement (line [0], line [1]));

        symbol.DrawingElements.Add (element);
        symbol.IncludeParent = false;

        return;
        }

      // Non-hidden path: a centerline along North by LENGTH, then a near end line across the full
      // height and a far end line shifted by LENGTH. Unlike the top/bottom symbol, IncludeEnds is
      // not consulted here.
      DrawingElement elementInt = new DrawingElement();
      DPoint3d[] line2 = new DPoint3d[2];
      line2[0] = DPoint3d.Zero;
      line2[1] = cursor.TranslatePointByDirection (points [0], BMdCursorDirection.North , length);

      elementInt.GraphicsType = BMdGraphicsType.Default;
      elementInt.Elements.Add (_app.CreateLineElement (line2[0], line2[1]));

      // line2[1] is taken from the already moved line2[0], so the end line runs from Up h/2 down
      // to Up -h/2.
      line2[0] = cursor.TranslatePointByDirection (line2 [0], BMdCursorDirection.Up , nomHeight/2);
      line2[1] = cursor.TranslatePointByDirection (line2 [0], BMdCursorDirection.Up , -nomHeight);

      elementInt.Elements.Add (_app.CreateLineElement (line2[0], line2[1]));

      line2[0] = cursor.TranslatePointByDirection (line2 [0], BMdCursorDirection.North , length);
      line2[1] = cursor.TranslatePointByDirection (line2 [1], BMdCursorDirection.North , length);
      elementInt.Elements.Add (_app.CreateLineElement (line2[0], line2[1]));

      symbol.DrawingElements.Add (elementInt);
      symbol.IncludeParent = false;
      }

    /// <summary>
    /// Same layout as the front/rear symbol, but across East: the outline spans the nominal width
    /// on East and sits at Z = plus or minus half the nominal height, negative for the bottom view.
    /// In non-hidden mode the end lines are drawn only when IncludeEnds is set.
    /// </summary>
    private void createTopBottomDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
      {
      // As read, burHeight is the full nominal width (the East extent) and burWidth is half the
      // nominal height (the Z offset).
      double burHeight = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
      double burWidth  = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT") / 2;
      double length    = _bmECObject.GetDoubleValue("LENGTH");

      BMCursor cursor = new BMCursor();

      if (BMdDrawingMode.Hidden == settings.DrawingMode)
        {
        DrawingElement element = new DrawingElement();
        DPoint3d[] line = new DPoint3d[4];
        line[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.East, burHeight / 2);
        line[1] = cursor.TranslatePointByDirection(line[0], BMdCursorDirection.North, length);
        line[2] = cursor.TranslatePointByDirection(line[1], BMdCursorDirection.East, -burHeight);
        line[3] = cursor.TranslatePointByDirection(line[0], BMdCursorDirection.East, -burHeight);

        if (BMdDrawingSymbol.Bottom == settings.SymbolType)
          {
          burWidth = burWidth * -1;
          }

        for (int ii = 0; ii < 4; ii ++)
          {
          line[ii].Z = burWidth;
          }

        element.GraphicsType = BMdGraphicsType.Default;
        element.Elements.Add(_app.CreateShapeElement(line, 0));

        DPoint3d[] lineInt = new DPoint3d[2];
        // Overhang of 2 past each side: with a width of 300 the near end line runs from East 152
        // to East -152.
        lineInt[0] = cursor.TranslatePointByDirection(line [0], BMdCursorDirection.East, 2);
        lineInt[1] = cursor.TranslatePointByDirection(line [3], BMdCursorDirection.East, -2);
        element.Elements.Add(_app.CreateLineElement(lineInt[0], lineInt[1]));

        lineInt[0] = cursor.TranslatePointByDirection(lineInt [0], BMdCursorDirection.North, length);
        lineInt[1] = cursor.TranslatePointByDirection(lineInt [1], BMdCursorDirection.North, length);
        element.Elements.Add(_app.CreateLineElement(lineInt[0], lineInt[1]));

        symbol.DrawingElements.Add(element);
        symbol.IncludeParent = false;
        return;
        }

      //solid line
      DrawingElement elementSolid = new DrawingElement();
      DPoint3d[] lineSolid = new DPoint3d[2];
      lineSolid[0] = DPoint3d.Zero;
      lineSolid[1] = cursor.TranslatePointByDirection(lineSolid [0], BMdCursorDirection.North, 
                                                        this._bmECObject.GetDoubleValue("LENGTH"));
      elementSolid.GraphicsType = BMdGraphicsType.Default;
      elementSolid.Elements.Add(_app.CreateLineElement(lineSolid[0], lineSolid[1]));

      if (settings.IncludeEnds)
        {
        //end lines
        lineSolid[0] = cursor.TranslatePointByDirection(lineSolid [0], BMdCursorDirection.East, burHeight/2);
        lineSolid[1] = cursor.TranslatePointByDirection(lineSolid [0], BMdCursorDirection.East, -burHeight);
        elementSolid.Elements.Add(_app.CreateLineElement(lineSolid[0], lineSolid[1]));
        //move along connection direction of making
        lineSolid[0] = cursor.TranslatePointByDirection(lineSolid [0], BMdCursorDirection.North, length);
        lineSolid[1] = cursor.TranslatePointByDirection(lineSolid [1], BMdCursorDirection.North, length);

        elementSolid.Elements.Add(_app.CreateLineElement(lineSolid[0], lineSolid[1]));
        }
      symbol.DrawingElements.Add (elementSolid);
      symbol.IncludeParent = false;
      }

    /// <summary>
    /// Dispatches on the symbol type; any type other than Top, Bottom, Front or Rear gets back an
    /// empty symbol.
    /// </summary>
    public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
      {
      DrawingSymbol symbol = new DrawingSymbol();

      switch (settings.SymbolType)
        {
        case BMdDrawingSymbol.Top:
        case BMdDrawingSymbol.Bottom:
          createTopBottomDrawingSymbol(settings, symbol);
          break;

        case BMdDrawingSymbol.Front:
        case BMdDrawingSymbol.Rear:
          createFrontBackDrawingSymbol(settings, symbol);
          break;
        }
      return symbol;
      }

    public List<ElementHolder> CreateLabel(string propertyName)
        {
        return null;
        }
    public bool IsFlowBreak()
        {
        return false;
        }
    /// <summary>
    /// Returns false since the rect duct has no nondiscipline port points.
    /// </summary>
    /// <returns></returns>
    public bool HasNonDisciplinePorts()
        {
        return false;
        }

    public List<PlacementPoint> PlacementPoints
      {
      get { return _placementPoints;}
      }

    /// <summary>
    /// Virtual defaults for subclasses: no conversion and no centerline traversal.
    /// </summary>
    public virtual Boolean Convert()
      {
      return false;
      }

    public virtual CenterlineTraversal  GetCenterlineTraversal(bool scaleToUORs)
      {
      return null;
      }
    #endregion
  }//class
 }//namespace
