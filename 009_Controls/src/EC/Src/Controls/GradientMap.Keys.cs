/*
 * Manages the gradient's colour keys. They are kept sorted by location, with KeyIndex matching
 * each key's position, and the first and last keys give the start and end colours. Changing the
 * keys or the size rebuilds the bitmap only while the client area is nonzero. Double-clicking a
 * key's thumb lets a handler replace that key before GradientMapChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GradientKeyColor = Bentley.UI.Controls.WinForms.GradientKeyColor;
using GradientKeyEventArgs = Bentley.UI.Controls.WinForms.GradientKeyEventArgs;

namespace Bentley.MicroStation.WinForms.Controls
{
    public partial class GradientMap
    {
        private List<GradientKeyColor> m_keys = new List<GradientKeyColor>();

        private int m_maximumNumberOfKeys = 2;

        private int m_sliderThumbSize = 9;

        public event EventHandler<EventArgs> GradientMapChanged;

        public event EventHandler<GradientKeyEventArgs> GradientKeyDoubleClick;

        public GradientMap (List<GradientKeyColor> keys, int maximumNumberOfKeys, Orientation orientation)
            : this (Color.White, Color.Black)
        {
            m_maximumNumberOfKeys = maximumNumberOfKeys;
            SetGradientKeyColors (keys);
        }

        public List<GradientKeyColor> GradientKeyColors
        {
            get { return m_keys; }
        }

        public int MaximumNumberOfKeys
        {
            get { return m_maximumNumberOfKeys; }
            set { m_maximumNumberOfKeys = value; }
        }

        public int SliderThumbSize
        {
            get { return m_sliderThumbSize; }
            set { m_sliderThumbSize = value; Invalidate(); }
        }

        public void SetGradientKeyColors (List<GradientKeyColor> keys)
        {
            // The keys are copied into a new list, so the caller's list is not kept. The key
            // objects themselves are shared, though, and get their KeyIndex rewritten.
            m_keys = new List<GradientKeyColor> (keys);
            m_keys.Sort ((a, b) => a.KeyLocation.CompareTo (b.KeyLocation));
            for (int i = 0; i < m_keys.Count; i++)
                m_keys[i].KeyIndex = i;
            UpdateEndColors();
        }

        public void UpdateKeyColorAtIndex (int index, Color color)
        {
            // An index outside the list is ignored.
            if (index < 0 || index >= m_keys.Count)
                return;
            m_keys[index].KeyColor = color;
            UpdateEndColors();
        }

        private void UpdateEndColors ()
        {
            // With no keys the end colours stay as they were.
            if (0 == m_keys.Count)
                return;
            m_startColor = m_keys[0].KeyColor;
            m_endColor = m_keys[m_keys.Count - 1].KeyColor;
            // A zero-sized client area skips the bitmap; OnSizeChanged builds it once the control
            // has a size.
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
                CreateBitmap();
            Invalidate();
        }

        protected override void OnSizeChanged (EventArgs e)
        {
            base.OnSizeChanged (e);
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
                CreateBitmap();
        }

        /// <summary>The key whose thumb is at the x position, or -1.</summary>
        private int KeyAt (int x)
        {
            for (int i = 0; i < m_keys.Count; i++)
                if (Math.Abs (KeyX (m_keys[i]) - x) <= m_sliderThumbSize / 2)
                    return i;
            return -1;
        }

        private int KeyX (GradientKeyColor key)
        {
            // The location is scaled across the bitmap width minus one: 0.5 on a 201-pixel-wide
            // bitmap gives Left + 100.
            return m_bitmapRect.Left + (int)(key.KeyLocation * Math.Max (0, m_bitmapRect.Width - 1));
        }

        protected override void OnMouseDoubleClick (MouseEventArgs e)
        {
            base.OnMouseDoubleClick (e);
            int index = KeyAt (e.X);
            // Nothing happens off a key, on a read-only key, or when no handler is attached.
            if (index < 0 || m_keys[index].ReadOnly || null == GradientKeyDoubleClick)
                return;

            GradientKeyEventArgs args = new GradientKeyEventArgs (m_keys[index]);
            GradientKeyDoubleClick (this, args);
            if (args.Cancel)
                return;

            m_keys[index] = args.GradientKey;
            // The handler may have moved the key, so the list is sorted and reindexed again.
            SetGradientKeyColors (m_keys);
            OnGradientMapChanged ();
        }

        private void OnGradientMapChanged ()
        {
            if (null != GradientMapChanged)
                GradientMapChanged (this, EventArgs.Empty);
        }
    }
}
