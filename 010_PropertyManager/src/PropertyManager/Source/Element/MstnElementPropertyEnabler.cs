/*
 * Supplies the property-pane pieces for drawing elements. It lazily builds a lightweight class of
 * clip-volume view settings and adds named-group information when an element belongs to a group.
 * Nested type converters turn stored values into display strings, such as element ids, link counts
 * and DXF-style names, and most of them refuse string input. Nested UI editors show a drop-down of
 * view types, open a modal form for annotation links, or hand text editing to a key-in.
 * Link-related code resolves the element ref from the instance's reference object, reads its
 * annotation link tree through the design-links manager, and writes changes back between undo
 * marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Design;

using Bentley.UI.Controls.WinForms;
using Bentley.UI;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.UI;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

using DesignLinks = Bentley.DesignLinks;
using WinForms = Bentley.MicroStation.WinForms;

namespace Bentley.Properties
   {
    using NamedGroup = Bentley.Internal.MicroStation.Elements.NamedGroup;

    /// <summary>
    /// Enabler for MicroStation-specific ECProperties.
    /// </summary>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region R/W

        /// <summary>
        /// Built on the first get and cached in m_dynamicViewSettingsClass, so every later get
        /// returns the same class object. It holds four display-style string properties and twelve
        /// on/off flags, all placed in one category.
        /// </summary>
        LightweightClass DynamicViewSettingsClass
        {
            get
            {
                if (m_dynamicViewSettingsClass == null)
                {
                    // Every property of the class is placed under this single category, so the
                    // clip-volume settings show as one group in the pane.
                    IECInstance categoryMask = ECPropertyPane.CreateCategory("ClipVolumeSettings", PropertyManager.GetLocalizedString("ClipVolumeSettings"), null, 100000, true);

                    // One boolean type serves all twelve on/off properties. Any change to how
                    // those flags are read or written therefore goes through these two delegates.
                    LightweightType onOffType = new LightweightBooleanType(new LightweightBooleanType.ValueDelegate(GetDynamicViewSettingsBoolDelegate), new LightweightBooleanType.SetDelegate(SetDynamicViewSettingsBoolDelegate));

                    // Created before any property is added, because each Add call below attaches
                    // its property to this class.
                    m_dynamicViewSettingsClass = new LightweightClass("DynamicViewSettings");

                    // Forward DSs
                    ((LightweightType)onOffType).IsReadOnlyDelegate = new ReadOnlyDelegate(DynamicViewSettingsReadonlyDelegate);

                    // Shared by the four display-style properties. It uses the same read-only
                    // delegate as the flags, so styles and flags become editable or locked
                    // together.
                    LightweightType displayStyleType = new LightweightStringType(new LightweightStringType.ValueDelegate(GetDisplayStyleStringDelegate), new LightweightStringType.SetDelegate(SetDisplayStyleStringDelegate));
                    ((LightweightType)displayStyleType).IsReadOnlyDelegate = new ReadOnlyDelegate(DynamicViewSettingsReadonlyDelegate);

                    // Created once and shared by the four display-style properties. It gives each
                    // of them the display-style converter for text and the clip-specific editor
                    // for picking a style.
                    IECInstance displayStylesType = ECPropertyPane.CreateExtendedType("DisplayStyles");
                    ECPropertyPane.SetExtendedTypeTypeConverter(displayStylesType, typeof(DisplayStyleTypeConverter));
                    ECPropertyPane.SetExtendedTypeWinFormUIEditor(displayStylesType, typeof(DisplayStyleEditorForClip));

                    // The SortPriority value orders rows inside the category. ForwardDisplayStyle
                    // takes SortPriority.Style, and the other three styles take FillColor,
                    // OleTransparent and Thickness, so their relative order follows those values.
                    IECProperty fwdDSProp = AddPropertyNSCategoryExtendedType(m_dynamicViewSettingsClass, "ForwardDisplayStyle", displayStylesType, SortPriority.Style, categoryMask,
                                                                              PropertyIndex.ForwardDisplayStyle, false, displayStyleType, null);
                    // Each display-style property is assigned to the category explicitly right
                    // after it is added, and the same pattern repeats for all four.
                    ECPropertyPane.SetCategory(fwdDSProp, categoryMask);
                    IECProperty bwdDSProp = AddPropertyNSCategoryExtendedType(m_dynamicViewSettingsClass, "BackwardDisplayStyle", displayStylesType, SortPriority.FillColor, categoryMask,
                                                                              PropertyIndex.BackwardDisplayStyle, false, displayStyleType, null);
                    ECPropertyPane.SetCategory(bwdDSProp, categoryMask);
                    IECProperty cutDSProp = AddPropertyNSCategoryExtendedType(m_dynamicViewSettingsClass, "CutDisplayStyle", displayStylesType, SortPriority.OleTransparent, categoryMask,
                                                                              PropertyIndex.CutDisplayStyle, false, displayStyleType, null);
                    ECPropertyPane.SetCategory(cutDSProp, categoryMask);
                    IECProperty outsideDSProp = AddPropertyNSCategoryExtendedType(m_dynamicViewSettingsClass, "OutsideDisplayStyle", displayStylesType, SortPriority.Thickness, categoryMask,
                                                                                  PropertyIndex.OutsideDisplayStyle, false, displayStyleType, null);
                    ECPropertyPane.SetCategory(outsideDSProp, categoryMask);

                    // The forward, backward, cut and outside groups each get Display, Snap and
                    // Locate flags. Each flag is identified by its own PropertyIndex but uses the
                    // shared onOffType.
                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "ForwardDisplay", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.ElementDescr, categoryMask,
                                               PropertyIndex.ForwardDisplay, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "ForwardSnap", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Level, categoryMask,
                                                PropertyIndex.ForwardSnap, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "ForwardLocate", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Color, categoryMask,
                                                PropertyIndex.ForwardLocate, false, onOffType, null);

                    // Backward DSs
                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "BackDisplay", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Weight, categoryMask,
                                                PropertyIndex.BackwardDisplay, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "BackSnap", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.ElementClass, categoryMask,
                                                PropertyIndex.BackwardSnap, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "BackLocate", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.FillType, categoryMask,
                                                PropertyIndex.BackwardLocate, false, onOffType, null);
                    
                    // Cut DSs
                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "CutDisplay", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Template, categoryMask,
                                                PropertyIndex.CutDisplay, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "CutSnap", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Transparency, categoryMask,
                                                PropertyIndex.CutSnap, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "CutLocate", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.Priority, categoryMask,
                                                PropertyIndex.CutLocate, false, onOffType, null);

                    // Outside DSs
                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "OutsideDisplay", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.OleRotationMode, categoryMask,
                                                PropertyIndex.OutsideDisplay, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "OutsideSnap", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.NamedGroups, categoryMask,
                                                PropertyIndex.OutsideSnap, false, onOffType, null);

                    AddOnOffPropertyNSCategory(m_dynamicViewSettingsClass, "OutsideLocate", ECPropertyPane.PropertyExtendedType.Boolean, SortPriority.DeltaZ, categoryMask,
                                                PropertyIndex.OutsideLocate, false, onOffType, null);
                }
                // Returns the cached class, which the block above fills only when the field is
                // still null.
                return m_dynamicViewSettingsClass;

            }
        }

        // Adds the named group information when the element belongs to at least one named group.
        private void AddNamedGroupInformation(ECInstanceList propertyList, Element mstnElement, ECPropertyPane.PropertyCategory categoryMask)
            {
            // The instance is added only when the element lies in at least one named group, so
            // elements outside any group show no named-group entry.
            if (0 != NamedGroup.GetContainingGroupsCount(mstnElement))
                propertyList.Add(NamedGroupInfoClass.CreateInstance(new NamedGroupInfoCache(mstnElement)));
            }

        /// <summary>
        /// Display-only converter for element ids. String input is never accepted, so the id cannot
        /// be typed over in the pane.
        /// </summary>
        internal class ElementIdTypeConverter : ECCustomFormatTypeConverter
            {
            public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
                {
                return null;
                }

            public override bool CanConvertFromString(ECObjects.Instance.IECPropertyValue propVal,
                                                      ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
                {
                return false;
                }

            public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
                {
                // Values that already arrive as strings are shown unchanged.
                string stringVal = value as string;

                if (null != stringVal)
                    return stringVal;
                else
                    {
                    // The boxed value is unboxed as a long and then reinterpreted as ulong, so a
                    // negative long becomes a very large id that falls into the tentative branch.
                    ulong elementId = (ulong)(long)value;

                    // Ids below TentativeElementIdSpaceStart print as they are. Ids at or above it
                    // print as their offset from the start followed by the raw id; supposing the
                    // start were 1000, id 1005 would print "5 (1005)" and id 42 would print "42".
                    if (elementId < MstnElementPropertyEnabler.TentativeElementIdSpaceStart)
                        return String.Format("{0}", elementId);
                    else
                        return String.Format("{0} ({1})", elementId - MstnElementPropertyEnabler.TentativeElementIdSpaceStart, elementId);
                    }
                }
            }

        /// <summary>
        /// Structure to hold:
        ///   1) ElementRef to the link-bearing element.
        ///   2) ModelRef to the model containing the link-bearing element.
        ///   3) ILinkTreeNode that contains the tree for this link set.
        /// </summary>
        public class LinkElementWrapper
            {
            /// <summary>
            /// Raw pointers are only stored and handed back by this wrapper; it neither frees nor
            /// validates them.
            /// </summary>
            IntPtr m_elementRef;
            IntPtr m_modelRef;
            DesignLinks.ILinkTreeNode m_node;

            // Constructor
            public LinkElementWrapper(IntPtr elementRef, IntPtr modelRef, DesignLinks.ILinkTreeNode node)
                {
                m_elementRef = elementRef;
                m_modelRef = modelRef;
                m_node = node;
                }

            public DesignLinks.ILinkTreeNode LinkNode { get { return m_node; } }
            public IntPtr ElementRef { get { return m_elementRef; } }
            public IntPtr ModelRef { get { return m_modelRef; } }
            }

        // Returns the number of annotation links for a link bearing element.
        // Returns a string, rather than a numeric value, to make it easier to string substitute.
        internal class AnnotationLinkArrayTypeConverter : ECCustomFormatTypeConverter
            {
            // Since the property is read-only, neither conversion mechanism should be called.
            public AnnotationLinkArrayTypeConverter()
                : base(true)
                {
                }

            /// <summary>
            /// Input is rejected, and CanConvertFromString reports false to match.
            /// </summary>
            public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
                {
                return null;
                }

            public override bool CanConvertFromString(ECObjects.Instance.IECPropertyValue propVal,
                                                      ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
                {
                return false;
                }

            public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
                {
                // The incoming value is ignored. The count is read from the element every time the
                // cell is drawn, so it reflects the element's current links rather than the stored
                // array.
                IntPtr elementRef = GetLinkElementRefFromObject(propVal.Instance.ReferenceObject);
                return (GetAnnotationLinkCountFromElement(elementRef)).ToString();
                }
            }

        // Returns the Link Name of annotation links
        internal class AnnotationLinkTypeConverter : ECCustomFormatTypeConverter
            {
            public AnnotationLinkTypeConverter()
                : base(true)
                {
                }

            /// <summary>
            /// Link names come through as strings. Any other value yields null, which leaves the
            /// cell blank.
            /// </summary>
            public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
                {
                if (value is string)
                    {
                    return (string)value;
                    }
                return null;
                }

            public override bool CanConvertFromString(ECObjects.Instance.IECPropertyValue propVal,
                                                      ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
                {
                return false;
                }

            /// <summary>
            /// Returns the text unchanged, even though CanConvertFromString reports that conversion
            /// from string is not offered.
            /// </summary>
            public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string value)
                {
                return value;
                }
            }

        // For DynamicView element
        public class ViewTypeEditor : ECPropertyUITypeEditor
        {
            /// <summary>
            /// Holds the choice while a drop-down is open. It starts as the current value and is
            /// overwritten when the user picks an item.
            /// </summary>
            string           m_selectedType;
            /// <summary>
            /// Kept so the list's mouse and Enter handlers can close the drop-down, since those
            /// handlers do not receive the service.
            /// </summary>
            IWindowsFormsEditorService m_edSvc;
            ArrayList        m_viewTypeList;
            ImageList        m_iconList;

            /// <summary>
            /// CollectViewElementHandlerTypes fills m_viewTypeList. The object it creates is not
            /// kept, and only its effect on the list is used.
            /// </summary>
            private ViewTypeEditor()
            {
                m_viewTypeList = new ArrayList();
                new CollectViewElementHandlerTypes(m_viewTypeList);

                m_iconList = new ImageList();
                // One image per view type is added, keyed by its icon name, so later lookups go by
                // name and not by position.
                foreach (ViewTypeData vtData in m_viewTypeList)
                {
                    BuildIconList(vtData.Icon);
                }
            }

            void BuildIconList(string iconName)
            {
                // Asks for a 16x16 icon. If GetBitmap returns null, the icon's own bitmap
                // conversion is used instead.
                System.Drawing.Size  imgSize = new System.Drawing.Size(16, 16);
                WinForms.Icon   icon = new WinForms.Icon(iconName, WinForms.IconType.CmdWindowUsrIcon, WinForms.IconStyle.Large, WinForms.ColorIndex.NotSpecified, ref imgSize);
                Bitmap image = icon.GetBitmap();
                if (image == null)
                    image = icon.GetIcon().ToBitmap();

                // Set again for each added image, so the last image built decides the size of the
                // whole list.
                m_iconList.ImageSize = image.Size;
                m_iconList.ColorDepth = ColorDepth.Depth32Bit;

                // Copies the image into a new bitmap, so the list owns a bitmap that does not
                // depend on the icon disposed just below.
                Bitmap bmp = new Bitmap(image, image.Size);

                m_iconList.Images.Add(iconName, bmp);
                icon.Dispose();
            }

            public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
                return true;
            }

            public override object EditValue(ITypeDescriptorContext context,
                                             IServiceProvider provider,
                                             object value,
                                             IECPropertyValue propertyValue,
                                             ECEnumerablePropertyDescriptor propertyDescriptor)
            {
                // Without an instance nothing is shown, and the incoming value is returned
                // unchanged.
                if (null != propertyValue.Instance)
                {
                    // Starting from the current value means that closing the drop-down without a
                    // pick returns the original type.
                    m_selectedType = (string)value;

                    IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)
                                    provider.GetService(typeof(IWindowsFormsEditorService));
                    if (edSvc != null)
                    {
                        EnterKeyImageListBox listBox = new EnterKeyImageListBox();
                        foreach (ViewTypeData viewData in m_viewTypeList)
                        {
                            ImageListBoxItem item = new ImageListBoxItem(viewData.Type);
                            item.UserData  = viewData;
                            // -1 draws the item without an image when its icon was never loaded.
                            item.ImageIndex = -1;
                            if (m_iconList.Images.ContainsKey(viewData.Icon))
                            {
                                item.ImageIndex = m_iconList.Images.IndexOfKey(viewData.Icon);
                            }
                            listBox.Items.Add(item);
                        }
                        listBox.ImageList = m_iconList;

                        listBox.MouseUp += new MouseEventHandler(OnMouseUpInList);
                        listBox.EnterPressed += new EventHandler(OnEnterPressedInList);
                        m_edSvc = edSvc;

                        // DropDownControl returns only after the drop-down closes. By then a pick
                        // made through ProcessSelectedListItem has already updated m_selectedType.
                        edSvc.DropDownControl(listBox);
                        value = m_selectedType;
                   }
                }

                return value;
            }

            public override void PaintValue(System.Drawing.Design.PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
                // Compares type names without regard to case and draws the icon of each matching
                // view type at the cell's top-left corner.
                string type = propertyValue.StringValue; 
                foreach (ViewTypeData vtData in m_viewTypeList)
                {
                    if (string.Compare(type, vtData.Type, true) == 0
                        && m_iconList.Images.ContainsKey(vtData.Icon))
                    {
                        Graphics g = args.Graphics;
                        g.DrawImage(m_iconList.Images[vtData.Icon], args.Bounds.Location);
                    }
                }
                
            }

            public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
            {
                // A drop-down style makes the grid show an arrow button that opens EditValue's
                // list.
                return UITypeEditorEditStyle.DropDown;
            }

            // When user selects or presses Enter key setting the selected value and close drop down form
            private void ProcessSelectedListItem(ListBox listBox)
            {
                // Clicking where no image item is selected leaves the drop-down open. An item
                // without ViewTypeData closes the list but keeps the previous choice.
                ImageListBoxItem item = listBox.SelectedItem as ImageListBoxItem;
                if ( null != item )
                {
                    ViewTypeData viewData = item.UserData as ViewTypeData;
                    if (null != viewData)
                    {
                        m_selectedType = viewData.Type;
                    }
                    m_edSvc.CloseDropDown();
                }
            }

            private void OnMouseUpInList(object sender, MouseEventArgs e)
            {
                // Mouse-up and Enter share one path, so a click and a keypress make the same
                // selection.
                ProcessSelectedListItem(sender as ListBox);
            }

            private void OnEnterPressedInList(object sender, EventArgs e)
            {
                ProcessSelectedListItem(sender as ListBox);
            }
        }
        
        // For LinkSetEditor
        public class AnnotationLinkEditor : ECPropertyUITypeEditor
            {
            /// <summary>
            /// Writes the link tree of each link tree node in the list back to its element.
            /// </summary>
            void WriteChangesToElement(ECInstanceList instanceList)
                {
                // Items whose reference object is not a link tree node are skipped.
                foreach (ECInstance instance in instanceList)
                    {
                    DesignLinks.ILinkTreeNode node = instance.ReferenceObject as DesignLinks.ILinkTreeNode;
                    if (null != node)
                        {
                        DesignLinks.ILinkManager manager = DesignLinks.DesignLinks.GetManager();
                        if (null != manager)
                            {
                            // Each tree write is bracketed by undo marks under an empty command
                            // name, so it is recorded as its own step. The name is then reset to
                            // null.
                            Session.Instance.SetUndoMark();
                            Session.Instance.SetCurrentCommandName("");
                            manager.WriteLinkTree(node.GetTree());
                            Session.Instance.SetUndoMark();
                            Session.Instance.SetCurrentCommandName(null);                        
                            }
                        }
                    }

                }

            public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                
                return true;
                }

            /// <summary>
            /// The value returned is the same in every path. Edits reach the element through the
            /// link tree written back below, not through the return value.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                //  Display the modal form to edit the links:
                DesignLinks.ILinkManager manager = DesignLinks.DesignLinks.GetManager();
                IntPtr elementRef = GetLinkElementRefFromObject(propertyValue.Instance.ReferenceObject);

                string getRootName;
                DesignLinks.ILinkTree tree = null;
                // Returns the link instances to edit, the root name used as the dialog title, and
                // the tree that is later written to the element.
                ECInstanceList annotationLinkInstances = GetAnnotationLinksFromPropertyValue(out getRootName, out tree, propertyValue);

                // With no annotation links there is nothing to edit, so no dialog opens.
                if (null == annotationLinkInstances || annotationLinkInstances.Count == 0)
                    return value;

                ECInstanceListSet originalInstanceListSet = new ECInstanceListSet();
                originalInstanceListSet.Add(annotationLinkInstances);
                // A copy is taken before the form opens. The form edits the original set, and the
                // two branches below reconcile the sets by calling AcceptModalCopy with the
                // arguments in opposite order.
                ECInstanceListSet modalInstanceList = PropertyManager.MakeModalCopy(originalInstanceListSet);

                PropertyForms.GenericPropertyForm modalPropForm = new PropertyForms.GenericPropertyForm(originalInstanceListSet, 300, 190);

                // This is a modal edit
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                // When no editor service is available, no dialog is shown and the element is left
                // untouched.
                if (null != edSvc)    // may be the case on a non-design time component model ...
                    {
                    modalPropForm.Text = getRootName;
                    DialogResult result = edSvc.ShowDialog(modalPropForm);
                    // The form is disposed as soon as the dialog closes, before its result is
                    // acted on.
                    modalPropForm.Dispose();
                    if (DialogResult.OK == result)
                        {
                        PropertyManager.AcceptModalCopy(modalInstanceList, originalInstanceListSet);
                        Session.Instance.SetUndoMark();
                        Session.Instance.SetCurrentCommandName("");
                        // On OK the whole tree read earlier is written straight back to the
                        // element ref, between undo marks like the other write.
                        manager.WriteAnnotationLinkTreeDirect(tree, elementRef, IntPtr.Zero);
                        Session.Instance.SetUndoMark();
                        Session.Instance.SetCurrentCommandName(null);
                        }
                    else
                        {
                        PropertyManager.AcceptModalCopy(originalInstanceListSet, modalInstanceList);
                        }
                    }

                return value;
                }

            public override void PaintValue(System.Drawing.Design.PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Draws the icon of one link. It runs only for array members, where ArrayIndex is
                // zero or more, and only when the reference object resolves to an element.
                IntPtr elementRef = GetLinkElementRefFromObject(propertyValue.Instance.ReferenceObject);

                if (IntPtr.Zero != elementRef && propertyValue.ArrayIndex >= 0)
                    {

                    DesignLinks.ILinkManager linkManager = DesignLinks.DesignLinks.GetManager();
                    DesignLinks.ILinkTree tree = null;
                    // The code treats a return of 0 from ReadAnnotationLinkTree as success. Any
                    // other result, or a missing manager, draws nothing.
                    if (null != linkManager && linkManager.ReadAnnotationLinkTree(ref tree, elementRef, false) == 0)
                        {
                        DesignLinks.ILinkTreeBranch root = tree.GetRoot();
                        // Indexes beyond the child count stop drawing before GetChild is called.
                        if (propertyValue.ArrayIndex > root.GetChildCount())
                            return;
                        DesignLinks.ILinkTreeNode thisTreeNode = root.GetChild(propertyValue.ArrayIndex);
                        DesignLinks.ILinkTreeLeaf linkLeaf = thisTreeNode as DesignLinks.ILinkTreeLeaf;
                        // Branch nodes are not links, so only leaf nodes get an icon.
                        if (null == linkLeaf)
                            return;
                        DesignLinks.ILink theLink = linkLeaf.GetLink();

                        if (null != theLink)
                            {
                            // It might be better to obtain a long-lived instance of this object - try it this way once...
                            PropertyManager propMgr = PropertyManager.Instance;
                            int imageIndex = theLink.GetImageIndex(propMgr.ImageList, propMgr);

                            // A negative image index means the link has no icon in the shared
                            // image list.
                            if (0 <= imageIndex)
                                {
                                Graphics g = args.Graphics;
                                g.DrawImage(propMgr.ImageList.ImageList.Images[imageIndex], args.Bounds.Location);
                                }
                            }
                        }
                    }
                }

            public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
                {
                // A modal style makes the grid show an ellipsis button that opens EditValue's
                // form.
                return UITypeEditorEditStyle.Modal;
                }
            }

        // Returns the DXF name or SubentityInformation for Dwg and instanceless custom objects
        internal class DwgCustomObjectInfoTypeConverter : ECCustomFormatTypeConverter
            {
            public override object ConvertFromString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, string externalString)
                {
                return null;
                }

            public override bool CanConvertFromString(ECObjects.Instance.IECPropertyValue propVal,
                                                      ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex)
                {
                return false;
                }

            /// <summary>
            /// Non-string values display as an empty string.
            /// </summary>
            public override string ConvertToString(ECObjects.Instance.IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int unusedIndex, CultureInfo culture, object value)
                {
                string valueString = value as string;

                if (null != valueString)
                    {
                    // Keeps only the trimmed text after the first colon, so "Name: detail " shows
                    // as "detail". Text without a colon is shown whole.
                    int pos = valueString.IndexOf(':', 0);

                    if (-1 == pos)
                        return valueString;
                    else
                        {
                        valueString = valueString.Substring(pos + 1);
                        return valueString.Trim();
                        }
                    }
                else
                    return String.Empty;
                }
            }

        // Allows editing standard text and mtext
        private class TextStringEditor : ECPropertyUITypeEditor
            {
            // Makes the given element the current located path.
            unsafe static int mdlLocate_changeCurrPathByElemRef(void* elemRef, void* modelRef) => global::Mdl.mdlLocate_changeCurrPathByElemRef(elemRef, modelRef); // the host stand-in's

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
                {
                // A modal style gives the cell a button, but EditValue opens no form itself.
                return UITypeEditorEditStyle.Modal;
                }

            public override unsafe object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
                                                    object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                Element element = propertyValue.Instance.ReferenceObject as Element;

                //  We need to pass the path element for both text and notes:
                Element notesPathElement = null;
                // Notes carry their text in a separate text element, so that element is used. Text
                // and text nodes use the reference object, which must cast to Text for editing to
                // start.
                switch (element.Type)
                    {
                    case Element.ElementType.Note:
                        Note note;
                        if (null != (note = element as Note))
                            notesPathElement = note.TextElement;
                        break;
                    case Element.ElementType.Text:
                    case Element.ElementType.TextNode:
                        notesPathElement = propertyValue.Instance.ReferenceObject as Text;
                        break;
                    }

                Text textElementContent;
                // Any other element type, or a failed cast, leaves notesPathElement null and
                // nothing happens.
                if (null != (textElementContent = notesPathElement as Text))
                    {
                    // Makes the text element the current located path first, so the "edit text"
                    // key-in sent next acts on that element.
                    mdlLocate_changeCurrPathByElemRef((void*)textElementContent.ElemRef, (void*)textElementContent.DgnModelRefP);
                    PropertyManager.SendKeyin("edit text");
                    }

                // The value comes back unchanged, because the text is edited by the key-in command
                // rather than in the pane.
                return value;
                }

            public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context,
                                                        global::Bentley.ECObjects.Instance.IECPropertyValue propertyValue,
                                                        ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // No preview is painted, which matches the empty PaintValue below.
                return false;
                }

            public override void PaintValue(PaintValueEventArgs args, global::Bentley.ECObjects.Instance.IECPropertyValue propertyValue,
                                            ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                }
            }

        internal class ViewDisciplineTypeConverter : ECSimpleStringListTypeConverter
            {

            protected override System.Collections.ICollection GetStandardValueMemberArray(ECObjects.Instance.IECPropertyValue propertyValue,
                                                                                          ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // The drop-down choices are the seed view discipline values returned by View.
                return Bentley.Internal.MicroStation.Elements.View.GetSeedViewDisciplineValues();
                }
            }

        internal class ViewPurposeTypeConverter : ECSimpleStringListTypeConverter
            {

            protected override System.Collections.ICollection GetStandardValueMemberArray(ECObjects.Instance.IECPropertyValue propertyValue,
                                                                                          ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // The drop-down choices are the seed view purpose values returned by View.
                return Bentley.Internal.MicroStation.Elements.View.GetSeedViewPurposeValues();
                }
            }

        internal class HatchNameTypeConverter : ECSimpleStringListTypeConverter
            {
            protected override System.Collections.ICollection GetStandardValueMemberArray(ECObjects.Instance.IECPropertyValue propertyValue,
                                                                                          ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Starts empty, so an instance that is missing or not pattern-based offers no
                // choices.
                ArrayList patternNameList = new ArrayList();
                ECObjects.Instance.IECInstance instance;

                if (null != (instance = propertyValue.Instance))
                    {
                    HatchRegion hatchWithPatternNames;

                    // The list is filled only when the hatch region's definition comes from a
                    // pattern. GetPatternNameList is static and adds the names to the list passed
                    // in.
                    if (null != (hatchWithPatternNames = (HatchRegion)propertyValue.Instance.ReferenceObject) && HatchRegion.PatternSource.FromPattern == hatchWithPatternNames.DefinitionType)
                        HatchRegion.GetPatternNameList(patternNameList);
                    }

                return patternNameList;
                }
            }
        #endregion
        }
    }
