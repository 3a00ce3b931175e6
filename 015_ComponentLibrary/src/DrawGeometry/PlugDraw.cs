/*
 * Draws a pipe plug whose head shape is chosen by headType: ROUND gives a cylinder with a circle
 * at its outer end, SQUARE a half-diameter cylinder with a full-diameter circle at its inner end,
 * and HEXAGONAL a six-sided prism. Unlike CapDraw, mainLength keeps the full length, and the
 * end-preparation offset is read in Create3DElements. That method places everything between x =
 * mainOffset and x = mainLength instead of translating afterwards. A reference centreline is added
 * for every head type, and CreateInsulation enlarges the fields and reuses Create3DElements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class PlugDraw : BaseGeometry
    {
        protected double mainLength;
        protected double mainDiameter;
        protected double mainOffset;
        protected FluidPort mainPort;
        /// <summary>
        /// Compared as an exact, case-sensitive string; any other value, including the empty
        /// default, draws only the centreline.
        /// </summary>
        protected string headType = "";
        public PlugDraw(double length, FluidPort mainPort, string headType)
        {
            this.mainLength = length;
            this.mainPort = mainPort;
            this.mainDiameter = mainPort.Diameter;
            this.headType = headType;
        }
        /// <summary>
        /// Compression variant: the head diameter is 1.5 times the port diameter, e.g. 40 becomes
        /// 60; passing false gives the same result as the three-argument constructor.
        /// </summary>
        public PlugDraw(double length, FluidPort mainPort, string headType,bool compression)
        {
            this.mainLength = length;
            this.mainPort = mainPort;
            if (compression)
            {
                this.mainDiameter = mainPort.Diameter *1.5;
            }
            else
            {
                this.mainDiameter = mainPort.Diameter;
            }
            this.headType = headType;
            
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements()
        {
            List<ElementHolder> listElements = new List<ElementHolder>();
            try
            {
                // Read at draw time from the port's end preparation; e.g. length 100 with an
                // offset of 15 gives a body 85 long starting at x = 15.
                mainOffset =Common.DrawGeometry.BMEndPrepHelper.GetEndPrepLength(this.mainPort);
                if (headType == "ROUND")
                {
                    // The round body spans x = mainOffset to mainLength at full diameter.
                    Cylindrical mainCylinder = new Cylindrical(mainDiameter, mainDiameter, mainLength - mainOffset, 0.0, DPoint3d.FromXYZ(mainOffset, 0, 0), DVector3d.FromXYZ(1, 0, 0));
                    System.Collections.Generic.List<ElementHolder> listcylinder = mainCylinder.Create3DElements();
                    if (listcylinder != null)
                    {
                        foreach (ElementHolder eholder in listcylinder)
                        {
                            eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        }
                    
                        listElements.AddRange(listcylinder);
                    }
                    BMCursor cur1 = new BMCursor();
                    cur1.Initialize();
                    // End circle of the head radius at x = mainLength, its plane set by the 90
                    // degree rotation about Z.
                    DPoint3d position1 = cur1.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDX, mainLength);
                    cur1.Rotate(BMdCursorDirection.eCDZ, Angle.DegreesToRadians(90));
                    DMatrix3d mat1 = cur1.Orientation;
                    ElementHolder flangecircle1 = bmApp.CreateEllipseElement(position1, mainDiameter / 2, mainDiameter / 2, mat1, 0);
                    if (flangecircle1 != null)
                    {
                        flangecircle1.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        listElements.Add(flangecircle1);
                    }
                    
                }
                else if (headType == "SQUARE")
                {
                    // The square head's cylinder uses half the head diameter.
                    Cylindrical mainCylinder = new Cylindrical(mainDiameter / 2, mainDiameter / 2, mainLength - mainOffset, 0.0, DPoint3d.FromXYZ(mainOffset, 0, 0), DVector3d.FromXYZ(1, 0, 0));
                    System.Collections.Generic.List<ElementHolder> listcylinder = mainCylinder.Create3DElements();
                    
                    if (listcylinder != null)
                    {
                        foreach (ElementHolder eholder in listcylinder)
                        {
                            eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        }
                    
                        listElements.AddRange(listcylinder);
                    }
                    BMCursor cur1 = new BMCursor();
                    cur1.Initialize();
                    // Unlike the round head, this full-radius circle sits at the inner end, x =
                    // mainOffset.
                    DPoint3d position1 = cur1.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDX, mainOffset);
                    cur1.Rotate(BMdCursorDirection.eCDZ, Angle.DegreesToRadians(90));
                    DMatrix3d mat1 = cur1.Orientation;
                    ElementHolder flangecircle1 = bmApp.CreateEllipseElement(position1, mainDiameter / 2, mainDiameter / 2, mat1, 0);
                    if (flangecircle1 != null)
                    {
                        flangecircle1.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        listElements.Add(flangecircle1);
                    }
                      


                }
                else if (headType == "HEXAGONAL")
                {
                    BMCursor cur2 = new BMCursor();
                    cur2.Initialize();
                    DPoint3d pposition = cur2.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDX,mainOffset);
                    // Six-sided prism of length mainLength - mainOffset placed at x = mainOffset,
                    // given mainDiameter/√3 as its first size; e.g. a head diameter of 30 gives
                    // about 17.32.
                    Prism hex = new Prism(mainDiameter / Math.Sqrt(3), (mainLength - mainOffset), 6, true, pposition);
                    System.Collections.Generic.List<ElementHolder> listcylinder1 = hex.Create3DElements();
                    if (listcylinder1 != null)
                    {
                        foreach (ElementHolder eholder in listcylinder1)
                        {
                            eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        }
                    
                        listElements.AddRange(listcylinder1);
                    }

                }
                {
                    {
                        {
                            {


                             // Drawn for every head type from mainOffset to mainLength as
                             // reference graphics with line style 4.
                             ElementHolder centerline = bmApp.CreateLineElement(DPoint3d.FromXYZ(mainOffset, 0, 0), DPoint3d.FromXYZ(mainLength, 0, 0));
                                if (centerline != null)
                                {
                                    centerline.LineWeight = 1;
                                    centerline.LineStyle = 4;
                                    centerline.SetGraphicsType(BMdGraphicsType.eReference, false);
                                    listElements.Add(centerline);
                                }
                    
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // No translation follows, because the positions above already include mainOffset;
            // after an exception, the elements added so far are returned.
            return listElements;
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> listElementHolder = new System.Collections.Generic.List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // Changed in place: the diameter grows by 2t and the length by t; e.g. t = 5 turns 60
            // by 100 into 70 by 105, with mainOffset still subtracted at draw time.
            mainDiameter = mainDiameter + (insulationThickness * 2);
            mainLength = mainLength + (insulationThickness ); 
            
            listElementHolder = Create3DElements();
            if (listElementHolder != null)
            {
                foreach (ElementHolder eholder in listElementHolder)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eGap, false);
                }
            }
            return listElementHolder;
        }
    }
}
