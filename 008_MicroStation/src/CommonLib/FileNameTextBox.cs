/*
 * Shows a file path in a read-only text box, shortened to fit the box's client width. Setting
 * PathText stores the full path and, like every resize, rebuilds Text through CreateDisplayText.
 * That method first tries the whole path, then drops leading folders behind an ellipsis, and
 * finally trims characters from the front until the text fits or nothing is left.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Bentley.MicroStation.Templates.Support
    {
    public class FileNameTextBox : System.Windows.Forms.TextBox
        {
        /// <summary>
        /// Full, unshortened path; Text holds only the fitted version drawn on screen.
        /// </summary>
        private string m_pathText;

        public FileNameTextBox() : base ()
            {
            // If setup throws, the half-built control is disposed before the exception is passed
            // on.
            try
                {
                ReadOnly = true;
                m_pathText = string.Empty;
                }
            catch (Exception)
                {
                this.Dispose ();
                throw;
                }
            }

        public virtual string PathText
            {
            get
                {
                return m_pathText;
                }
            set
                {
                // Only a changed value triggers remeasuring, so assigning the same path again does
                // no work.
                if (value != m_pathText)
                    {
                    m_pathText = value;
                    // Reuses the resize path so the display text is rebuilt for the current width
                    // at once.
                    OnResize (null);
                    }
                }
            }

        protected override void OnResize (EventArgs args)
            {
            base.OnResize (args);
            // Text is always rebuilt from the stored full path, never from the previous display
            // text, so widening the box brings back dropped folders.
            this.Text = CreateDisplayText ();
            }

        /// <summary>
        /// Creates a display version of the PathText to correspond to the
        /// textbox size.
        /// </summary>
        /// <returns>The display text to use.</returns>
        private string CreateDisplayText ()
            {
            string result = "";
            if (!string.IsNullOrEmpty (PathText))
                {
                // Can't measure properly if < 10 pixels in either direction.
                if (this.ClientSize.Width >= 10 && this.ClientSize.Height >= 10)
                    {
                    // See if the whole PathText fits.
                    Size textWidth = TextRenderer.MeasureText (PathText, this.Font);
                    if (textWidth.Width <= this.ClientRectangle.Width)
                        {
                        return PathText;
                        }

                    // The first slash of either kind found in the path becomes the separator; a
                    // path with neither keeps backslash and splits into a single piece.
                    char separator = '\\';
                    int pos;
                    for (pos = 0; pos < PathText.Length; pos++)
                        {
                        if (PathText[pos] == '\\' || PathText[pos] == '/')
                            {
                            separator = PathText[pos];
                            break;
                            }
                        }
                    string[] splitResult = PathText.Split (new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                    int index = 0;
                    result = PathText;
                    // Each pass drops one more leading segment; for "C:\a\b\f.dgn" the candidates
                    // are "…\C:\a\b\f.dgn", "…\a\b\f.dgn", "…\b\f.dgn" and "…\f.dgn", the last
                    // holding only the file name.
                    while (index < splitResult.Length)
                        {
                        int newIndex = splitResult.Length;
                        result = "…" + separator + String.Join (separator.ToString (), splitResult, index, newIndex - index);
                        index++;
                        Size size = TextRenderer.MeasureText (result, this.Font);
                        if (size.Width <= this.ClientSize.Width)
                            {
                            return result;
                            }
                        }
                    // If can't get it to fit with just the filename, chop it even
                    // more.
                    while (1 != result.Length)
                        {
                        // Substring(2) drops the ellipsis and the next character, and a fresh
                        // ellipsis is prefixed, so "…\f.dgn" becomes "…f.dgn", then "….dgn", one
                        // character shorter per pass.
                        result = "…" + result.Substring (2);
                        Size size = TextRenderer.MeasureText (result, this.Font);
                        if (size.Width <= this.ClientSize.Width)
                            {
                            return result;
                            }
                        }
                    // A lone ellipsis means even one character did not fit, so the box is left
                    // blank.
                    if (1 == result.Length)
                        {
                        result = "";
                        }
                    }
                }
            return result;
            }
        }
    }
