/*
 * Pairs a port of an assembly component with a port on a different component that is open, not yet
 * inline-paired, and within the API's vector tolerance of it. Each PortInfo is resolved to its
 * Port by searching its owner's port list. Separately, a holder releases the native element handle
 * it keeps.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Ustn.Element;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    public partial class ComponentAssemblyInfo
    {
        /// <summary>
        /// Returns the open port of another component of the assembly that lies where the port lies, or null.
        /// </summary>
        private PortInfo FindInlinePort(PortInfo portInfo, List<PortInfo> allPorts)
        {
            Port port = FindPort(portInfo);
            if (null == port)
                return null;

            foreach (PortInfo other in allPorts)
            {
                // Skips the port itself, closed or already paired ports, and ports on the same
                // owner, so a component never pairs with itself.
                if (other == portInfo || !other.isOpenPort || null != other.inlinePort || other.owner == portInfo.owner)
                    continue;

                Port otherPort = FindPort(other);
                if (null == otherPort)
                    continue;

                DPoint3d a = port.Location, b = otherPort.Location;
                double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
                // Euclidean distance test, so the first candidate in list order within VEC_TOL
                // wins.
                if (Math.Sqrt(dx * dx + dy * dy + dz * dz) <= BMECApi.Instance.VEC_TOL)
                    return other;
            }
            return null;
        }

        private static Port FindPort(PortInfo portInfo)
        {
            foreach (Port port in portInfo.owner.CreatePortList())
                if (port.ID == portInfo.portID)
                    return port;
            return null;
        }
    }

    internal partial class ElementHandleHolder
    {
        /// <summary>
        /// Frees the element handle (native memory) held.
        /// </summary>
        private unsafe void FreeNativeResources(bool disposing)
        {
            if (null != _elementHandle)
                Module1.EditElemHandleDestroy(_elementHandle, 1u);
            // Clearing the field makes a repeated call a no-op instead of destroying the same
            // handle twice.
            _elementHandle = null;
        }
    }
}
