/////////////////////////////////////////////////////////////////////////////////////////////+
// BMECLib
// Common
// BMDrawGeometry
// EndPrepHelper.cs
// $Revision: 7.12$
/////////////////////////////////////////////////////////////////////////////////////////////+

using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// Static helpers that read end-prep script data through BMECApi for a port and find ports in a
    /// list. Numeric lookups return 0 when the port has no end-prep info or script.
    /// </summary>
    public class BMEndPrepHelper
    {
        public BMEndPrepHelper()
        {
        }

        /// <summary>
        /// Returns null when the port has no end-prep script. Otherwise the component's
        /// INSULATION_THICKNESS is handed to the script before it draws, so a null component throws
        /// here.
        /// </summary>
        public List<ElementHolder> CreateEndPrep(Port port, IECInstance component)
        {
            List<ElementHolder> holders = null;

            BMECApi bmApi = BMECApi.Instance;
            EndPrepTypeInfo epti = bmApi.GetEndPrepTypeInfo(port);
            if (epti != null && epti.EndPrepScript != null)
            {
                IEndPrepScript epScript = epti.EndPrepScript;
                epScript.Insulation = component.GetPropertyValue("INSULATION_THICKNESS").DoubleValue;
                holders = epScript.Create3DElements();
            }
            return holders;
        }

        /// <summary>
        /// Returns 0 when the port has no end-prep info or script.
        /// </summary>
        public static double GetEngagementLength(Port port)
        {
            double engagement = 0;
            BMECApi bmApi = BMECApi.Instance;
            EndPrepTypeInfo epti = bmApi.GetEndPrepTypeInfo(port);
            if (epti != null)
            {
                if(epti.EndPrepScript != null)
                    engagement = epti.EndPrepScript.EngagementLength;
            }
            return engagement;
        }

        /// <summary>
        /// Returns 0 when there is no script. The Adapter constructors that take ports subtract
        /// this from the body length.
        /// </summary>
        public static double GetEndPrepLength(Port port)
        {
            double eplength = 0;
            BMECApi bmApi = BMECApi.Instance;
            EndPrepTypeInfo epti = bmApi.GetEndPrepTypeInfo(port);
            if (epti != null)
            {
                if (epti.EndPrepScript != null)
                    eplength = epti.EndPrepScript.EndPrepLength;
            }
            return eplength;
        }

        /// <summary>
        /// Returns 0 when the port has no end-prep info or script.
        /// </summary>
        public static double GetEndPrepDia(Port port)
        {
            double epdia = 0;
            BMECApi bmApi = BMECApi.Instance;
            EndPrepTypeInfo epti = bmApi.GetEndPrepTypeInfo(port);
            if (epti != null)
            {
                if (epti.EndPrepScript != null)
                    epdia = epti.EndPrepScript.EndPrepDiameter;
            }
            return epdia;
        }
       
        /// <summary>
        /// Returns the first port with a matching ID, or null when none matches or the list is
        /// empty.
        /// </summary>
        public static Port GetPortByID(List<Port> ports, int id)
        {
            foreach (Port port in ports)
            {
                if (id == port.ID) return port;
            }
            return null;
        }

        /// <summary>
        /// Zero-based position of the first matching port, or -1 when none matches.
        /// </summary>
        public static int GetPortIndexByID(List<Port> ports, int id)
        {
            int idx = 0;
            foreach (Port port in ports)
            {
                if (id == port.ID) return idx;
                idx++;
            }
            return -1;
        }

        /// <summary>
        /// Uses string ==, which is an exact, case-sensitive match. Returns the first match or
        /// null.
        /// </summary>
        public static Port GetPortByName(List<Port> ports, string Name)
        {
            foreach (Port port in ports)
            {
                if (Name == port.Name) return port;
            }
            return null;
        }

        /// <summary>
        /// Returns every match in list order. The result is an empty list, never null, when nothing
        /// matches.
        /// </summary>
        public static List<Port> GetAllPortsByName(List<Port> ports, string Name)
        {
            List<Port> returnList = new List<Port>();
            foreach (var port in ports)
            {
                if (Name == port.Name)
                {
                    returnList.Add(port);
                }
            }
            return returnList;
        }


        /// <summary>
        /// Get the Cursor Oreintatin for the Pipe end
        /// </summary>
        public static DMatrix3d GetEndPrepOrientation(Port port)
        {
            DMatrix3d orientation = DMatrix3d.Zero;

            DVector3d xDir = port.Direction;
            DVector3d yDir;
            DVector3d zDir = port.Orientation;

            // The reversal happens before the cross product, so y is also derived from the
            // reversed x.
            xDir.ScaleInPlace(-1);
            yDir = xDir.CrossProduct(ref zDir);

            orientation.InitColumns(ref xDir, ref yDir, ref zDir);

            return orientation;

        }

        /// <summary>
        /// Moves the point (x, y, z) back along direction by the end-prep length, but only when the
        /// script's engagement length is positive. For example, x 10 along +X with length 1.5 gives
        /// 8.5.
        /// </summary>
        public static DPoint3d PortLocation(FluidPort port, DVector3d direction, double x, double y, double z)
        {
            DPoint3d loc = DPoint3d.FromXYZ(x, y, z);

            BMECApi bmApi = BMECApi.Instance;
            EndPrepTypeInfo epti = bmApi.GetEndPrepTypeInfo(port);
            if (epti != null)
            {
                IEndPrepScript epScript = epti.EndPrepScript;
                if (epScript != null && epScript.EngagementLength > 0)
                {
                    loc = DPoint3d.FromSumOf(ref loc, ref direction, -epScript.EndPrepLength);
                }
            }
            return loc;
        }

        /// <summary>
        /// Moves the port location back by the end-prep length, except for SOCKET_WELD_FEMALE and
        /// THREADED_FEMALE ports, which keep it unchanged.
        /// </summary>
        public static DPoint3d AdjustedPortLocation(FluidPort port)
        {
            DPoint3d loc = port.Location;
            DVector3d direction = port.Direction;
            if (port.EndPreparation != "SOCKET_WELD_FEMALE" && port.EndPreparation != "THREADED_FEMALE")
                loc = DPoint3d.FromSumOf(ref loc, ref direction, -BMEndPrepHelper.GetEndPrepLength(port));
            return loc;
        }

        /// <summary>
        /// The reverse case: only SOCKET_WELD_FEMALE and THREADED_FEMALE ports move forward by the
        /// end-prep length, and every other port stays where it is.
        /// </summary>
        public static DPoint3d componentEndLocation(FluidPort port)
        {
            DPoint3d loc = port.Location;
            DVector3d direction = port.Direction;
            if (port.EndPreparation == "SOCKET_WELD_FEMALE" || port.EndPreparation == "THREADED_FEMALE")
                loc = DPoint3d.FromSumOf(ref loc, ref direction, BMEndPrepHelper.GetEndPrepLength(port));            
            return loc;
        }


        /// <summary>
        /// Returns BMECApi's dimension conversion factor unchanged.
        /// </summary>
        public static double NDConversionFactor()
        {
            BMECApi bmApi = BMECApi.Instance;
            return bmApi.GetDimConversionFactor();
        }
    }
}
