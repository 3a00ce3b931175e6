/*
 * Stateless helpers used by the auto-fitting manager. Most wrap property reads and writes through
 * BMECApi and Module1. The rest do geometric and ordering work: a clamped vector angle, a FLANGE
 * class test, a class's plant property mapping, reordering fitting infos by port count, building
 * elbow instances, and finding which result has a port at a given location.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Helpers of the auto-fitting manager (value access, vector angles, the flange test, ordering).
    /// </summary>
    internal static unsafe class NativeHelpers
    {
        /// <summary>
        /// Length below which a vector counts as zero in mdlVec_angleBetweenVectors; the
        /// auto-fitting manager's inline test scales it by 1e6 as a dot-product tolerance.
        /// </summary>
        public const double fc_epsilon = 1.0e-8;
        /// <summary>
        /// Degrees times fc_piover180 gives radians, e.g. 90 becomes π/2; fc_180overpi converts
        /// back.
        /// </summary>
        public const double fc_piover180 = Math.PI / 180.0;
        public const double fc_180overpi = 180.0 / Math.PI;

        public static string GetStringValue(IECInstance instance, string propName)
        {
            return BMECApi.GetStringProperty(instance, propName);
        }

        public static double GetDoubleValue(IECInstance instance, string propName)
        {
            return BMECApi.GetDoubleProperty(instance, propName);
        }

        public static void SetStringValue(IECInstance instance, string propName, string value)
        {
            BMECApi.SetStringProperty(instance, propName, value);
        }

        public static void SetDoubleValue(IECInstance instance, string propName, double value)
        {
            BMECApi.SetDoubleProperty(instance, propName, value);
        }

        public static void SetIntValue(IECInstance instance, string propName, int value)
        {
            IECPropertyValue pv = instance.FindPropertyValue(propName, true, false, false);
            // Writes only when the property value exists and is writable; otherwise nothing
            // happens and no error is reported.
            if (null != pv && !pv.IsReadOnly)
                pv.IntValue = value;
        }

        public static void CopyPropertyValue(IECInstance target, IECInstance source, string propName)
        {
            Module1.CopyPropertyValue(target, source, propName);
        }

        public static BMdDiscipline GetDiscipline(string discipline)
        {
            return Module1.GetDisciplineFromName(discipline);
        }

        /// <summary>
        /// The angle between two vectors, in radians.
        /// </summary>
        public static double mdlVec_angleBetweenVectors(_dPoint3d* v1, _dPoint3d* v2)
        {
            // Dot product over both lengths gives the cosine, e.g. (1,0,0) and (0,2,0) give
            // 0/(1·2) = 0, so acos yields π/2.
            double dot = v1->x * v2->x + v1->y * v2->y + v1->z * v2->z;
            double l1 = Math.Sqrt(v1->x * v1->x + v1->y * v1->y + v1->z * v1->z);
            double l2 = Math.Sqrt(v2->x * v2->x + v2->y * v2->y + v2->z * v2->z);
            // A near-zero vector has no direction, so 0 is returned rather than dividing by an
            // almost-zero length.
            if (l1 < fc_epsilon || l2 < fc_epsilon)
                return 0.0;
            // Clamping to [-1, 1] keeps rounding error on parallel vectors from pushing the cosine
            // past 1 and making Acos return NaN.
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / (l1 * l2))));
        }

        public static bool IsFlange(AutoFittingInfo info)
        {
            return BMECApi.Instance.InstanceDefinedAsClass(info.Object.Instance, "FLANGE", true);
        }

        /// <summary>
        /// The property values the class maps for spec queries: its PLANT_PROPERTY_MAPPING custom attribute's values.
        /// </summary>
        public static Hashtable GetPlantPropertyMappings(IECClass ecClass)
        {
            Hashtable mappings = new Hashtable();
            IECInstance attribute = ecClass.GetCustomAttributes("PLANT_PROPERTY_MAPPING");
            // Without the attribute the table comes back empty; only primitive, non-null values
            // are kept, keyed by access string.
            if (null != attribute)
                foreach (IECPropertyValue value in attribute)
                    if (null != value && value.IsPrimitive && !value.IsNull)
                        mappings[value.AccessString] = value.StringValue;
            return mappings;
        }

        /// <summary>
        /// Puts the run components (those with the most ports) first.
        /// </summary>
        public static void OrderAutoFittingInfoList(List<AutoFittingInfo> list)
        {
            List<AutoFittingInfo> ordered = new List<AutoFittingInfo>(list);
            // Compares b to a so the order is descending, e.g. port counts 2, 3, 2 become 3, 2, 2;
            // List.Sort is unstable, so equal counts may swap.
            ordered.Sort(delegate (AutoFittingInfo a, AutoFittingInfo b) { return b.Object.Ports.Count.CompareTo(a.Object.Ports.Count); });
            // Writes the sorted copy back into the caller's own list object, so callers holding it
            // see the new order.
            list.Clear();
            list.AddRange(ordered);
        }

        /// <summary>
        /// Returns a new elbow instance of the class with the values of the instance and the angle.
        /// </summary>
        public static IECInstance SetupElbowInstance(IECInstance instance, string className, double ruleAngle, double angle)
        {
            IECInstance elbow = BMECInstanceManager.Instance.CreateECInstance(className);
            if (null == elbow)
                return null;

            // The source data is copied first so the ANGLE set next overrides any angle it brought
            // along.
            if (null != instance)
                Module1.copyInstanceData(elbow, instance);
            BMECApi.SetDoubleProperty(elbow, "ANGLE", angle);
            return elbow;
        }

        /// <summary>
        /// Returns the result (other than the old object) that has a port where the port of the old object lies.
        /// </summary>
        public static ConnectedObject FindConnectedObject(List<AutoFittingResult> resultList, BMECObject oldObject, Port port)
        {
            if (null == resultList || null == port)
                return null;

            // GetPortAtPoint takes a pointer, so the location is copied into a stack _dPoint3d
            // whose address is only used during this call.
            _dPoint3d location;
            location.x = port.Location.X;
            location.y = port.Location.Y;
            location.z = port.Location.Z;

            foreach (AutoFittingResult result in resultList)
            {
                // Skipping the old object keeps the port's own component from being reported as
                // its connection.
                if (null == result.Object || result.Object == oldObject)
                    continue;

                // The first result in list order with a port at the point wins; the
                // ConnectedObject records that result and its matching port.
                Port closest = result.Object.GetPortAtPoint(&location);
                if (null != closest)
                {
                    ConnectedObject connected = new ConnectedObject();
                    connected.AFResult = result;
                    connected.ClosestPort = closest;
                    return connected;
                }
            }
            // Also reached when no other result has a port at that location.
            return null;
        }
    }
}
