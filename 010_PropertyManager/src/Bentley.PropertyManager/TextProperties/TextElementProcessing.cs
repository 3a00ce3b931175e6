using Bentley.Geometry;
using Bentley.Units;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Text;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.ECObjectsException;
using System.Linq;
using MS = Bentley.Internal.MicroStation;

using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Resources;
using System.Windows.Forms;

namespace Bentley.Properties.TextProperties
{
    /// <summary>
    /// Contains properties and functions used to process Text elements when the text property dialog is in use.
    ///
    /// </summary>
    class TextElementProcessor
    {
        /// <summary>
        /// Upper bound for a Fixed line spacing factor in the LineSpacing setter.
        /// </summary>
        const double MAX_ALLOWEDLINESPACINGFACTOR = 4.0;
        private Text m_TextElement;

        
        /// <summary>
        /// Absolute tolerance, so values closer than FC_EPSILON count as equal whatever their
        /// magnitude.
        /// </summary>
        private bool AreValuesEqual(double firstVal, double secondVal)
        {
            return System.Math.Abs(firstVal - secondVal) < Bentley.Internal.Math.FC_EPSILON;
        }

        /// <summary>
        /// Returns the text document for the pointer to the element.
        /// </summary>
        public TextBlock Doc
        {
            get { return m_TextElement.Document; }
        }

        /// Returns the "reference" style's andscale information - Since we don't keep track of cell or annotation scale at a paragraph level, for now
        /// We'll just get the reference style - in this case, GetFirstRunProperties is the correct attribute biased version, if not, we'll just use the 
        /// "text node" run properties.
        private RunProperties GetReferenceStyle()
        {
            RunProperties reference = m_TextElement.Document.GetFirstRunProperties();
            if (reference == null)
            {
                reference = m_TextElement.Document.GetTextNodeRunProperties();
            }
            return reference;
        }

        public TextElementProcessor(ref Text textElement)
        {
            m_TextElement = textElement;
        }

        /// <summary>
        /// Returns true if any of the fonts is a ttf font. Used to check for
        /// a supported text render state prior to display of dialog.
        /// </summary>
        public bool HasTrueTypeFont
        {
            get
            {
                RunProperties firstRunProp = GetReferenceStyle();
                MstnFont font = firstRunProp.font;
                RunProperties curRunProp = null;
                // The scan starts at Beginning, so the first run is compared too. The reference
                // may instead come from the text node properties.
                Caret index = m_TextElement.Document.Beginning();
                bool ret = font.GetType() == MstnFontType.ttf;

                // Stops at the first TrueType run found.
                while (!ret && ((curRunProp = m_TextElement.Document.GetNextRunProperties(index))) != null)
                {
                    ret = curRunProp.font.GetType() == MstnFontType.ttf;
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets a font.
        /// </summary>
        public MstnFont FontName
        {
            get
            {
                RunProperties firstRunProp = GetReferenceStyle();
                MstnFont firstFont = firstRunProp.font;
                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    if (!firstFont.Equals(curRunProp.font))
                    {
                        isUniform = false;
                        break;
                    }
                }

                if (!isUniform)
                {
                    // Null signals that the runs use different fonts.
                    return null;
                }
                return firstFont;

            }

            set
            {
                MstnFont fontToApply = value;
                RunProperties curRunProp = null;
                bool bRepBlockNeeded = false;

                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {
                    curRunProp = m_TextElement.Document.GetRunProperties(i);

                    if (fontToApply != curRunProp.font)
                    {
                        // The old font type has to be captured before the font is replaced,
                        // because the slant rules below compare old against new.
                        MstnFontType oldFontType = curRunProp.font.GetType();
                        curRunProp.font = fontToApply;
                        
                        // handle a special case. if the text element's slant angle 
                        // is nonzero and the font was set FROM a ttf font,
                        // reset the slant ang to 0 as take account in mstn natively
                        // which will take place on fontchange in native code. if it is 
                        // set TO a ttf, store the 'previous' slant angle
                        if (curRunProp.Italics &&
                            MstnFontType.ttf != oldFontType &&
                            MstnFontType.ttf == fontToApply.GetType())
                        {
                            curRunProp.slantangle = 0.0;
                        }
                        else if (curRunProp.Italics &&
                            MstnFontType.ttf == oldFontType &&
                            MstnFontType.ttf != fontToApply.GetType())
                        {
                            curRunProp.slantangle = Bentley.Internal.Math.FC_PIOVER180 * 30.0;
                        }

                        // i is passed by ref so the replacement can adjust the loop position; the
                        // loop resumes from whatever value it leaves. The count is re-read on each
                        // pass.
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                        bRepBlockNeeded = true;
                    }
                }

                if (bRepBlockNeeded)
                {
                    m_TextElement.Document.Reprocess();
                }
            }
        }

        /// <summary>
        /// Gets a height (y-scale).
        /// </summary>
        /// <note>returns -1 if the height varies among paraagraphs or character props.</note>
        public double Height
        {
            get
            {
                DPoint2d ptScale = new DPoint2d(0.0, 0.0);

                // checking them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties firstRunProp = GetReferenceStyle();
                firstRunProp.GetScale(ref ptScale);
                double firstHeight = ptScale.Y;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    curRunProp.GetScale(ref ptScale);
                    if (!AreValuesEqual(firstHeight, ptScale.Y))
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (isUniform)
                {
                    //Convert height from masterunits to metric units (meters)
                    return PropertyManager.UORsToMeters(ptScale.Y / m_TextElement.Document.GetAnnotationScale(), ((Element)m_TextElement).GetModelReference());
                }
                return -1.0;
            }
            set
            {
                // -1 is the getter's "varies" result, so writing it back leaves every run
                // unchanged.
                if (-1.0 == value)
                {
                    //return if not set
                    return;
                }
                // Zero and negative heights would be invalid scales, so they are dropped rather
                // than applied.
                if (value <= 0.0)
                {
                    // ignore values less than, or equal to 0
                    return;
                }

                //Convert the value from meters to UOR units
                double uorValue = PropertyManager.MetersToUORs(Convert.ToDouble(value), ((Element)m_TextElement).GetModelReference()) * m_TextElement.Document.GetAnnotationScale();

                DPoint2d ptScale = new DPoint2d(0.0, 0.0);

                // update them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties curRunProp = null;
                bool bRepBlockNeeded = false;

                DPoint3d origin = new DPoint3d(0, 0, 0);
                // The user origin is read and written back before the runs change, so the later
                // reprocess keeps the text anchored at the same point.
                m_TextElement.Document.GetTextUserOrigin(out origin);
                m_TextElement.Document.SetTextUserOrigin(ref origin);
                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {
                    curRunProp = m_TextElement.Document.GetRunProperties(i);

                    curRunProp.GetScale(ref ptScale);
                    if (!AreValuesEqual(uorValue, ptScale.Y))
                    {
                        ptScale.Y = uorValue;
                        curRunProp.SetScale(ref ptScale);
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                        bRepBlockNeeded = true;
                    }
                }
                if (bRepBlockNeeded)
                {
                    m_TextElement.Document.Reprocess();
                }
            }
        }

        /// <summary>
        /// Gets a width (x-scale).
        /// </summary>
        /// <note>returns -1 if the width varies among paraagraphs or character props.</note>
        public double Width
        {
            get
            {
                DPoint2d ptScale = new DPoint2d(0.0, 0.0);

                // checking them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties firstRunProp = GetReferenceStyle();
                firstRunProp.GetScale(ref ptScale);
                double firstWidth = ptScale.X;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    curRunProp.GetScale(ref ptScale);
                    if (!AreValuesEqual(firstWidth, ptScale.X))
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (isUniform)
                {
                    //Convert width from masterunits to metric units (meters)
                    return PropertyManager.UORsToMeters(ptScale.X / m_TextElement.Document.GetAnnotationScale(), ((Element)m_TextElement).GetModelReference());
                }
                return -1.0;
            }
            set
            {
                if (-1.0 == value)
                {
                    //return if not set
                    return;
                }
                if (value <= 0.0)
                {
                    // ignore values less than, or equal to 0
                    return;
                }

                //Convert the value from meters to UOR units
                double uorValue = PropertyManager.MetersToUORs(Convert.ToDouble(value), ((Element)m_TextElement).GetModelReference()) * m_TextElement.Document.GetAnnotationScale();

                DPoint2d ptScale = new DPoint2d(0.0, 0.0);

                // update them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties curRunProp = null;
                bool bRepBlockNeeded = false;

                DPoint3d origin = new DPoint3d(0, 0, 0);
                m_TextElement.Document.GetTextUserOrigin(out origin);
                m_TextElement.Document.SetTextUserOrigin(ref origin);
                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {
                    curRunProp = m_TextElement.Document.GetRunProperties(i);
                    curRunProp.GetScale(ref ptScale);
                    if (!AreValuesEqual(uorValue, ptScale.X))
                    {
                        ptScale.X = uorValue;
                        curRunProp.SetScale(ref ptScale);
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                        bRepBlockNeeded = true;
                    }
                }
                if (bRepBlockNeeded)
                {
                    m_TextElement.Document.Reprocess();
                }
            }
        }

        /// <summary>
        /// Gets setting for vertical indicator.
        /// </summary>
        public bool Vertical
        {
            get { return m_TextElement.Document.IsVertical(); }

            set
            {
                // keep the text user origin constant.
                DPoint3d origin = new DPoint3d(0, 0, 0);
                m_TextElement.Document.GetTextUserOrigin(out origin);
                m_TextElement.Document.SetTextUserOrigin(ref origin);

                // set the vertical flag
                m_TextElement.Document.SetVertical(value, true);

                // reprocess the text block with the changes
                m_TextElement.Document.Reprocess();
            }
        }

        /// <summary>
        /// Gets setting for justification.
        /// </summary>
        public int Justification
        {
            get
            {
                Caret index = m_TextElement.Document.Beginning();
                Paragraph curPara = null;
                // Reading the first paragraph advances the caret, so the loop compares from the
                // second paragraph on.
                Justification firstJust = index.GetNextParagraph().GetJustification();
                bool isUniform = true;

                while ((curPara = index.GetNextParagraph()) != null)
                {
                    if (firstJust != curPara.GetJustification())
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (isUniform)
                {
                    return (int)firstJust;
                }
                return -1;
            }
            set
            {
                if (-1 == value)
                {
                    //return if not set
                    return;
                }

                // keep the text user origin constant.
                DPoint3d origin = new DPoint3d(0, 0, 0);
                m_TextElement.Document.GetTextUserOrigin(out origin);
                m_TextElement.Document.SetTextUserOrigin(ref origin);

                // The int is cast to the enum unchecked; -1 has already been taken as "not set".
                Justification newValue = (Justification)value;

                m_TextElement.Document.SetJustification(m_TextElement.Document.Beginning(), m_TextElement.Document.End(), newValue, true);

                // reprocess the text block with the changes
                m_TextElement.Document.Reprocess();
            }
        }

        public object SlantAngle
        {
            get
            {
                // checking them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties firstRunProp = GetReferenceStyle();
                double firstslantangle = firstRunProp.slantangle;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    // Slant is compared exactly, unlike heights and widths, which use
                    // AreValuesEqual.
                    if (firstslantangle != curRunProp.slantangle)
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (isUniform)
                {
                    return firstslantangle;
                }
                // Returns a boxed double when uniform, otherwise the VARIES marker; the property
                // is typed object to carry both.
                return TextPropertyStates.VARIES;
            }

            set
            {
                // return if not set
                if (value.GetType() == typeof(TextPropertyStates) && TextPropertyStates.VARIES == (TextPropertyStates)value)
                {
                    return;
                }
                // Any boxed value other than a double or the VARIES marker fails this unboxing
                // cast.
                double newSlantAngle = (double)value;

                RunProperties curRunProp = null;

                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {
                    curRunProp = m_TextElement.Document.GetRunProperties(i);

                    if (newSlantAngle != curRunProp.slantangle)
                    {
                        curRunProp.slantangle = newSlantAngle;
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                    }
                }

                // the text will be reprocessed by GeometricPropertyChanged()
            }
        }

        /// <summary>
        /// Gets the lined Spacing Type.
        /// </summary>
        public int LineSpacingType
        {
            get
            {
                Caret index = m_TextElement.Document.Beginning();
                Paragraph curPara = null;
                Bentley.MicroStation.Text.LineSpacingType firstType = index.GetNextParagraph().GetLineSpacingType();
                bool isUniform = true;

                while ((curPara = index.GetNextParagraph()) != null)
                {
                    if (firstType != curPara.GetLineSpacingType())
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (isUniform)
                {
                    return (int)firstType;
                }
                return -1;
            }
            set
            {
                if (-1 == value)
                {
                    //return if not set
                    return;
                }

                Bentley.MicroStation.Text.LineSpacingType newValue = (Bentley.MicroStation.Text.LineSpacingType)value;

                m_TextElement.Document.SetLineSpacingType(m_TextElement.Document.Beginning(), m_TextElement.Document.End(), newValue, true);

                // reprocess the text block with the changes
                m_TextElement.Document.Reprocess();
            }
        }

        /// <summary>
        /// Gets a line spacing (relative to text height).
        /// </summary>
        /// <note>returns -1 if the value varies among paraagraphs</note>
        public double LineSpacing
        {
            get
            {
                
                // For plain Text elements, a resolvable text style's spacing wins, and the
                // paragraphs are not consulted.
                if(Element.ElementType.Text == ((Element)m_TextElement).Type)
                {
                    int textStyleID = GetReferenceStyle().TextStyleID;
                    MS::TextStyle styleForID = MS::TextStyle.GetByIDInFile(
                        (uint) textStyleID, ((Element)m_TextElement).DgnFile);
                    if(null != styleForID)
                    {
                        return styleForID.LineSpacing;
                    }
                }
                
                Caret index = m_TextElement.Document.Beginning();
                Paragraph firstPara = index.GetNextParagraph();
                double firstSpacing = firstPara.GetLineSpacing();
                Bentley.MicroStation.Text.LineSpacingType lineSpacingType = firstPara.GetLineSpacingType();

                Paragraph curPara = null;
                bool isUniform = true;

                while ((curPara = index.GetNextParagraph()) != null)
                {
                    if (!AreValuesEqual(firstSpacing, curPara.GetLineSpacing()))
                    {
                        isUniform = false;
                        break;
                    }
                }

                double ret = firstSpacing;
                if (lineSpacingType != Bentley.MicroStation.Text.LineSpacingType.Fixed)
                {
                    // convert based on the reference's scale. LineSpacingType.Fixed does not require this utilization of reference scale
                    DPoint2d scale = new DPoint2d(0.0, 0.0);
                    RunProperties reference = GetReferenceStyle();
                    reference.GetScale(ref scale);

                    // Non-fixed spacing is stored in UORs and shown relative to text height.
                    // Example: stored 5, annotation scale 1, reference height 10 gives 0.5.
                    ret *= m_TextElement.Document.GetAnnotationScale() / scale.Y;
                }
                if (!isUniform)
                {
                    // The converted value is discarded here: any mismatch between paragraphs reads
                    // as -1.
                    return -1.0;
                }
                return ret;
            }
            set
            {
                if (-1.0 == value)
                {
                    //return if not set
                    return;
                }
                double newValue = value;
                Caret index = m_TextElement.Document.Beginning();

                // Only the first paragraph's spacing type picks the branch, yet the new value is
                // applied to the whole document.
                if(index.GetNextParagraph().GetLineSpacingType() == Bentley.MicroStation.Text.LineSpacingType.Fixed)
                {
                    // Fixed spacing is a factor accepted only within 0 to
                    // MAX_ALLOWEDLINESPACINGFACTOR inclusive; values outside are silently ignored.
                    if(newValue > MAX_ALLOWEDLINESPACINGFACTOR || newValue < 0.0)
                    {
                        return;
                    }
                }
                else
                {
                    //Change From masterunits to layout units
                    DPoint2d scale = new DPoint2d(0.0, 0.0);
                    RunProperties reference = GetReferenceStyle();
                    reference.GetScale(ref scale);

                    // This is the inverse of the getter: 0.5 with height 10 and annotation scale 1
                    // is stored as 5.
                    newValue *= scale.Y / m_TextElement.Document.GetAnnotationScale();
                }

                m_TextElement.Document.SetLineSpacing(m_TextElement.Document.Beginning(), m_TextElement.Document.End(), newValue, true);

                // reprocess the text block with the changes
                m_TextElement.Document.Reprocess();
            }
        }

        /// <summary>
        /// Gets the text color.
        /// </summary>
        public unsafe ElementColor Color
        {
            get
            {
                // checking them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties firstRunProp = GetReferenceStyle();
                int firstColor = firstRunProp.color;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();

                // The flag is reset before the scan so a previous element's mismatch does not
                // carry over.
                TextColorTypeConverter.ColorVaries = false;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    if (firstColor != curRunProp.color)
                    {
                        TextColorTypeConverter.ColorVaries = true;
                        break;
                    }
                }

                return new ElementColor((uint)firstColor, ((Element)m_TextElement).DgnModelRefP);
            }

            set
            {
                // The value of the color property dropdown box is always 255 or greater (by design) so we need to get its raw color
                int color = value.GetRawColorIndex(((Element)m_TextElement).GetModelReference());

                RunProperties curRunProp = null;
                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {
                    curRunProp = m_TextElement.Document.GetRunProperties(i);
                    
                    // Only runs whose color differs are replaced.
                    if (color != curRunProp.color)
                    {
                        curRunProp.color = color;
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a TextStyle ID, if it is uniform across the text element.
        /// </summary>
        public int TextStyleID
        {
            get
            {
                RunProperties firstRunProp = GetReferenceStyle();
                int firstTextStyle = firstRunProp.TextStyleID;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    if (firstTextStyle != curRunProp.TextStyleID)
                    {
                        isUniform = false;
                        break;
                    }
                }
                if (!isUniform)
                {
                    // -1 marks differing styles. This property has no setter.
                    return -1;
                }
                return firstTextStyle;
            }
        }

        /// <summary>
        /// Gets setting for italics indicator.
        /// </summary>
        public int Italics
        {
            get
            {
                // checking them all today, later this may be limited to 
                // only checking what has been chosen to apply
                RunProperties firstRunProp = GetReferenceStyle();
                bool firstItalics = firstRunProp.Italics;

                RunProperties curRunProp = null;
                Caret index = m_TextElement.Document.Beginning();
                bool isUniform = true;

                while ((curRunProp = m_TextElement.Document.GetNextRunProperties(index)) != null)
                {
                    if (firstItalics != curRunProp.Italics)
                    {
                        isUniform = false;
                        break;
                    }
                }
                // Tri-state result: -1 varies, 0 upright, 1 italic; the setter takes the same
                // values.
                if (!isUniform)
                {
                    return -1;
                }
                else if (!firstItalics)
                {
                    return 0;
                }
                return 1;
            }

            set
            {
                // return if not set 
                if (-1 == value)
                {
                    return;
                }
                // Any nonzero value turns italics on.
                bool bItalics = Convert.ToBoolean(value);

                RunProperties curRunProp = null;

                for (uint i = 0; i < m_TextElement.Document.GetRunPropertiesCount(); i++)
                {

                    curRunProp = m_TextElement.Document.GetRunProperties(i);

                    if (bItalics != curRunProp.Italics)
                    {
                        // Only update properties that are different from these.
                        curRunProp.Italics = bItalics;

                        // for shx and rsc fonts, we should
                        // manually set the slant angle if manually switching to italics
                        if (bItalics)
                        {
                            // Only when turning italics on, for shx and rsc fonts, is a zero slant
                            // replaced with 30 degrees. An existing slant is kept, and turning
                            // italics off leaves the slant as it was.
                            if (MstnFontType.shx == curRunProp.font.GetType() ||
                                MstnFontType.rsc == curRunProp.font.GetType())
                            {
                                if (curRunProp.slantangle == 0.0)
                                {
                                    curRunProp.slantangle = 30.0 * Bentley.Internal.Math.FC_PIOVER180;
                                }
                            }
                        }
                        m_TextElement.Document.ReplaceRunProperties(curRunProp, ref i);
                    }
                }

                // the text will be reprocessed by the geometric text change called after this
            }
        }
    }
}
