/*
 * Draws a round wall pipe by taking the RoundLinear body and adding a square thrust collar plate
 * at a set distance along the pipe axis. Create3DElements gets the base body first, then builds
 * the collar as a gathered surface oriented from the main port's end preparation. CreateInsulation
 * enlarges the pipe and collar sizes in the fields and then calls this class's own
 * Create3DElements, so the collar is redrawn as insulation together with the pipe.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class defines the geometry behavior for the different Pipe sub classes
    /// </summary>
    public class WallPipeDraw : RoundLinear
    {
        #region Member Variables
        /// <summary>
        /// Measured along +X from mainOffsetLength to the start of the collar.
        /// </summary>
        protected double DistanceToThrustCollar;
        /// <summary>
        /// Used as both sides of the square collar profile.
        /// </summary>
        protected double ThrustCollarDia;
        protected double ThrustCollarThk;
        #endregion

        #region Constructors
        public WallPipeDraw()
        { }

        public WallPipeDraw(double length, double distanceToThrustCollar, double thrustCollarDia, double thrustCollarThk, FluidPort mainPort, FluidPort runPort)
            :base(length, mainPort, runPort)
        { 
            DistanceToThrustCollar = distanceToThrustCollar;
            ThrustCollarDia = thrustCollarDia;
            ThrustCollarThk = thrustCollarThk;
        }
        #endregion

        #region 3D Elements
        /// <summary>
        /// Draws the main body of the component graphics
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();

            try
            {
                // The base body becomes the returned list, and the collar is appended after it.
                elementHolders = base.Create3DElements();

                BMechEndData endCutData = new BMechEndData();

                endCutData.Width = ThrustCollarDia;
                // Depth equals width, so the collar profile is a square ThrustCollarDia on each
                // side.
                endCutData.Depth = endCutData.Width;
                endCutData.Shape = BMdEndShape.kSquare;

                BMGatheredElement gatheredElem = bmApp.CreateGatheredElement();

                gatheredElem.Cursor.Initialize();
                gatheredElem.Cursor.Location = DPoint3d.FromXYZ(mainOffsetLength + DistanceToThrustCollar, 0, 0);
                DMatrix3d ori = BMEndPrepHelper.GetEndPrepOrientation(mainPort);
                gatheredElem.Cursor.Orientation = ori;

                // Half the difference between collar size and pipe diameter, negated; e.g. collar
                // 200 and pipe 100 give -50.
                double offset = -1 * (ThrustCollarDia - mainPort.Diameter) / 2;

                // The same end data is passed for both ends, so both faces of the collar share the
                // same square profile.
                gatheredElem.AddSurface(endCutData, endCutData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.kPlanar, BMdComponentType.kPipe, ThrustCollarThk, offset);

                ElementHolder elem = gatheredElem.Create();

                if (elem != null)
                {
                    elem.SetGraphicsType(BMdGraphicsType.kPlanar, false);
                    elementHolders.Add(elem);
                }

            }
            catch (Exception)
            {
            }
            // If an exception is thrown after the base call, the pipe body is still returned
            // without the collar.
            return elementHolders;
        }
        #endregion

        #region Insulation
        /// <summary>
        /// Creates a standard, circular insulation jacket around the pipe component.
        /// May be overridden by derived classes to create custom insulation.
        /// </summary>
        /// <param name="insulationThickness">The thickness of the insulation</param>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            // The fields are changed in place, so any later drawing call on this object also uses
            // the enlarged sizes.
            nominalDiameter += 2 * insulationThickness;
            runDiameter += 2 * insulationThickness;

            //lengths and distances
            ThrustCollarDia += 2 * insulationThickness;
            // Thickness grows by twice the insulation and the start moves back by one thickness,
            // keeping the collar centered; e.g. distance 100, thickness 10, insulation 25 moves
            // the span 100–110 to 75–135.
            ThrustCollarThk += 2 * insulationThickness;
            DistanceToThrustCollar -= insulationThickness;

            // Calls this class's override rather than the base method, so the collar is included
            // in the insulation.
            elements.AddRange(Create3DElements());

            if (elements != null)
            {
                foreach (ElementHolder item in elements)
                {
                    item.SetGraphicsType(BMdGraphicsType.kInsulation, false);
                }
            }

            return elements;
        }
        #endregion
    }
}
