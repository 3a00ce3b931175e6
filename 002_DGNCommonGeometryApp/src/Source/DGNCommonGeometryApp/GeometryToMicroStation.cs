using Bentley.Ustn.Element;
using Bentley.Geometry.Common;
#region DTM Namespaces
using Bentley.Ustn;
using Bentley.Geometry;
#endregion
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
public partial class GeometryToMicroStation
    {
    /// <summary>
    /// Creates a MicroStation element from an IGeometry.
    /// </summary>
    public static unsafe bool AddGeometryToCurrentModel
        (
        IGeometry g
        )
        {
        // All convenience overloads funnel into the three-argument form with null for what they
        // omit.
        return AddGeometryToCurrentModel (g, null, null);
        }


    /// <summary>
    /// Creates a MicroStation element from an IGeometry and adds it to the DGN file.
    /// </summary>
    public static unsafe bool AddGeometryToCurrentModel
        (
        IGeometry g,
        DTransform3d* pTransform
        )
        {
        return AddGeometryToCurrentModel (g, pTransform, null);
        }


    /// <summary>
    /// Adds the IGeometry to the DGN cache.
    /// No master unit transformation is applied.
    /// This is a low level method that should be used with caution.
    /// </summary>
    public static unsafe bool AddGeometryToDgnCache
        (
        IGeometry g,
        DgnCache* pCache
        )
        {
        return AddGeometryToDgnCache (g, pCache, null);
        }

    /// <summary>
    /// Converts IGeometry to msElementDescr.
    /// No master unit transformation is applied.
    /// </summary>
    public static unsafe msElementDescr* ConvertGeometryToMSElementDescr
        (
        IGeometry g,
        DgnModelRef* modelRef
        )
        {
        return ConvertGeometryToMSElementDescr (g, null, modelRef);
        }

    /// <summary>
    /// Converts IGeometry to msElementDescr.
    /// No master unit transformation is applied.
    /// </summary>
    public static unsafe msElementDescr* ConvertGeometryToMSElementDescr
        (
        IGeometry g
        )
        {
        // The active model is resolved at call time, not stored.
        return ConvertGeometryToMSElementDescr (g, null, mdlModelRef_getActive ());
        }

    /// <summary>
    /// Converts IGeometry to msElementDescr.
    /// No master unit transformation is applied.
    /// </summary>
    public static unsafe msElementDescr* ConvertGeometryToMSElementDescr
        (
        IGeometry g,    
        DTransform3d* pTransform
        )
        {
        return ConvertGeometryToMSElementDescr (g, pTransform, mdlModelRef_getActive ());
        }

    /// <summary>
    /// Converts IGeometry to msElementDescr.
    /// No master unit transformation is applied.
    /// </summary>
    public static unsafe msElementDescr* ConvertGeometryToMSElementDescr
        (
        IGeometry g,
        DTransform3d *pTransform,
        DgnModelRef *modelRef
        )
        {
        // The translator is built and run inside a pushed current transform. Master units come
        // from modelRef when it is given, otherwise from the default, and the transform is popped
        // before returning.
        mdlCurrTrans_begin ();
        if (modelRef != null)
            mdlCurrTrans_masterUnitsIdentityForModel (1, modelRef);
        else
            mdlCurrTrans_masterUnitsIdentity (1);

        CGToMSElementDescrTranslator translator = new CGToMSElementDescrTranslator (modelRef);
        msElementDescr *eD = translator.CGToMSElementDescr (g, pTransform);
        mdlCurrTrans_end ();
        return eD;
        }


    }
}
