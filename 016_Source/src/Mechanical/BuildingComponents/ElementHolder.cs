using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HostStandIn;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class ElementHolder
        {
        private BMCursor _cursor = null;

        #region Native Resources
        private unsafe void* AllocateNative(uint size)
            {
            IntPtr memory = Marshal.AllocHGlobal((int)size);
            byte* bytes = (byte*)memory.ToPointer();
            for (uint i = 0; i < size; i++)
                bytes[i] = 0;
            return bytes;
            }
        private unsafe void FreeNative(void* memory)
            {
            if (null != memory)
                Marshal.FreeHGlobal(new IntPtr(memory));
            }
        private unsafe Bentley.Ustn.Element.EditElemHandle* ConstructEditElemHandle(Bentley.Ustn.Element.EditElemHandle* elemHandle, msElementDescr* objectDescriptor, [MarshalAs(UnmanagedType.U1)] bool isOwner, [MarshalAs(UnmanagedType.U1)] bool isUnmodified)
            {
            elemHandle->descr = objectDescriptor;
            return elemHandle;
            }
        private unsafe msElementDescr* GetElemHandleDescr(Bentley.Ustn.Element.ElemHandle* elemHandle)
            {
            return (null != elemHandle) ? elemHandle->descr : null;
            }
        private unsafe void FreeNativeResources([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            if (null != _elemHandle)
                {
                msElementDescr* pEd = _elemHandle->descr;
                if (null != pEd)
                    Mdl.mdlElmdscr_freeAll(&pEd);
                FreeNative(_elemHandle);
                _elemHandle = null;
                }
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
            Mdl.mdlElmdscr_duplicate(&pCopy, pEd);
            return pCopy;
            }
        /// <summary>
        /// Wraps a new element of the host's element API in a holder.
        /// </summary>
        internal static unsafe ElementHolder FromElement(ElementRecord element)
            {
            return new ElementHolder(Mdl.CreateElmdscr(element));
            }
        /// <summary>The (first) element held.</summary>
        internal unsafe ElementRecord Element
            {
            get { return Mdl.ElementOf(GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle)); }
            }
        /// <summary>Every element held (a gathered element holds a chain).</summary>
        internal unsafe List<ElementRecord> Elements
            {
            get
                {
                List<ElementRecord> elements = new List<ElementRecord>();
                foreach (IntPtr d in Mdl.Chain(GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle)))
                    elements.Add(Mdl.ElementOf((msElementDescr*)d));
                return elements;
                }
            }

        #region Symbology
        public int Color
            {
            get { return Element.Color; }
            set { foreach (ElementRecord element in Elements) element.Color = value; }
            }
        public int LineWeight
            {
            get { return Element.Weight; }
            set { foreach (ElementRecord element in Elements) element.Weight = value; }
            }
        public int LineStyle
            {
            get { return Element.Style; }
            set { foreach (ElementRecord element in Elements) element.Style = value; }
            }
        /// <summary>
        /// Sets the graphics type of the element (also kept on its descriptor) and whether it is construction geometry.
        /// </summary>
        public unsafe void SetGraphicsType(BMdGraphicsType graphicsType, [MarshalAs(UnmanagedType.U1)] bool construction)
            {
            _graphicType = graphicsType;
            _construction = construction;
            msElementDescr* pEd = GetElemHandleDescr((Bentley.Ustn.Element.ElemHandle*)_elemHandle);
            foreach (IntPtr d in Mdl.Chain(pEd))
                ((msElementDescr*)d)->userData = (int)graphicsType;
            }
        public void SetGraphicsType(BMdGraphicsType graphicsType)
            {
            SetGraphicsType(graphicsType, _construction);
            }
        #endregion

        /// <summary>
        /// Moves the elements by the transform (its matrix, then its translation).
        /// </summary>
        public void Transform(Bentley.Geometry.DTransform3d transform, [MarshalAs(UnmanagedType.U1)] bool includeChildren)
            {
            foreach (ElementRecord element in Elements)
                {
                foreach (double[] point in element.Points)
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
                    if (_cursor is IDisposable)
                        ((IDisposable)_cursor).Dispose();
                    }
                _cursor = value;
                }
            }
        }
    }
