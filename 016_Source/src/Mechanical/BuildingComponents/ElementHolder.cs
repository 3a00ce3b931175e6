/*
 * Holds a native element descriptor chain behind _elemHandle, a block from AllocateNative, and
 * reads and edits it through Mdl calls. The readers (Descr, Points, Properties and the symbology
 * getters) look only at the first descriptor, while Transform and the symbology and graphics-type
 * setters walk every descriptor in Chain. GetElementDescr hands out either the held descriptor or
 * a duplicate that the caller then owns. FreeNativeResources frees the whole chain before the
 * handle block that points to it and, when disposing, drops the cursor, which the Cursor setter
 * disposes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class ElementHolder
        {
        /// <summary>
        /// Replaced only through the Cursor setter, which disposes the previous value.
        /// </summary>
        private BMCursor _cursor = null;

        #region Native Resources
        private unsafe void* AllocateNative(uint size)
            {
            IntPtr memory = Marshal.AllocHGlobal((int)size);
            byte* bytes = (byte*)memory.ToPointer();
            // Marshal.AllocHGlobal does not clear the memory, so every byte is zeroed here and the
            // block starts with null pointers.
            for (uint i = 0; i < size; i++)
                bytes[i] = 0;
            return bytes;
            }
        private unsafe void FreeNative(void* memory)
            {
            // Null is accepted and does nothing, so a handle that was never allocated can go
            // through the same path.
            if (null != memory)
                Marshal.FreeHGlobal(new IntPtr(memory));
            }
        private unsafe Bentley.Ustn.Element.EditElemHandle* ConstructEditElemHandle(Bentley.Ustn.Element.EditElemHandle* elemHandle, msElementDescr* objectDescriptor, [MarshalAs(UnmanagedType.U1)] bool isOwner, [MarshalAs(UnmanagedType.U1)] bool isUnmodified)
            {
            // Stores the descriptor in the given memory and returns that same pointer, so a fresh
            // AllocateNative block can be wrapped in one call.
            elemHandle->descr = objectDescriptor;
            return elemHandle;
            }
        private unsafe msElementDescr* GetElemHandleDescr(Bentley.Ustn.Element.ElemHandle* elemHandle)
            {
            // A null handle gives a null descriptor, and Descr and every getter built on it pass
            // that on.
            return (null != elemHandle) ? elemHandle->descr : null;
            }
        private unsafe void FreeNativeResources([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            if (null != _elemHandle)
                {
                // Copied to a local because mdlElmdscr_freeAll takes the address of the pointer.
                msElementDescr* pEd = _elemHandle->descr;
                if (null != pEd)
                    Mdl.mdlElmdscr_freeAll(&pEd);
                // The handle block is freed only after the descriptor read from it has been freed.
                FreeNative(_elemHandle);
                // Cleared so that a second call finds null and frees nothing again.
                _elemHandle = null;
                }
            // The cursor is a managed object, so it is released only when disposing is true; the
            // setter disposes the old one.
            if (disposing)
                Cursor = null;
            }
        #endregion

        /// <summary>
        /// The element descriptor held, or a copy of it that the caller owns.
        /// </summary>
        public unsafe msElementDescr* GetElementDescr([MarshalAs(UnmanagedType.U1)] bool duplicate)
            {
            msElementDescr* pEd = GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle);
            if (!duplicate || null == pEd)
                return pEd;
            msElementDescr* pCopy = null;
            // The copy belongs to the caller, who must free it. The held chain stays untouched.
            Mdl.mdlElmdscr_duplicate(&pCopy, pEd);
            return pCopy;
            }
        /// <summary>The descriptor held (the first of its chain).</summary>
        internal unsafe msElementDescr* Descr
            {
            get { return GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle); }
            }
        /// <summary>The points of the (first) element held.</summary>
        internal unsafe List<double[]> Points
            {
            get { return Mdl.mdlElmdscr_getPoints(Descr); }
            }
        /// <summary>The named values of the (first) element held.</summary>
        internal unsafe IDictionary<string, string> Properties
            {
            get { return Mdl.mdlElmdscr_getProperties(Descr); }
            }
        /// <summary>Every descriptor of the chain held (a gathered element holds a chain).</summary>
        internal unsafe IEnumerable<IntPtr> Chain
            {
            // The setters iterate this so that every member of a gathered element changes, whereas
            // the getters read only the first descriptor.
            get { return Mdl.Chain(Descr); }
            }
        private unsafe int Symbology(int which)
            {
            string level;
            // The slots are 0 for color, 1 for weight and 2 for style, matching the index each
            // property getter passes; the level is read but not returned.
            int[] values = new int[3];
            Mdl.mdlElmdscr_getSymbology(Descr, out level, out values[0], out values[1], out values[2]);
            return values[which];
            }
        private unsafe void SetSymbology(int color, int weight, int style)
            {
            // Passes a null level and -1 for the two values not being set; Color passes (value,
            // -1, -1), for example.
            foreach (IntPtr d in Chain)
                Mdl.mdlElmdscr_setSymbology((msElementDescr*)d, null, color, weight, style);
            }

        #region Symbology
        public int Color
            {
            get { return Symbology(0); }
            set { SetSymbology(value, -1, -1); }
            }
        public int LineWeight
            {
            get { return Symbology(1); }
            set { SetSymbology(-1, value, -1); }
            }
        public int LineStyle
            {
            get { return Symbology(2); }
            set { SetSymbology(-1, -1, value); }
            }
        /// <summary>
        /// Sets the graphics type of the element (also kept on its descriptor and in the element) and whether it is construction geometry.
        /// </summary>
        public unsafe void SetGraphicsType(BMdGraphicsType graphicsType, [MarshalAs(UnmanagedType.U1)] bool construction)
            {
            // The type and flag are cached in fields as well as written to each descriptor of the
            // chain.
            _graphicType = graphicsType;
            _construction = construction;
            foreach (IntPtr d in Chain)
                {
                ((msElementDescr*)d)->userData = (int)graphicsType;
                Mdl.mdlElmdscr_getProperties((msElementDescr*)d)["graphicsType"] = ((int)graphicsType).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        public void SetGraphicsType(BMdGraphicsType graphicsType)
            {
            // Keeps the construction flag from the last call.
            SetGraphicsType(graphicsType, _construction);
            }
        #endregion

        /// <summary>
        /// Moves the elements by the transform (its matrix, then its translation); inverse: into the transform's frame (a
        /// rotation), as the flexible components take their path into the frame they set on their object.
        /// </summary>
        public unsafe void Transform(Bentley.Geometry.DTransform3d transform, [MarshalAs(UnmanagedType.U1)] bool inverse)
            {
            if (inverse)
                {
                // For a pure rotation the transpose is the inverse. The new translation -Rᵀt makes
                // Rᵀp - Rᵀt = Rᵀ(p - t), which undoes p' = Rp + t; with identity R and t =
                // (5,0,0), t becomes (-5,0,0).
                transform.Matrix.TransposeInPlace();
                transform.Translation = -transform.Matrix.Multiply(transform.Translation);
                }
            foreach (IntPtr d in Chain)
                {
                // Each point array is overwritten in place with the moved x, y and z.
                foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                    {
                    Bentley.Geometry.DPoint3d moved = transform.Multiply(Bentley.Geometry.DPoint3d.FromXYZ(point[0], point[1], point[2]));
                    point[0] = moved.X;
                    point[1] = moved.Y;
                    point[2] = moved.Z;
                    }
                }
            }
        /// <summary>
        /// Names the element (a string linkage, see ComponentHelper.SpecifyName).
        /// </summary>
        public unsafe int SetName(string name)
            {
            msElementDescr* pEd = GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle);
            // fixed pins the string so that its characters can go to native code as a char pointer
            // during the call.
            fixed (char* pName = name)
                {
                return ComponentHelper.Instance.SpecifyName(&pEd, pName);
                }
            }

        public BMCursor Cursor
            {
            get { return _cursor; }
            set
                {
                if (null != _cursor)
                    {
                    // Only a previous cursor that implements IDisposable is disposed; the new
                    // value is stored either way.
                    if (_cursor is IDisposable)
                        ((IDisposable)_cursor).Dispose();
                    }
                _cursor = value;
                }
            }
        }
    }
