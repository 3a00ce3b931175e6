using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
    {
    /// <summary>
    /// Display a graphical presentation of the color book to allow selection by the user
    /// </summary>
    public class ColorBookStack : System.Windows.Forms.Control
        {
        /// <summary>
        /// Rendered once per book by CreateBitmap at the client size of that moment, then drawn
        /// unscaled by OnPaint.
        /// </summary>
        Bitmap m_colorBitmap;
        string m_bookName;
        ListBox m_listBox;
        Rectangle m_bitmapRect;
        int m_topRow;   // index of row at top of display
        int m_nColors;  // ColorBook color count

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="listBox">associated Windows List Box to keep vertical scrollbar synchronized with this control</param>
        public ColorBookStack(ListBox listBox)
            {
            m_listBox = listBox;
            // OnPaint covers the whole client area with the cached bitmap, so background erasing
            // is skipped and drawing is double buffered to avoid flicker.
            SetStyle(ControlStyles.UserPaint| ControlStyles.Opaque |
                ControlStyles.ResizeRedraw| ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.DoubleBuffer, true);
            }
        /// <summary>
        /// ColorBook Name
        /// </summary>
        public string BookName
            {
            // String.Copy throws ArgumentNullException on null, so BookName cannot be null and
            // must be set before it is read.
            get { return String.Copy(m_bookName); }
            set
                {
                m_bookName = String.Copy(value);
                // A new book starts scrolled to the top, and its stack bitmap is rebuilt before
                // the repaint.
                m_topRow = 0;

                CreateBitmap();
                Invalidate();
                }
            }
        /// <summary>
        /// Gets or sets the display index for the list box entry, used to set scroll bar position
        /// </summary>
        public int TopRow
            {
            get { return m_topRow; }
            set
                {
                m_topRow = value;
                Invalidate();
                }
            }
        /// <summary>
        /// Sets the list box selection and display index for the list box entry, used to move 
        /// scroll bar
        /// </summary>
        public int SelectedIndex
            {
            set{
                int theIndex = value;
                // Last list index on screen. For example, a 150 px list with 15 px items shows 10
                // rows, so with m_topRow 20 it is 29.
                int lastVisIndex = m_topRow + m_listBox.Height / m_listBox.ItemHeight - 1;

                // in view?
                if ((theIndex < m_topRow) || (theIndex > lastVisIndex))
                {
                    // not in view. center current selection
                    int topRow, offset;
    
                    offset = lastVisIndex - m_topRow + 1;      // number of entries visible in listbox
                    // With 10 rows visible, index 50 gives a top row of 45, which puts the
                    // selection in the middle.
                    topRow = theIndex - offset / 2;  // center selection
    
                    // Only the frame on the stack moves here; the list box itself is left
                    // unchanged.
                    m_topRow = topRow;

                    Invalidate();
                }
            } // set
            } // SelectedIndex

        /// <summary>
        /// Create the color book bitmap
        /// </summary>
        /// <returns>new bitmap image</returns>
        public Bitmap CreateBitmap()
            {
            Graphics dc;
            Bitmap bitmap;
            Color color;
            Pen backPen;
            Pen edgePen;
            SolidBrush brush;
            Bentley.Internal.MicroStation.ColorBookEntry cbEntry;
            int i, nRows;
            Rectangle rect;
            double colorsPerRow;

            bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            using (dc = Graphics.FromImage(bitmap))
                {
                backPen = Pens.White;
                edgePen = Pens.Gray;
                dc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                // draw 3D border
                rect = ClientRectangle;
                dc.DrawLine(edgePen, 0, 0, rect.Width - 1, 0);
                dc.DrawLine(edgePen, 0, 0, 0, rect.Height - 1);
                dc.DrawLine(backPen, 0, rect.Height - 1, rect.Width - 1, rect.Height - 1);
                dc.DrawLine(backPen, rect.Width - 1, 0, rect.Width - 1, rect.Height - 1);

                // ColorBook bitmap
                rect.Inflate(-1, -1);
                // Inner area one pixel inside the border. Painting and hit testing both map colors
                // against this rectangle.
                m_bitmapRect = rect;

                Bentley.Internal.MicroStation.ColorBook cb = new Bentley.Internal.MicroStation.ColorBook(m_bookName);
                // Create an enumerator for the ColorBook
                using (Bentley.Internal.MicroStation.ColorBookEntryEnumerator cbEnum = new Bentley.Internal.MicroStation.ColorBookEntryEnumerator(cb))
                    {
                    // Recorded even when zero, so OnPaint knows to skip the frame.
                    m_nColors = cbEnum.Count;
                    if (cbEnum.Count > 0)
                        {
                        nRows = m_bitmapRect.Height;
                        // One pixel row per sample. For example, 256 colors over 128 rows gives
                        // 2.0, so row i shows color round(2 * i). With fewer colors than rows,
                        // colors repeat.
                        colorsPerRow = (double)m_nColors / (double)nRows;
                        rect = m_bitmapRect;
                        rect.Height = 1;

                        // create a horizontal line for each row in the bitmap
                        for (i = 0; i < nRows; i++)
                            {
                            cbEnum.CurrentIndex = (int)(0.5 + (colorsPerRow * i));
                            cbEntry = cbEnum.Current;
                            // A null entry leaves that pixel row as the bitmap was created.
                            if (null != cbEntry)
                                {
                                color = cbEntry.Color;
                                brush = new SolidBrush(color);
                                dc.FillRectangle(brush, rect);
                                }
                            rect.Offset(0, 1);
                            }
                        }
                    } // CBEnum
                } // dc
            m_colorBitmap = bitmap;

            return bitmap;
            } // CreateBitmap

        // draw ColorBook Stack
        protected override void OnPaint(PaintEventArgs e)
            {
            Rectangle r;
            int listBoxOffset;
            double colorsPerRow;

            // The cached stack goes first and the frame is drawn over it.
            e.Graphics.DrawImageUnscaled(m_colorBitmap, 0, 0);

            if (0 == m_nColors)
                return;

            // Last visible list index, using the same formula as SelectedIndex.
            listBoxOffset = m_topRow + m_listBox.Height / m_listBox.ItemHeight - 1;

            r = m_bitmapRect;
            colorsPerRow = (double)m_nColors / (double)(m_bitmapRect.Height);
            // draw a box around colors corresponding to the scrollbar indexes
            r.Y = m_bitmapRect.Top + (int)(m_topRow / colorsPerRow + .5);
            r.Height = (int)(listBoxOffset / colorsPerRow + .5) - r.Y - 1;
            
            // Grows the frame 3 px above and below so it stays visible when only a few rows are
            // covered. The outer frame then adds one pixel more.
            r.Inflate(0, 3);
            r.Width--;
            e.Graphics.DrawLine(Pens.LightGray, r.Left, r.Top, r.Right, r.Top);
            e.Graphics.DrawLine(Pens.LightGray, r.Left, r.Top, r.Left, r.Bottom);
            e.Graphics.DrawLine(Pens.Gray, r.Left, r.Bottom, r.Right, r.Bottom);
            e.Graphics.DrawLine(Pens.Gray, r.Right, r.Top, r.Right, r.Bottom);

            r.Inflate(1, 1);
            e.Graphics.DrawLine(Pens.White, r.Left, r.Top, r.Right, r.Top);
            e.Graphics.DrawLine(Pens.White, r.Left, r.Top, r.Left, r.Bottom);
            e.Graphics.DrawLine(Pens.Black, r.Left, r.Bottom, r.Right, r.Bottom);
            e.Graphics.DrawLine(Pens.Black, r.Right, r.Top, r.Right, r.Bottom);
            } // OnPaint

        /// <summary>
        /// Maps a mouse Y position to a color index and, when that index is off screen, scrolls the
        /// list so it is centered.
        /// </summary>
        int LocationToIndex(Point point)
            {
            int index, topRow, offset, lastVisIndex, currSel;
            double rowFrac;
            Rectangle rect = m_bitmapRect;

            // index from scale on stack
            rowFrac = (double)(point.Y - rect.Top) / (double)(rect.Height);
            // For example, a point halfway down a 100 px stack holding 256 colors gives index 128.
            index = (int)(rowFrac * m_nColors + 0.5);

            // Clamps to the valid range. When m_nColors is 0, both branches leave the index at -1.
            if (index < 0)
                index = 0;
            else if (index >= m_nColors)
                index = m_nColors - 1;

            lastVisIndex = m_topRow + m_listBox.Height / m_listBox.ItemHeight - 1;
            if ((index < m_topRow) || (index > lastVisIndex))
                {
                // not in view. center current selection
                offset = lastVisIndex - m_topRow + 1;      // number of entries visible in listbox
                topRow = index - offset / 2;  // center selection
                    
                m_listBox.TopIndex = topRow;
                // The selection is written back only after Refresh, so the refresh does not undo
                // it.
                currSel = m_listBox.SelectedIndex;  // bug. TopRow resets selection
                m_listBox.Refresh();
                m_listBox.SelectedIndex = currSel;
                // Keeps the stack frame on the same top row as the list and repaints.
                TopRow = topRow;
                }
            return index;
            } // LocationToIndex

        protected override void OnMouseDown(MouseEventArgs e)
            {
            if (e.Button == MouseButtons.Left)
                {
                Point point = new Point(e.X, e.Y);
                // While dragging, the mouse can leave the control. Points outside it are ignored
                // rather than clamped.
                if (ClientRectangle.Contains(point))
                    LocationToIndex(point);
                }
            } // OnMouseDown

        protected override void OnMouseMove(MouseEventArgs e)
            {
            if (e.Button == MouseButtons.Left)
                {
                Point point = new Point(e.X, e.Y);
                if (ClientRectangle.Contains(point))
                    LocationToIndex(point);
                }
            } // OnMouseMove
        } // clas
    } // namespace
