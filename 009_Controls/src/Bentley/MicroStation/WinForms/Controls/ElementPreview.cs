/*
 * Previews one element by converting an element handle, passed as a raw pointer, into an element
 * descriptor through Module1 and handing that descriptor to DisplayElementDescr with the caller's
 * view flags, rectangle, rotation matrix, origin and range. When no descriptor is produced, an
 * error status is returned instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.Geometry;
using Bentley.MicroStation;
using Bentley.MicroStation.Interfaces;

namespace Bentley.MicroStation.WinForms.Controls
    {
    /// <summary>
    /// Controls an ElementPreview.
    /// </summary>
    public class ElementPreview : DialogBoxHost
        {
        /// <summary>
        /// Display a Element 
        /// </summary>
        /// <param name="pHandleIn"></param>
        /// <param name="viewFlags"></param>
        /// <param name="rectangle"></param>
        /// <param name="pRotMatrix">rotation matrix</param>
        /// <param name="origin">origin</param>
        /// <param name="range">range</param>
        /// <returns></returns>
        unsafe public int DisplayElemHandle(IntPtr pHandleIn, ViewFlags viewFlags, Rectangle rectangle, ValueType pRotMatrix, DPoint3d origin, DPoint3d range)
            {
            IntPtr pElementDescrOut;
            // The IntPtr is reinterpreted as an ElemHandle pointer, so the caller must pass the
            // address of a live ElemHandle.
            Bentley.Ustn.Element.ElemHandle* pHandle = (Bentley.Ustn.Element.ElemHandle*)pHandleIn.ToPointer();
            pElementDescrOut = new IntPtr(Module1.ElementDescrFromElementHandle(pHandle, null));

            if (((IntPtr.Zero != pElementDescrOut)))
                {
                return DisplayElementDescr(pElementDescrOut, viewFlags, rectangle, pRotMatrix, origin, range, false);
                }

            // A zero descriptor pointer yields MessageStatus.ERROR as an int, so callers check the
            // same int result on both paths.
            return (int)MessageStatus.ERROR;
            }
        }
    }
