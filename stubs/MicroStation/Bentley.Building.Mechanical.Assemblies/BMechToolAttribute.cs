// Stand-in for Bentley.Building.Mechanical.Assemblies.BMechToolAttribute (Building Mechanical's older component
// registration): names a component script as a placement tool of the tool box. Nothing here reads the tool box, so
// it keeps none of what it is given.
using System;

namespace Bentley.Building.Mechanical.Assemblies
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BMechToolAttribute : Attribute
    {
        /// <param name="discipline">the discipline (a Bentley.Building.Mechanical.Components.BMdDiscipline)</param>
        public BMechToolAttribute(string name, string description, FdnPart.Class partClass, object discipline, string version, string category, string group, bool option) { }
    }
}
