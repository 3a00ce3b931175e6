// Stand-in for Bentley.Internal.MicroStation.Settings (MicroStation host API): the active settings. The level table
// of the stand-in is "Default" followed by the levels the active file's elements name, in order; a level's id is
// its place in that table, from 1.
using System.Collections.Generic;
using System.Linq;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class Settings
    {
        static string level = "Default";

        /// <summary>The active level's name.</summary>
        public static string Level
        {
            get { return level; }
            set { level = value; }
        }

        internal static List<string> LevelNames()
        {
            var names = new List<string> { "Default" };
            foreach (var model in HostStandIn.Session.ActiveFile.Models)
                foreach (var element in model.Elements)
                    if (!names.Contains(element.Level)) names.Add(element.Level);
            return names;
        }

        /// <summary>The id of the named level, or 0 if the file has no such level.</summary>
        public static uint GetLevelIdFromName(string name)
        {
            return (uint)(LevelNames().IndexOf(name) + 1);
        }
    }
}
