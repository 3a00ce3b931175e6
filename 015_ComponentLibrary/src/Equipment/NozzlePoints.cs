using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Utility methods on IECInstance.
    /// </summary>
    public class InstanceUtil
    {
        /// <summary>
        /// Returns 0.0 when the property is not found, so a missing parameter acts as zero in every
        /// calculator below. A missing angle gives direction +y, and a missing LENGTH puts both
        /// ends at the same point wherever it is read.
        /// </summary>
        public static double GetPropertyAsDouble(IECInstance nozzle, String propertyName)
        {
            IECPropertyValue pv = nozzle.FindPropertyValue(propertyName, true, false, false);
            if (pv == null) return 0.0;
            return pv.DoubleValue;
        }
    }

    /// <summary>
    /// Port 2 is axial.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 2, this is the NONPORTLOCATION.
    /// </summary>
    public class CalculateAxialPoints
    {
        public CalculateAxialPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            // Angle A is in degrees and measured from +y toward +x, since x uses sin and y uses
            // cos. So 0° gives (0, 1) and 90° gives (1, 0). The same convention holds in every
            // calculator here.
            double paramARadians = paramA * Math.PI / 180.0;
            double paramR = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_R");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            nonPortLocation.x = paramR * Math.Sin(paramARadians);
            nonPortLocation.y = paramR * Math.Cos(paramARadians);
            // The nozzle runs along +z, with the port face at elevation E and the inner end LENGTH
            // below it. Example: E 500 and LENGTH 150 put the inner end at 350.
            nonPortLocation.z = paramE - length;

            portLocation.x = nonPortLocation.x;
            portLocation.y = nonPortLocation.y;
            portLocation.z = paramE;

            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = 0;
            direction.y = 0;
            direction.z = 1;

            // Dictionary.Add throws on a duplicate key, so the dictionary passed in must not
            // already hold these keys. Each calculator needs a fresh one.
            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 1 is radial.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 1, this is the PORTLOCATION.
    /// </summary>
    public class CalculateRadialPoints
    {
        public CalculateRadialPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double projection = InstanceUtil.GetPropertyAsDouble(nozzle, "PROJECTION");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;

            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double length;
            
            // The shell radius is the length of yAxis. yAxis must therefore be a vector from the
            // datum origin whose length is the radius, not a point in world coordinates.
            double shellRadius = yAxis.Magnitude;
            double outsideDiameter = 0;
            try
            {
                outsideDiameter = InstanceUtil.GetPropertyAsDouble(nozzle, "OUTSIDE_DIAMETER");
            }
            catch (Exception)
            {
                throw;
            }
            double shellRadiusSquared = shellRadius * shellRadius;
            double portRadius = outsideDiameter / 2.0;
            double portRadiusSquared = portRadius * portRadius;
            // innerShellRadius is the distance from the axis at which the nozzle's outer edge
            // meets the shell: sqrt(r² - p²). Example: shell radius 500 and outside diameter 600
            // give 400, so LENGTH becomes projection + 100. Math.Abs keeps the root real when the
            // port radius exceeds the shell radius.
            double innerShellRadius = Math.Sqrt(Math.Abs(shellRadiusSquared - portRadiusSquared));
            length = projection + shellRadius - innerShellRadius;

            // Reset the length
            IECPropertyValue pv = nozzle.GetPropertyValue("LENGTH");
            // The computed length is written back into the nozzle instance, so LENGTH read
            // afterwards holds this value. Nothing is written when the property is absent.
            if (pv != null)
                pv.DoubleValue = length;

            DPoint3d nonPortLocation = new DPoint3d(), portLocation = new DPoint3d();

            // Projection is measured from the shell surface, so the port sits at shellRadius +
            // projection along angle A.
            portLocation.x = (shellRadius + projection) * Math.Sin(paramARadians);
            portLocation.y = (shellRadius + projection) * Math.Cos(paramARadians);
            portLocation.z = paramE;

            nonPortLocation.x = innerShellRadius * Math.Sin(paramARadians);
            nonPortLocation.y = innerShellRadius * Math.Cos(paramARadians);
            nonPortLocation.z = paramE;

            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = Math.Sin(paramARadians);
            direction.y = Math.Cos(paramARadians);
            direction.z = 0;

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 5 is radial extended.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 5, this is the PORTLOCATION.
    /// </summary>
    public class CalculateRadialExtendedPoints
    {
        public CalculateRadialExtendedPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramR = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_R");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            double sinA = Math.Sin(paramARadians);
            double cosA = Math.Cos(paramARadians);

            nonPortLocation.x = paramR * sinA;
            nonPortLocation.y = paramR * cosA;
            nonPortLocation.z = paramE;

            // PARAM_R is the radius of the inner end, and the port lies LENGTH further out along
            // the same radial line.
            portLocation.x = (paramR + length) * sinA;
            portLocation.y = (paramR + length) * cosA;
            portLocation.z = nonPortLocation.z;

            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = sinA;
            direction.y = cosA;
            direction.z = 0;

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 6 is skew radial.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 6, this is the PORTLOCATION.
    /// </summary>
    public class CalculateSkewRadialPoints
    {
        public CalculateSkewRadialPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramD = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_D");
            double paramDRadians = paramD * Math.PI / 180.0;
            double paramC = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            double sinA = Math.Sin(paramARadians);
            double cosA = Math.Cos(paramARadians);

            // The unit direction tilts by D above the horizontal plane: (sinA·cosD, cosA·cosD,
            // sinD). The port lies C along it from the point (0, 0, E), with the inner end LENGTH
            // back toward that point. D = 0 reduces to a plain radial nozzle at distance C, and D
            // = 90 points straight up.
            nonPortLocation.x = (paramC - length) * sinA * Math.Cos(paramDRadians);
            nonPortLocation.y = (paramC - length) * cosA * Math.Cos(paramDRadians);
            nonPortLocation.z = paramE + (paramC - length) * Math.Sin(paramDRadians);

            portLocation.x = paramC * sinA * Math.Cos(paramDRadians);
            portLocation.y = paramC * cosA * Math.Cos(paramDRadians);
            portLocation.z = paramE + paramC * Math.Sin(paramDRadians);

            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = sinA * Math.Cos(paramDRadians);
            direction.y = cosA * Math.Cos(paramDRadians);
            direction.z = Math.Sin(paramDRadians);

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 7 is offset and skew.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 7, this is the PORTLOCATION.
    /// </summary>
    public class CalculateOffsetSkewPoints
    {
        public CalculateOffsetSkewPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramD = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_D");
            double paramDRadians = paramD * Math.PI / 180.0;
            double paramC = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double paramB = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_B");

            double paramAPlus90Radians = paramARadians + (Math.PI / 2.0);
            // B shifts the nozzle sideways along A + 90°, which is (cosA, -sinA), without changing
            // its direction. Example: A = 0 and B = 100 move it 100 along +x.
            double xOffset = paramB * Math.Sin(paramAPlus90Radians);
            double yOffset = paramB * Math.Cos(paramAPlus90Radians);

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            double sinA = Math.Sin(paramARadians);
            double cosA = Math.Cos(paramARadians);

            nonPortLocation.x = (paramC - length) * sinA * Math.Cos(paramDRadians) + xOffset;
            nonPortLocation.y = (paramC - length) * cosA * Math.Cos(paramDRadians) + yOffset;
            nonPortLocation.z = paramE + (paramC - length) * Math.Sin(paramDRadians);

            portLocation.x = paramC * sinA * Math.Cos(paramDRadians) + xOffset;
            portLocation.y = paramC * cosA * Math.Cos(paramDRadians) + yOffset;
            portLocation.z = paramE + paramC * Math.Sin(paramDRadians);

            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = sinA * Math.Cos(paramDRadians);
            direction.y = cosA * Math.Cos(paramDRadians);
            direction.z = Math.Sin(paramDRadians);

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 8 is tangential.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 8, this is the PORTLOCATION.
    /// </summary>
    public class CalculateTangentialPoints
    {
        public CalculateTangentialPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramC = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double paramB = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_B");

            double paramAPlus90Radians = paramARadians + (Math.PI / 2.0);
            double xOffset = paramB * Math.Sin(paramAPlus90Radians);
            double yOffset = paramB * Math.Cos(paramAPlus90Radians);

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            double sinA = Math.Sin(paramARadians);
            double cosA = Math.Cos(paramARadians);

            // This uses the same side offset as the skew case but with no tilt, so both ends stay
            // at elevation E.
            nonPortLocation.x = (paramC - length) * sinA + xOffset;
            nonPortLocation.y = (paramC - length) * cosA + yOffset;
            nonPortLocation.z = paramE;

            portLocation.x = paramC * sinA + xOffset;
            portLocation.y = paramC * cosA + yOffset;
            portLocation.z = paramE;

            // Calculate new direction.  It would not be correct to use nonPortLocation and portLocation to create a direction,
            // because the direction would be *toward* the shell rather than pointing away from the shell.
            DPoint3d direction = new DPoint3d();
            direction.x = sinA;
            direction.y = cosA;
            direction.z = 0;

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Blocked port on top has ports 9 through 16 in the middle of the leg, where user graphics are defined using the params.  Since the port
    /// class doesn't have a single-arg constructor, this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 16, this is the PORTLOCATION.
    /// </summary>
    public class CalculateBlockTopPoints
    {
        public CalculateBlockTopPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            // New style legs are local and the parameters have been changed.  The X and Y from the parameters can be used as they are
            // (unlike the old-style legs).  For Z, we don't have what we need in any of the parameters, so we use the "Z Axis" field from the data sheet.
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");
            double x = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_B");
            double y = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            // Z comes from the length of zAxis, so zAxis must be a vector from the datum origin. B
            // and C are used directly as local x and y.
            double z = zAxis.Magnitude;

            DPoint3d portLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            nonPortLocation.x = x;
            nonPortLocation.y = y;
            nonPortLocation.z = z;

            portLocation.x = nonPortLocation.x;
            portLocation.y = nonPortLocation.y;
            portLocation.z = nonPortLocation.z + length;


            // Calculate new direction.
            DPoint3d direction = new DPoint3d();
            direction.x = 0;
            direction.y = 0;
            direction.z = 1;

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("portDirection", direction);
        }
    }

    /// <summary>
    /// Port 13 is axial elbow.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 13, this is the NONPORTLOCATION.
    /// </summary>
    public class CalculateAxialElbowPoints
    {
        public CalculateAxialElbowPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double paramT = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_T");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramR = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_R");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");

            double paramD = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_D");
            double paramDRadians = paramD * Math.PI / 180.0;

            double paramARadiansPlusD = paramARadians + paramDRadians;

            DPoint3d portLocation = new DPoint3d(), centerLocation = new DPoint3d(), nonPortLocation = new DPoint3d();

            nonPortLocation.x = paramR * Math.Sin(paramARadians);
            nonPortLocation.y = paramR * Math.Cos(paramARadians);
            // The inlet leg runs up +z for PARAM_T to the bend centre at elevation E. The outlet
            // then runs LENGTH horizontally along A + D. Example: A = 0 and D = 90 send the outlet
            // along +x.
            nonPortLocation.z = paramE - paramT;

            centerLocation.x = nonPortLocation.x;
            centerLocation.y = nonPortLocation.y;
            centerLocation.z = paramE;

            portLocation.x = centerLocation.x + (length * Math.Sin(paramARadiansPlusD));
            portLocation.y = centerLocation.y + (length * Math.Cos(paramARadiansPlusD));
            portLocation.z = centerLocation.z;

            // Calculate new direction1
            DPoint3d direction1 = new DPoint3d();
            direction1.x = 0;
            direction1.y = 0;
            direction1.z = 1;

            // Calculate new direction2.
            DPoint3d direction2 = new DPoint3d();
            direction2.x = Math.Sin(paramARadiansPlusD);
            direction2.y = Math.Cos(paramARadiansPlusD);
            direction2.z = 0;

            // The elbow calculators add two more keys, centerLocation and nonPortDirection, on top
            // of the three common ones.
            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("centerLocation", centerLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("nonPortDirection", direction1);
            calculatedPoints.Add("portDirection", direction2);
        }
    }

    /// <summary>
    /// Port 14 is offset radial elbow.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 14, this is the CENTERLOCATION.
    /// </summary>
    public class CalculateOffsetRadialElbowPoints
    {
        public CalculateOffsetRadialElbowPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double paramT = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_T");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramC = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");

            double paramD = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_D");
            double paramDRadians = paramD * Math.PI / 180.0;

            double paramAMinus90 = paramARadians - (Math.PI / 2.0);

            double paramB = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_B");
            double paramAPlus90 = paramARadians + (Math.PI / 2.0);
            double xOffset = paramB * Math.Sin(paramAPlus90);
            double yOffset = paramB * Math.Cos(paramAPlus90);

            DPoint3d nonPortDirection = new DPoint3d();
            nonPortDirection.x = Math.Sin(paramARadians);
            nonPortDirection.y = Math.Cos(paramARadians);
            nonPortDirection.z = 0;

            DPoint3d portDirection = new DPoint3d();
            // Since sin(A - 90°) = -cosA and cos(A - 90°) = sinA, the port direction is
            // (-cosA·sinD, sinA·sinD, cosD). D = 0 points up +z, and D = 90 lies horizontal and
            // tangent to the shell. It is a unit vector for any D.
            portDirection.x = Math.Sin(paramAMinus90) * Math.Sin(paramDRadians);
            portDirection.y = Math.Cos(paramAMinus90) * Math.Sin(paramDRadians);
            portDirection.z = Math.Cos(paramDRadians);

            DPoint3d nonPortLocation = new DPoint3d(), centerLocation = new DPoint3d(), portLocation = new DPoint3d();

            // The bend centre is C out along the radial direction plus the side offset B. The
            // inlet starts PARAM_T inside it, and the port is LENGTH from the centre along
            // portDirection.
            centerLocation.x = (paramC * nonPortDirection.x) + xOffset;
            centerLocation.y = (paramC * nonPortDirection.y) + yOffset;
            centerLocation.z = paramE;

            nonPortLocation.x = ((paramC - paramT) * nonPortDirection.x) + xOffset;
            nonPortLocation.y = ((paramC - paramT) * nonPortDirection.y) + yOffset;
            nonPortLocation.z = paramE;

            portLocation.x = centerLocation.x + (length * portDirection.x);
            portLocation.y = centerLocation.y + (length * portDirection.y);
            portLocation.z = centerLocation.z + (length * portDirection.z);

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("centerLocation", centerLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("nonPortDirection", nonPortDirection);
            calculatedPoints.Add("portDirection", portDirection);
        }
    }

    /// <summary>
    /// Port 15 is radial elbow.  Since the port class doesn't have a single-arg constructor,
    /// this class serves as a hack to calculate a DPoint3d, from which the port can be constructed.
    /// For a Port 15, this is the CENTERLOCATION.
    /// </summary>
    public class CalculateRadialElbowPoints
    {
        public CalculateRadialElbowPoints(Dictionary<String, DPoint3d> calculatedPoints, IECInstance nozzle, DPoint3d origin, DPoint3d zAxis, DPoint3d yAxis)
        {
            double paramT = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_T");
            double paramA = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_A");
            double paramARadians = paramA * Math.PI / 180.0;
            double paramC = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_C");
            double paramE = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_E");
            double length = InstanceUtil.GetPropertyAsDouble(nozzle, "LENGTH");

            double paramD = InstanceUtil.GetPropertyAsDouble(nozzle, "PARAM_D");
            double paramDRadians = paramD * Math.PI / 180.0;

            double paramAMinus90 = paramARadians - (Math.PI / 2.0);

            DPoint3d nonPortDirection = new DPoint3d();
            nonPortDirection.x = Math.Sin(paramARadians);
            nonPortDirection.y = Math.Cos(paramARadians);
            nonPortDirection.z = 0;

            DPoint3d portDirection = new DPoint3d();
            portDirection.x = Math.Sin(paramAMinus90) * Math.Sin(paramDRadians);
            portDirection.y = Math.Cos(paramAMinus90) * Math.Sin(paramDRadians);
            portDirection.z = Math.Cos(paramDRadians);

            DPoint3d nonPortLocation = new DPoint3d(), centerLocation = new DPoint3d(), portLocation = new DPoint3d();

            // This matches the offset radial elbow with B taken as zero.
            centerLocation.x = paramC * nonPortDirection.x;
            centerLocation.y = paramC * nonPortDirection.y;
            centerLocation.z = paramE;

            nonPortLocation.x = (paramC - paramT) * nonPortDirection.x;
            nonPortLocation.y = (paramC - paramT) * nonPortDirection.y;
            nonPortLocation.z = paramE;

            portLocation.x = centerLocation.x + (length * portDirection.x);
            portLocation.y = centerLocation.y + (length * portDirection.y);
            portLocation.z = centerLocation.z + (length * portDirection.z);

            calculatedPoints.Add("nonPortLocation", nonPortLocation);
            calculatedPoints.Add("centerLocation", centerLocation);
            calculatedPoints.Add("portLocation", portLocation);
            calculatedPoints.Add("nonPortDirection", nonPortDirection);
            calculatedPoints.Add("portDirection", portDirection);
        }
    }
}
