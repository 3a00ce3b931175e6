/*
 * Models a flexible duct connector as an HVAC component whose cross-section is rectangular, round
 * or oval, with a main port at the origin and a run port one length along x. Setup reads the
 * sizing properties through setFittingDefaults, forces the run size to match the main size, swaps
 * in port objects of the matching shape class when the connection type changes, and rebuilds the
 * placement points and the EC object's port list. Create3DElements calls Setup and then builds the
 * body surface with evenly spaced cloth rings, an optional insulation shell, end preps and an
 * optional center line. The dimension fields are shared state: CreateInsulation enlarges them in
 * place, and the next Setup reloads them from the properties.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class HvacFlexibleConnector : HvacComponent
        {
        /// <summary>
        /// Values of the CONNECTION_TYPE property that select the shape; a non-empty value other
        /// than these matches none of the shape branches below.
        /// </summary>
        private const string conTypeRectangular = "RECTANGULAR";
        private const string conTypeRound = "ROUND";
        private const string conTypeOval = "OVAL";
        /// <summary>
        /// Sizes loaded from the component's properties by setFittingDefaults; Setup and
        /// CreateInsulation change some of them afterwards, so they hold the current drawing size
        /// rather than the stored property value.
        /// </summary>
        private double length;
        private double mainHeight;
        private double mainWidth;
        private double runHeight;
        private double runWidth;
        private double mainDiameter;
        private double runDiameter;
        /// <summary>
        /// Null until the first Setup, which is how Setup tells a first run from a later change of
        /// shape.
        /// </summary>
        private String connectionType;

        /// <summary>
        /// One main/run pair per shape, created on demand and kept, so switching back to a shape
        /// reuses the same port objects.
        /// </summary>
        private RectangularGasPort mainPort_rect = null;
        private RectangularGasPort runPort_rect = null;
        private RoundGasPort mainPort_round = null;
        private RoundGasPort runPort_round = null;
        private OvalGasPort mainPort_oval = null;
        private OvalGasPort runPort_oval = null;

        /// <summary>
        /// Number of cloth rings each Draw...Cloth method adds along the connector body.
        /// </summary>
        int flexcount = 9;
        /// <summary>
        /// Starts with a rectangular pair, so on the first Setup, when connectionType is still
        /// null, the shape in effect is taken as rectangular from port 0.
        /// </summary>
        public HvacFlexibleConnector()
            {
            mainPort_rect = new RectangularGasPort();
			mainPort_rect.ID = 1;
			mainPort_rect.Name = "MAIN_PORT";
			runPort_rect = new RectangularGasPort();
			runPort_rect.ID = 2;
			runPort_rect.Name = "RUN_PORT";
            _ports.Add(mainPort_rect);
            _ports.Add(runPort_rect);
            }

        /// <summary>
        /// Reads every sizing property, defaults an empty CONNECTION_TYPE to RECTANGULAR and
        /// mirrors it into COMPONENT_SHAPE. The run sizes are then forced to equal the main sizes
        /// and written back only when they differ, so the connector's two ends always match; for
        /// example RUN_WIDTH 10 with MAIN_WIDTH 12 becomes 12.
        /// </summary>
        private void setFittingDefaults()
			{
			length = GetPropertyAsDouble("LENGTH", true);
			mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
			mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
			runHeight = GetPropertyAsDouble("RUN_HEIGHT", true);
			runWidth = GetPropertyAsDouble("RUN_WIDTH", true);
			mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
			runDiameter = GetPropertyAsDouble("RUN_DIAMETER", true);
            connectionType = GetPropertyAsString("CONNECTION_TYPE", true);
            if (connectionType.Equals(""))
                connectionType = conTypeRectangular;
            SetPropertyAsString("COMPONENT_SHAPE", connectionType, true);
			if (runHeight != mainHeight)
				{
				runHeight = mainHeight;
				SetPropertyAsDouble("RUN_HEIGHT", runHeight, true);
				}
			if (runWidth != mainWidth)
				{
				runWidth = mainWidth;
				SetPropertyAsDouble("RUN_WIDTH", runWidth, true);
				}
			if (runDiameter != mainDiameter)
				{
				runDiameter = mainDiameter;
				SetPropertyAsDouble("RUN_DIAMETER", runDiameter, true);
				}
			}

        /// <summary>
        /// Builds one straight surface from identical start and end sections sized from the main
        /// dimensions, over the full length. With insulation false it first empties _elements and
        /// adds the cloth rings; with true it draws the insulation shell from the enlarged sizes
        /// and adds no rings. Any exception is swallowed and the elements gathered so far are
        /// returned.
        /// </summary>
        private List<ElementHolder> Create3DProfile(bool insulation)
            {
            List<ElementHolder> eh = new List<ElementHolder>();
            try
                {
                if (!insulation)
                    _elements.Clear();
				BMGatheredElement gElement = _app.CreateGatheredElement();
				gElement.isHVAC = true;
				BMechEndData endData = new BMechEndData();
                // Round uses the diameter for both width and depth; rectangular and oval use the
                // main width and height.
                if (connectionType.Equals(conTypeRectangular))
                    {
					endData.Width = mainWidth;
					endData.Depth = mainHeight;
					endData.Shape = BMdEndShape.BMdEndShapeRectangular;
                    }
                else if (connectionType.Equals(conTypeRound))
                    {
					endData.Width = mainDiameter;
					endData.Depth = mainDiameter;
					endData.Shape = BMdEndShape.BMdEndShapeCircular;
                    }
                else if (connectionType.Equals(conTypeOval))
                    {
					endData.Width = mainWidth;
					endData.Depth = mainHeight;
					endData.Shape = BMdEndShape.BMdEndShapeOval;
                    }
                endData.Discipline = this._discipline;

				gElement.Cursor.Initialize();
				gElement.Cursor.Location = Bentley.Geometry.DPoint3d.Zero;

				gElement.AddSurface(endData, endData, Bentley.Geometry.DPoint3d.Zero, BMdGraphicsType.BMdGraphicsTypeShape, BMdComponentType.BMdComponentTypeJoint, length);
                eh.Add(gElement.Create());

                // Runs for both the body pass and the insulation pass.
                CalculateOutsideSurfaceArea(gElement.SurfaceArea);

                if (!insulation)
                    {
                    if (connectionType.Equals(conTypeRectangular))
                        eh.AddRange(DrawRectangularCloth());
                    else if (connectionType.Equals(conTypeRound))
                        eh.AddRange(DrawRoundCloth());
                    else if (connectionType.Equals(conTypeOval))
                        eh.AddRange(DrawOvalCloth());
                    }

                SetTypeAndSymbology(ref eh, BMdGraphicsType.BMdGraphicsTypeShape);
                }
            catch (System.Exception)
                {
                }
            return eh;
            }

        /// <summary>
        /// Draws a single line from port 0 to port 1, which Setup places at the origin and at
        /// (length, 0, 0); with fewer than two ports the list stays empty.
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
            {
            List<ElementHolder> e = new List<ElementHolder>();
            if (_ports.Count > 1)
                {
                e.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
                }

            if (e != null)
                {
                SetTypeAndSymbology(ref e, BMdGraphicsType.BMdGraphicsTypeCenterline);
                }
            return e;
            }

        /// <summary>
        /// Draws a closed rectangle a quarter unit larger than the main section in width and
        /// height, lying at x = 0, then adds flexcount copies. Each copy is cloned from the
        /// previous one and offset by spacing along x, so offsets accumulate: with length 20,
        /// spacing is 2 and the nine rings sit at x = 2, 4, ... 18. The starting outline itself is
        /// not added to the result.
        /// </summary>
        private List<ElementHolder> DrawRectangularCloth()
            {
            List<ElementHolder> cEH = new List<ElementHolder>();
            double spacing = length * (.10);
            double W = mainWidth + 0.25;
            double D = mainHeight + 0.25;

            DPoint3d[] lp = new DPoint3d[5];
            lp[0] = DPoint3d.FromXYZ(0.0, (-W / 2.0), (-D / 2.0));
            lp[1] = DPoint3d.FromXYZ(0.0, (W / 2.0), (-D / 2.0));
            lp[2] = DPoint3d.FromXYZ(0.0, (W / 2.0), (D / 2.0));
            lp[3] = DPoint3d.FromXYZ(0.0, (-W / 2.0), (D / 2.0));
            // Repeating the first point closes the outline.
            lp[4] = lp[0];

            ElementHolder e = _app.CreateLineStringElement(lp);

            DMatrix3d m;
            m = DMatrix3d.Identity;
            m.InitIdentity();
            for (int i = 0; i < flexcount; i++)
                {
                DPoint3d dp = DPoint3d.FromXYZ(spacing, 0.0, 0.0);
                ElementHolder eh = (ElementHolder)e.Clone();
                _app.TranslateElement(eh, m, dp);
                cEH.Add(eh);
                e = eh;
                }
            return cEH;
            }

        /// <summary>
        /// Same ring layout as the rectangular version, but each ring is a full circle whose
        /// diameter is the main diameter plus 0.125.
        /// </summary>
        private List<ElementHolder> DrawRoundCloth()
            {
            List<ElementHolder> cEH = new List<ElementHolder>();
            double spacing = length * (.10);
            double D = mainDiameter + 0.125;

            DPoint3d vertex = DPoint3d.Zero;
            DMatrix3d m;
            m = DMatrix3d.Identity;
            DVector3d r0 = new DVector3d(), r1 = new DVector3d(), r2 = new DVector3d();
            r0.x = 0; r0.y = 0; r0.z = 1;
            r1.x = 1; r1.y = 0; r1.z = 0;
            r2.x = 0; r2.y = 1; r2.z = 0;
            // The row matrix orients the arc; m is reset to identity afterwards because the same
            // variable then serves as the translation matrix.
            m.InitRows(ref r0, ref r1, ref r2);
            ElementHolder e = _app.CreateArcElement(vertex, D / 2.0, D / 2.0, m, 0.0, Angle.TWOPI.Degrees);
            m.InitIdentity();
            for (int i = 0; i < flexcount; i++)
                {
                DPoint3d dp = DPoint3d.FromXYZ(spacing, 0.0, 0.0);
                ElementHolder eh = (ElementHolder)e.Clone();
                _app.TranslateElement(eh, m, dp);
                cEH.Add(eh);
                e = eh;
                }
            return cEH;
            }
        /// <summary>
        /// Same ring layout using a flat oval a quarter unit larger than the main width and height,
        /// created with an identity matrix.
        /// </summary>
        private List<ElementHolder> DrawOvalCloth()
            {
            List<ElementHolder> cEH = new List<ElementHolder>();
            double spacing = length * (.10);
            double W = mainWidth + 0.25;
            double D = mainHeight + 0.25;

            DPoint3d vertex = DPoint3d.Zero;
            DMatrix3d m;
            m = DMatrix3d.Identity;
            m.InitIdentity();
            ElementHolder e = _app.CreateFlatOvalElement(vertex, W, D, m, 0);
            for (int i = 0; i < flexcount; i++)
                {
                DPoint3d dp = DPoint3d.FromXYZ(spacing, 0.0, 0.0);
                ElementHolder eh = (ElementHolder)e.Clone();
                _app.TranslateElement(eh, m, dp);
                cEH.Add(eh);
                e = eh;
                }
            return cEH;
            }
		/// <summary>
		/// Rebuilds all graphics from scratch: surface area and _elements are reset, Setup
		/// refreshes sizes and ports, then the body, the insulation when its thickness is nonzero,
		/// the end preps and the optional center line are appended in that order. The insulation
		/// pass comes after the body because CreateInsulation enlarges the shared sizes in place.
		/// Exceptions are swallowed, so a failure returns whatever was added before it.
		/// </summary>
		public override List<ElementHolder> Create3DElements()
			{
			this.surfaceArea = 0.0;
			_elements = new List<ElementHolder>();
			try
				{
                Setup();

				List<ElementHolder> prof = Create3DProfile(false);
				if (prof != null)
					{
					_elements.AddRange(prof);
					}
				if (_insulationThickness != 0)
					{
					List<ElementHolder> insul = new List<ElementHolder>();
					insul = CreateInsulation();
					SetTypeAndSymbology(ref insul, BMdGraphicsType.BMdGraphicsTypeInsulation);
					if (insul != null)
						{
						_elements.AddRange(insul);
						}
					}
				_elements.AddRange(CreateHvacEndPreps());

				if (_addcenterline)
					{
					_elements.AddRange(CreateCenterLine());
					}
				}
			catch (System.Exception)
				{
				}
			return _elements;
			}

		/// <summary>
		/// Records the shape in effect before reloading: the previous connectionType, or on the
		/// first call the class of port 0. After setFittingDefaults, if the loaded shape differs,
		/// the port pair of the new shape replaces the old one both in _ports and in the EC object.
		/// Both ports are then positioned and sized, the placement points are rebuilt and the EC
		/// object's port list is replaced.
		/// </summary>
		public override void Setup()
            {
            // determine connectiontype from old ports
            string currentConnectionType = connectionType;
			if (currentConnectionType == null)
				{
				if (_ports[0].GetType() == typeof(RectangularGasPort))
					currentConnectionType = conTypeRectangular;
				else if (_ports[0].GetType() == typeof(RoundGasPort))
					currentConnectionType = conTypeRound;
				else if (_ports[0].GetType() == typeof(OvalGasPort))
					currentConnectionType = conTypeOval;
				}
            base.Setup();
			setFittingDefaults();
            // Example: a new component has rectangular ports from the constructor, so with
            // CONNECTION_TYPE ROUND the current type is RECTANGULAR and the round branch swaps in
            // round ports.
            if (connectionType.Equals(conTypeRectangular) && currentConnectionType != null && currentConnectionType != connectionType)
                {
                if (mainPort_rect == null)
                    mainPort_rect = new RectangularGasPort();
                if (runPort_rect == null)
                    runPort_rect = new RectangularGasPort();
                mainPort_rect.Width = mainWidth;
                mainPort_rect.Height = mainHeight;
                runPort_rect.Width = runWidth;
                runPort_rect.Height = runHeight;
                _ports.Clear();
                _ports.Add(mainPort_rect);
                _ports.Add(runPort_rect);
                this._bmECObject.ReplacePort(mainPort_rect, _bmECObject.Ports[0]);
                this._bmECObject.ReplacePort(runPort_rect, _bmECObject.Ports[1]);
                }
            else if (connectionType.Equals(conTypeRound) && currentConnectionType != null && currentConnectionType != connectionType)
                {
                if (mainPort_round == null)
                    mainPort_round = new RoundGasPort();
                if (runPort_round == null)
                    runPort_round = new RoundGasPort();
                mainPort_round.Diameter = mainDiameter;
                runPort_round.Diameter = runDiameter;
                // Width and height are set to the diameter so those fields describe the same round
                // section.
                mainWidth = mainDiameter;
                mainHeight = mainDiameter;
                _ports.Clear();
                _ports.Add(mainPort_round);
                _ports.Add(runPort_round);
                this._bmECObject.ReplacePort(mainPort_round, _bmECObject.Ports[0]);
                this._bmECObject.ReplacePort(runPort_round, _bmECObject.Ports[1]);
                }
            else if (connectionType.Equals(conTypeOval) && currentConnectionType != null && currentConnectionType != connectionType)
                {
                if (mainPort_oval == null)
                    mainPort_oval = new OvalGasPort();
                if (runPort_oval == null)
                    runPort_oval = new OvalGasPort();
                mainPort_oval.Width = mainWidth;
                mainPort_oval.Height = mainHeight;
                runPort_oval.Width = runWidth;
                runPort_oval.Height = runHeight;
                _ports.Clear();
                _ports.Add(mainPort_oval);
                _ports.Add(runPort_oval);
                this._bmECObject.ReplacePort(mainPort_oval, _bmECObject.Ports[0]);
                this._bmECObject.ReplacePort(runPort_oval, _bmECObject.Ports[1]);
                }

            // Port 0 sits at the origin facing -x and port 1 at (length, 0, 0) facing +x, both
            // with +z orientation, so the body runs along x from 0 to length.
            Bentley.Geometry.DVector3d vOrient = Bentley.Geometry.DVector3d.FromXYZ(0.0, 0.0, 1.0);
            Bentley.Geometry.DPoint3d loc = Bentley.Geometry.DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            Bentley.Geometry.DVector3d vDir = Bentley.Geometry.DVector3d.FromXYZ(-1.0, 0.0, 0.0);
            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[0].Location = loc;
            _ports[0].Orientation = vOrient;
            _ports[0].Direction = vDir;
			// The casts rely on the swap above having left port objects of the class that matches
			// connectionType.
			if (connectionType.Equals(conTypeRectangular))
				{
				((RectangularGasPort)_ports[0]).Width = mainWidth;
				((RectangularGasPort)_ports[0]).Height = mainHeight;
				}
			else if (connectionType.Equals(conTypeRound))
				{
				((RoundGasPort)_ports[0]).Diameter = mainDiameter;
				}
			else if (connectionType.Equals(conTypeOval))
				{
				((OvalGasPort)_ports[0]).Width = mainWidth;
				((OvalGasPort)_ports[0]).Height = mainHeight;
				}

            loc = Bentley.Geometry.DPoint3d.FromXYZ(length, 0.0, 0.0);
            vDir = Bentley.Geometry.DVector3d.FromXYZ(1.0, 0.0, 0.0);
            if (_ports.Count > 1)
                {
                _ports[1].ID = 2;
                _ports[1].Name = "RUN_PORT";
                _ports[1].Location = loc;
                _ports[1].Orientation = vOrient;
                _ports[1].Direction = vDir;
				if (connectionType.Equals(conTypeRectangular))
					{
					((RectangularGasPort)_ports[1]).Width = runWidth;
					((RectangularGasPort)_ports[1]).Height = runHeight;
					}
				else if (connectionType.Equals(conTypeRound))
					{
					((RoundGasPort)_ports[1]).Diameter = runDiameter;
					}
				else if (connectionType.Equals(conTypeOval))
					{
					((OvalGasPort)_ports[1]).Width = runWidth;
					((OvalGasPort)_ports[1]).Height = runHeight;
					}
                }

            // One placement point per port, each marked as a port.
            _placementPoints.Clear();
            foreach (GasPort prt in _ports)
                {
                Bentley.Building.Mechanical.Components.PlacementPoint pp = new Bentley.Building.Mechanical.Components.PlacementPoint(prt);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }

            _bmECObject.Ports.Clear();
            _bmECObject.Ports.AddRange(_ports);
            }

        /// <summary>
        /// Grows every main and run size by twice the insulation thickness, so a 12 by 8 section
        /// with thickness 1 becomes 14 by 10, then draws the profile in insulation mode. The fields
        /// stay enlarged until the next Setup reloads them from the properties.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            List<ElementHolder> i = new List<ElementHolder>();
            mainHeight += 2.0 * _insulationThickness;
            mainWidth += 2.0 * _insulationThickness;
            runHeight += 2.0 * _insulationThickness;
            runWidth += 2.0 * _insulationThickness;
            mainDiameter += 2.0 * _insulationThickness;
            runDiameter += 2.0 * _insulationThickness;
            i.AddRange(Create3DProfile(true));
            return i;
            }
        }
    }
