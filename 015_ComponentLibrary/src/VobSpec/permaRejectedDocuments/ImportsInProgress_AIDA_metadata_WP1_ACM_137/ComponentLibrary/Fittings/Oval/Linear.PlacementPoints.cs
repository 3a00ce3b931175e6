using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Oval
{
    ///!<summary>
    ///!The placement points of the Oval Straight: one at each of its ports, as the rectangular straight has them
    ///!</summary>
    public partial class Linear
    {
        public List<PlacementPoint> PlacementPoints
        {
            get
            {
                List<PlacementPoint> placementPoints = new List<PlacementPoint>();
                foreach (Port port in _gasPorts)
                {
                    PlacementPoint structure = new PlacementPoint(port);
                    structure.IsPort = true;
                    placementPoints.Add(structure);
                }
                return placementPoints;
            }
        }
    }
}
