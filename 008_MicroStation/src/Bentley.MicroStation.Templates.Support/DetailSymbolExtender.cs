using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using Bentley.Geometry;

using Bentley.Ustn.Element;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;
using Bentley.Interop.MDLSystem;

using Bentley.ECObjects;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class DetailSymbolExtender : IStyleTemplateExtender
        {
        public DetailSymbolExtender()
            {
            //
            // Special marker symbology
            //
            string sectionTitle         = TemplateExtensionManager.GetLocalizedString("CATEGORY_SectionCallout");
            m_SectionCalloutCategory    = ECPropertyPane.CreateCategory ("DetailSymbolExtender_SectionCallout", sectionTitle, null, 100000, true);

            string elevationTitle       = TemplateExtensionManager.GetLocalizedString("CATEGORY_ElevationCallout");
            m_ElevationCalloutCategory  = ECPropertyPane.CreateCategory ("DetailSymbolExtender_ElevationCallout", elevationTitle, null, 100000, true);

            string planTitle            = TemplateExtensionManager.GetLocalizedString("CATEGORY_PlanCallout");
            m_PlanCalloutCategory       = ECPropertyPane.CreateCategory ("DetailSymbolExtender_PlanCallout", planTitle, null, 100000, true);

            string detailTitle          = TemplateExtensionManager.GetLocalizedString("CATEGORY_DetailCallout");
            m_DetailCalloutCategory     = ECPropertyPane.CreateCategory ("DetailSymbolExtender_DetailCallout", detailTitle, null, 100000, true);

            string drawingTitle         = TemplateExtensionManager.GetLocalizedString("CATEGORY_DrawingTitle");
            m_DrawingTitleCategory      = ECPropertyPane.CreateCategory ("DetailSymbolExtender_DrawingViewCallout", drawingTitle, null, 100000, true);

            string textTitle = TemplateExtensionManager.GetLocalizedString("CATEGORY_TitleText");
            m_TitleTextCategory = ECPropertyPane.CreateCategory ("DetailSymbolExtender_TitleText", textTitle, null, 100000, true);

            string interiorElevationTitle = TemplateExtensionManager.GetLocalizedString("CATEGORY_InteriorElevationCallout");
            m_InteriorElevationCategory = ECPropertyPane.CreateCategory ("DetailSymbolExtender_InteriorElevationCallout", interiorElevationTitle, null, 100000, true);

            m_AddonStyleExtenders       = new System.Collections.Generic.List<IAddonStyleExtender>();

            m_LevelNameExtendedType     = ECPropertyPane.CreateExtendedType ("Standard_LevelName");
            m_LineStyleExtendedType     = ECPropertyPane.CreateExtendedType ("Standard_LineStyleName");
            m_WeightExtendedType        = ECPropertyPane.CreateExtendedType ("Standard_Weight");
            m_CellExtendedType          = ECPropertyPane.CreateExtendedType ("Standard_DetailCellName");
            m_ColorExtendedType         = ECPropertyPane.CreateExtendedType ("Standard_Color");

            m_DrawingTitleBubbleSideExtendedType        = ECPropertyPane.CreateExtendedType ("DrawingTitleBubbleSide");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_DrawingTitleBubbleSideExtendedType, typeof(DrawingTitleBubbleSideTypeConverter));

            m_DrawingTitleUnderlineExtendedType         = ECPropertyPane.CreateExtendedType ("DrawingTitleUnderlineType");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_DrawingTitleUnderlineExtendedType, typeof (DrawingTitleUnderlineTypeTypeConverter));

            m_DrawingTitleUnderlineLengthExtendedType   = ECPropertyPane.CreateExtendedType ("DrawingTitleUnderlineLength");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_DrawingTitleUnderlineLengthExtendedType, typeof (DrawingTitleUnderlineValueConverter));

            m_DrawingTitleUnderlineMarginExtendedType   = ECPropertyPane.CreateExtendedType ("DrawingTitleUnderlineMargin");
            ECPropertyPane.SetExtendedTypeTypeConverter (m_DrawingTitleUnderlineMarginExtendedType, typeof (DrawingTitleUnderlineValueConverter));

            m_DetailSymbolStylesListView = null;

            m_schema = new ECSchema (s_className, 1, 0, "dsep");

            LoadSchema();

            ECPropertyPane.SetExtendedTypeTypeConverter (m_WeightExtendedType, typeof (Bentley.MicroStation.WinForms.ECPropertyPane.WeightTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_WeightExtendedType, typeof (Bentley.MicroStation.WinForms.ECPropertyPane.WeightEditor));

            ECPropertyPane.SetExtendedTypeTypeConverter (m_ColorExtendedType, typeof (Bentley.MicroStation.WinForms.ECPropertyPane.ColorTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_ColorExtendedType, typeof (Bentley.MicroStation.WinForms.ECPropertyPane.ColorEditor));

            ECPropertyPane.SetExtendedTypeTypeConverter (m_LevelNameExtendedType, typeof (DetailSymbolsLevelNameTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_LevelNameExtendedType, typeof (DetailSymbolsLevelNameTypeEditor));

            ECPropertyPane.SetExtendedTypeTypeConverter (m_LineStyleExtendedType, typeof (LineStyleNameTypeConverter));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_LineStyleExtendedType, typeof (Bentley.MicroStation.WinForms.ECPropertyPane.LineStyleNameEditor));

            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_CellExtendedType, typeof (DetailSymbolsCellNameTypeEditor));

            ECXDataTree dataTree = new ECXDataTree ("DetailSymbols", 22587, 256, 2, "MS_DGNLIBLIST", "_USTN_SYSTEMDGNLIBLIST", true);
            TemplateExtensionManager.DataTrees.Add (256, dataTree);

            ECXDataTree.AddSchema (m_schema, s_className);

            TemplateExtensionManager.Instance.AddContextMenuProvider (new DetailSymbolMenuProvider (this));

            // Initialize XAttribHandler
            DetailSymbolRefXAttrUtils.InitializeHandler();

            InitializeNativeSupport();
            }

        public static DetailSymbolExtender Instance
            {
            get
                {
                IStyleTemplateExtender  styleTemplateExtender = TemplateExtensionManager.GetStyleTemplateExtenderByClassName (s_className);

                if (null == styleTemplateExtender)
                    return null;

                return styleTemplateExtender as DetailSymbolExtender;
                }
            }

        public static string BaseClassName { get { return s_className;}}

        public static ECXDataTree DataTree
            {
            get
                {
                if (null != TemplateExtensionManager.Instance)
                    return TemplateExtensionManager.DataTrees[256];

                return null;
                }
            }

        internal static string [] s_ActiveTemplatePaths = new string[(int) DetailSymbolStyleTypes.LargestDrawingElement + 1];

        public static string ACTIVELEVELSTRING { get { return "*"; } }

        // Apply the symbology of the template's instance to this element.
        public unsafe bool ApplySymbologyToElement (EditElemHandle* ehandle, ECXDataTreeNode templateNode)
            {
            if (0 == (((ushort*) ehandle->ElementCP)[1] & 0x1000))
                return false;

            string className = s_className;
            IECInstance detailInstance = templateNode.GetECInstanceByClassName (className);

            if (null == detailInstance)
                return false;

            return ApplyInstancePropertiesToHandle(ehandle, detailInstance);
            }

        public DetailSymbolDialog Dialog
            {
            get { return m_DetailSymbolDialog; }
            set { m_DetailSymbolDialog = value; }
            }

        public static void OpenDetailStylesDialog (AddIn addin)
            {
            // if user has not yet opened the custom properties dialog, create it now
            if (null == Instance.m_DetailSymbolDialog)
                {
                DetailSymbolDialog dialog = new DetailSymbolDialog (addin);
                Instance.m_DetailSymbolDialog = dialog;
                }

            if (null != Instance.m_DetailSymbolDialog)
                {
                DetailSymbolDialog  dialog = Instance.m_DetailSymbolDialog;
                if (FormWindowState.Minimized == dialog.WindowState)
                    Instance.m_DetailSymbolDialog.Restore();
                else
                    Instance.m_DetailSymbolDialog.Show();

                Instance.m_DetailSymbolDialog.Activate();
                }
            }

        public static void UpdateLocalDetailingSymbolStyles()
            {
            DetailSymbolDialog  detailDialog;

            foreach (DgnFileEntry entry in DataTree.FileList)
                {
                if (!entry.IsActiveFile)
                    continue;

                if (0 >= entry.GetNodeCount(false))
                    continue;

                UndoMark mark = new UndoMark (TemplateExtensionManager.GetLocalizedString("UNDO_DetailingSymbolStyleChanges"), true);
                SetElemHandleParamsForNodes (entry.Nodes);
                mark.Clear();

                break;
                }

            detailDialog = Instance.m_DetailSymbolDialog;
            if (null != detailDialog)
                {
                detailDialog.RefreshTreeData (DetailSymbolExtender.DataTree);
                detailDialog.RefreshPropertyGridData (DetailSymbolExtender.DataTree);
                }

            Session.Instance.ProcessDependencies();
            Session.Instance.RestartCurrentCommand();
            }

        public static int RefreshStyleFromDgnlib (ECXDataTreeNode localNode)
            {
            ECXDataTree dataTree = localNode.ParentTree;
            ECXDataTreeNode dgnlibNode = dataTree.FindDgnLibNodeByPath (localNode.FullPath, false);

            if (null != dgnlibNode && dgnlibNode.ECInstanceList.Count > 0)
                {
                ECInstanceList localList = localNode.ECInstanceList;

                localList.Clear();
                foreach (IECInstance instance in dgnlibNode.ECInstanceList)
                    {
                    bool readOnly = instance.IsReadOnly;

                    instance.IsReadOnly = false;
                    localList.Add ((IECInstance) ((ICloneable) instance).Clone());
                    instance.IsReadOnly = readOnly;
                    }

                ECInstanceList ecInstanceList = localNode.OriginalECInstanceList;

                localNode.WriteToDesignFile (false);
                DetailSymbolExtender.UpdateElementsAssociatedWithTemplate (localNode, ecInstanceList);

                return 0;
                }

            return 32768;
            }

        public static ECXDataTreeNode GetActiveTemplate (DetailSymbolStyleTypes detailSymbolType)
            {
            string  fullPath = s_ActiveTemplatePaths[(int) detailSymbolType];

            if (string.IsNullOrEmpty (fullPath))
                return null;

            return DetailSymbolExtender.DataTree.FindNodeByPath (fullPath, null);
            }

        public static void SetActiveTemplate (ECXDataTreeNode templateDataNode, DetailSymbolStyleTypes detailSymbolType)
            {
            if ((int) DetailSymbolStyleTypes.SmallestDrawingElement <= (int) detailSymbolType &&
                (int) DetailSymbolStyleTypes.LargestDrawingElement >= (int) detailSymbolType)
                {
                for (int i = (int) detailSymbolType; i <= (int) detailSymbolType; i++)
                    {
                    if (null == templateDataNode)
                        s_ActiveTemplatePaths[i] = string.Empty;
                    else
                        s_ActiveTemplatePaths[i] = templateDataNode.FullPath;
                    }
                }
            }

        public static unsafe string GetSymbolTypePropertyName (ElemHandle* ehandle)
            {
            SymbolType symbolType = GetSymbolType (ehandle);

            switch (symbolType)
                {
                case SymbolType.DrawingView:             return "DrawingViewMarker";
                case SymbolType.TitleAndUnderline:       return "TitleText";
                case SymbolType.SectionDetail:           return "SectionMarker";
                case SymbolType.Detail:                  return "DetailMarker";
                case SymbolType.ElevationDetail:         return "ElevationMarker";
                case SymbolType.PlanDetail:              return "PlanMarker";
                case SymbolType.InteriorElevationDetail: return "InteriorElevationMarker";
                }

            return null;
            }

        public static unsafe string GetDetailSymbolStyleTemplatePath (ElemHandle* ehandle)
            {
            IElementRef* elementRef = ehandle->ElementRef;

            if (null == elementRef)
                return null;

            if (null != ehandle->ModelRef)
                DLSystem.mdlModelRef_getActive();

            return DetailSymbolRefXAttrUtils.GetReferencedTemplatePath ((IntPtr) elementRef);
            }

        public static unsafe int GetDetailExtenderSymbolType (ElemHandle* ehandle)
            {
            return (int) GetAddonSymbolTypeFromElementType (GetSymbolType(ehandle));
            }

        public static unsafe int GetAvailableTypesFromTemplate (ECXDataTreeNode dataNode, uint* symbolTypesMask)
            {
            IECInstance                 detailInstance;
            string      className = s_className;
            ECInstanceList instanceList = dataNode.OriginalECInstanceList;

            *symbolTypesMask = 0;

            if (null != instanceList)
                detailInstance = ECXDataTreeNode.GetECInstanceByClassName (instanceList, className);
            else
                detailInstance = dataNode.GetECInstanceByClassName (className);

            if (null == detailInstance)
                return 32768;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "TitleText"))
                *symbolTypesMask |= 2;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "DrawingViewMarker"))
                *symbolTypesMask |= 1;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "DetailMarker"))
                *symbolTypesMask |= 8;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "ElevationMarker"))
                *symbolTypesMask |= 16;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "PlanMarker"))
                *symbolTypesMask |= 32;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "SectionMarker"))
                *symbolTypesMask |= 4;

            if (ECInstanceHelper.ContainsPrimitiveValue (detailInstance, "InteriorElevationMarker"))
                *symbolTypesMask |= 64;

            return 0;
            }

        public static IECInstance CreateNewInstance (int symbolType)
            {
            string      className = s_className;
            IECInstance detailInstance = Instance.Schema.GetClass (className).CreateInstance();

            if (-1 == symbolType ||
                3 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultDetailCalloutData (detailInstance);
                }
            if (-1 == symbolType ||
                2 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultSectionCalloutData (detailInstance);
                }
            if (-1 == symbolType ||
                5 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultPlanCalloutData (detailInstance);
                }
            if (-1 == symbolType ||
                4 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultElevationCalloutData (detailInstance);
                }
            if (-1 == symbolType ||
                0 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultDrawingTitleData (detailInstance);
                }
            if (-1 == symbolType ||
                1 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultTitleTextData (detailInstance);
                }
            if (-1 == symbolType ||
                6 == symbolType)
                {
                DetailSymbolMenuEntry.AddDefaultInteriorElevationData (detailInstance);
                }

            return detailInstance;
            }

        public unsafe bool ProcessApplyElementParamsToHandle(EditElemHandle* ehandle, ECXDataTreeNode templateNode, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            if (0 == (((ushort*) ehandle->ElementCP)[1] & 0x1000))
                return false;

            IElementRef* elementRef = ehandle->ElementRef;

            if (null != ehandle->ModelRef)
                DLSystem.mdlModelRef_getActive();

            if (mustReferenceMatchingTemplate)
                {
                string referencedTemplatePath = DetailSymbolRefXAttrUtils.GetReferencedTemplatePath ((IntPtr) elementRef);

                if (string.IsNullOrEmpty (referencedTemplatePath) || 0 != String.Compare (referencedTemplatePath, templateNode.FullPath, true))
                    return false;
                }

            return ApplySymbologyToElement(ehandle, templateNode);
            }

        public unsafe bool ApplyElementParams(EditElemHandle* element, ECXDataTreeNode templateNode, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            return ProcessApplyElementParamsToHandle (element, templateNode, originalECInstanceList, mustReferenceMatchingTemplate);
            }

        // Create a new instance for the DetailSymbol extender and for each addon extender, add them to the returned list.
        public ECInstanceList CreateNewStyleInstanceList()
            {
            ECInstanceList instanceList = new ECInstanceList();
            IECInstance    newInstance;

            newInstance = CreateNewInstance (-1);
            if (null != newInstance)
                {
                instanceList.Add (newInstance);
                }

            foreach (IAddonStyleExtender addonStyleExtender in m_AddonStyleExtenders)
                {
                newInstance = addonStyleExtender.CreateNewInstance();
                if (null != newInstance)
                    {
                    instanceList.Add (newInstance);
                    }
                }

            return instanceList;
            }

        // Set the new active style for every symbol type and tell all the addon style extenders about it.
        public void OnSetActive (ECXDataTreeNode dataNode)
            {
            for (int i = (int) DetailSymbolStyleTypes.SmallestDrawingElement; i <= (int) DetailSymbolStyleTypes.LargestDrawingElement; i++)
                SetActiveTemplate (dataNode, (DetailSymbolStyleTypes) i);

            SynchToolSettingsDialog();

            foreach (IAddonStyleExtender addonStyleExtender in m_AddonStyleExtenders)
                addonStyleExtender.OnSetActive (dataNode);
            }

        // IStyleTemplateExtender methods
        //
        public virtual string ClassName { get { return s_className; } }
        public virtual IECSchema Schema { get { return m_schema; } }

        public virtual System.Collections.Generic.List<IAddonStyleExtender> AddonStyleExtenders { get { return m_AddonStyleExtenders; } }

        public virtual void HandleNewDesignFileEvent (AddIn.NewDesignFileEventArgs eventArgs)
            {
            if (AddIn.NewDesignFileEventArgs.When.AfterDesignFileOpen == eventArgs.WhenCode)
                {
                for (int i = 0; i <= (int) DetailSymbolStyleTypes.LargestDrawingElement; i++)
                    {
                    ECXDataTreeNode active = DataTree.FindNodeByPath (s_ActiveTemplatePaths[i], null);
                    if (null == active)
                        s_ActiveTemplatePaths[i] = string.Empty;
                    }
                }

            foreach (IAddonStyleExtender addonStyleExtender in m_AddonStyleExtenders)
                addonStyleExtender.HandleNewDesignFileEvent (eventArgs);
            }

        public virtual void RegisterAddonStyleExtender (IAddonStyleExtender addonStyleExtender)
            {
            if (null == GetAddonStyleExtender (addonStyleExtender.ClassName))
                {
                ECXDataTree.AddSchema (addonStyleExtender.Schema, addonStyleExtender.ClassName);
                m_AddonStyleExtenders.Add (addonStyleExtender);
                }
            }

        public virtual IAddonStyleExtender GetAddonStyleExtender (string className)
            {
            foreach (IAddonStyleExtender addonStyleExtender in m_AddonStyleExtenders)
                {
                if (addonStyleExtender.ClassName.Equals (className))
                    return addonStyleExtender;
                }

            return null;
            }
#if  !UniversalMdl
#region ECDefintion
        //
        // These methods build (in code) the ECDefinition representing a DetailSymbol extender.
        //
        ECProperty GenerateProperty (string name, IECType type, int sortPriority)
            {
            ECProperty  newProperty = new ECProperty (name, type);

            ECPropertyPane.SetPriority (newProperty, sortPriority);

            string      localizedName = TemplateExtensionManager.GetLocalizedString(string.Format ("DSPROPERTY_{0}", name));

            newProperty.DisplayLabel = localizedName;

            return newProperty;
            }

        //
        // These methods are used to create a set of (internal) ECClass constructs that will define the structure of our data model.
        //
        ECProperty CreateLeaderProperty (IECInstance category)
            {
            ECClass ecClass = new ECClass ("Leader", true);

            IECType     stringType = Bentley.ECObjects.ECObjects.GetInstalledType ("ECElementColor");

            if (null == stringType)
                {
                stringType = ECElementColorType.Instance;
                Bentley.ECObjects.ECObjects.AddInstalledType ("ECElementColor", stringType);
                }
            ECProperty ecProperty = GenerateProperty ("Color", stringType, 98000);
            ECPropertyPane.SetExtendedType (ecProperty, m_ColorExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Style", Bentley.ECObjects.ECObjects.StringType, 97000);
            ECPropertyPane.SetExtendedType (ecProperty, m_LineStyleExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Weight", Bentley.ECObjects.ECObjects.IntegerType, 96000);
            ECPropertyPane.SetExtendedType (ecProperty, m_WeightExtendedType);
            ecClass.Add (ecProperty);

            ECProperty newProperty = GenerateProperty ("Leader", ecClass, 90000);
            ECPropertyPane.SetCategory (newProperty, category);

            return newProperty;
            }

        ECProperty CreateTerminatorProperty (IECInstance category, string name)
            {
            ECClass ecClass = new ECClass (name, true);

            ECProperty ecProperty = GenerateProperty ("Cell", Bentley.ECObjects.ECObjects.StringType, 98000);
            ECPropertyPane.SetExtendedType (ecProperty, m_CellExtendedType);
            ecClass.Add (ecProperty);

            IECType     stringType = Bentley.ECObjects.ECObjects.GetInstalledType ("ECElementColor");

            if (null == stringType)
                {
                stringType = ECElementColorType.Instance;
                Bentley.ECObjects.ECObjects.AddInstalledType ("ECElementColor", stringType);
                }

            ecProperty = GenerateProperty ("Color", stringType, 97000);
            ECPropertyPane.SetExtendedType (ecProperty, m_ColorExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Style", Bentley.ECObjects.ECObjects.StringType, 96000);
            ECPropertyPane.SetExtendedType (ecProperty, m_LineStyleExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Weight", Bentley.ECObjects.ECObjects.IntegerType, 95000);
            ECPropertyPane.SetExtendedType (ecProperty, m_WeightExtendedType);
            ecClass.Add (ecProperty);

            ECProperty newProperty = GenerateProperty (name, ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, category);

            return newProperty;
            }

        ECProperty CreateWingProperty (IECInstance category, string name)
            {
            ECClass ecClass = new ECClass (name, true);

            ECProperty ecProperty = GenerateProperty ("Cell", Bentley.ECObjects.ECObjects.StringType, 98000);
            ECPropertyPane.SetExtendedType (ecProperty, m_CellExtendedType);
            ecClass.Add (ecProperty);

            IECType     stringType = Bentley.ECObjects.ECObjects.GetInstalledType ("ECElementColor");

            if (null == stringType)
                {
                stringType = ECElementColorType.Instance;
                Bentley.ECObjects.ECObjects.AddInstalledType ("ECElementColor", stringType);
                }

            ecProperty = GenerateProperty ("Color", stringType, 97000);
            ECPropertyPane.SetExtendedType (ecProperty, m_ColorExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Style", Bentley.ECObjects.ECObjects.StringType, 96000);
            ECPropertyPane.SetExtendedType (ecProperty, m_LineStyleExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Weight", Bentley.ECObjects.ECObjects.IntegerType, 95000);
            ECPropertyPane.SetExtendedType (ecProperty, m_WeightExtendedType);
            ecClass.Add (ecProperty);

            ECProperty newProperty = GenerateProperty (name, ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, category);

            return newProperty;
            }

        ECProperty CreateDetailAreaProperty (IECInstance category)
            {
            ECClass ecClass = new ECClass ("DetailArea", true);

            IECType     stringType = Bentley.ECObjects.ECObjects.GetInstalledType ("ECElementColor");

            if (null == stringType)
                {
                stringType = ECElementColorType.Instance;
                Bentley.ECObjects.ECObjects.AddInstalledType ("ECElementColor", stringType);
                }
            ECProperty ecProperty = GenerateProperty ("Color", stringType, 98000);
            ECPropertyPane.SetExtendedType (ecProperty, m_ColorExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Style", Bentley.ECObjects.ECObjects.StringType, 97000);
            ECPropertyPane.SetExtendedType (ecProperty, m_LineStyleExtendedType);
            ecClass.Add (ecProperty);

            ecProperty = GenerateProperty ("Weight", Bentley.ECObjects.ECObjects.IntegerType, 96000);
            ECPropertyPane.SetExtendedType (ecProperty, m_WeightExtendedType);
            ecClass.Add (ecProperty);

            ECProperty newProperty = GenerateProperty ("DetailArea", ecClass, 95000);
            ECPropertyPane.SetCategory (newProperty, category);

            return newProperty;
            }

        ECProperty CreateLevelProperty (IECInstance category)
            {
            ECProperty property = GenerateProperty ("Level", Bentley.ECObjects.ECObjects.StringType, 99000);

            ECPropertyPane.SetExtendedType (property, m_LevelNameExtendedType);
            ECPropertyPane.SetCategory (property, category);

            return property;
            }

        ECProperty CreateDetailCalloutProperty()
            {
            ECClass ecClass = new ECClass ("DetailMarker", true);

            ecClass.Add (CreateLevelProperty (m_DetailCalloutCategory));
            ecClass.Add (CreateTerminatorProperty (m_DetailCalloutCategory, "MainTerminator"));
            ecClass.Add (CreateLeaderProperty (m_DetailCalloutCategory));
            ecClass.Add (CreateDetailAreaProperty (m_DetailCalloutCategory));

            ECProperty newProperty = GenerateProperty ("DetailMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_DetailCalloutCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        ECProperty CreateElevationCalloutProperty()
            {
            ECClass ecClass = new ECClass ("ElevationMarker", true);

            ecClass.Add (CreateLevelProperty (m_ElevationCalloutCategory));
            ecClass.Add (CreateTerminatorProperty (m_ElevationCalloutCategory, "MainTerminator"));
            ecClass.Add (CreateWingProperty (m_ElevationCalloutCategory, "MainWing"));

            ECProperty newProperty = GenerateProperty ("ElevationMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_ElevationCalloutCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        ECProperty CreatePlanCalloutProperty()
            {
            ECClass ecClass = new ECClass ("PlanMarker", true);

            ecClass.Add (CreateLevelProperty (m_PlanCalloutCategory));
            ecClass.Add (CreateTerminatorProperty (m_PlanCalloutCategory, "MainTerminator"));
            ecClass.Add (CreateWingProperty (m_PlanCalloutCategory, "MainWing"));
            ecClass.Add (CreateTerminatorProperty (m_PlanCalloutCategory, "TailTerminator"));
            ecClass.Add (CreateWingProperty (m_PlanCalloutCategory, "TailWing"));
            ecClass.Add (CreateLeaderProperty (m_PlanCalloutCategory));

            ECProperty newProperty = GenerateProperty ("PlanMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_PlanCalloutCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        ECProperty CreateSectionCalloutProperty()
            {
            ECClass ecClass = new ECClass ("SectionMarker", true);

            ecClass.Add (CreateLevelProperty (m_SectionCalloutCategory));
            ecClass.Add (CreateTerminatorProperty (m_SectionCalloutCategory, "MainTerminator"));
            ecClass.Add (CreateWingProperty (m_SectionCalloutCategory, "MainWing"));
            ecClass.Add (CreateTerminatorProperty (m_SectionCalloutCategory, "TailTerminator"));
            ecClass.Add (CreateWingProperty (m_SectionCalloutCategory, "TailWing"));
            ecClass.Add (CreateLeaderProperty (m_SectionCalloutCategory));

            ECProperty newProperty = GenerateProperty ("SectionMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_SectionCalloutCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        ECProperty CreateDrawingTitleProperty()
            {
            ECClass ecClass = new ECClass ("DetailMarker", true);

            ecClass.Add (CreateLevelProperty (m_DrawingTitleCategory));
            ecClass.Add (CreateDrawingTitleBubbleSideProperty (m_DrawingTitleCategory));
            CreateDrawingTitleUnderlineProperty (ecClass, m_DrawingTitleCategory);
            ecClass.Add (CreateTerminatorProperty (m_DrawingTitleCategory, "MainTerminator"));
            ecClass.Add (CreateTerminatorProperty (m_DrawingTitleCategory, "Title"));

            ECProperty newProperty = GenerateProperty ("DrawingViewMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_DrawingTitleCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }
        ECProperty CreateTitleTextProperty()
            {
            ECClass ecClass = new ECClass ("TitleText", true);

            ecClass.Add (CreateLevelProperty (m_TitleTextCategory));
            ecClass.Add (CreateTerminatorProperty (m_TitleTextCategory, "Title"));

            ECProperty newProperty = GenerateProperty ("TitleText", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_TitleTextCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        ECProperty CreateInteriorElevationCalloutProperty()
            {
            ECClass ecClass = new ECClass ("InteriorElevationMarker", true);

            ecClass.Add (CreateLevelProperty (m_InteriorElevationCategory));
            ecClass.Add (CreateTerminatorProperty (m_InteriorElevationCategory, "MainTerminator"));
            ecClass.Add (CreateWingProperty (m_InteriorElevationCategory, "MainWing"));

            ECProperty newProperty = GenerateProperty ("InteriorElevationMarker", ecClass, 92000);
            ECPropertyPane.SetCategory (newProperty, m_InteriorElevationCategory);
            ECPropertyPane.SetMembersIndependent (newProperty);

            return newProperty;
            }

        void LoadSchema()
            {
            ECClass ecClass = new ECClass (s_className);

            // These methods produce ECStructs below the root ECClass to define the structures of this extenders data model.
            ecClass.Add (CreateSectionCalloutProperty());
            ecClass.Add (CreateElevationCalloutProperty());
            ecClass.Add (CreatePlanCalloutProperty());
            ecClass.Add (CreateDetailCalloutProperty());
            ecClass.Add (CreateDrawingTitleProperty());
            ecClass.Add (CreateTitleTextProperty());
            ecClass.Add (CreateInteriorElevationCalloutProperty());

            m_schema.AddClass (ecClass);
            }
#endregion

#region PrivateMethods

        static unsafe int InsertMissingSettingsInStyle (ECXDataTreeNode styleDataNode)
            {
            bool addCalloutPlanSchema = false;
            IECInstance ecInstance = null;
            ECInstanceList instanceList = styleDataNode.ECInstanceList;
            string className = s_className;

            if (null != instanceList)
                ecInstance = ECXDataTreeNode.GetECInstanceByClassName (instanceList, className);
            else
                ecInstance = styleDataNode.GetECInstanceByClassName (className);

            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "InteriorElevationMarker"))
                {
                DetailSymbolMenuEntry.AddDefaultInteriorElevationData (ecInstance);
                ecInstance["InteriorElevationMarker.MainTerminator.Cell"].StringValue = ecInstance["ElevationMarker.MainTerminator.Cell"].StringValue;
                ecInstance["InteriorElevationMarker.MainTerminator.Weight"].IntValue = ecInstance["ElevationMarker.MainTerminator.Weight"].IntValue;
                ecInstance["InteriorElevationMarker.MainTerminator.Color"].NativeValue = ecInstance["ElevationMarker.MainTerminator.Color"].NativeValue;
                if (!ecInstance["ElevationMarker.MainTerminator.Style"].IsNull)
                    ecInstance["InteriorElevationMarker.MainTerminator.Style"].StringValue = ecInstance["ElevationMarker.MainTerminator.Style"].StringValue;
                ecInstance["InteriorElevationMarker.MainWing.Cell"].StringValue = ecInstance["ElevationMarker.MainWing.Cell"].StringValue;
                ecInstance["InteriorElevationMarker.MainWing.Weight"].IntValue = ecInstance["ElevationMarker.MainWing.Weight"].IntValue;
                ecInstance["InteriorElevationMarker.MainWing.Color"].NativeValue = ecInstance["ElevationMarker.MainWing.Color"].NativeValue;
                if (!ecInstance["ElevationMarker.MainWing.Style"].IsNull)
                    ecInstance["InteriorElevationMarker.MainWing.Style"].StringValue = ecInstance["ElevationMarker.MainWing.Style"].StringValue;
                }

            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "PlanMarker"))
                {
                FileNameList dgnLibFiles = new FileNameList();

                dgnLibFiles.Add (new FileName (Session.Instance.GetActiveFileName()));
                dgnLibFiles.LoadUsingCfgVariable ("MS_DGNLIBLIST", false);
                dgnLibFiles.LoadUsingCfgVariable ("_USTN_SYSTEMDGNLIBLIST", true);

                DetailSymbolMenuEntry.AddDefaultPlanCalloutData (ecInstance);

                foreach (FileName dgnLibName in dgnLibFiles)
                    {
                    if (addCalloutPlanSchema)
                        break;

                    DgnFileEntry oldDesignFile = DetailSymbolExtender.DataTree.FileList.GetEntryByName (dgnLibName.StoredName);

                    if (null != oldDesignFile && oldDesignFile.DisplayInCustomizeDialog)
                        {
                        foreach (ECXDataTreeNode oldDesignNode in oldDesignFile.Nodes)
                            {
                            IECInstance oldInstance = null;
                            ECInstanceList oldInstanceList = oldDesignNode.OriginalECInstanceList;
                            string className2 = s_className;

                            if (null != oldInstanceList)
                                oldInstance = ECXDataTreeNode.GetECInstanceByClassName (oldInstanceList, className2);
                            else
                                oldInstance = oldDesignNode.GetECInstanceByClassName (className2);

                            // Copy old callout plan schema info to new
                            if (null != oldInstance && ECInstanceHelper.ContainsPrimitiveValue (oldInstance, "PlanMarker"))
                                {
                                ecInstance["PlanMarker.MainTerminator.Cell"].StringValue = oldInstance["PlanMarker.MainTerminator.Cell"].StringValue;
                                ecInstance["PlanMarker.MainTerminator.Weight"].IntValue = oldInstance["PlanMarker.MainTerminator.Weight"].IntValue;
                                ecInstance["PlanMarker.MainTerminator.Color"].NativeValue = oldInstance["PlanMarker.MainTerminator.Color"].NativeValue;
                                ecInstance["PlanMarker.MainTerminator.Style"].StringValue = oldInstance["PlanMarker.MainTerminator.Style"].StringValue;
                                ecInstance["PlanMarker.MainWing.Cell"].StringValue = oldInstance["PlanMarker.MainWing.Cell"].StringValue;
                                ecInstance["PlanMarker.MainWing.Weight"].IntValue = oldInstance["PlanMarker.MainWing.Weight"].IntValue;
                                ecInstance["PlanMarker.MainWing.Color"].NativeValue = oldInstance["PlanMarker.MainWing.Color"].NativeValue;
                                ecInstance["PlanMarker.MainWing.Style"].StringValue = oldInstance["PlanMarker.MainWing.Style"].StringValue;
                                ecInstance["PlanMarker.TailTerminator.Cell"].StringValue = oldInstance["PlanMarker.TailTerminator.Cell"].StringValue;
                                ecInstance["PlanMarker.TailTerminator.Weight"].IntValue = oldInstance["PlanMarker.TailTerminator.Weight"].IntValue;
                                ecInstance["PlanMarker.TailTerminator.Color"].NativeValue = oldInstance["PlanMarker.TailTerminator.Color"].NativeValue;
                                ecInstance["PlanMarker.TailTerminator.Style"].StringValue = oldInstance["PlanMarker.TailTerminator.Style"].StringValue;
                                ecInstance["PlanMarker.TailWing.Cell"].StringValue = oldInstance["PlanMarker.TailWing.Cell"].StringValue;
                                ecInstance["PlanMarker.TailWing.Weight"].IntValue = oldInstance["PlanMarker.TailWing.Weight"].IntValue;
                                ecInstance["PlanMarker.TailWing.Color"].NativeValue = oldInstance["PlanMarker.TailWing.Color"].NativeValue;
                                ecInstance["PlanMarker.TailWing.Style"].StringValue = oldInstance["PlanMarker.TailWing.Style"].StringValue;
                                ecInstance["PlanMarker.Leader.Weight"].IntValue = oldInstance["PlanMarker.Leader.Weight"].IntValue;
                                ecInstance["PlanMarker.Leader.Color"].NativeValue = oldInstance["PlanMarker.Leader.Color"].NativeValue;
                                ecInstance["PlanMarker.Leader.Style"].StringValue = oldInstance["PlanMarker.Leader.Style"].StringValue;
                                addCalloutPlanSchema = true;
                                break;
                                }
                            }
                        }
                    }
                }
            
            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "DrawingViewMarker.UnderlineType"))
                ecInstance["DrawingViewMarker.UnderlineType"].IntValue = 0;

            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "DrawingViewMarker.UnderlineLength"))
                ecInstance["DrawingViewMarker.UnderlineLength"].DoubleValue = 1;

            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "DrawingViewMarker.UnderlineMargin"))
                ecInstance["DrawingViewMarker.UnderlineMargin"].DoubleValue = 0.25;

            if (!ECInstanceHelper.ContainsPrimitiveValue (ecInstance, "DrawingViewMarker.BubbleSide"))
                ecInstance["DrawingViewMarker.BubbleSide"].IntValue = 0;

            DgnCache* dgnCache = DgnFileObj.getNonModelCache (styleDataNode.DgnFileP);
            int readOnly = DgnCache.isReadOnly (dgnCache);

            if (0 != readOnly)
                DgnCache.setReadOnly (dgnCache, 0);

            styleDataNode.RawECInstanceList.Add (ecInstance);

            int retVal = styleDataNode.WriteToDesignFile (false);

            styleDataNode.ClearECInstanceList();

            if (0 != readOnly)
                DgnCache.setReadOnly (dgnCache, 1);

            UndoMark mark = new UndoMark (TemplateExtensionManager.GetLocalizedString("UNDO_DetailingSymbolStyleChanges"), false);
            mark.Modified = true;
            mark.Clear();

            return retVal;
            }
#endregion
#endif // !UniversalMdl
#region Localization
        internal static string GetString (string key)
            {
            return TemplateExtensionManager.GetLocalizedString (key);
            }

#endregion
#region PropertyGridCommon
        //-------------------------------------------------------------------------------------------
        // add our extender to the property grid
        //-------------------------------------------------------------------------------------------
        public virtual string GroupPanelTitle
            {
            get
                {
                return TemplateExtensionManager.GetLocalizedString("GROUPTITLE_DetailSymbolTemplates");
                }
            }

        public virtual void Initialize()
            {
            m_DetailSymbolStylesListView = null;
            }
#endregion

        ECProperty CreateDrawingTitleBubbleSideProperty (IECInstance category)
            {
            // Sorting for DrawingViewMarker is as follows:
            //
            // When displaying subcategory (LinearSet) names, the ECPropertyPane uses the priority of the
            // first property value in the subcategory to sort the subcategory with respect to the
            // other categories.
            //
            // When all the categories have the same priority (0, default), the ECPropertyPane sorts the
            // categories by name.
            //
            // ECProperties display in descending priority within a category, and within the same
            // priority, in alphabetical order by property name.
            ECProperty propDef = GenerateProperty ("BubbleSide", Bentley.ECObjects.ECObjects.IntegerType, 98000);

            ECPropertyPane.SetCategory (propDef, category);

            ECPropertyPane.SetExtendedType (propDef, m_DrawingTitleBubbleSideExtendedType);

            return propDef;
            }

        void CreateDrawingTitleUnderlineProperty (ECClass baseStruct, IECInstance category)
            {
            // Sorting for DrawingViewMarker is as follows:
            //
            // When displaying subcategory (LinearSet) names, the ECPropertyPane uses the priority of the
            // first property value in the subcategory to sort the subcategory with respect to the
            // other categories.
            //
            // When all the categories have the same priority (0, default), the ECPropertyPane sorts the
            // categories by name.
            //
            // ECProperties display in descending priority within a category, and within the same
            // priority, in alphabetical order by property name.
            ECProperty propDef = GenerateProperty ("UnderlineType", Bentley.ECObjects.ECObjects.IntegerType, 98000);

            ECPropertyPane.SetCategory (propDef, category);

            // Create Underline type property
            ECPropertyPane.SetExtendedType (propDef, m_DrawingTitleUnderlineExtendedType);

            baseStruct.Add (propDef);

            // Create Underline length property
            propDef = GenerateProperty ("UnderlineLength", Bentley.ECObjects.ECObjects.DoubleType, 96000);

            ECPropertyPane.SetCategory (propDef, category);

            ECPropertyPane.SetExtendedType (propDef, m_DrawingTitleUnderlineLengthExtendedType);

            baseStruct.Add (propDef);

            // Create Underline margin property
            propDef = GenerateProperty ("UnderlineMargin", Bentley.ECObjects.ECObjects.DoubleType, 95000);

            ECPropertyPane.SetCategory (propDef, category);

            ECPropertyPane.SetExtendedType (propDef, m_DrawingTitleUnderlineMarginExtendedType);

            baseStruct.Add (propDef);
            }

        static string s_className = "DetailSymbolExtender";
        ECSchema        m_schema;

        IECInstance     m_TitleTextCategory;
        IECInstance     m_DrawingTitleCategory;
        IECInstance     m_SectionCalloutCategory;
        IECInstance     m_ElevationCalloutCategory;
        IECInstance     m_PlanCalloutCategory;
        IECInstance     m_DetailCalloutCategory;
        IECInstance     m_InteriorElevationCategory;

        IECInstance     m_TitleCategory;
        IECInstance     m_SubTitleCategory;

        IECInstance     m_WeightExtendedType;
        IECInstance     m_LevelNameExtendedType;
        IECInstance     m_LineStyleExtendedType;
        IECInstance     m_CellExtendedType;
        IECInstance     m_ColorExtendedType;

        DetailSymbolStylesListView m_DetailSymbolStylesListView;
        DetailSymbolDialog m_DetailSymbolDialog;

        System.Collections.Generic.List<IAddonStyleExtender> m_AddonStyleExtenders;
        IECInstance         m_DrawingTitleBubbleSideExtendedType;
        IECInstance         m_DrawingTitleUnderlineExtendedType;
        IECInstance         m_DrawingTitleUnderlineLengthExtendedType;
        IECInstance         m_DrawingTitleUnderlineMarginExtendedType;
        }
    }
