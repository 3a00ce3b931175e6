using System;
using System.Runtime.InteropServices;
using System.Drawing;

using Bentley.Geometry;
using Bentley.MicroStation.Interfaces;

namespace Bentley.MicroStation.WinForms.Controls
{
	public partial class DialogBoxHost
	{
		/// <summary>
		/// Draws a native element descriptor into the hosted dialog window, within the rectangle, seen through the
		/// rotation matrix from origin over range. Frees the descriptor afterwards if freeDescr is true.
		/// </summary>
		public unsafe int DisplayElementDescr(IntPtr elementDescr, ViewFlags viewFlags, Rectangle rectangle, ValueType pRotMatrix, DPoint3d origin, DPoint3d range, bool freeDescr)
		{
			if (null == m_dbP || IntPtr.Zero == elementDescr)
				return (int)MessageStatus.ERROR;

			global::_bsiRect rect;
			rect.originX = rectangle.Left;
			rect.originY = rectangle.Top;
			rect.cornerX = rectangle.Right;
			rect.cornerY = rectangle.Bottom;

			GCHandle rotHandle = new GCHandle();
			global::rotMatrix* rotMatrixP = null;
			if (null != pRotMatrix)
			{
				rotHandle = GCHandle.Alloc(pRotMatrix, GCHandleType.Pinned);
				rotMatrixP = (global::rotMatrix*)rotHandle.AddrOfPinnedObject().ToPointer();
			}

			try
			{
				global::msElementDescr* edP = (global::msElementDescr*)elementDescr.ToPointer();
				int status = global::Module1.mdlElmdscr_displayToWindow((global::mswindow*)m_dbP, &rect, (global::viewflags*)&viewFlags, edP, rotMatrixP, (global::_dPoint3d*)&origin, (global::_dPoint3d*)&range, 0, 0);
				if (freeDescr)
					global::Module1.mdlElmdscr_freeAll(&edP);
				return status;
			}
			finally
			{
				if (rotHandle.IsAllocated)
					rotHandle.Free();
			}
		}
	}
}
