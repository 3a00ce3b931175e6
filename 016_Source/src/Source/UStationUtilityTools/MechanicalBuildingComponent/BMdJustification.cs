/*
 * Nine justifications in a three-by-three grid, where value is row*3 + column + 1; for example,
 * BottomCenter is 2*3+1+1 = 8.
 */
namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdJustification
        {
        bmdJustificationBottomRight = 9,
        bmdJustificationBottomCenter = 8,
        bmdJustificationBottomLeft = 7,
        bmdJustificationCenterRight = 6,
        bmdJustificationCenterCenter = 5,
        bmdJustificationCenterLeft = 4,
        bmdJustificationTopRight = 3,
        bmdJustificationTopCenter = 2,
        bmdJustificationTopLeft = 1,
        }
    }
