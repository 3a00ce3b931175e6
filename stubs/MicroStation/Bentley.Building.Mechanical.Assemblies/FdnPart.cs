// Stand-in for Bentley.Building.Mechanical.Assemblies.FdnPart (Building Mechanical's older component registration):
// the classes of part a placement tool makes.
namespace Bentley.Building.Mechanical.Assemblies
{
    public class FdnPart
    {
        public enum Class
        {
            Library = 0
        }
    }
}
