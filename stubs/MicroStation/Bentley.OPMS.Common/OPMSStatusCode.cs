// Stand-in for Bentley.OPMS.Common.OPMSStatusCode (OpenPlant ModelServer client): the ModelServer state of an element.
namespace Bentley.OPMS.Common
{
    public enum OPMSStatusCode
    {
        ELEM_NOT_IN_MODELSERVER = 0,
        ELEM_REFERENCE_OUT = 1,
        ELEM_MARKED_FOR_DELETE = 2,
    }
}
