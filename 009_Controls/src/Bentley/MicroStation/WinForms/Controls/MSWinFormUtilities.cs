/*
 * Turns MicroStation icons into WinForms bitmaps and picks the icon id to show for a line style
 * code or a line weight. The two bitmap getters build a MicroStation Icon in a using block and
 * return a new Bitmap, so the caller owns it while the Icon itself is disposed. They prefer the
 * icon's bitmap and fall back to converting its icon handle, throwing when neither exists. The two
 * id mappers are plain switches with no shared state and send unknown values to the last listed
 * icon.
 */
using System;
using Bentley.MicroStation.Interfaces;
using Bentley.Internal.MicroStation;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
    public static partial class MSWinFormUtilities
    {        
        /// <summary>
        /// Gets a bitmap from the MicroStation Icon class with the corresponding MicroStation icon name
        /// </summary>
        public static Bitmap GetMSIconFromNameAsBitmap(string iconName, Size iconSize)
        {            
            // iconSize is passed by ref, so the Icon call may write to it, but Size is a struct
            // and this is the method's own copy, so the caller's variable never changes.
            using (Icon icon = new Icon(iconName, IconType.Palette32x32, IconStyle.Standard, ColorIndex.White, ref iconSize))
            {
                // Both handles are checked in order: a null bitmap falls through to the icon
                // conversion, and only when both are null does the call fail, with the name in the
                // message.
                if (null != icon.GetBitmap())
                    // Clone the bitmap to prevent critical sharing violation GDI error
                     return icon.GetBitmap().Clone() as Bitmap;
                else if (null != icon.GetIcon())
                    // Convert icon to bitmap if hbitmap is not present
                    return icon.GetIcon().ToBitmap();
                else
                {
                    // No icon!
                    throw new InvalidOperationException(String.Format("Could not find icon called {0:g}.", iconName));
                }
            }
        }

        /// <summary>
        /// Gets a bitmap from the MicroStation Icon class for the corresponding MicroStation IconId.
        /// </summary>
        public static Bitmap GetMSIconFromIconIDAsBitmap(IconId iconID)
        {
            // No size is supplied here, unlike the name-based overload, so the icon's own
            // dimensions decide the bitmap size.
            using (Icon icon = new Icon(IconType.ElementType, iconID, null, IconStyle.Standard, ColorIndex.Black, ColorIndex.White))
            {
                // Same fallback order as the name-based getter: bitmap, then icon handle, then an
                // exception naming the id.
                if (null != icon.GetBitmap())
                    // Clone the bitmap to prevent critical sharing violation GDI error
                    return icon.GetBitmap().Clone() as Bitmap;
                else if (null != icon.GetIcon())
                    // Convert icon to bitmap if hbitmap is not present
                    return icon.GetIcon().ToBitmap();
                else
                {
                    // No icon!
                    throw new InvalidOperationException(String.Format("Could not find icon for ID {0:g}.", iconID.ToString()));
                }
            }
        }

        /// <summary>
        /// Every unlisted code falls to LineStyle7, so lineStyle 12 or -3 yields the same icon as
        /// Code7. Callers cannot tell an unknown style from style 7.
        /// </summary>
        public static IconId GetIconIdByLineStyle(int lineStyle)
        {
            switch (lineStyle)
            {
                // The enum constants are cast to int so they can serve as case labels against the
                // int argument.
                case ((int)LineStyleID.StyleByLevel):
                    return (IconId)MSWinFormUtilities.LevelFixedIconIds.LinestyleByLevel;
                case ((int)LineStyleID.StyleByCell):
                    return (IconId)MSWinFormUtilities.LevelFixedIconIds.LinestyleByCell;
                case (int)LineStyleID.Code0:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle0;
                case (int)LineStyleID.Code1:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle1;
                case (int)LineStyleID.Code2:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle2;
                case (int)LineStyleID.Code3:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle3;
                case (int)LineStyleID.Code4:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle4;
                case (int)LineStyleID.Code5:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle5;
                case (int)LineStyleID.Code6:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle6;
                case (int)LineStyleID.Code7:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle7;
                // The default repeats the Code7 result rather than throwing.
                default:
                    return (IconId)MSWinFormUtilities.LineStyleIconIds.LineStyle7;
            }
        }

        /// <summary>
        /// Weights 0 to 15 map one to one onto Weight0 to Weight15; for example, weight 20 falls to
        /// the default and shows Weight15.
        /// </summary>
        public static IconId GetIconIdByWeight(int weight)
        {
            switch (weight)
            {
                // C# rejects duplicate case labels at compile time, so these two special values
                // cannot equal any of 0 to 15.
                case ((int)Weight.WeightByLevel):
                    return (IconId)LevelFixedIconIds.ByLevel;
                case ((int)Weight.WeightByCell):
                    return (IconId)LevelFixedIconIds.ByCell;
                case 0:
                    return (IconId)LevelFixedIconIds.Weight0;
                case 1:
                    return (IconId)LevelFixedIconIds.Weight1;
                case 2:
                    return (IconId)LevelFixedIconIds.Weight2;
                case 3:
                    return (IconId)LevelFixedIconIds.Weight3;
                case 4:
                    return (IconId)LevelFixedIconIds.Weight4;
                case 5:
                    return (IconId)LevelFixedIconIds.Weight5;
                case 6:
                    return (IconId)LevelFixedIconIds.Weight6;
                case 7:
                    return (IconId)LevelFixedIconIds.Weight7;
                case 8:
                    return (IconId)LevelFixedIconIds.Weight8;
                case 9:
                    return (IconId)LevelFixedIconIds.Weight9;
                case 10:
                    return (IconId)LevelFixedIconIds.Weight10;
                case 11:                                      
                    return (IconId)LevelFixedIconIds.Weight11;
                case 12:
                    return (IconId)LevelFixedIconIds.Weight12;
                case 13:
                    return (IconId)LevelFixedIconIds.Weight13;
                case 14:
                    return (IconId)LevelFixedIconIds.Weight14;
                case 15:
                    return (IconId)LevelFixedIconIds.Weight15;
                // Out-of-range weights are clamped to the Weight15 icon, not reported.
                default:
                    return (IconId)LevelFixedIconIds.Weight15;
            }
        }
   }
}
