/*
 * Declares one operation, CreateNozzles, through which an implementer returns a list of EC
 * instances.
 */
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    public interface IScriptNozzleHolder
    {
        List<IECInstance> CreateNozzles();
    }
}
