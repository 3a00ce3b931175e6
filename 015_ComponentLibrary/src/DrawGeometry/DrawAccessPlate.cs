/*
 * Builds an obround access plate of the given height: a rectangular plate between two solid
 * cylinders whose diameter equals the breadth, so the rounded ends complete the total length.
 * Every element is given by-level graphics. If an exception occurs, the build stops and the
 * elements collected so far are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    class DrawAccessPlate:BaseGeometry
    {
        protected double length;
        protected double breadth;
        protected double height;


        protected FluidPort mainPort;


        public DrawAccessPlate(double length, double breadth, double height, FluidPort mainPort)
        {
            this.length = length;
            this.breadth = breadth;
            this.height = height;
            this.mainPort = mainPort;
        }

        public override System.Collections.Generic.List<ElementHolder> Create3DElements()
        {

            System.Collections.Generic.List<ElementHolder> listElements = new System.Collections.Generic.List<ElementHolder>();
            try
            {

               

                double plateAngle = 0;
                double roundWidth = breadth;
                // Straight part between the two round ends; e.g. length 100 and breadth 40 give
                // 60, cylinder centres at z = ±30 with radius 20, so the plate spans z from -50 to
                // 50.
                double plateWidth = length - roundWidth;

                /*First Plate should have straight cut. End lines J Leg (Not 45 Cut)*/
                DPoint3d location = DPoint3d.Zero;
                // The rectangular plate starts at z = -plateWidth/2, is laid along +Z, and sits at
                // half the height in X.
                location.x += height / 2 ;
                location.z -= plateWidth / 2 ;

                /*Second Plate */
                DPoint3d location1 = DPoint3d.Zero;
                // Both cylinders start at x = height and are extruded along -X by height, so they
                // cover x from 0 to height at the two ends of the straight part.
                location1.x += height;
                location1.z += plateWidth / 2;


                /*Third plate*/
                DPoint3d location2 = DPoint3d.Zero;
                location2.x += height;
                location2.z -= plateWidth / 2;


                /*First Plate Creation  */
                Plate plate = new Plate(plateWidth, breadth, height, plateAngle, location, DVector3d.FromXYZ(0, 0, 1));

                /*Round Plate Creation (Width=Roundwidth) */
                SolidCylinder firstSolidCylinder = new SolidCylinder(roundWidth, roundWidth, height, plateAngle, location1, DVector3d.FromXYZ(-1, 0, 0));
                SolidCylinder secondSolidCylinder = new SolidCylinder(roundWidth, roundWidth, height, plateAngle, location2, DVector3d.FromXYZ(-1, 0, 0));




                /*Creation of 3D geom for three plates*/

                /*plate*/
                List<ElementHolder> listSupHolder = plate.Create3DElements();
                if (listSupHolder != null)
                    listElements.AddRange(listSupHolder);

                /*first solid cylinder*/
                listSupHolder = firstSolidCylinder.Create3DElements();
                if (listSupHolder != null)
                    listElements.AddRange(listSupHolder);

                /*second solid cylinder*/
                listSupHolder = secondSolidCylinder.Create3DElements();
                if (listSupHolder != null)
                    listElements.AddRange(listSupHolder);

                // Applied after all three lists are merged, so every primitive ends up with the
                // same by-level graphics type.
                foreach (ElementHolder eholder in listElements)
                {
                    eholder.SetGraphicsType(Components.BMdGraphicsType.eByLevel, false);



                }



            }
            catch (Exception)
            {
            }
            return listElements;
        }
    }
}
