/*
 * Previews and edits a tool's icon specification in a property grid. PaintValue reads the struct's
 * NamedToolType and draws a small image into the cell. A BitMapIcon is loaded by name, either as a
 * scalable icon at 24 by 24 or as a bitmap; any other tool type is built from the RscIcon resource
 * data. EditValue opens a modal IconSpecificationEditorDialog and, on OK, writes the chosen icon
 * into every value the descriptor enumerates, between before-change and after-change events.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.XML;
using Bentley.MicroStation.WinForms;
using Icon = Bentley.MicroStation.WinForms.Icon;

namespace Bentley.MicroStation.Templates.Support
    {
    public class IconSpecificationEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor
        {
        public IconSpecificationEditor
            (
            )
            {
            }
            
        /// <summary>
        /// Returning true asks the grid to call PaintValue for the preview.
        /// </summary>
        public override bool GetPaintValueSupported
            (
            ITypeDescriptorContext          context,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            return true;
            }
            
        /// <summary>
        /// Draws nothing when the value is null, when NamedToolType is missing or null, or when the
        /// chosen source yields no image. Each Icon wrapper is disposed after drawing.
        /// </summary>
        public override void PaintValue
            (
            PaintValueEventArgs             args,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            if (null != propertyValue)
                {
                Graphics        graphics = args.Graphics;
                               
                if (!propertyValue.IsNull)
                    {
                    IECStructValue      dialogItem = (IECStructValue)propertyValue;
                    IECPropertyValue    toolType = dialogItem.GetPropertyValue("NamedToolType");
                    
                    if ((null != toolType) && !toolType.IsNull)
                        {
                        // String.Compare here is case-sensitive, so only the exact text BitMapIcon
                        // takes the bitmap path. Every other tool type, RscIcon included, falls to
                        // the resource branch.
                        if (0 == String.Compare (toolType.StringValue, "BitMapIcon"))
                            {
                            IECStructValue  bitMapIcon = dialogItem.GetPropertyValue ("BitMapIcon") as IECStructValue;

                            if (null != bitMapIcon)
                                {
                                IECPropertyValue    bitMapType = bitMapIcon.GetPropertyValue("BitMapType");
                                IECPropertyValue    bitMapName = bitMapIcon.GetPropertyValue("BitMapName");
                                    
                                    // A null type is handled the same as the scalable constant;
                                    // both render through a scalable Icon requested at 24 by 24.
                                    if ((bitMapType.IsNull) || (1464427374 == bitMapType.IntValue)) // SCALABLE
                                        {
                                        string  iconName = bitMapName.StringValue;
                                        
                                        // An empty name draws nothing on the scalable path.
                                        if (iconName.Length >= 1)
                                            {
                                            Size            displaySize = new Size (24, 24);
                                            Icon            icon = new Icon (iconName, IconType.Scalable, IconStyle.Color, ColorIndex.Null, ref displaySize);
                                            
                                            if (null != icon)
                                                {
                                                System.Drawing.Icon bitmapIcon = icon.GetIcon();
                                                
                                                if (null != bitmapIcon)
                                                    {
                                                    Rectangle   rect = args.Bounds;

                                                    // DrawIcon stretches the icon to the cell bounds,
                                                    // whatever size was requested.
                                                    graphics.DrawIcon (bitmapIcon, rect);
                                                    }

                                                icon.Dispose();
                                                }
                                            }
                                        }
                                    else
                                        {
                                        string      iconName;
                                        
                                        // For this type value the name gets a _24x24 suffix, so a
                                        // name Foo is looked up as Foo_24x24; other types use the
                                        // name unchanged.
                                        if (bitMapType.IntValue == 1114919756)
                                            {
                                            iconName    = String.Format ("{0}_24x24", bitMapName.StringValue);
                                            }
                                        else
                                            {
                                            iconName = bitMapName.StringValue;
                                            }
                                        
                                        // Non-scalable icons are loaded by name in color and drawn
                                        // as a bitmap rather than an icon.
                                        Icon        icon = new Icon (iconName, IconStyle.Color);

                                        if (null != icon)
                                            {
                                            Bitmap bitmap = icon.GetBitmap();

                                            if (null != bitmap)
                                                {
                                                Rectangle   rect = args.Bounds;

                                                graphics.DrawImage (bitmap, rect);
                                                }

                                            icon.Dispose();
                                            }
                                        }
                                    }
                                }
                            else
                                {
                                // Resource icons are rebuilt from the RscIcon struct by IconUtils
                                // at 24 by 24.
                                IECValueContainer   rscIcon = dialogItem.GetPropertyValue("RscIcon") as IECValueContainer;
                                
                                if (null != rscIcon)
                                    {
                                    Size        displaySize = new Size (24, 24);
                                    Icon        iconFromResourceData = IconUtils.CreateIconFromResourceData (rscIcon, displaySize);
                                    
                                    if (null != iconFromResourceData)
                                        {
                                        // The icon form is preferred; the bitmap is used only when
                                        // GetIcon returns null.
                                        System.Drawing.Icon drawIcon = iconFromResourceData.GetIcon();

                                        if (null != drawIcon)
                                            {
                                            Rectangle   rect = args.Bounds;

                                            graphics.DrawIcon (drawIcon, rect);
                                            }
                                        else
                                            {
                                            Bitmap bitmap = iconFromResourceData.GetBitmap();
                                                
                                            if (null != bitmap)
                                                {
                                                Rectangle   rect = args.Bounds;

                                                graphics.DrawImage (bitmap, rect);
                                                }
                                            }

                                        // Disposed whichever form was drawn.
                                        iconFromResourceData.Dispose();
                                        }
                                    }
                                }
                        }
                    }
                }
            }
            
        /// <summary>
        /// Modal style makes the grid offer a button that opens the dialog in EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
            {
            return UITypeEditorEditStyle.Modal;
            }            
                    
        /// <summary>
        /// Returns null in every path; on OK the new icon is written straight into each struct
        /// value rather than returned. Nothing happens when value is null or no editor service is
        /// available.
        /// </summary>
        public override object EditValue 
            (
            ITypeDescriptorContext          context,
            IServiceProvider                provider,
            object                          value,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            if (null != value)
                {
                IWindowsFormsEditorService  iWindowsFormsEditorService = provider.GetService (typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                if (null != iWindowsFormsEditorService)
                    {
                    IconSpecificationEditorDialog   dialog = new IconSpecificationEditorDialog ();
                    
                    // When the template manager add-in is present, the dialog is attached as a
                    // top-level form and detached again before disposal.
                    AddIn   templateManagerAddin = TemplateExtensionManager.Instance.TemplateManagerAddin;
                    
                    if (null != templateManagerAddin)
                        dialog.AttachAsTopLevelForm (templateManagerAddin, true, "Customize_IconSpecificationEditor_Dialog");

                    if (iWindowsFormsEditorService.ShowDialog (dialog) == DialogResult.OK)
                        {
                        // The before-change and after-change events bracket the whole loop, so the
                        // change covering every enumerated value is announced once on each side.
                        Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceBeforeChangeEvent (propertyDescriptor);

                        // Each property value the descriptor enumerates receives the same icon
                        // choice.
                        foreach (IECPropertyValue curr in propertyDescriptor)
                            {
                            // Each item's writes are bracketed by ECTraceSetChange calls, first
                            // with false and null, then with true and the changed item.
                            ECTraceFunctions.ECTraceSetChange (false, null);
                            
                            IECStructValue      dialogItem = (IECStructValue) curr;
                        
                            // The choices are tried in order: a DgnLib icon name, then resource
                            // data, then a named icon; the first one present wins. If none is set,
                            // the item keeps its old values.
                            if (!string.IsNullOrEmpty (dialog.DgnLibIconName))
                                {
                                dialogItem["BitMapIcon.BitMapName"].StringValue = dialog.DgnLibIconName;
                                // DgnLib and named icons are stored with the same type constant
                                // that PaintValue treats as scalable.
                                dialogItem["BitMapIcon.BitMapType"].IntValue    = 1464427374;
                                dialogItem["NamedToolType"].StringValue         = "BitMapIcon";
                                }
                            else if (null != dialog.RscIcon)
                                {
                                dialogItem["RscIcon.RscType"].IntValue  = dialog.RscIcon.RscType;
                                dialogItem["RscIcon.Owner"].StringValue = dialog.RscIcon.Owner;
                                dialogItem["RscIcon.RscId"].IntValue    = dialog.RscIcon.RscId;
                                dialogItem["RscIcon.IconType"].IntValue = dialog.RscIcon.IconType;
                                dialogItem["RscIcon.IconID"].IntValue   = dialog.RscIcon.IconID;
                                dialogItem["RscIcon.IconOwner"].StringValue = dialog.RscIcon.IconOwner;
                                dialogItem["RscIcon.ItemArg"].IntValue  = dialog.RscIcon.ItemArg;
                                // This NamedToolType sends PaintValue to the resource branch.
                                dialogItem["NamedToolType"].StringValue = "RscIcon";
                                }
                            else if (null != dialog.NamedIcon)
                                {
                                dialogItem["BitMapIcon.BitMapName"].StringValue = dialog.NamedIcon.Name;
                                dialogItem["BitMapIcon.BitMapType"].IntValue    = 1464427374;
                                dialogItem["NamedToolType"].StringValue         = "BitMapIcon";
                                }

                            ECTraceFunctions.ECTraceSetChange (true, dialogItem);
                            }

                        Bentley.ECObjects.UI.ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);
                        }

                    if (null != templateManagerAddin)
                        dialog.DetachFromMicroStation();

                    // Disposed whether or not OK was chosen.
                    dialog.Dispose();
                    }
                }

            return null;
            }
        }
    }
