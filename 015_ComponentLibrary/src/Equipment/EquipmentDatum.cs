using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using OPMCommon.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
    {
    /// <summary>
    /// Creates an equipment datum used to align engineering data objects.
    /// </summary>
    public class EquipmentDatum : EquipmentGeometry
        {
        /// <summary>
        /// Holds the origin, the two leader end points and the name, all set by the constructors.
        /// </summary>
        protected DatumStructure _datum;

        /// <summary>
        /// Creates an equipment datum used to align engineering data objects.
        /// </summary>
        /// <param name="location">origin leader end</param>
        /// <param name="axis1">z axis leader end</param>
        /// <param name="axis2">y axis leader end</param>
        /// <param name="name">datum name</param>
        public EquipmentDatum (Bentley.Geometry.DPoint3d location, Bentley.Geometry.DPoint3d axis1, Bentley.Geometry.DPoint3d axis2, String name)
            {
            bmApp = new BMApplication ();

            _datum.Origin = location;
            _datum.ZAxisPt = axis1;
            _datum.YAxisPt = axis2;

            _datum.DatumName = name;

            // Names over 50 characters are replaced by placeholder text, not truncated. A null
            // name throws at Length.
            if (_datum.DatumName.Length > 50)
                _datum.DatumName = "NAME_TOO_LONG";
            }

        /// <summary>
        /// Creates an equipment datum used to align engineering data objects.
        /// </summary>
        /// <param name="equipDatum">equipment datum structure</param>
        public EquipmentDatum (DatumStructure equipDatum)
            {
            bmApp = new BMApplication ();

            _datum = equipDatum;

            if (_datum.DatumName.Length > 50)
                _datum.DatumName = "NAME_TOO_LONG";
            }

        /// <summary>
        /// Creates a datum used to align engineering data objects.
        /// </summary>
        public override List<ElementHolder> Create3DElements ()
            {
            List<Bentley.Building.Mechanical.Components.ElementHolder> elemList = new List<Bentley.Building.Mechanical.Components.ElementHolder> ();

            // Compared with squared distances, so both leader ends must be at least 2 units from
            // the origin. An end 1.5 away gives 2.25 < 4, and nothing is drawn.
            Double minDist = 4;

            if (_datum.Origin.DistanceSquared (ref _datum.ZAxisPt) < minDist || _datum.Origin.DistanceSquared (ref _datum.YAxisPt) < minDist)
                return elemList;

            try
                {
                SetUp ();

                // The order Z end, origin, Y end makes one line string of two legs meeting at the
                // origin.
                DPoint3d[] pts = new DPoint3d[3];
                pts[0] = _datum.ZAxisPt;
                pts[1] = _datum.Origin;
                pts[2] = _datum.YAxisPt;

                ElementHolder linestringElem = bmApp.CreateLineStringElement (pts);

                linestringElem.SetGraphicsType (BMdGraphicsType.BMdGraphicsFlowCommodity, false);
                linestringElem.SetName ("~" + _datum.DatumName);
                linestringElem.Visible = 0;

                elemList.Add (linestringElem);
                }
            catch (Exception)
                {
                throw;
                }

            // The points are used as given. Unlike the other equipment shapes, no translation by
            // location or direction is applied.
            return elemList;
            }

        private void SetUp ()
            {

            }
        }
    }
