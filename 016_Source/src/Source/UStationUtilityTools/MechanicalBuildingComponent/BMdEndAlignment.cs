/*
 * Three end alignments: primary is 0, secondary 1, mate ends 2.
 */
namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdEndAlignment
        {
        bmdEndAlignmentMateEnds = 2,
        bmdEndAlignmentSecondary = 1,
        bmdEndAlignmentPrimary = 0
        }

    }
