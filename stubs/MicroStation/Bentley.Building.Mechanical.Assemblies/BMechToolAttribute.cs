// Stand-in for Bentley.Building.Mechanical.Assemblies.BMechToolAttribute (Building Mechanical's older component
// registration): names a component script as a placement tool of the tool box; holds what it is given.
using System;

namespace Bentley.Building.Mechanical.Assemblies
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BMechToolAttribute : Attribute
    {
        /// <param name="discipline">the discipline (a Bentley.Building.Mechanical.Components.BMdDiscipline)</param>
        public BMechToolAttribute(string name, string description, FdnPart.Class partClass, object discipline, string version, string category, string group, bool option)
        {
            Name = name;
            Description = description;
            PartClass = partClass;
            Discipline = discipline;
            Version = version;
            Category = category;
            Group = group;
            Option = option;
        }

        public string Name { get; }
        public string Description { get; }
        public FdnPart.Class PartClass { get; }
        public object Discipline { get; }
        public string Version { get; }
        public string Category { get; }
        public string Group { get; }
        public bool Option { get; }
    }
}
