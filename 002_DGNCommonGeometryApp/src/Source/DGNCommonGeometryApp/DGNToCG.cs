using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Geometry.Common;
using Bentley.Ustn.Element;
using Bentley.Ustn;
using static NativeMethods;

namespace Bentley.DGNCommonGeometry
{
partial class DGNToCG : TranslatorBase
    {
    /// <summary>
    /// Last model that passed both rights checks. It is static and shared by all translators, and
    /// that model is not checked again while it stays cached.
    /// </summary>
    unsafe static private DgnModelRef *sLastModelRef = null;
    /*---------------------------------------------------------------------------------**//**
    * @description Returns true if an element is an interpolation curve:
    *   a bspline curve (type 27) whose curve flags mark it as interpolating.
    * @param      eh handle to primary element.
    * @return     true if all criteria are met for a interpolation curve.
    * @bsimethod
    +---------------+---------------+---------------+---------------+---------------+------*/

    static private unsafe bool IsInterpolationCurve (ElemHandle *eh)
        {
        msElementUnion *elemP = eh->GetElementCP ();
        
        // The type is tested first, so the raw flag word at the fixed offset is read only for type
        // 27 elements.
        return *(ushort*)elemP == 27
            && (*(int*)((byte*)elemP + 108) & 0x1E0000) == 0x20000;
        }

    /// <summary>
    /// Compares a NUL-terminated native buffer with a managed string, and is true only when length
    /// and content both match. With "ab\0" against "abc" it stops at i=2 without reading further.
    /// With "abc\0" against "ab" it fails on cString[2]. An empty gcString matches only when
    /// cString[0] is 0.
    /// </summary>
    private unsafe bool StringMatch (char* cString, string gcString)
        {
        int i;
        int n = gcString.Length;

        for (i = 0; i < n; i++)
            {
            if (cString[i] == 0)
                return false;

            if (gcString[i] != cString[i])
                return false;
            }

        return cString[n] == 0;
        }

    static private unsafe bool CheckAccessRights (DgnModelRef *modelRef)
        {
        // A null model reference skips the check and counts as allowed.
        if (modelRef == null)
            return true;

        if (modelRef ==  sLastModelRef)
            return true;

        // The file-level check runs before the model-level one, both with flag 2u and no messages,
        // and any nonzero result refuses. Refusals are not cached, so a refused model is checked
        // again on every call.
        if (0 != mdlDgnFileObj_checkRights (mdlModelRef_getDgnFile (modelRef), 2u, MessageDestination.None))
            return false;

        if (0 != mdlModelRef_checkAllRights (modelRef, 2u, MessageDestination.None))
            return false;

        sLastModelRef = modelRef;
        return true;
        }



    private unsafe IGeometry AnyElemHandleToCG_go
        (
        ElemHandle *eh,
        AbstractFactory factory,
        CurvePref curvePref
        )
        {
        if (!CheckAccessRights (eh->GetDgnModelRefP()))     // Yuk ... should be checking that at the point of element access.
            return null;
        if (!eh->IsValid ())
            return null;

        // A null factory falls back to Factory.DefaultFactory.
        if (null == factory)
            factory = Factory.DefaultFactory;

        // Dispatch uses the first 16 bits of the element; types not listed give null, not an
        // exception.
        int type = *(ushort*)eh->GetElementCP ();
        switch (type)
            {
            case 3:
            case 4:
            case 6:
                {
                return LinearToCG (eh, factory, curvePref);
                }

            case 7:
                {
                return TextNodeToCG (eh, factory);
                }
            case 12:
                {
                // Type 12 always prefers curves and ignores curvePref, while type 14 honours it.
                return CmplxStringOrShapeToCG (eh, factory, CurvePref.PreferCurves);
                }
            case 14:
                {
                return CmplxStringOrShapeToCG (eh, factory, curvePref);
                }

            case 2:
                {
                // Cells always use PreferPrimitives, whatever the caller asked for.
                return CellToCG (eh, factory, CurvePref.PreferPrimitives);
                }

            case 105:
                {
                return MeshToCG (eh, factory);
                }

            // all DATs are now ARCs
            case 15:
            case 16:
                {
                return ArcToCG (eh, factory, curvePref);
                }
            case 17:
                {
                return TextToCG (eh, factory);
                }

            case 24:
                {
                return BsplineSurfaceToCG (eh, factory);
                }
            case 27:
                {
                return BsplineCurveToCG (eh, factory);
                }
            case 18:
            case 19:
                {
                return SurfaceSolidToCG (eh, factory);
                }

            case 23:
                {
                return ConeToCG (eh, factory);
                }
            default:
                return null;
            }
        }

    unsafe protected IGeometry AnyElemHandleToCG (ElemHandle *eh, AbstractFactory factory, CurvePref curvePref)
        {
        // g may be null when the element is refused or unsupported; linkage directives are still
        // applied with KeepDGN.
        IGeometry g = AnyElemHandleToCG_go (eh, factory, curvePref);
        return ApplyLinkageDirectives
            (
            g,
            eh,
            LinkageProcessingModes.KeepDGN,
            factory
            );
        }

    /*---------------------------------------------------------------------------------**//**
    * Converts a dgn element to its best-choice geometry type.
    * @bsimethod
    +---------------+---------------+---------------+---------------+---------------+------*/
    unsafe public static IGeometry ElemHandleToCG
        (
        ElemHandle *eh,
        AbstractFactory factory,
        bool bCurveOnly,
        Dictionary<string, object> dictionary
            )
        {
        // A new translator per call keeps the options per call; only the rights cache is shared.
        DGNToCG translator = new DGNToCG(dictionary);
        CurvePref curvePref = bCurveOnly ? CurvePref.PreferCurves : CurvePref.PreferPrimitives;

        return translator.AnyElemHandleToCG(eh, factory, curvePref);
        }


    unsafe public static IGeometry ElemHandleToCG
        (
        ElemHandle *eh,
        AbstractFactory factory,
        bool bCurveOnly
        )
        {
        // With no options, every TryGetValueAsString lookup returns false.
        DGNToCG translator = new DGNToCG(null);
        CurvePref curvePref = bCurveOnly ? CurvePref.PreferCurves : CurvePref.PreferPrimitives;
        return translator.AnyElemHandleToCG (eh, factory, curvePref);
        }
    }

/// <summary>
/// "Out" supports conversion from dgn to CG using the common geometry model
/// and the MicroStation conventions.
/// </summary>
public class Out
    {
    /// <summary>
    /// Converts an MS element to an IGeometry.
    /// <para>applys master unit transform </para>
    /// </summary>
    /// <param name="eh">Element to be converted (required)</param>
    /// <param name="factory">If null, the DefaultFactory is used.</param>
    public static unsafe IGeometry ElemHandleToCG
        (
        ElemHandle *eh,
        AbstractFactory factory
        )
        {
        // The master-units identity applies only between begin and end; the previous current
        // transform comes back before returning.
        mdlCurrTrans_begin ();
        mdlCurrTrans_masterUnitsIdentity (1);        
        IGeometry g = DGNToCG.ElemHandleToCG (eh, factory, false);    
        mdlCurrTrans_end ();
        return g;
        }

    /// <summary>
    /// Converts an MS element to an IGeometry.
    /// <para>applys master unit transform </para>
    /// </summary>
    /// <param name="eh">Element to be converted (required)</param>
    /// <param name="factory">If null, the DefaultFactory is used.</param>
    public static unsafe IGeometry ElemHandleToCG
        (
        ElemHandle *eh,
        AbstractFactory factory,
        bool bForceClosure
        )
        {
        mdlCurrTrans_begin ();
        mdlCurrTrans_masterUnitsIdentity (1);
        // bForceClosure is passed as bCurveOnly, so true selects PreferCurves.
        IGeometry g = DGNToCG.ElemHandleToCG(eh, factory, bForceClosure);
        mdlCurrTrans_end ();
        return g;
        }

    /// <summary>
    /// Converts an MS element to an IGeometry.
    /// <para>uses current transform without transform master units</para>
    /// </summary>
    /// <param name="eh">Element to be converted (required)</param>
    /// <param name="factory">If null, the DefaultFactory is used.</param>
    public static unsafe IGeometry ElemHandleToCGInCurrTrans(
        ElemHandle* eh,
        AbstractFactory factory,
        Dictionary<string, object> dictionary
        )
        {
        // No transform bracketing; the result is in whatever current transform the caller has set.
        return DGNToCG.ElemHandleToCG(eh, factory, false, dictionary);
        }
    }
}
