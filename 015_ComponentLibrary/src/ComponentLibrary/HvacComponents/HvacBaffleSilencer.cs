/*
 * Builds the 3D graphics of a round HVAC silencer with a flat baffle plate. The cylindrical body
 * runs along X from the origin to LENGTH, with an optional insulation casing, end preps and an
 * optional center line. Create3DElements drives the work: it calls Setup, which reads and corrects
 * the size properties and places the two ports, then adds body, insulation, end preps and center
 * line in that order. The fields hold the corrected property values that the geometry methods
 * read, so Setup has to run before any geometry call. An exception during creation ends it and
 * returns the elements gathered up to that point.
 */
using System;
using System.Collections.Generic;
using BMC = Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
   {
   /// <summary>
   /// Represents HVAC silencer fitting with sound trap
   /// </summary>

   public class HvacBaffleSilencer : HvacComponent
      {
      private double    length;
      private double    diameter;
      private double    mainDiameter;
      private double    runDiameter;
      /// <summary>
      /// Depth of the rectangular baffle plate; its width is the full outer diameter.
      /// </summary>
      private double    baffleThickness;

      /// <summary>
      /// Created in the constructor, then fetched again from _ports by sequence number in each
      /// Setup.
      /// </summary>
      private RoundGasPort    mainPort = null;
      private RoundGasPort    runPort = null;

      /// <summary>
      /// Default constructor
      /// </summary>

      public HvacBaffleSilencer ()
         {
         mainPort = new RoundGasPort ();
         mainPort.ID = 1;
         mainPort.Name = "MAIN_PORT";

         runPort = new RoundGasPort ();
         runPort.ID = 2;
         runPort.Name = "RUN_PORT";

         // Adding order fixes _ports[0] as main and _ports[1] as run, which createCenterLine
         // relies on.
         _ports.Add (mainPort);
         _ports.Add (runPort);
         }
      /// <summary>
      /// Establish default fitting parameters
      /// </summary>

      private void setFittingDefaults ()
         {
         length = GetPropertyAsDouble ("LENGTH", true);
         diameter= GetPropertyAsDouble ("DIAMETER", true);
         mainDiameter = GetPropertyAsDouble ("MAIN_DIAMETER", true);
         runDiameter = GetPropertyAsDouble ("RUN_DIAMETER", true);
         baffleThickness = GetPropertyAsDouble ("BAFFLE_THICKNESS",true);

         // Keeps the outer diameter above the main diameter so the wall value diameter -
         // mainDiameter passed to AddSurface is positive. For example, DIAMETER 10 with
         // MAIN_DIAMETER 12 becomes 12 plus the converted 4.0, and the property is written back to
         // match.
         if (diameter <= mainDiameter)
            {
            diameter = mainDiameter + HvacUtil.ConvertValue (4.0);       // 4 inches
            SetPropertyAsDouble ("DIAMETER", diameter, true);
            }

         if (runDiameter != mainDiameter)
            {
            // Any run diameter that differs is overwritten, so both ports always get
            // MAIN_DIAMETER.
            runDiameter = mainDiameter;                     // ensure run and main bare at end preps are same diameter
            SetPropertyAsDouble ("RUN_DIAMETER", runDiameter, true);
            }

         } // method  setFittingDefaults

      /// <summary>
      /// Generate profile for body (on request, for insulation)
      /// </summary>


      private List<ElementHolder> create3DProfile (bool insulation)
         {
         List<ElementHolder> elements = new List<ElementHolder>();

         try
            {
            BMGatheredElement   gatheredElement = _app.CreateGatheredElement ();
            BMechEndData        shape = new BMechEndData ();


            // The insulation branch draws one cylindrical casing surface at this.diameter, which
            // CreateInsulation has already enlarged; its symbology is set by the caller.
            if ( insulation )
               {
               shape.Width = this.diameter;      // component diameter
               shape.Depth = this.diameter;              // component diameter
               shape.Shape = BMdEndShape.Cylindrical;
               shape.Discipline = this._discipline;

               gatheredElement.Cursor.Initialize ();
               gatheredElement.Cursor.Location = DPoint3d.Zero;
               gatheredElement.AddSurface (shape, shape, DPoint3d.Zero, BMdGraphicsType.Insulation, BMdComponentType.Casing, this.length);

               elements.Add (gatheredElement.Create ());
               }
            else
               {
               shape.Width = this.mainDiameter;
               shape.Depth = this.mainDiameter;
               shape.Shape = BMdEndShape.Cylindrical;
               shape.Discipline = this._discipline;

               gatheredElement.Cursor.Initialize ();
               gatheredElement.Cursor.Location = DPoint3d.Zero;
               // The body surface uses the main diameter as its bore, and the gap to the outer
               // diameter is the final argument. For example, main 12 and diameter 16 pass 4.
               gatheredElement.AddSurface (shape, shape, DPoint3d.Zero, BMdGraphicsType.Regular, BMdComponentType.Body, this.length,this.diameter-this.mainDiameter);

               // The first body set is saved at the cursor location moved left by half the main
               // diameter.
               gatheredElement.SaveBodySet (
               gatheredElement.Cursor.TranslatePointByDirection (gatheredElement.Cursor.Location, BMdCursorDirection.Left, shape.Width / 2), 0);

               //now do plate

               shape.Width = this.diameter;
               // The plate reuses the same shape object and gathered element. Body and plate
               // therefore come out as the single element created below.
               shape.Depth = this.baffleThickness;//baffle thickness
               shape.Shape = BMdEndShape.Rectangular;
               shape.Discipline = this._discipline;

               gatheredElement.Cursor.Initialize ();
               gatheredElement.Cursor.Location = DPoint3d.Zero;
               gatheredElement.AddSolid (shape, shape, DPoint3d.Zero, BMdGraphicsType.Regular, BMdComponentType.Body, this.length);

               gatheredElement.SaveBodySet (gatheredElement.Cursor.Location, 0);

               elements.Add (gatheredElement.Create ());

               // Only this branch applies Regular symbology here.
               SetTypeAndSymbology (ref elements, BMdGraphicsType.Regular);
               }
            }
         catch (Exception )
            {
            }
         return elements;

         }

      /// <summary>
      /// Add center line to element list (for drawing connectivity)
      /// </summary>

      private List<ElementHolder> createCenterLine ()
         {
         List<ElementHolder> elements = new List<ElementHolder> ();

         // Draws from the main port at the origin to the run port at (length, 0, 0). Port
         // locations are valid only after Setup has run.
         elements.Add (_app.CreateLineElement (_ports[0].Location, _ports[1].Location));

         if ( elements != null )
            {
            SetTypeAndSymbology (ref elements, BMdGraphicsType.Construction);
            }

         return elements;
         }
      /// <summary>
      /// Generate 3D element
      /// </summary>

      public override List<ElementHolder> Create3DElements ()
         {

         this._elements = new List<ElementHolder> ();

         try
            {
            // initializes properties and components
            this.Setup ();

            // The body must be built before insulation, because CreateInsulation permanently
            // enlarges this.diameter. Built afterward, the body wall would include the insulation
            // thickness.
            this._elements.AddRange (this.create3DProfile (false));

            // Insulation
            if ( this._insulationThickness > 0.001 )
               {
               // Any thickness of 0.001 or less is treated as no insulation.
               this._elements.AddRange (this.CreateInsulation ());
               }

            // Hvac End Preps
            this._elements.AddRange (this.CreateHvacEndPreps ());

            //add center line
            if ( this._addcenterline == true )
               {
               this._elements.AddRange (this.createCenterLine ());
               }
            }

         catch (Exception )
            {
            }

         return this._elements;
         }


      /// <summary>
      /// Draw insulation off the diameter and length
      /// </summary>

      public override List<ElementHolder> CreateInsulation ()
         {
         List<ElementHolder> elements = new List<ElementHolder> ();


         // For example, diameter 16 with insulation 1 gives 18. The field stays enlarged until the
         // next Setup reloads it from the DIAMETER property.
         this.diameter = this.diameter + 2 * _insulationThickness;
         elements.AddRange (this.create3DProfile (true));

         //Set symbology to elements
         if ( elements != null )
            {
            SetTypeAndSymbology (ref elements, BMdGraphicsType.Insulation);
            }

         return elements;

         }

      /// <summary>
      /// Perform any required initialization of #properties, components and placement points
      /// Note:    components should already be created when placement point or direction was manipulated
      ///          (i.e. so we have valid component objects for use in determining the resulting placement point)
      ///          this is especially important for some multi-stage placement points
      /// </summary>

      public    override    void     Setup ()
         {
         // Base initialization runs first, and then the properties are read and corrected.
         base.Setup ();


         setFittingDefaults ();

         // The as cast yields null for a port that is not a RoundGasPort, which is why each use
         // below checks for null.
         mainPort = (PortHelper.GetPortBySequence (this._ports, 1)) as RoundGasPort;
         runPort = (PortHelper.GetPortBySequence (this._ports, 2)) as RoundGasPort;


         if ( mainPort != null )
            mainPort.Diameter = this.mainDiameter;

         if ( runPort != null )
            runPort.Diameter = this.runDiameter;
         // settting MAIN Port data
         DVector3d orientationVECTOR = DVector3d.FromXYZ (0, 0, 1);
         DPoint3d location = DPoint3d.FromXYZ (0, 0, 0);
         // The main port sits at the origin facing -X, and both ports use +Z as orientation.
         DVector3d direction = DVector3d.FromXYZ (-1, 0, 0);

         if ( mainPort != null )
            {
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.Location = location;
            mainPort.Orientation = orientationVECTOR;
            mainPort.Direction = direction;
            }


         // settting RUN Port data
         location = DPoint3d.FromXYZ (this.length, 0, 0);
         // The run port sits at the far end, LENGTH along X, facing +X.
         direction = DVector3d.FromXYZ (1, 0, 0);
         if ( runPort != null )
            {
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.Location = location;
            runPort.Orientation = orientationVECTOR;
            runPort.Direction = direction;
            }

         // init placement points
         _placementPoints.Clear ();
         // Placement points are rebuilt on each Setup, one per port, in _ports order.
         foreach ( GasPort aPort in _ports )
            {
            PlacementPoint Point = new PlacementPoint (aPort);
            Point.IsPort = true;
            _placementPoints.Add (Point);
            }

         }

      }
   }
