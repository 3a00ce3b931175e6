using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    /// <summary>
    /// Straight Tray: Class describing a "StraightTray" component validate by BuildingElectrical.
    /// </summary>
   public class StraightTray: TrayComponent
    {
       protected double mainLength;
       protected double mainWidth;
       protected double depth;

       protected TrayPort mPort;
       protected TrayPort rPort;

       public StraightTray()
		{
			_ports.Add(new TrayPort());

			_ports.Add(new TrayPort());

					
		}
        public override void Setup()
        {
            try
            {
                try
                {
                    base.Setup();
                }

                catch (Exception exc)
                {
                    string message = exc.Message;
                }
                mPort = GetPortByID(_ports, 1) as TrayPort;
                rPort = GetPortByID(_ports, 2) as TrayPort;
                mainWidth = (mPort).Width;
                depth = _bmECObject.GetDoubleValue("DEPTH");
                mainLength = _bmECObject.GetDoubleValue("LENGTH");

                

                if (mPort == null || rPort == null)
                    return;

                DPoint3d outDirVector = DPoint3d.FromXYZ(-1, 0, 0);
                DPoint3d ll = DPoint3d.Zero;

                mPort.Location = DPoint3d.FromXYZ(ll.X, ll.Y, ll.Z);
                mPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                mPort.Direction = DVector3d.FromXYZ(outDirVector.X, outDirVector.Y, outDirVector.Z);
                ll.x = ll.x + mainLength;
                outDirVector.ScaleInPlace(-1);

                rPort.Location = DPoint3d.FromXYZ(ll.X, ll.Y, ll.Z);
                rPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
                rPort.Direction = DVector3d.FromXYZ(outDirVector.X, outDirVector.Y, outDirVector.Z);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>Create isometric Graphics for this component</summary>
        /// <returns> list of isometric parts for this component</returns>
        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                Common.DrawGeometry.TrayLinear lt = new Common.DrawGeometry.TrayLinear(mainLength, mainWidth,depth,0.0,0.0);
                List<ElementHolder> elms = lt.Create3DElements();

                BMApplication trnLib = new BMApplication();
                //Translate Element
                if (elms != null)
                {
                    elements.AddRange(elms);
                }

                DVector3d splVector = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                DPoint3d cursorVector = DPoint3d.FromXYZ(0, 0, -depth / 2);

                elements = trnLib.TranslateElement(elements, splVector, cursorVector);
                this.CreateEndPreps();
                Common.DrawGeometry.BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.ByLocation, _bmECObject);
            }
            catch (Exception exc)
            {
                string message = exc.Message;
            }
            return elements;
        }

        /// <summary> create drawing symbol for this component ( left to right view )</summary>
        /// <param name="drawingSymbol">drawing symbol</param>
        /// <param name="settings">settings</param>
        protected override void createLeftRightDrawingSymbol(DrawingSymbol drawingSymbol, DrawingSymbolArgs settings)
        {
            DPoint3d symbolLocation = BMdDrawingSymbol.RightView == settings.SymbolType ? _ports[0].Location : _ports[1].Location;
            double outsideDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;

            DMatrix3d outsideLeftToRightView = DMatrix3d.Identity;
            BMCursor dimplacementCursor = new BMCursor();
            if (BMdDrawingSymbol.RightView == settings.SymbolType)
            {
                dimplacementCursor.FlipDirection(BMdCursorDirection.Right);
            }
            DVector3d rowX = dimplacementCursor.Orientation.RowX;
            DVector3d rowY = dimplacementCursor.Orientation.RowY;
            DVector3d rowZ = dimplacementCursor.Orientation.RowZ;
            outsideLeftToRightView.InitRows(ref rowZ, ref rowY, ref rowX);

            DrawingElement outsideLeftToRightDrawingElement = new DrawingElement();
            outsideLeftToRightDrawingElement.GraphicsType = BMdGraphicsType.Main;
            outsideLeftToRightDrawingElement.Elements.Add(_app.CreateArcElement(symbolLocation, outsideDiameter, outsideDiameter, outsideLeftToRightView, 0, Angle.DegreesToRadians(360)));

            drawingSymbol.DrawingElements.Add(outsideLeftToRightDrawingElement);
        }

        /// <param name="settings">Drawing symbol settings</param>
        /// <returns>The ordered list of drawing element symbols.</returns>
        public override DrawingSymbol CreateDrawingSymbol(DrawingSymbolArgs settings)
        {
            DrawingSymbol drawingSymbol = new DrawingSymbol();
            DPoint3d[] lineEndPoint = new DPoint3d[2];
            double outsideDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER") / 2;
            lineEndPoint[0] = DPoint3d.Zero;
            lineEndPoint[1] = DPoint3d.FromXYZ(_bmECObject.GetDoubleValue("LENGTH"), lineEndPoint[0].Y, lineEndPoint[0].Z);

            if (BMdDrawingMode.Parameterized == settings.DrawingMode)
            {
                DrawingElement mainDrawingElement = new DrawingElement();
                mainDrawingElement.GraphicsType = BMdGraphicsType.Main;

                if ((BMdDrawingSymbol.RightView == settings.SymbolType)
                    || (BMdDrawingSymbol.LeftView == settings.SymbolType))
                {
                    this.createLeftRightDrawingSymbol(drawingSymbol, settings);
                }
                else
                {
                    mainDrawingElement.GraphicsType = BMdGraphicsType.Main;
                    ElementHolder leftLinElem = _app.CreateLineElement(lineEndPoint[0], lineEndPoint[1]);
                    if (null != leftLinElem)
                    {
                        mainDrawingElement.Elements.Add(leftLinElem);
                    }
                    if (settings.IncludeEnds)
                    {
                        BMCursor rightPlacementCursor = new BMCursor();
                        double plBillingLength = _bmECObject.GetDoubleValue("LENGTH");
                        BMdCursorDirection lRdirection = (BMdDrawingSymbol.FrontView == settings.SymbolType || BMdDrawingSymbol.BackView == settings.SymbolType) ? BMdCursorDirection.Up : BMdCursorDirection.Forward;
                        lineEndPoint[0] = rightPlacementCursor.TranslatePointByDirection(lineEndPoint[0], lRdirection, outsideDiameter);
                        lineEndPoint[1] = rightPlacementCursor.TranslatePointByDirection(lineEndPoint[0], lRdirection, -2 * outsideDiameter);
                        mainDrawingElement.Elements.Add(_app.CreateLineElement(lineEndPoint[0], lineEndPoint[1]));
                        lineEndPoint[0] = rightPlacementCursor.TranslatePointByDirection(lineEndPoint[0], BMdCursorDirection.Right, plBillingLength);

                        lineEndPoint[1] = rightPlacementCursor.TranslatePointByDirection(lineEndPoint[1], BMdCursorDirection.Right, plBillingLength);
                        mainDrawingElement.Elements.Add(_app.CreateLineElement(lineEndPoint[0], lineEndPoint[1]));
                    }

                }
                drawingSymbol.IncludeParent = false;
                drawingSymbol.DrawingElements.Add(mainDrawingElement);


            }
            else
            {
                switch (settings.SymbolType)
                {
                case BMdDrawingSymbol.TopView:
                case BMdDrawingSymbol.BottomView:
                    {

                        createTopBottomDrawingSymbol(drawingSymbol, settings);
                        break;
                    }
                case BMdDrawingSymbol.FrontView:
                case BMdDrawingSymbol.BackView:
                    {
                        createFrontBackDrawingSymbol(drawingSymbol, settings);
                        break;
                    }
                case BMdDrawingSymbol.RightView:
                case BMdDrawingSymbol.LeftView:
                    {
                        createLeftRightDrawingSymbol(drawingSymbol, settings);
                        break;
                    }
                }
            }
            return drawingSymbol;
        }
    


   }
}
