/*
 * Copies rotation matrices and transforms between native row-major double arrays and the managed
 * DMatrix3d and DTransform3d, and records symbology choices on an element descriptor. The native
 * matrix holds nine doubles, three per row, and the native transform holds twelve, each row being
 * three matrix entries followed by that row's translation. The symbology methods turn native char
 * pointers into managed strings and write keys such as "template", "symbology", "part" and
 * "partFile" into the property dictionary of the descriptor that *ppEd points to.
 * SetSymbologyByLevel also sets the level through Mdl.mdlElmdscr_setSymbology.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class ComponentHelper
        {
        #region Coordinate Conversions
        public unsafe DMatrix3d ConvertToManagedMatrix(IntPtr nativeMatrixPtr)
            {
            // form3d is read in row order, so entry (row, col) is at index 3*row + col; for
            // example, index 5 is YZ.
            rotMatrix* nativeMatrix = (rotMatrix*)nativeMatrixPtr.ToPointer();
            DMatrix3d matrix = new DMatrix3d();
            matrix.XX = nativeMatrix->form3d[0]; matrix.XY = nativeMatrix->form3d[1]; matrix.XZ = nativeMatrix->form3d[2];
            matrix.YX = nativeMatrix->form3d[3]; matrix.YY = nativeMatrix->form3d[4]; matrix.YZ = nativeMatrix->form3d[5];
            matrix.ZX = nativeMatrix->form3d[6]; matrix.ZY = nativeMatrix->form3d[7]; matrix.ZZ = nativeMatrix->form3d[8];
            return matrix;
            }
        public unsafe void ConvertToNativeTransform(IntPtr nativeTransformPtr, DTransform3d managedTransform)
            {
            transform* nativeTransform = (transform*)nativeTransformPtr.ToPointer();
            DMatrix3d m = managedTransform.Matrix;
            DVector3d t = managedTransform.Translation;
            // Each row is three matrix entries followed by its translation, so t.X, t.Y and t.Z
            // land at indexes 3, 7 and 11; an identity matrix with translation (1,2,3) gives
            // {1,0,0,1, 0,1,0,2, 0,0,1,3}.
            double[] form = { m.XX, m.XY, m.XZ, t.X, m.YX, m.YY, m.YZ, t.Y, m.ZX, m.ZY, m.ZZ, t.Z };
            for (int i = 0; i < 12; i++)
                nativeTransform->form3d[i] = form[i];
            }
        #endregion

        #region Interop Functions
        /// <summary>
        /// The graphics type kept on the element's descriptor (the word before the element).
        /// </summary>
        private unsafe BMdGraphicsType BMdGraphicsTypeOfEd(msElementUnion* pEu)
            {
            // pEu must point at an element that has this int 8 bytes before it, or the cast reads
            // unrelated memory.
            return (BMdGraphicsType)(*(int*)((byte*)pEu - 8));
            }
        unsafe public void SetSymbologyFromTemplate(msElementDescr** ppEd, char* templateGroup, char* templateName, char* category)
            {
            // The three strings are joined with backslashes, so group "A", name "B" and category
            // "C" give "A\B\C".
            Mdl.mdlElmdscr_getProperties(*ppEd)["template"] = new String(templateGroup) + "\\" + new String(templateName) + "\\" + new String(category);
            }
        unsafe public void SetSymbologyByLevel(msElementDescr** ppEd, char* level, [MarshalAs(UnmanagedType.U1)] bool symbologyByLevel)
            {
            // Passes -1 for color, weight and style, the same value the ElementHolder setters pass
            // for the parts they leave alone.
            Mdl.mdlElmdscr_setSymbology(*ppEd, new String(level), -1, -1, -1);
            // The level is applied either way, and the flag only adds the "symbology" marker.
            if (symbologyByLevel)
                {
                Mdl.mdlElmdscr_getProperties(*ppEd)["symbology"] = "BY_LEVEL";
                }
            }
        unsafe public void SetSymbologyByPartCenterLine(msElementDescr** ppEd, char* partNumber, char* masterFile)
            {
            SetSymbologyByPart(Mdl.mdlElmdscr_getProperties(*ppEd), new String(partNumber), new String(masterFile), "CENTERLINE");
            }
        unsafe public void SetSymbologyByPartModel(msElementDescr** ppEd, char* partNumber, char* masterFile)
            {
            SetSymbologyByPart(Mdl.mdlElmdscr_getProperties(*ppEd), new String(partNumber), new String(masterFile), "MODEL");
            }
        /// <summary>
        /// Used by both part setters, which differ only in the suffix ("BY_PART_CENTERLINE" or
        /// "BY_PART_MODEL"); this overwrites any "symbology" value set earlier, such as "BY_LEVEL".
        /// </summary>
        private void SetSymbologyByPart(System.Collections.Generic.IDictionary<string, string> properties, string partNumber, string masterFile, string partSymbology)
            {
            properties["part"] = partNumber;
            properties["partFile"] = masterFile;
            properties["symbology"] = "BY_PART_" + partSymbology;
            }
        #endregion
        }
    }
