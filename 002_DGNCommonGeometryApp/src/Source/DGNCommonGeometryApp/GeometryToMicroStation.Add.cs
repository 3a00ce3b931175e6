using Bentley.Geometry.Common;
using Bentley.Ustn;
using Bentley.Geometry;
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
public partial class GeometryToMicroStation
    {
    /// <summary>
    /// Creates a MicroStation element from an IGeometry and adds it to the active model.
    /// The master unit transformation is applied; pElementId (if given) receives the id of the new element.
    /// </summary>
    public static unsafe bool AddGeometryToCurrentModel
        (
        IGeometry g,
        DTransform3d* pTransform,
        long* pElementId
        )
        {
        msElementDescr *eD = ConvertGeometryToMSElementDescr (g, pTransform, mdlModelRef_getActive ());
        if (null == eD)
            return false;
        long elementId = mdlElmdscr_add (eD);
        if (null != pElementId)
            *pElementId = elementId;
        mdlElmdscr_freeAll (&eD);
        return true;
        }

    /// <summary>
    /// Adds the IGeometry to the DGN cache.
    /// No master unit transformation is applied.
    /// </summary>
    public static unsafe bool AddGeometryToDgnCache
        (
        IGeometry g,
        DgnCache* pCache,
        DTransform3d* pTransform
        )
        {
        CGToMSElementDescrTranslator translator = new CGToMSElementDescrTranslator (null);
        msElementDescr *eD = translator.CGToMSElementDescr (g, pTransform);
        if (null == eD)
            return false;
        mdlElmdscr_addByCache (eD, pCache);
        mdlElmdscr_freeAll (&eD);
        return true;
        }
    }
}
