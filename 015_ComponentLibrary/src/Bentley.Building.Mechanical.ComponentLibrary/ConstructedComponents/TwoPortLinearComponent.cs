/*
 * Straight two-port piece: it splits the given length evenly, places the run port directly on the
 * +X axis, and draws its centerline as one segment between the two ports.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    using Bentley.Geometry;

    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

    using Bentley.ECObjects;
    using Bentley.ECObjects.Schema;    



    public class TwoPortLinearComponent : TwoPortPipingComponent
    {
        public override void portInitializationSetup(double length)
        {
            // Example: a length of 10 gives 5 and 5, which puts the run port at (10,0,0).
            _mainLength = length / 2.0;
            _runLength = length / 2.0;
            _angle.Degrees = 0.0;
            _portOffset = 0.0;

            portsinitialization();

        }

        /// <summary>
        /// Here the engagement lengths do not move the run port and PortLocation is not called; the
        /// main port sits at the origin facing -X and the run port at the plain sum of both
        /// lengths.
        /// </summary>
        public override void portsinitialization()
        {
            if (mainPort != null)
            {
                double engagement = BMEndPrepHelper.GetEngagementLength(mainPort);
                double engagementRun = BMEndPrepHelper.GetEngagementLength(runPort);

                mainPort.Orientation = new DVector3d(0, 0, 1);
                mainPort.Direction = new DVector3d(-1, 0, 0);
                mainPort.Location = new DPoint3d(0, 0, 0);
                PlacementPoint ppMainPort = new PlacementPoint(mainPort);
                ppMainPort.IsPort = true;
                _placementPoints.Add(ppMainPort);


            }
            if (runPort != null)
            {
                Angle tempAngle = new Angle();
                tempAngle.Degrees = _angle.Degrees + 90;
                runPort.Orientation = new DVector3d(tempAngle.Cos, 0, tempAngle.Sin);
                // The direction and orientation follow _angle, but the location below stays on the
                // X axis whatever _angle is; with _angle 0 the direction is (1,0,0).
                runPort.Direction = new DVector3d(_angle.Cos, 0, _angle.Sin);

                double length = (_mainLength) + (_runLength);
                runPort.Location = new DPoint3d(length, 0, 0);
                PlacementPoint ppRunPort = new PlacementPoint(runPort);
                ppRunPort.IsPort = true;
                _placementPoints.Add(ppRunPort);
            }

            LengthAdjustment();

        }

        /// <summary>
        /// Returns null without both ports; otherwise a single world-space segment joins them, with
        /// no junction point, and then tap-port segments are appended.
        /// </summary>
        public override CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            CenterlineTraversal returnValue = null;

            if (mainPort != null && runPort != null)
            {
                returnValue = new CenterlineTraversal();

                DPoint3d middlePoint = TransformPointWorld(mainPort.Location, scaleToUORs);
                DPoint3d middlePoint02 = TransformPointWorld(runPort.Location, scaleToUORs);
                returnValue.AddSegment(new CenterlineTraversalSegment(middlePoint, middlePoint02));

                AddSegmentsForTapPortConnectionsToCenterlineTraversal(returnValue, scaleToUORs);

            }

            return returnValue;
        }
    }
}
