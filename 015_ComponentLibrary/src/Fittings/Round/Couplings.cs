/*
 * Builds the 3D graphics for round-pipe joint pieces: mechanical joint kits, glands, couplers,
 * clamp connectors and seals. Each class reads its sizes from the backing _bmECObject in Setup,
 * and Create3DElements then uses those fields, so Setup has to run first. Create3DElements
 * assembles Cylindrical solids or drawing-helper output, a point-string connection marker and, for
 * the joint kits, construction-only ghost lines into one list of ElementHolder. Elements are
 * tagged as accessory graphics and given component symbology from the same _bmECObject. The seal
 * classes also write the P1/P2 endpoint properties and build a centerline from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;


namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
    {
    /// <summary>
    /// Draws one mechanical joint: a hub cylinder and a wing cylinder set out along +X away from
    /// the origin, a connection point string at the origin, and a ghost line and circle marking
    /// where the mating pipe sits.
    /// </summary>
    public class MechanicalJointKit : Fastener
        {
        /// <summary>
        /// Holds LENGTH scaled by 1.25 in Setup, not the raw property value; every placement below
        /// is a multiple of it.
        /// </summary>
        protected double length;
        /// <summary>
        /// Used as the inner diameter of the hub cylinder and to size the ghost marker.
        /// </summary>
        protected double nominalDia;
        public MechanicalJointKit()
            {
            }

        /// <summary>
        /// Example: LENGTH 4 gives length 5; DIAMETER and NOMINAL_DIAMETER are stored unchanged.
        /// </summary>
        public override void Setup ()
            {
            diameter = _bmECObject.GetDoubleValue ("DIAMETER");
            length = _bmECObject.GetDoubleValue ("LENGTH") * 1.25;
            nominalDia = _bmECObject.GetDoubleValue ("NOMINAL_DIAMETER");
            }

        /// <summary>
        /// Example with DIAMETER 10, NOMINAL_DIAMETER 6 and length 5: innerWingDia is (10 - 6)/2 =
        /// 2, offset.X is 10, the hub is built at x = 10 with length argument 2.5, and the wing at
        /// x = 12.5 with the same length argument.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            double innerCylDia = nominalDia;
            // Half the gap between outer and nominal diameter; it is passed negated to the wing
            // Cylindrical only.
            double innerWingDia = (diameter - innerCylDia)/2;

            // Sets how many lengths the body is pushed out along +X; the hub, the wing and the
            // ghost marker are all placed from offset.X, so changing it moves them together.
            double factor = 2;
            DPoint3d offset = DPoint3d.FromXYZ (length * factor, 0.0, 0.0);
            Cylindrical outerCube = new Cylindrical (innerCylDia, diameter, length/2,
                            DPoint3d.Zero, offset, DVector3d.FromXYZ (1, 0, 0));

            List<ElementHolder> makeElements = new List<ElementHolder> ();

            makeElements.AddRange (outerCube.Create3DElements ());
           
			// The wing starts at offset.X + length/2, where the hub's half-length argument ends;
			// outerCube is reused because the hub's elements are already copied into makeElements.
			outerCube = new Cylindrical (diameter, diameter, length / 2, DPoint3d.Zero
                                , DPoint3d.FromXYZ(offset.X + (length/2), 0.0, 0.0) //  location of the wing
                                , DVector3d.FromXYZ (1, 0, 0), -innerWingDia);
			makeElements.AddRange (outerCube.Create3DElements ());


            BMApplication bmApp = new BMApplication ();
            // Connection marker at the origin facing -X with +Z as its second vector, on the
            // opposite side from the body, which lies along +X.
            ElementHolder ph = bmApp.CreatePointStringElement (DPoint3d.FromXYZ (0, 0, 0), DVector3d.FromXYZ (-1, 0, 0), DVector3d.FromXYZ (0, 0, 1));
            makeElements.Add (ph);

            // Runs before the ghost elements are added, so the ghost loop below sets the accessory
            // type on them itself.
            foreach (ElementHolder e in makeElements)
                e.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);

            //Add the ghost geometry for the mating pipe

            double ghostRadius = (nominalDia * 1.20) * BMEndPrepHelper.NDConversionFactor ();
            double ghostLineRadius = ((nominalDia)/8) * BMEndPrepHelper.NDConversionFactor ();

			ElementHolder ghostLine = bmApp.CreateLineElement (DPoint3d.FromXYZ (offset.X, 0.00, 0.00), DPoint3d.FromXYZ (offset.X , 0.00, ghostRadius));
            ElementHolder ghostCircle = bmApp.CreateEllipseElement (DPoint3d.FromXYZ (offset.X, 0.00, ghostRadius), ghostLineRadius, ghostLineRadius, DMatrix3d.Identity, 1);

            List<ElementHolder> ghostElements = new List<ElementHolder> ();
            // Only non-null holders are kept, so the loop below can set Construction on each
            // without a null check.
            if (ghostLine != null)
                ghostElements.Add (ghostLine);

            if (ghostCircle != null)
                ghostElements.Add (ghostCircle);

            foreach (ElementHolder ghostHolder in ghostElements)
                {
                // Marks the ghost line and circle as construction geometry, separate from the
                // solid body of the fitting.
                ghostHolder.Construction = true;
                ghostHolder.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);

                }

            makeElements.AddRange (ghostElements);


            // Applied last so the symbology covers the solids, the marker and the ghost elements
            // alike.
            BaseGeometry.SetSymbologyForElementTypes (makeElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
            return makeElements;
            }
        }
        
    /// <summary>
    /// Draws the same hub, wing and ghost marker as MechanicalJointKit, then a second hub, wing and
    /// ghost one full length further along +X.
    /// </summary>
    public class MechanicalCoupledJointKit : Fastener
        {
        protected double length;
        protected double nominalDia;
        public MechanicalCoupledJointKit()
            {
            }

        public override void Setup()
            {
            diameter = _bmECObject.GetDoubleValue("DIAMETER");
            // Same 1.25 scaling as MechanicalJointKit, so both joint kits line up for equal LENGTH
            // values.
            length = _bmECObject.GetDoubleValue("LENGTH") * 1.25;
            nominalDia = _bmECObject.GetDoubleValue("NOMINAL_DIAMETER");
            }

        /// <summary>
        /// Example with length 5: the first hub is at x = 10 and its wing at 12.5, the second hub
        /// at 15 and its wing at 17.5, and the ghosts stand at x = 10 and 15; both pairs share
        /// innerWingDia and the ghost sizes.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            // The list this base call returns is not kept; the result holds only what is built
            // below.
            base.Create3DElements();

            double innerCylDia = nominalDia;
            double innerWingDia = (diameter - innerCylDia) / 2;

            double factor = 2;
            DPoint3d offset = DPoint3d.FromXYZ(length * factor, 0.0, 0.0);
            Cylindrical outerCube = new Cylindrical(innerCylDia, diameter, length / 2,
                            DPoint3d.Zero, offset, DVector3d.FromXYZ(1, 0, 0));

            List<ElementHolder> makeElements = new List<ElementHolder>();
            makeElements.AddRange(outerCube.Create3DElements());

            outerCube = new Cylindrical(diameter, diameter, length / 2, DPoint3d.Zero, DPoint3d.FromXYZ(offset.X + (length / 2), 0.0, 0.0), DVector3d.FromXYZ(1, 0, 0),
                -innerWingDia); //  location of the wing
            makeElements.AddRange(outerCube.Create3DElements());

            BMApplication bmApp = new BMApplication();
            ElementHolder ph = bmApp.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
            makeElements.Add(ph);

            //Add the ghost geometry for the mating pipe

            double ghostRadius = (nominalDia * 1.20) * BMEndPrepHelper.NDConversionFactor();
            double ghostLineRadius = ((nominalDia) / 8) * BMEndPrepHelper.NDConversionFactor();

            ElementHolder ghostLine = bmApp.CreateLineElement(DPoint3d.FromXYZ(offset.X, 0.00, 0.00), DPoint3d.FromXYZ(offset.X, 0.00, ghostRadius));
            ElementHolder ghostCircle = bmApp.CreateEllipseElement(DPoint3d.FromXYZ(offset.X, 0.00, ghostRadius), ghostLineRadius, ghostLineRadius, DMatrix3d.Identity, 1);

            List<ElementHolder> ghostElements = new List<ElementHolder>();
            if (ghostLine != null)
                ghostElements.Add(ghostLine);

            if (ghostCircle != null)
                ghostElements.Add(ghostCircle);

            foreach (ElementHolder ghostHolder in ghostElements)
            {
                ghostHolder.Construction = true;
                ghostHolder.SetGraphicsType(BMdGraphicsType.TypeAccessory, false);

            }

            makeElements.AddRange(ghostElements);

            // Second hub at offset.X + length, one full length after the first hub, reusing
            // innerCylDia and the same length argument.
            outerCube = new Cylindrical(innerCylDia, diameter, length / 2,
                            DPoint3d.Zero, DPoint3d.FromXYZ(offset.X + length, 0.0, 0.0), DVector3d.FromXYZ(1, 0, 0));
            makeElements.AddRange(outerCube.Create3DElements());

            outerCube = new Cylindrical(diameter, diameter, length / 2, DPoint3d.Zero,
            DPoint3d.FromXYZ(offset.X + length + (length*0.5), 0.0, 0.0), 
            DVector3d.FromXYZ(1, 0, 0), -innerWingDia); //  location of the wing
            makeElements.AddRange(outerCube.Create3DElements());

            //Add the ghost geometry for the mating pipe

            ghostLine = bmApp.CreateLineElement(DPoint3d.FromXYZ(offset.X + length, 0.00, 0.00), DPoint3d.FromXYZ(offset.X + length, 0.00, ghostRadius));
            ghostCircle = bmApp.CreateEllipseElement(DPoint3d.FromXYZ(offset.X + length, 0.00, ghostRadius), ghostLineRadius, ghostLineRadius, DMatrix3d.Identity, 1);

            // A new list is created so the first ghost pair, already copied into makeElements, is
            // not processed again.
            ghostElements = new List<ElementHolder>();
            if (ghostLine != null)
                ghostElements.Add(ghostLine);

            if (ghostCircle != null)
                ghostElements.Add(ghostCircle);

            foreach (ElementHolder ghostHolder in ghostElements)
            {
                ghostHolder.Construction = true;
                ghostHolder.SetGraphicsType(BMdGraphicsType.TypeAccessory, false);

            }

            makeElements.AddRange(ghostElements);

            // Covers every element, including both ghost pairs, which already had the accessory
            // type set in their own loops.
            foreach (ElementHolder e in makeElements)
                e.SetGraphicsType(BMdGraphicsType.TypeAccessory, false);

            BaseGeometry.SetSymbologyForElementTypes(makeElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
            return makeElements;
            }
        }
    /// <summary>
    /// Draws a hub and wing pair starting at the origin, using raw LENGTH with no 1.25 scaling.
    /// </summary>
    public class Gland : Fastener
        {
        protected double length;
        protected double nominalDia;

        public Gland () { }

        public override void Setup ()
            {
            diameter = _bmECObject.GetDoubleValue ("DIAMETER");
            length = _bmECObject.GetDoubleValue ("LENGTH");
            nominalDia = _bmECObject.GetDoubleValue ("NOMINAL_DIAMETER");
            }

        /// <summary>
        /// Example with length 4: the hub is built at x = 0 with length argument 2 and the wing at
        /// x = 2; the marker stays at the origin facing -X.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            double innerCylDia = nominalDia;
            double innerWingDia = (diameter - innerCylDia)/2;

            Cylindrical outerCube = new Cylindrical (innerCylDia, diameter, length/2,
                            DPoint3d.Zero, DPoint3d.Zero, DVector3d.FromXYZ (1, 0, 0));

            List<ElementHolder> makeElements = new List<ElementHolder> ();
            makeElements.AddRange (outerCube.Create3DElements ());
			outerCube = new Cylindrical (diameter, diameter, length / 2, DPoint3d.Zero,
                            DPoint3d.FromXYZ(length/2, 0.0, 0.0), DVector3d.FromXYZ (1, 0, 0), -innerWingDia);

			makeElements.AddRange (outerCube.Create3DElements ());

            BMApplication bmApp = new BMApplication ();
            ElementHolder ph = bmApp.CreatePointStringElement (DPoint3d.FromXYZ (0, 0, 0), DVector3d.FromXYZ (-1, 0, 0), DVector3d.FromXYZ (0, 0, 1));
            makeElements.Add (ph);

            foreach (ElementHolder e in makeElements)
                e.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);
			BaseGeometry.SetSymbologyForElementTypes (makeElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
            return makeElements;
            }
        }

    /// <summary>
    /// Keeps Gland's Setup and fields; only the placement of the pair differs.
    /// </summary>
    public class SplitGland : Gland
        {
        /// <summary>
        /// Shifts the pair one full length along +X: hub at x = length and wing at 1.5 × length, so
        /// length 4 gives 4 and 6, leaving a gap from the origin marker.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            double innerCylDia = nominalDia;
            double innerWingDia = (diameter - innerCylDia)/2;
            Cylindrical outerCube = new Cylindrical (innerCylDia, diameter, length/2, DPoint3d.Zero,
                            DPoint3d.FromXYZ(length, 0.0, 0.0), DVector3d.FromXYZ (1, 0, 0));

            List<ElementHolder> makeElements = new List<ElementHolder> ();
            makeElements.AddRange (outerCube.Create3DElements ());

			outerCube = new Cylindrical(diameter, diameter, length / 2, DPoint3d.Zero, 
                            DPoint3d.FromXYZ(length*3/2, 0.0, 0.0), DVector3d.FromXYZ (1, 0, 0), -innerWingDia);

			makeElements.AddRange (outerCube.Create3DElements ());

            BMApplication bmApp = new BMApplication ();
            ElementHolder ph = bmApp.CreatePointStringElement (DPoint3d.FromXYZ (0, 0, 0), DVector3d.FromXYZ (-1, 0, 0), DVector3d.FromXYZ (0, 0, 1));
            makeElements.Add (ph);
            foreach (ElementHolder e in makeElements)
                e.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);

			BaseGeometry.SetSymbologyForElementTypes (makeElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
            return makeElements;
            }
        }
    /// <summary>
    /// Draws a single wing cylinder spanning the full LENGTH; its Setup does not read
    /// NOMINAL_DIAMETER.
    /// </summary>
    public class Coupler : Fastener
        {
        protected double length;
        public Coupler () { }

        public override void Setup ()
            {
            diameter = _bmECObject.GetDoubleValue ("DIAMETER");
            length = _bmECObject.GetDoubleValue ("LENGTH");
            }
        public override List<ElementHolder> Create3DElements ()
            {

            List<ElementHolder> makeElements = new List<ElementHolder> ();

            // Works out to 0.075 × diameter; diameter 10 gives 0.75, passed negated to the
            // Cylindrical.
            double wingDia = (diameter - (diameter * 0.85))/2;
			Cylindrical outerCube = new Cylindrical (diameter, diameter, length, DPoint3d.Zero,
                            DPoint3d.FromXYZ (-length/2, 0.0, 0.0), DVector3d.FromXYZ (1, 0, 0), -wingDia);

			makeElements.AddRange (outerCube.Create3DElements ());

            BMApplication bmApp = new BMApplication ();
            // The marker sits at -length/2, where the cylinder is placed, not at the origin as in
            // the other fastener classes here.
            ElementHolder ph = bmApp.CreatePointStringElement (DPoint3d.FromXYZ (-length/2, 0, 0), DVector3d.FromXYZ (-1, 0, 0), DVector3d.FromXYZ (0, 0, 1));
            makeElements.Add (ph);
            foreach (ElementHolder e in makeElements)
                e.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);
            BaseGeometry.SetSymbologyForElementTypes (makeElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);

            return makeElements;
            }
        }

    /// <summary>
    /// Adds nothing of its own; it sets up and draws exactly as SplitGland.
    /// </summary>
    public class RestraintGland : SplitGland
        {
        public RestraintGland()
            {
            }
        }

	/// <summary>
	/// Inherits through RestraintGland, so it also draws exactly as SplitGland.
	/// </summary>
	public class MegaLug : RestraintGland
		{
		public MegaLug()
			{
			}
		}

    /// <summary>
    /// Hands the clamp geometry to DrawClamp and adds optional insulation and a connection marker.
    /// </summary>
    public class ClampConnector : Fastener
        {
        /// <summary>
        /// Filled from DIAMETER in Setup; this class's geometry uses it rather than the inherited
        /// diameter field.
        /// </summary>
        protected double componentDiameter;
        protected double length;

        public ClampConnector()
            {
            }

        /// <summary>
        /// Any exception inside the try is swallowed and the list is returned as built so far,
        /// which can be empty or lack the connection marker.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> compElements = new List<ElementHolder>();
            try
                {
                DrawClamp drawClamp = new DrawClamp(componentDiameter, length);
                List<ElementHolder> eHolders = drawClamp.Create3DElements();
                if (eHolders != null)
                    {
                    foreach (ElementHolder h in eHolders)
                        {
                        h.SetGraphicsType(BMdGraphicsType.TypeAccessory, false);
                        }
                    compElements.AddRange(eHolders);
                    }

                // Only thickness above 0.001 adds insulation, so zero or tiny values add nothing;
                // the insulation holders do not pass through the accessory loop above.
                if (insulationThickness > 0.001)
                    {
                    compElements.AddRange(drawClamp.CreateInsulation(insulationThickness));
                    }

                // Symbology is applied before the point string is added below, so the marker is
                // not in the list this call sees.
                BaseGeometry.SetSymbologyForElementTypes(compElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);

                // Segment for connecting
                BMApplication application = new BMApplication();
                {
                ElementHolder makeElement = application.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                compElements.Add(makeElement);
                } 
                }

            catch (System.Exception)
                {
                }
            return compElements;
            }

        public override void Setup()
            {
            base.Setup();

            componentDiameter = _bmECObject.GetDoubleValue("DIAMETER");
            length = _bmECObject.GetDoubleValue("LENGTH");

            // When the instance is writable, P1 is pinned at the origin, where the connection
            // marker is drawn.
            if (!_bmECObject.Instance.IsReadOnly)
                {
                _bmECObject.SetDoubleValue("P1_X", 0);
                _bmECObject.SetDoubleValue("P1_Y", 0);
                _bmECObject.SetDoubleValue("P1_Z", 0);
                }
            }
        }

    /// <summary>
    /// Setup chains through ClampConnector.Setup, which fills componentDiameter and length, then
    /// reads WIDTH and THICKNESS for the bolted helper.
    /// </summary>
    public class ClampConnectorBolted : ClampConnector
        {
        protected double clampWidth;
        protected double clampThickness;

        public ClampConnectorBolted ()
            {
            }

        public override void Setup()
            {
            base.Setup();

            clampWidth = _bmECObject.GetDoubleValue("WIDTH");
            clampThickness = _bmECObject.GetDoubleValue("THICKNESS");
            }

        /// <summary>
        /// Same flow as ClampConnector.Create3DElements with DrawBoltedClamp: symbology is set
        /// before the marker is added, and exceptions are swallowed.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> compElements = new List<ElementHolder>();
            try
                {
                DrawBoltedClamp drawClamp = new DrawBoltedClamp(componentDiameter, length, clampWidth, clampThickness);
                List<ElementHolder> eHolders = drawClamp.Create3DElements();
                if (eHolders != null)
                    {
                    foreach (ElementHolder h in eHolders)
                        {
                        h.SetGraphicsType(BMdGraphicsType.TypeAccessory, false);
                        }
                    compElements.AddRange(eHolders);
                    }

                if (insulationThickness > 0.001)
                    {
                    compElements.AddRange(drawClamp.CreateInsulation(insulationThickness));
                    }

                BaseGeometry.SetSymbologyForElementTypes(compElements, 0, -1, BMSymbolBasisType.Component, _bmECObject);

                // Segment for connecting
                BMApplication application = new BMApplication();
                {
                ElementHolder makeElement = application.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                compElements.Add(makeElement);
                }
                }

            catch (System.Exception)
                {
                }
            return compElements;
            }
        }

    /// <summary>
    /// Derives from PipingComponent rather than Fastener, declares its own diameter and length, and
    /// keeps two endpoints symmetric about the origin.
    /// </summary>
    public class Seal : PipingComponent
        {
        protected double diameter;
        protected double length;

        public Seal () { }

        public override void Setup ()
            {
            diameter = _bmECObject.GetDoubleValue ("DIAMETER");
            length = _bmECObject.GetDoubleValue ("LENGTH");
            // Example: LENGTH 4 stores P1 (-2, 0, 0) and P2 (2, 0, 0); a read-only instance keeps
            // whatever endpoints it already holds.
            if (!_bmECObject.Instance.IsReadOnly)
                {
                _bmECObject.SetDoubleValue ("P1_X", -(length/2));
                _bmECObject.SetDoubleValue ("P1_Y", 0.0);
                _bmECObject.SetDoubleValue ("P1_Z", 0.0);
                _bmECObject.SetDoubleValue ("P2_X", (length/2));
                _bmECObject.SetDoubleValue ("P2_Y", 0.0);
                _bmECObject.SetDoubleValue ("P2_Z", 0.0);
                }
            }
        /// <summary>
        /// Reads back the stored P1/P2 rather than recomputing them from length, transforms each
        /// with TransformPointWorld, and returns one segment between them; any exception leaves the
        /// result null.
        /// </summary>
        public override CenterlineTraversal GetCenterlineTraversal (bool scaleToUORs)
            {
            CenterlineTraversal traversal = null;
            try
                {
                DPoint3d tempP1 = DPoint3d.Zero;
                DPoint3d tempP2 = DPoint3d.Zero;
                tempP1.x = _bmECObject.GetDoubleValue ("P1_X");
                tempP1.y = _bmECObject.GetDoubleValue ("P1_Y");
                tempP1.z = _bmECObject.GetDoubleValue ("P1_Z");
                tempP2.x = _bmECObject.GetDoubleValue ("P2_X");
                tempP2.y = _bmECObject.GetDoubleValue ("P2_Y");
                tempP2.z = _bmECObject.GetDoubleValue ("P2_Z");

                DPoint3d tempP1World = TransformPointWorld (tempP1, scaleToUORs);
                DPoint3d tempP2World = TransformPointWorld (tempP2, scaleToUORs);

                traversal = new CenterlineTraversal ();
                traversal.AddSegment (new CenterlineTraversalSegment (tempP1World, tempP2World));
                }
            catch
                {
                }
            return traversal;
            }
        }

    /// <summary>
    /// Draws a body between the two Seal endpoints, construction ridge lines on both faces, and a
    /// connection marker at each end.
    /// </summary>
    public class Gasket : Seal
        {
        public Gasket () { }
        public override void Setup ()
            {
            base.Setup ();
            }

        /// <summary>
        /// The elements field is replaced on every call, so geometry from an earlier call is not
        /// carried over.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            elements = new List<ElementHolder> ();

            BMApplication bmApp = new BMApplication ();
            try
                {
                DPoint3d start = DPoint3d.FromXYZ (-(length/2), 0, 0);
                // DrawCone gets equal start and end diameters, so the body has one diameter along
                // its whole length.
                DrawCone drawCone = new DrawCone (start, diameter, diameter, length, 0, BMdCursorDirection.Horizontal);
                List<ElementHolder> gaskets = drawCone.Create3DElements ();

                // Example with length 4 and diameter 10: start.X is -2, points[2] is (-2, 0, 8),
                // points[1] is (-3.667, 0, 10), points[0] is (-3.667, 0, 12), and points 3 to 5
                // mirror these in Z, giving a six-point profile from z 12 down to z -12.
                DPoint3d[] points = new DPoint3d[6];
                points[2] = DPoint3d.FromXYZ (start.X, 0, (diameter*0.8));
                points[1] = DPoint3d.FromXYZ (points[2].X - (diameter/6), 0, (points[2].Z + (diameter/5)));
                points[0] = DPoint3d.FromXYZ (points[1].X, 0, (points[1].Z + (diameter/5)));
                points[3] = DPoint3d.FromXYZ (points[2].X, points[2].Y, -(points[2].Z));
                points[4] = DPoint3d.FromXYZ (points[1].X, points[1].Y, -(points[1].Z));
                points[5] = DPoint3d.FromXYZ (points[0].X, points[0].Y, -(points[0].Z));

                // Math.Pow(-1, i) is 1 on the first pass, so the first line is drawn on the -X
                // side unchanged; on the second pass every X is negated in place, mirroring the
                // profile to the +X face (x 2 and 3.667 in the example).
                for (int i = 0; i < 2; i++)//double ridge lines on either side
                    {
                    points[0].X = points[0].X * Math.Pow (-1, i);
                    for (int j = 0; j < 5; j++)
                        {
                        points[j+1].X = points[j+1].X * Math.Pow (-1, i);
                        }
                    ElementHolder makeLine = bmApp.CreateLineStringElement (points);
                    if (makeLine != null)
                        makeLine.Construction = true;
                    gaskets.Add (makeLine);
                    }

                //Add 2 end point strings
                ElementHolder connect = bmApp.CreatePointStringElement (DPoint3d.FromXYZ (-(length/2), 0, 0), DVector3d.FromXYZ (-1, 0, 0), DVector3d.FromXYZ (0, 0, 1));
                gaskets.Add (connect);
                // This marker at +length/2 facing +X matches P2 from Setup, as the one above at
                // -length/2 matches P1.
                connect = bmApp.CreatePointStringElement (DPoint3d.FromXYZ(length/2, 0, 0), DVector3d.FromXYZ(1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                gaskets.Add (connect);
                if (gaskets != null)
                    {
                    foreach (ElementHolder h in gaskets)
                        {
                        h.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);
                        }
                    elements.AddRange (gaskets);
                    }

                BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
                }
            catch (System.Exception)
                {
                }
            return elements;
            }
        }

    /// <summary>
    /// A seal of zero length: no body, only connection markers at the origin.
    /// </summary>
    public class InternalGasket : Seal
        {
        public InternalGasket () { }
        /// <summary>
        /// Does not call Seal.Setup, so DIAMETER and LENGTH are not read; when writable, both
        /// endpoints are pinned at the origin, so the inherited centerline has coinciding ends.
        /// </summary>
        public override void Setup ()
            {
            if (!_bmECObject.Instance.IsReadOnly)
                {
                _bmECObject.SetDoubleValue("P1_X", 0);
                _bmECObject.SetDoubleValue("P1_Y", 0);
                _bmECObject.SetDoubleValue("P1_Z", 0);

                _bmECObject.SetDoubleValue("P2_X", 0);
                _bmECObject.SetDoubleValue("P2_Y", 0);
                _bmECObject.SetDoubleValue("P2_Z", 0);
                }
            }

        /// <summary>
        /// Only two point strings at the origin facing -X and +X, the same pair Gasket places at
        /// its ends, here with no gap between them.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            elements = new List<ElementHolder> ();

            BMApplication bmApp = new BMApplication ();
            try
                {
                List<ElementHolder> gaskets = new List<ElementHolder> ();
				ElementHolder connect = bmApp.CreatePointStringElement(DPoint3d.Zero, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                gaskets.Add (connect);
				connect = bmApp.CreatePointStringElement(DPoint3d.Zero, DVector3d.FromXYZ(1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                gaskets.Add (connect);

                if (gaskets != null)
                    {
                    foreach (ElementHolder h in gaskets)
                        {
                        h.SetGraphicsType (BMdGraphicsType.TypeAccessory, false);
                        }
                    elements.AddRange (gaskets);
                    }

                BaseGeometry.SetSymbologyForElementTypes (elements, 0, -1, BMSymbolBasisType.Component, _bmECObject);
                }
            catch (System.Exception)
                {
                }
            return elements;
            }
        }
    }
