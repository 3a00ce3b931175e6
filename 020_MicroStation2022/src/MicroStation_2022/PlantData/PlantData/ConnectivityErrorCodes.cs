/*
 * Lists integer outcome codes for a connectivity check, numbered explicitly from 0 to 14, covering
 * joints, fasteners, tap connections, kinks and open ends.
 */
namespace Bentley.Plant.Utilities
{
    public enum ConnectivityErrorCodes : int
    {
        NoError = 0,
        InvalidJoint = 1,
        InvalidComponent = 2,
        NoErrorTapConnection = 3,
        JointFoundNotPhysicallyClose = 4,
        PhysicallyCloseNoJointFound = 5,
        MissingAssociatedJointItems = 6,
        MissingFasteners = 7,
        FastenersNotInPlace = 8,
        ContinuationDetected = 9,
        TapConnectionIsNotComponent = 10,
        KinkInTheConnection = 11,
        OpenEndInVicinity = 12,
        OpenTap = 13,
        OpenEnd = 14,
    }
}
