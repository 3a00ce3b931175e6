/*
 * Builds a side-mounted round grille as one gathered element. It adds a round straight section
 * turned 90 degrees and, when the bottom diameter is smaller than the top, a difference of the
 * two. It then adds a slightly narrower opening tool eight diameters long, which is saved as a
 * cutting tool set. The body set and the cutting tool subset share one keep point derived from the
 * length and top diameter. Degenerate sizes return an empty list before anything is built.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class GrilleCylinderSide : HvacBaseGeometry
        {
        private double        topDiameter;
        private double        bottomDiameter;
        private double        length;
        private DVector3d     offsetVec;
        private double        shellThickness;

        /// <summary>
        /// Single-diameter form: top and bottom diameters are equal, so no difference is added, and
        /// the shell thickness is zero.
        /// </summary>
        public GrilleCylinderSide
            (
            double      diameter,
            double      length,
            DVector3d   offsetVec,
            DPoint3d    location,
            DVector3d   direction
            )
            {
            topDiameter         = diameter;
            bottomDiameter      = diameter;
            this.length         = length;
            this.offsetVec      = offsetVec;
            _location           = location;
            _direction          = direction;
            shellThickness      = 0;
            }   // end constructor

        public GrilleCylinderSide
            (
            double      topDiameter,
            double      bottomDiameter,
            double      length,
            DVector3d   offsetVec,
            DPoint3d    location,
            DVector3d   direction,
            double      shellThickness
            )
            {
            this.topDiameter    = topDiameter;
            this.bottomDiameter = bottomDiameter;
            this.length         = length;
            this.offsetVec      = offsetVec;
            _location           = location;
            _direction          = direction;
            this.shellThickness = shellThickness;
            }   // end constructor

        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> GrillList = new List<ElementHolder>();

            // Returns an empty, untranslated list when both diameters are at most 0.0001 or the
            // length is within 0.0001 of zero; one positive diameter is enough to continue.
            if (topDiameter <= 0.0001 && bottomDiameter <= 0.0001 || 
                Math.Abs (length) <= 0.0001)
                return GrillList;

            try
                {
                DPoint3d    zeroPoint = DPoint3d.Zero;

                BMGatheredElement RevitElementData = _bmApp.CreateGatheredElement();

                BMechEndData TopEnd    = new BMechEndData();
                BMechEndData BottomEnd = new BMechEndData();
                BMechEndData DudEnd    = new BMechEndData();

                TopEnd.Width          = topDiameter;
                TopEnd.Depth          = topDiameter;
                TopEnd.Shape          = BMdEndShape.KOR;
                TopEnd.Discipline     = _discipline;

                BottomEnd.Width       = bottomDiameter;
                BottomEnd.Depth       = bottomDiameter;
                BottomEnd.Shape       = BMdEndShape.KOR;
                BottomEnd.Discipline  = _discipline;

                // The opening end is 0.0001 narrower than the top end.
                DudEnd.Width          = topDiameter - .0001;
                DudEnd.Depth          = topDiameter - .0001;
                DudEnd.Shape          = BMdEndShape.KOR;
                DudEnd.Discipline     = _discipline;

                RevitElementData.Cursor.Initialize();
                RevitElementData.Cursor.Location = zeroPoint;

                RevitElementData.Cursor.Rotate(BMdCursorDirection.Local, 
                    Angle.DegreesToRadians(90));
                RevitElementData.AddSurface(TopEnd, TopEnd, (DPoint3d)offsetVec,
                    BMdGraphicsType.Target,
                    BMdComponentType.Structure, length, shellThickness);

                // Only a bottom smaller than the top adds the difference of the top and bottom
                // round ends.
                if (bottomDiameter < topDiameter)
                    {
                    RevitElementData.AddDifference(TopEnd, BottomEnd,
                        DPoint3d.Zero,
                        BMdComponentType.Structure, BMdGraphicsType.Target);
                    }

                // The keep point has Y equal to length plus half the top diameter and Z equal to
                // half the top diameter; for example, length 0.5 and diameter 0.2 give (0, 0.6,
                // 0.1). It is used for both the body set and the cutting tool subset.
                DPoint3d    position = DPoint3d.FromXYZ(0, length + topDiameter / 2,
                    topDiameter * .5);

                RevitElementData.SaveBodySet(position, 0);

                // The cursor is reinitialised before the opening is added and placed four
                // diameters back on X, with an opening section eight diameters long. For example,
                // a 0.2 diameter gives a start at X = -0.8 and a length of 1.6.
                RevitElementData.Cursor.Initialize();
                RevitElementData.Cursor.Location = DPoint3d.FromXYZ (-topDiameter * 4, 0, 0);
                RevitElementData.AddSurface(DudEnd, DudEnd, (DPoint3d)offsetVec,
                    BMdGraphicsType.Target,
                    BMdComponentType.Opening, topDiameter * 8);
                RevitElementData.SetCuttingToolSubsetKeepPoint(position, 0);
                // The cutting tool set is saved at the cursor location set just above.
                RevitElementData.SaveCuttingToolSet(RevitElementData.Cursor.Location, 0);

                GrillList.Add(RevitElementData.Create());
                }
            catch (Exception)
                {
                }
            // Exceptions are swallowed; if Create was not reached, the empty list is translated
            // and returned.
            return _bmApp.TranslateElement(GrillList, _direction, _location);
            }   // end Create3DElements()
        }   // end class GrilleCylinderSide
    }   // end namespace
