/*
 * Shows a horizontal colour gradient between a start colour and an end colour inside a one-pixel
 * border, and lets the user pick a colour from it with the left mouse button. CreateBitmap renders
 * the border and gradient into a cached bitmap and records the inner gradient rectangle. OnPaint
 * copies that bitmap to the screen and draws a marker at the last picked x position. The mouse
 * handlers read the picked pixel back from the same bitmap. Changing StartColor or EndColor
 * rebuilds the bitmap and repaints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
    public partial class GradientMap : System.Windows.Forms.Control
    {
        private Bitmap m_colorBitmap;

        private Color m_startColor;

        private Color m_endColor;

        private int m_lastX;

        private Color m_selectedColor;

        private Rectangle m_bitmapRect;

        public GradientMap (Color startColor, Color endColor)
        {
            m_startColor = startColor;
            m_endColor = endColor;
            m_lastX = 0;

            // Opaque together with AllPaintingInWmPaint means the background is never erased
            // first, so OnPaint has to cover the client area itself, which the client-sized bitmap
            // does.
            SetStyle (
                ControlStyles.UserPaint |
                ControlStyles.Opaque |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
        }

        public Color SelectedColor
        {
            set
            {
                // Only the colour is stored; m_lastX is not moved, so the marker stays where the
                // last mouse pick put it. Raising ForeColorChanged tells listeners about the new
                // selection.
                m_selectedColor = value;
                OnForeColorChanged (new EventArgs());
                Invalidate();
            }
            get
            {
                return m_selectedColor;
            }
        }

        public Color StartColor
        {
            set
            {
                m_startColor = value;
                CreateBitmap();
                Invalidate();
            }
            get
            {
                return m_startColor;
            }
        }

        public Color EndColor
        {
            set
            {
                m_endColor = value;
                CreateBitmap();
                Invalidate();
            }
            get
            {
                return m_endColor;
            }
        }

        public Bitmap CreateBitmap()
        {
            // A new bitmap the size of the current client area replaces the cached one on return;
            // the previous bitmap reference is simply overwritten.
            Bitmap colorBitmap = new Bitmap (ClientSize.Width, ClientSize.Height);
            using (Graphics graphics = Graphics.FromImage (colorBitmap))
                {
                Pen shadowPen = Pens.White;
                Pen highlightPen = Pens.Gray;

                // To draw the Upper-Left corner
                // select the ARGB value with the alpha channel of source to overlay value on the alpha component on the destination
                graphics.CompositingMode = CompositingMode.SourceOver;

                Rectangle colorBitmapRect = ClientRectangle;

                // Draw the Upper-Left edge lines of the border
                graphics.DrawLine (highlightPen, 0, 0, ClientSize.Width - 1, 0);
                graphics.DrawLine (highlightPen, 0, 0, 0, ClientSize.Height - 1);

                // Draw the Lower-Right edge lines of the border to the same bitmap
                graphics.DrawLine (shadowPen, 0, ClientSize.Height - 1, ClientSize.Width, ClientSize.Height - 1);
                graphics.DrawLine (shadowPen, ClientSize.Width - 1, 0, ClientSize.Width - 1, ClientSize.Height - 1);

                colorBitmapRect.Inflate (-1, -1); // Make the rectangle slightly smaller so that an edge is not painted over with the gradient color.

                // Mouse hits and marker clipping use this inner rectangle; for a 100x20 client
                // area it is (1,1,98,18).
                m_bitmapRect = colorBitmapRect;

                // An angle of 0 makes the gradient run left to right, so only the x position
                // decides the picked colour: the start colour at the left and the end colour at
                // the right.
                using (LinearGradientBrush brush = new LinearGradientBrush (colorBitmapRect, m_startColor, m_endColor, 0f))
                    {
                    graphics.FillRectangle (brush, colorBitmapRect);
                    }
                }

            return m_colorBitmap = colorBitmap;
        }

        private Color LocationToColor (Point point)
        {
            // The x position is remembered so OnPaint can place the marker there; y is not stored,
            // because the marker is always centred vertically.
            m_lastX = point.X;
            return m_colorBitmap.GetPixel (point.X, point.Y);
        }

        protected override void OnPaint (PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled (m_colorBitmap, 0, 0);

            Bentley.Internal.MicroStation.Color mscolor = new Bentley.Internal.MicroStation.Color (m_selectedColor);
            Color contrastColor = mscolor.GetBestContrastColor();
            Brush markerBrush = new SolidBrush (contrastColor);

            // With width 3, halfWidth is 1, so each bar covers xPos-1 to xPos+1. topOffset is
            // 4+4-1 = 7, so the upper bar covers rows yPos-7 to yPos-4 and the lower bar covers
            // yPos+4 to yPos+7, leaving a gap around the centre row.
            int parentHeight = m_bitmapRect.Height;
            int xPos = m_lastX;
            int yPos = parentHeight / 2;
            int yDist = 4; // distance from colormap to the small bar
            int barHeight = 4;
            int width = 3;

            int halfWidth = width / 3;
            int topOffset = yDist + barHeight - 1;
            // Draw the two small bars
            Rectangle r1 = new Rectangle (xPos - halfWidth, yPos - topOffset, width, barHeight);
            // Intersecting with the gradient rectangle keeps a marker near an edge from painting
            // over the border lines.
            r1.Intersect (m_bitmapRect);
            e.Graphics.FillRectangle (markerBrush, r1);

            Rectangle r2 = new Rectangle (xPos - halfWidth, yPos + yDist, width, barHeight);
            r2.Intersect (m_bitmapRect);
            e.Graphics.FillRectangle (markerBrush, r2);
        }

        protected override void OnMouseDown (MouseEventArgs e)
        {
            // Only left-button presses inside the inset gradient area pick a colour, so clicks on
            // the border keep the current colour.
            if (MouseButtons.Left == e.Button)
                {
                Point mouseLoc = new Point (e.X, e.Y);
                if (m_bitmapRect.Contains (mouseLoc))
                    {
                    this.SelectedColor = LocationToColor (mouseLoc);
                    }
                }
        }

        protected override void OnMouseMove (MouseEventArgs e)
        {
            // Dragging with the left button held keeps updating the selection; moves outside the
            // gradient area are ignored rather than clamped to its edge.
            if (MouseButtons.Left == e.Button)
                {
                Point mouseLoc = new Point (e.X, e.Y);
                if (m_bitmapRect.Contains (mouseLoc))
                    {
                    this.SelectedColor = LocationToColor (mouseLoc);
                    }
                }
        }
    }
}
