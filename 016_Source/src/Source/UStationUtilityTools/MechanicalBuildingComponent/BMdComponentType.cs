namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdComponentType
        {
        bmdComponentTypeCuttingTool = 5,
        bmdComponentTypeBranchPipet = 4,
        bmdComponentTypeBodyExt = 3,
        bmdComponentTypeExtension = 2,
        bmdComponentTypeBranch = 1,
        bmdComponentTypeBody = 0
        }
    }
