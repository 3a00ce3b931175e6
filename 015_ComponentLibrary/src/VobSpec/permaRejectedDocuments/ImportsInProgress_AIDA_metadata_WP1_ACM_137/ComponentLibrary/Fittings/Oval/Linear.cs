/*
 * Represents a straight oval fitting whose size comes from the NOMINAL_WIDTH, NOMINAL_HEIGHT and
 * LENGTH properties of the attached EC object. The constructor creates two oval gas ports. Setup,
 * called from Create3DElements, binds them to the object's port relationships and places them at
 * the two ends of the run along X, facing outward. The 3D body is one gathered surface with the
 * same rectangular end profile at both ends. CreateDrawingSymbol draws a closed shape or plain
 * lines for front/back or top/bottom views. BMECObject must be assigned before any member that
 * reads properties.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Oval
{
    ///!<summary>
    ///!Class for generating geometry for the Oval Straight
    ///!</summary>
    public partial class Linear  : IBMechComponent
    {
        /// <summary>
        /// Filled by the constructor with two entries, MAIN_PORT with ID 1 then RUN_PORT with ID 2;
        /// Setup casts each entry to OvalGasPort.
        /// </summary>
        private List<Port> _gasPorts;
        private bool _initialized;
        private ushort _discipline;
        
        /// <summary>
        /// Source of every size value and of the port relationships; the members that read them
        /// dereference it directly, so it must be set first.
        /// </summary>
        private IBMECObject _bmECObject;

        private BMApplication _app;

        public Linear()
        {
            _app = new BMApplication();
            _gasPorts = new List<Port>();

            _gasPorts.Add(new OvalGasPort());
            _gasPorts.Add(new OvalGasPort());

            _gasPorts[0].ID = 1;
            _gasPorts[0].Name = "MAIN_PORT";

            _gasPorts[1].ID = 2;
            _gasPorts[1].Name = "RUN_PORT";
        }
   
        /// <summary>
        /// Assigns the targets of PIPING_COMPONENT_HAS_PORT relationships to the ports in the order
        /// the relationships are enumerated, skipping other relationship classes. A third matching
        /// relationship would index past the two-port list and throw ArgumentOutOfRangeException;
        /// with fewer than two matches the remaining ports keep their previous Instance.
        /// </summary>
        public void PopulatePorts()
        {
            int i = 0;
            foreach (Bentley.ECObjects.Instance.IECRelationshipInstance relationshipInstance in _bmECObject.Instance.GetRelationshipInstances())
            {
                if (relationshipInstance.ClassDefinition.Name == "PIPING_COMPONENT_HAS_PORT")
                    _gasPorts[i++].Instance = relationshipInstance.Target;
            }
        }

        public void TogglePlacementOrigin()
        {
        }
        public Port GetPlacementOrigin()
        {
            return null;
        }

        /// <summary>
        /// Builds a fresh single-entry list on each read, treating the oval end as rectangular,
        /// with width from NOMINAL_WIDTH and depth from NOMINAL_HEIGHT.
        /// </summary>
        public List<BMechEndData> EndDataCollection
        {
            get
            {
                List<BMechEndData> returnCollection = new List<BMechEndData>();
                BMechEndData returnData = new BMechEndData();

                returnData.Width = this._bmECObject.GetDoubleValue("NOMINAL_WIDTH");
                returnData.Depth = this._bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
                returnData.Shape = BMdEndShape.BMdEndShapeRectangular;
                returnData.Discipline = _discipline;
                returnCollection.Add(returnData);

                return returnCollection;
            }
        }

        public ushort Discipline
        {
            get { return _discipline; }
            set { _discipline = value; ; }
        }

        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();
            // Setup runs on every call, so port instances and positions match the current property
            // values before the body is built.
            Setup();
            
            BMechEndData endData = new BMechEndData();
            endData.Width = this._bmECObject.GetDoubleValue("NOMINAL_WIDTH");
            endData.Depth = this._bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
            endData.Shape = BMdEndShape.BMdEndShapeRectangular;

            BMGatheredElement gatheredElement = _app.CreateGatheredElement(); ;
            // The same end data is passed for both ends, so the surface keeps one profile over its
            // LENGTH, starting at the origin.
            gatheredElement.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.BMdGraphicsTypeEquipment,
                                BMdComponentType.BMdComponentTypeFitting, this._bmECObject.GetDoubleValue("LENGTH"));
            components.Add(gatheredElement.Create());
            return components;
        }

        /// <summary>
        /// Key points, dimensions and labels are not produced; these methods return null, which
        /// callers must handle.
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
        /// Front/back views: in graphic mode this draws a closed four-point shape, nominal height
        /// across by LENGTH long, set out at half the nominal width in Y; in any other mode it
        /// draws three lines, the axis and the two end lines.
        /// </summary>
        private void createFrontBackDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
        {
            double nomHeight = this._bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
            double nomWidth = this._bmECObject.GetDoubleValue("NOMINAL_WIDTH") / 2;
            double ovalLen = this._bmECObject.GetDoubleValue("LENGTH");

            BMCursor cursor = new BMCursor();
            DPoint3d[] pts = new DPoint3d[4];
            if (BMdDrawingMode.BMdDrawingModeGraphic == settings.DrawingMode)
            {
                DrawingElement el = new DrawingElement();
                // Height 200, length 600 and width 400 give corners at Right +100 and -100 and at
                // Front 0 and 600, each with Y set to 200 for the back view or -200 for the front
                // view.
                pts[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.BMPointFitDirectionRight, nomHeight / 2.0);
                pts[1] = cursor.TranslatePointByDirection(pts[0], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
                pts[2] = cursor.TranslatePointByDirection(pts[1], BMdCursorDirection.BMPointFitDirectionRight, -nomHeight);
                pts[3] = cursor.TranslatePointByDirection(pts[0], BMdCursorDirection.BMPointFitDirectionRight, -nomHeight);
                if (BMdDrawingSymbol.BMdDrawingSymbolFront == settings.SymbolType)
                {
                    nomWidth *= -1;
                }
                for (int i = 0; i < 4; i++)
                {
                    pts[i].Y = nomWidth;
                }
                el.GraphicsType = BMdGraphicsType.BMdGraphicsTypeEquipment;
                el.Elements.Add(_app.CreateShapeElement(pts, 0));
                symbol.DrawingElements.Add(el);
                symbol.IncludeParent = false;
                return;
            }
            DrawingElement ele = new DrawingElement();
            DPoint3d[] ptArray = new DPoint3d[2];
            ptArray[0] = DPoint3d.FromXYZ(0, 0, 0);
            ptArray[1] = cursor.TranslatePointByDirection(pts[0], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
            ele.GraphicsType = BMdGraphicsType.BMdGraphicsTypeEquipment;
            ele.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
            // The start end line runs from Right +H/2 to -H/2, and the next two moves shift both
            // of its points Front by LENGTH to make the far end line. The end lines are drawn here
            // in every case, unlike the top/bottom view.
            ptArray[0] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionRight, nomHeight / 2);
            ptArray[1] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionRight, -nomHeight);
            ele.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
            ptArray[0] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
            ptArray[1] = cursor.TranslatePointByDirection(ptArray[1], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
            ele.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
            symbol.DrawingElements.Add(ele);
            symbol.IncludeParent = false;
        }

        /// <summary>
        /// Top/bottom views follow the front/back logic, using the Top direction with the nominal
        /// width across and setting Z to half the nominal height, negated for the top view; in line
        /// mode the end lines are drawn only when settings.IncludeEnds is true.
        /// </summary>
        private void createTopBottomDrawingSymbol(DrawingSymbolArgs settings, DrawingSymbol symbol)
        {
            double nomWidth = _bmECObject.GetDoubleValue("NOMINAL_WIDTH");
            double nomHeight = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT") / 2;
            double ovalLen = _bmECObject.GetDoubleValue("LENGTH");
            BMCursor cursor = new BMCursor();

            if (BMdDrawingMode.BMdDrawingModeGraphic == settings.DrawingMode)
            {
                DrawingElement el = new DrawingElement();
                DPoint3d[] pts = new DPoint3d[4];
                pts[0] = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.BMPointFitDirectionTop, nomWidth / 2.0);
                pts[1] = cursor.TranslatePointByDirection(pts[0], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
                pts[2] = cursor.TranslatePointByDirection(pts[1], BMdCursorDirection.BMPointFitDirectionTop, -nomWidth);
                pts[3] = cursor.TranslatePointByDirection(pts[0], BMdCursorDirection.BMPointFitDirectionTop, -nomWidth);
                if (BMdDrawingSymbol.BMdDrawingSymbolTop == settings.SymbolType)
                {
                    nomHeight *= -1;
                }
                for (int i = 0; i < 4; i++)
                {
                    pts[i].Z = nomHeight;
                }
                el.GraphicsType = BMdGraphicsType.BMdGraphicsTypeEquipment;
                el.Elements.Add(_app.CreateShapeElement(pts, 0));
                symbol.DrawingElements.Add(el);
                symbol.IncludeParent = false;
                return;
            }
            DrawingElement e = new DrawingElement();
            DPoint3d[] ptArray = new DPoint3d[2];
            ptArray[0] = DPoint3d.Zero;
            ptArray[1] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionFront, _bmECObject.GetDoubleValue("LENGTH"));
            e.GraphicsType = BMdGraphicsType.BMdGraphicsTypeEquipment;
            e.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
            if (settings.IncludeEnds)
            {
                ptArray[0] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionTop, nomWidth / 2);
                ptArray[1] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionTop, -nomWidth);
                e.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
                ptArray[0] = cursor.TranslatePointByDirection(ptArray[0], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
                ptArray[1] = cursor.TranslatePointByDirection(ptArray[1], BMdCursorDirection.BMPointFitDirectionFront, ovalLen);
                e.Elements.Add(_app.CreateLineElement(ptArray[0], ptArray[1]));
            }
            symbol.DrawingElements.Add(e);
            symbol.IncludeParent = false;
        }

        /// <summary>
        /// Symbol types other than front, back, top and bottom fall through, and the new symbol is
        /// returned untouched.
        /// </summary>
        public DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            DrawingSymbol symbol = new DrawingSymbol();
            switch (settings.SymbolType)
            {
                case BMdDrawingSymbol.BMdDrawingSymbolFront:
                case BMdDrawingSymbol.BMdDrawingSymbolBack:
                    {
                        createFrontBackDrawingSymbol(settings, symbol);
                    }
                    break;
                case BMdDrawingSymbol.BMdDrawingSymbolTop:
                case BMdDrawingSymbol.BMdDrawingSymbolBottom:
                    {
                        createTopBottomDrawingSymbol(settings, symbol);
                    }
                    break;
            }
            return symbol;
        }

        public List<ElementHolder> CreateLabel(string propertyName)
        {
            return null;
        }

        public IBMECObject BMECObject
        {
            get
            {
                return _bmECObject;
            }
            set
            {
                _bmECObject = value;
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect the ports that Setup positions.
        /// </summary>
        public List<Port> Ports
        {
            get { return _gasPorts; }
        }

        public void Setup()
        {
            // The flag is set on the first call, but the rest of Setup runs on every call.
            if (!_initialized)
            {
                _initialized = true;
            }
            PopulatePorts();
            DVector3d drVector = DVector3d.FromXYZ(-1, 0, 0); ;
            DPoint3d loc = DPoint3d.Zero; 
            // Each port gets the current location and direction, then the direction flips and X
            // advances by LENGTH: with LENGTH 600 the first port sits at 0 facing -X and the
            // second at 600 facing +X.
            foreach (OvalGasPort port in _gasPorts)
            {
                port.Location = loc;
                port.Orientation = DVector3d.FromXYZ(0,0,1); ;
                port.Direction=drVector;
                port.Width=_bmECObject.GetDoubleValue("NOMINAL_WIDTH");
                port.Height = _bmECObject.GetDoubleValue("NOMINAL_HEIGHT");
                drVector.ScaleInPlace(-1);
                loc.X += _bmECObject.GetDoubleValue("LENGTH");
            }
        }

        public bool IsFlowBreak()
        {
            return false;
        }

        public bool HasNonDisciplinePorts()
        {
            return false;
        }

        public virtual bool Convert()
        {
            return false;
        }

        public virtual CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            return null;
        }

    }
}
