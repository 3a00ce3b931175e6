/*
 * Creation result codes: zero means success, minus one an undefined error.
 */
namespace Bentley.Building.Mechanical.Components
    {
    public enum BMdCreateStatus
        {
        bmdErrorUndefined = -1,
        bmdSuccess = 0,
        }

    }
