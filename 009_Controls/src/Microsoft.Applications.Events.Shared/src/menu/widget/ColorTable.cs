/*
 * Draws a model's 256 indexed colours as a 16 by 16 grid of swatches and lets a left click pick
 * one. OnPaint asks GetTableColor for each index, and a subclass can override it, as the grayscale
 * table does with grey levels. CellRectangle maps an index to its cell, and IndexFromPoint maps a
 * click back to an index using the same cell size. A pick goes through SelectedColorIndex, which
 * checks the range, raises ForeColorChanged and repaints. The constructor stores -1, meaning no
 * selection, when the current colour's source is not Element.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Color = System.Drawing.Color;

namespace Bentley.MicroStation.WinForms.Controls
{
    /// <summary>
    /// The indexed colour table of a model as a 16 x 16 grid of swatches. Clicking a swatch selects its index and
    /// raises ForeColorChanged.
    /// </summary>
    public class ColorTable : Control
    {
        private ModelReference m_modelRef;
        private int            m_selectedColorIndex;

        public ColorTable(ModelReference modelRef, ElementColor currentColor)
            {
            m_modelRef = modelRef;
            // -1 means no swatch is outlined; the setter rejects negative values, so only the
            // constructor can produce it.
            m_selectedColorIndex = (ColorSource.Element == currentColor.Source) ? currentColor.Index : -1;
            // Double buffering with all painting done in WM_PAINT avoids flicker, and ResizeRedraw
            // repaints the whole grid when the cell size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer, true);
            }

        public int SelectedColorIndex
            {
            get { return m_selectedColorIndex; }
            set
                {
                if (value < 0 || value > 255)
                    throw new ArgumentOutOfRangeException("value");
                m_selectedColorIndex = value;
                // ForeColorChanged is raised on every valid set, even when the value equals the
                // current index.
                OnForeColorChanged(EventArgs.Empty);
                Invalidate();
                }
            }

        protected virtual Color GetTableColor(int index)
            {
            return ElementColor.IndexToRgb(index, m_modelRef);
            }

        private Rectangle CellRectangle(int index)
            {
            // Cells are whole pixels. A 100 x 50 client area gives 6 x 3 cells, so index 17
            // (column 1, row 1) sits at (6, 3), and a 4 px strip on the right and a 2 px strip at
            // the bottom show the background. Math.Max keeps each size at least 1, so a tiny
            // control never divides by zero.
            int cellWidth = Math.Max(1, ClientSize.Width / 16), cellHeight = Math.Max(1, ClientSize.Height / 16);
            return new Rectangle((index % 16) * cellWidth, (index / 16) * cellHeight, cellWidth, cellHeight);
            }

        /// <summary>The colour index at a point of the control, or -1 outside the grid.</summary>
        private int IndexFromPoint(Point point)
            {
            // This uses the same cell size as CellRectangle, so clicks land on the drawn cells;
            // with 6 px cells a click at x = 97 gives column 16 and is rejected.
            int cellWidth = Math.Max(1, ClientSize.Width / 16), cellHeight = Math.Max(1, ClientSize.Height / 16);
            int column = point.X / cellWidth, row = point.Y / cellHeight;
            // Negative coordinates are tested directly because integer division truncates toward
            // zero, so x = -3 would otherwise give column 0.
            if (point.X < 0 || point.Y < 0 || column > 15 || row > 15)
                return -1;
            return row * 16 + column;
            }

        protected override void OnPaint(PaintEventArgs e)
            {
            e.Graphics.Clear(BackColor);
            for (int index = 0; index < 256; index++)
                {
                Rectangle cell = CellRectangle(index);
                // Each fill starts one pixel right and down from the cell corner, leaving a
                // background line between neighbouring swatches.
                using (SolidBrush brush = new SolidBrush(GetTableColor(index)))
                    e.Graphics.FillRectangle(brush, cell.X + 1, cell.Y + 1, cell.Width - 1, cell.Height - 1);
                }
            if (m_selectedColorIndex >= 0)
                {
                Rectangle selected = CellRectangle(m_selectedColorIndex);
                // The outline colour is derived from the selected swatch itself, so it contrasts
                // with that swatch's colour.
                Bentley.Internal.MicroStation.Color contrast = new Bentley.Internal.MicroStation.Color(GetTableColor(m_selectedColorIndex)).GetBestContrastColor();
                using (Pen pen = new Pen((Color)contrast, 2))
                    e.Graphics.DrawRectangle(pen, selected);
                }
            }

        protected override void OnMouseUp(MouseEventArgs e)
            {
            base.OnMouseUp(e);
            int index = IndexFromPoint(e.Location);
            // A release outside the grid gives -1 and leaves the selection unchanged; other
            // buttons never select.
            if (MouseButtons.Left == e.Button && index >= 0)
                SelectedColorIndex = index;
            }
    }

    /// <summary>
    /// A colour table whose 256 entries are the grey levels 0..255.
    /// </summary>
    public class GrayscaleColorTable : ColorTable
    {
        public GrayscaleColorTable(ModelReference modelRef, ElementColor currentColor) : base(modelRef, currentColor)
            {
            }

        /// <summary>
        /// Index 0 is black and 255 is white; the model reference is not read here.
        /// </summary>
        protected override Color GetTableColor(int index)
            {
            return Color.FromArgb(index, index, index);
            }
    }
}
