/*
 * Builds the 3D end-connection geometry drawn at a pipe port from the port and an EC instance of
 * dimension properties. A caller sets TypeInstance, SourcePort and Insulation, then calls Setup to
 * read the dimensions, then calls Create3DElements. Create3DElements calls the virtual Draw once
 * with no insulation and, in every subclass except the round one, a second time with insulation
 * enlarging the result. Draw places geometry at GetDrawOrigin, in the frame from
 * EndPrepOrientation, whose X axis points against the port direction. Round, flange and female
 * ends draw cylinders, compression ends extrude a hexagonal nut with a bore, and mechanical female
 * ends add a flange ring to the female body.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.EndPrepScripts
{
    /// <summary>
    /// Holds the state that every end script shares: the dimension instance, the port the end sits
    /// on, and the insulation thickness. Subclasses supply the geometry and the property bodies.
    /// </summary>
    public abstract class BaseEndPrepScript : IEndPrepScript
    {
        /// <summary>
        /// Read by Setup through property-name indexing, so it must be assigned through
        /// TypeInstance before Setup runs.
        /// </summary>
        protected IECInstance instance = null;
        protected Port sourcePort = null;
        /// <summary>
        /// Derived Create3DElements methods draw an extra insulated copy only when this exceeds
        /// 0.010.
        /// </summary>
        protected double insulation;

        public abstract void Setup();
        public abstract List<ElementHolder> Create3DElements();
        public abstract DPoint3d GetDrawOrigin();

        public abstract double EndPrepLength {
            get;
            set;
        }
        public abstract double EndPrepDiameter {
            get;
            set;
        }
        public abstract double EngagementLength {
            get;
        }
        public abstract DMatrix3d EndPrepOrientation {
            get;
        }
        public abstract double Insulation {
            get;
            set;
        }
        public abstract IECInstance TypeInstance {
            get;
            set;
        }
        public abstract Port SourcePort {
            get;
            set;
        }

        public BaseEndPrepScript()
        {
        }
    }

    /// <summary>
    /// Draws a plain cylinder at the port location, sized from the instance's DIAMETER and LENGTH
    /// properties.
    /// </summary>
    public class RoundEndPrepScript : BaseEndPrepScript
    {
        protected double endPrepLength;
        protected double endPrepDiameter;
        /// <summary>
        /// Holds the elements from the last successful Create3DElements. It stays null until a Draw
        /// returns a list.
        /// </summary>
        protected List<ElementHolder> elementList;

        public RoundEndPrepScript()
        {
            this.elementList = null;
        }

        /// <summary>
        /// Both properties are read from the instance without checks, so TypeInstance must be set
        /// first.
        /// </summary>
        public override void Setup()
        {
            // Get the length and the diameter for the end prep.
            this.endPrepDiameter = ((IECValueContainer)this.instance)["DIAMETER"].DoubleValue;
            this.endPrepLength = ((IECValueContainer)this.instance)["LENGTH"].DoubleValue;
        }

        /// <summary>
        /// Returns null when either dimension is zero. Otherwise it builds one cylinder, enlarged
        /// when insulation exceeds 0.010, and tags every element as insulation or default graphics.
        /// </summary>
        protected virtual List<ElementHolder> Draw(double insulation)
        {
            if (this.endPrepDiameter == 0.0 ||
                this.endPrepLength == 0.0)
            {
                return null;
            }

            DPoint3d origin = this.GetDrawOrigin();
            DMatrix3d orientation = this.EndPrepOrientation;

            // The negative radial gap between the end prep and the port. For example, an end prep
            // diameter of 60 on a 50 port gives (60 - 50) / 2 = 5, so the offset is -5.
            double offset = -1.0 * ((this.endPrepDiameter - ((FluidPort)this.sourcePort).Diameter) / 2.0);
            double drawDiameter = this.endPrepDiameter;
            double drawLength = this.endPrepLength;
            // With an insulation of 0.5, a 60 x 20 end becomes 61 x 20.5 and the offset moves by
            // 0.040.
            if (insulation > 0.010)
            {
                offset += 0.040;
                drawDiameter += insulation * 2.0;
                drawLength += insulation;
            }
            
            var expDevice = Api.BMECInstanceManager.FindConfigVariableName("OPM_SIMPLE_ENDS");

            List<ElementHolder> workList = null;
            // A non-empty value for this configuration variable switches from the shell to a solid
            // cylinder.
            if ("" != expDevice)
            {
                // The local X axis, mapped through the orientation, gives the cylinder's axis
                // direction, which is opposite to the port direction.
                DVector3d endPointCenter = new DVector3d(1.0, 0.0, 0.0);
                orientation.MultiplyInPlace(ref endPointCenter);
                var cylinder = new Equipment.SolidCylinder(drawDiameter, drawDiameter, drawLength, 0.0, 
                    origin, endPointCenter);

                workList = cylinder.Create3DElements();
            }
            else
            {
                Equipment.CylindricalShell cylinder = new Equipment.CylindricalShell(origin, orientation,
                        drawLength, drawDiameter, offset, true);
                workList = cylinder.Create3dElements();
                
            }

            if (workList != null)
            {
                // The second argument is passed as false for every element.
                foreach (ElementHolder holder in workList)
                {
                    if (insulation > 0.010)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                    else
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Default, false);
                    }
                }
                return workList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Draws only the uninsulated geometry. If Draw returns null, the previous elementList is
        /// returned unchanged, which is null on a first call.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
           List<ElementHolder> list = this.Draw(0.0);
           if (list != null)
           {
               this.elementList = new List<ElementHolder>();
               this.elementList.AddRange(list);
           }
           return this.elementList;
        }
        

        /// <summary>
        /// A round end adds no engagement length.
        /// </summary>
        public override double EngagementLength {
            get { return 0.0; }
        }
        public override DPoint3d GetDrawOrigin()
        {
            // The cylinder starts exactly at the port's location.
            return sourcePort.Location;
        }
        public override double EndPrepLength
        {
            get
            {
                return endPrepLength;
            }
            set
            {
                endPrepLength = value;
            }
        }
        public override double EndPrepDiameter
        {
            get
            {
                return endPrepDiameter;
            }
            set
            {
                endPrepDiameter = value;
            }
        }
        public override DMatrix3d EndPrepOrientation
        {
            get 
            {
                // Builds the columns X, Y and Z. X is the reversed port direction, Z is the port
                // orientation vector, and Y is the cross product of X and Z.
                DMatrix3d workMatrix = DMatrix3d.Zero;
                DVector3d x = sourcePort.Direction; 
                x.ScaleInPlace(-1.0);
                DVector3d z = sourcePort.Orientation;
                DVector3d y = x.CrossProduct(ref z);
                workMatrix.InitColumns(ref x, ref y, ref z);
                return workMatrix;
            }
        }
        //endprep insulation overlap amount.
        public override double Insulation
        {
            get { return insulation; }
            set { insulation = value; }
        }
        //iecinstance containing ecproperties of endprep.
        public override IECInstance TypeInstance { 
            get { return instance; }
            set { instance = value; }
        }
        //the port that the endprep is attached to.
        public override Port SourcePort {
            get { return sourcePort; }
            set { sourcePort = value; }
        }
    }

    /// <summary>
    /// Same cylinder as the round end, with an insulated copy added.
    /// </summary>
    public class FlangeEndPrepScript : RoundEndPrepScript
    {
        public FlangeEndPrepScript()
        {
        }
        public override List<ElementHolder> Create3DElements()
        {
            // Fills elementList with the uninsulated geometry through the base Draw.
            base.Create3DElements();

            if (this.insulation > 0.010)
            {
                List<ElementHolder> list = this.Draw(this.insulation);
                // The insulated geometry is appended only when the base call produced a list, so a
                // failed plain draw also drops insulation.
                if (list != null && this.elementList != null)
                {
                    this.elementList.AddRange(list);
                }
            }

            return this.elementList;
        }
    }
    
    /// <summary>
    /// Draws a hexagonal compression nut with a bore matching the port, instead of a cylinder.
    /// </summary>
    public class CompressionEndPrepScript : RoundEndPrepScript
    {
        /// <summary>
        /// Taken from the same DIAMETER and LENGTH properties that the round end uses for its
        /// cylinder.
        /// </summary>
        private double nutDiameter;
        private double nutLength;
        public CompressionEndPrepScript()
        {
        }
        /// <summary>
        /// Does not call the base Setup, so endPrepDiameter stays at its default. Only the length
        /// is mirrored, for EngagementLength.
        /// </summary>
        public override void Setup()
        {
            this.nutDiameter = ((IECValueContainer)this.instance)["DIAMETER"].DoubleValue;
            this.nutLength = ((IECValueContainer)this.instance)["LENGTH"].DoubleValue;
            this.endPrepLength = this.nutLength;
        }
        /// <summary>
        /// This method performs the actual building of the end geometry
        /// </summary>
        /// <returns></returns>
        protected override List<ElementHolder> Draw(double insulation)
        {
            List<ElementHolder> list = new List<ElementHolder>();
            DPoint3d origin = this.GetDrawOrigin();
            DMatrix3d orientation = this.EndPrepOrientation;
            double drawLength = 0;
            double drawDiameter = 0;
            double portDiameter = 0;
            BMApplication app = new BMApplication();

            // The port must be a FluidPort, because its Diameter is read below.
            FluidPort sourcePort = this.sourcePort as FluidPort;

            drawLength = nutLength;
            // Set the drawing diameter to be the diameter of the nut.
            drawDiameter = this.nutDiameter;
            // The nut is widened to at least 1.3 times the port diameter. For example, a nut of 20
            // on a 25 port becomes 32.5, while a nut of 40 stays 40.
            portDiameter = sourcePort.Diameter;

            // Check to see if the diameter of the hex head is too small.
            if (drawDiameter < (portDiameter * 1.3))
            {
                // If so assign it a useful diameter.
                drawDiameter = portDiameter * 1.3;
            }

            // In this case we are going to protect against the situation where the diameters are bogus for whatever reason.

            // First thing we will do is poop out if there is nothing to draw.
            if (drawLength == 0.0 ||
                drawDiameter == 0.0 ||
                portDiameter == 0.0)
            {
                // The zero check runs after widening, so a zero nut diameter on a non-zero port
                // still draws at 1.3 times the port diameter.
                return null;
            }

            // Insulation widens the nut but does not lengthen it.
            if (insulation > 0.010)
            {
                drawDiameter += insulation * 2.0;
            }

            // The cursor is placed at the draw origin with the end-prep orientation, so the
            // coordinates below are local to that frame.
            BMGatheredElement gatheredElement = app.CreateGatheredElement();
            gatheredElement.Cursor.Initialize();
            gatheredElement.Cursor.Orientation = orientation;
            gatheredElement.Cursor.Location = origin;
            // The compression nut will always be at 0,0 in local space so
            DPoint3d drawOrigin = gatheredElement.Cursor.Location;

            // Six hexagon corners plus a closing point, all on the plane x = -drawLength. The
            // circumradius is drawDiameter / 2, with corners 60 degrees apart starting on the Y
            // axis.
            DPoint3d[] shapePoints = new DPoint3d[7];

            shapePoints[0] = DPoint3d.FromXYZ(-drawLength, (drawDiameter / 2.0), 0.0);
            shapePoints[1] = DPoint3d.FromXYZ(-drawLength,
               Math.Sin(Angle.DegreesToRadians(30)) * drawDiameter / 2.0,
               Math.Cos(Angle.DegreesToRadians(30)) * drawDiameter / 2.0);
            shapePoints[2] = DPoint3d.FromXYZ(-drawLength, -1 * shapePoints[1].Y, shapePoints[1].Z);
            shapePoints[3] = DPoint3d.FromXYZ(-drawLength, -1 * (drawDiameter / 2.0), 0.0);
            shapePoints[4] = DPoint3d.FromXYZ(-drawLength, shapePoints[2].Y, -1 * shapePoints[2].Z);
            shapePoints[5] = DPoint3d.FromXYZ(-drawLength, shapePoints[1].Y, shapePoints[4].Z);
            // Repeats the first corner so the shape is closed.
            shapePoints[6] = shapePoints[0];

            ElementHolder shape = app.CreateShapeElement(shapePoints, 0);

            ElementHolder[] holes = new ElementHolder[1];
            DMatrix3d workMatrix;
            workMatrix = new DMatrix3d();
            double radians = Angle.DegreesToRadians(90.0);
            Angle angle = Angle.FromRadians(radians);
            // A 90-degree rotation about axis index 1 is used to turn the bore circle into the
            // hexagon's plane.
            workMatrix.InitRotation(1, angle);

            // The bore is a circle of the port's radius, centred on the hexagon.
            holes[0] = app.CreateEllipseElement(DPoint3d.FromXYZ(-drawLength, 0.0, 0.0),
                (portDiameter / 2.0), (portDiameter / 2), workMatrix, 0);

            shape = app.CreateShapeWithHoles(shape, holes);

            DPoint3d[] edgesToNotDraw=new DPoint3d[0];

            // Projects the holed hexagon by drawLength along local +X, from x = -drawLength back
            // to the cursor origin, and draws no edges.
            gatheredElement.AddProjectedSurfaceWithFaceRemoval(shape, edgesToNotDraw,
               BMdGraphicsType.Default, BMdComponentType.None, drawLength, 
               DPoint3d.FromXYZ(1.0, 0.0, 0.0));

            // The gathered element becomes a single solid, so the list holds one element.
            ElementHolder solid = gatheredElement.Create();

            list.Add(solid);

            if (null != list)
            {
                foreach (ElementHolder holder in list)
                {
                    if (insulation > 0.010)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                    else
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Default, false);
                    }
                }
            }

            return list;

        }
              
        /// <summary>
        /// Unlike the round version, this always creates a fresh list. It may come back empty but
        /// is never null.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> list = this.Draw(0.0);
            this.elementList = new List<ElementHolder>();

            if (null != list)
                this.elementList.AddRange(list);

            if (this.insulation > 0.010)
            {
                list = this.Draw(insulation);

                if (null != list)
                    this.elementList.AddRange(list);
            }

            return this.elementList;
        }
        /// <summary>
        /// The engagement length equals the nut length, which Setup copied into endPrepLength.
        /// </summary>
        public override double EngagementLength
        {
            get
            {
                return endPrepLength;
            }
        }
    }

    /// <summary>
    /// Draws a socket-style cylinder that starts one end-prep length along the port direction from
    /// the port.
    /// </summary>
    public class FemaleEndPrepScript : RoundEndPrepScript
    {
        public FemaleEndPrepScript()
        {
        }
        public override void Setup()
        {
            base.Setup();

            // If no diameter is given, it defaults to 1.2 times the port diameter. For example, a
            // 50 port gives 60.
            if (0.0 == this.endPrepDiameter)
            {
                this.endPrepDiameter = (sourcePort as FluidPort).Diameter * 1.2;
            }
        }
        public override double EngagementLength
        {
            get
            {
                return endPrepLength;
            }
        }
        /// <summary>
        /// The origin is shifted by endPrepLength along the port direction. For example, a port at
        /// 0 with a length of 30 gives an origin 30 units out.
        /// </summary>
        public override DPoint3d GetDrawOrigin()
        {
            DVector3d direction = sourcePort.Direction;
            DPoint3d result = sourcePort.Location;
            // Why is this getting the draw origin from the insertion point?
            // Its because the female endprep can be weird.
            result = DPoint3d.FromSumOf(ref result, ref direction, endPrepLength);
            return result;
        }
        protected override List<ElementHolder> Draw(double insulation)
        {
            DPoint3d origin = this.GetDrawOrigin();
            DMatrix3d orientation = this.EndPrepOrientation;
            // Same radial-gap offset as the round end, but without the zero-dimension check.
            double offset = -1 * ((this.EndPrepDiameter - ((FluidPort)sourcePort).Diameter) / 2.0);
            double drawLength = this.endPrepLength;
            double drawDiameter = this.endPrepDiameter;

            if (insulation > 0.010)
            {
                // With insulation, the offset becomes the negative of the insulation field, and
                // the length is not extended.
                offset = -1 * this.insulation;
                drawDiameter += insulation * 2;
            }
            
            var expDevice = Api.BMECInstanceManager.FindConfigVariableName("OPM_SIMPLE_ENDS");

            List<ElementHolder> workList = null;
            if ("" != expDevice)
            {
                DVector3d endPointCenter = new DVector3d(1.0, 0.0, 0.0);
                orientation.MultiplyInPlace(ref endPointCenter);
                var cylinder = new Equipment.SolidCylinder(drawDiameter, drawDiameter, drawLength, 0.0,
                    origin, endPointCenter);

                workList = cylinder.Create3DElements();
            }
            else
            {
                Equipment.CylindricalShell cylinder = new Equipment.CylindricalShell(origin, orientation,
                        drawLength, drawDiameter, offset, true);
                workList = cylinder.Create3dElements();

            }
            
            if (workList != null)
            {
                foreach (ElementHolder holder in workList)
                {
                    if (insulation > 0.010)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                    else
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Default, false);
                    }
                }
                return workList;
            }
            else
            {
                return null;
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Any length at or below 0.001 yields no geometry and leaves elementList unchanged.
            if (endPrepLength <= 0.001)
                return null; //can't create zero length cylinder

            List<ElementHolder> list = this.Draw(0.0);
            if (list != null)
            {
                // elementList is rebuilt only when the plain draw succeeds.
                this.elementList = new List<ElementHolder>();
                this.elementList.AddRange(list);
            }

            if (this.insulation > 0.010)
            {
                list = this.Draw(insulation);

                if (list != null)
                    this.elementList.AddRange(list);
            } 
            
            return this.elementList;
        }
    }
    /// <summary>
    /// Draws a female body plus a flange ring of FLANGE_DIAMETER by FLANGE_THICKNESS at the outer
    /// end.
    /// </summary>
    public class MechanicalFemaleEndPrepScript : FemaleEndPrepScript
    {
        /// <summary>
        /// Read in Setup after the base has read DIAMETER and LENGTH.
        /// </summary>
        protected double flangeDiameter;
        protected double flangeThickness;
        public MechanicalFemaleEndPrepScript()
        {
        }

        public override void Setup()
        {
            base.Setup();

            this.flangeThickness = ((IECValueContainer)this.instance)["FLANGE_THICKNESS"].DoubleValue;
            this.flangeDiameter = ((IECValueContainer)this.instance)["FLANGE_DIAMETER"].DoubleValue;
            // Replaces whatever diameter the base Setup read or defaulted, so the body is always
            // 0.9 times the flange diameter.
            this.endPrepDiameter = this.flangeDiameter * 0.9;
        }
        public override DPoint3d GetDrawOrigin()
        {
            // The origin sits at endPrepLength minus flangeThickness along the port direction. For
            // example, a length of 100 and thickness of 10 give 90.
            DVector3d direction = sourcePort.Direction;
            DPoint3d result = sourcePort.Location;
            // Why is this getting the draw origin from the insertion point?
            // Its because the female endprep can be weird.
            result = DPoint3d.FromSumOf(ref result, ref direction, endPrepLength-this.flangeThickness);
            return result;           
        }
        
        /// <summary>
        /// This method performs the actual construction of the end geometry.
        /// </summary>
        /// <returns></returns>
        protected override List<ElementHolder> Draw(double insulation)
        {
            DPoint3d origin = this.GetDrawOrigin();
            DMatrix3d orientation = this.EndPrepOrientation;
            double offset = -1 * ((this.endPrepDiameter - ((FluidPort)sourcePort).Diameter) / 2.0);
            // The body covers the end-prep length without the flange. With a length of 100 and a
            // thickness of 10, this is 90.
            double drawLength = this.endPrepLength - this.flangeThickness;
            double drawDiameter = this.endPrepDiameter;
            if (insulation > 0.01)
            {
                drawDiameter += this.insulation * 2;
                drawLength += this.insulation;
                offset += 0.04;
            }
            Equipment.CylindricalShell cylinder = new Equipment.CylindricalShell(origin, orientation,
                    drawLength, drawDiameter, offset, true);
            List<ElementHolder> list = cylinder.Create3dElements();

            // The flange ring uses its own radial gap against the port diameter.
            offset = -1 * ((this.flangeDiameter - ((FluidPort)sourcePort).Diameter) / 2.0);
            drawLength = this.flangeThickness;
            drawDiameter = this.flangeDiameter;
            if (insulation > 0.01)
            {
                drawDiameter += this.insulation * 2;
                drawLength += this.insulation;
                offset += 0.04;
            }
            DVector3d direction = sourcePort.Direction;
            // The flange starts flangeThickness further along the port direction. In the example
            // it starts at 100 and runs for 10.
            origin = DPoint3d.FromSumOf(ref origin, ref direction, this.flangeThickness);
            cylinder = new Equipment.CylindricalShell(origin, orientation,
                    drawLength, drawDiameter, offset, true);

            List<ElementHolder> list2 = cylinder.Create3dElements();

            // Both cylinders must succeed; if either list is null, the whole draw returns null.
            if (list != null && list2 != null)
            {
                list.AddRange(list2);
                foreach (ElementHolder holder in list)
                {
                    if (insulation > 0.010)
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                    else
                    {
                        holder.SetGraphicsType(BMdGraphicsType.Default, false);
                    }
                }
                return list;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Same flow as the female end: the plain draw creates elementList, and the insulated draw
        /// is appended when insulation exceeds 0.010.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> list = this.Draw(0.0);

            if (null != list)
            {
                this.elementList = new List<ElementHolder>();
                this.elementList.AddRange(list);
            }

            if (this.insulation > 0.010)
            {
                list = this.Draw(insulation);

                if (null != list)
                    this.elementList.AddRange(list);
            }

            return this.elementList;
        }
    }
}
