/*
 * Declares the shared enums, delegates and interfaces used by the template support code. Four
 * enums sit outside any namespace, and the rest are in Bentley.MicroStation.Templates.Support.
 * Every enum member has an explicit number, so reordering members keeps their values. The drawing
 * title enums line up with the values 0–1 and 0–3 that the drawing title type converters list.
 */
using System;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

public enum DrawingTitleBubbleSideType
{
    Left = 0,
    Right = 1,
}

public enum DrawingTitleUnderlineTypeValue
{
    ByText = 0,
    ByDrawing = 1,
    FixedLength = 2,
    NoLine = 3,
}

public enum TaskLayoutMode
{
    Icon = 0,
    List = 1,
    Panel = 2,
    TopToBottom = 3,
}

public enum TaskType
{
    TASK_None = 0,
    TASK_Drafting = 1,
    TASK_Modeling = 2,
    TASK_Visualization = 3,
    TASK_Animation = 4,
    TASK_Design_Composition = 5,
    TASK_Sheet_Composition = 6,
    TASK_Review_and_Navigation = 7,
    TASK_Redline = 8,
    TASK_Administration_and_configuration = 9,
    TASK_GenerativeComponents = 10,
}

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Both multi-instance delegates take the same ECMultiInstanceChangeEventArgs, so one handler
    /// method can serve either event.
    /// </summary>
    public delegate void AfterMultiInstanceChangeEventHandler(object sender, ECMultiInstanceChangeEventArgs e);

    public delegate void BeforeMultiInstanceChangeEventHandler(object sender, ECMultiInstanceChangeEventArgs e);

    public delegate void CustomizeDataRefreshEventHandler(ChangedDataType changedDataType);

    public delegate void ECXDataTreeECXDataTreeUndoRedoEvent(ECXDataTree dataTree);

    public delegate void ECXDataTreeNodeStorageChanged(ECXDataTreeNode node, StorageChangeType changeType);

    public enum AssociateElementTemplateType
    {
        DoNotAssociate = 0,
        Associate = 1,
        UseCurrent = 2,
    }

    public enum ChangedDataType
    {
        ChangedDataType_Template = 0,
        ChangedDataType_ToolBox = 1,
        ChangedDataType_Task = 2,
        ChangedDataType_Menu = 3,
        ChangedDataType_ActiveModelDimension = 4,
    }

    public enum ContextFolderLoadMode
    {
        AllAvailable = 0,
        FirstAvaliable = 1,
    }

    public enum DataCompareType
    {
        SortValue = 1,
        Name = 2,
    }

    public enum DialogItemTypeValue
    {
        Literal = 0,
        Distance = 1,
        Area = 2,
        Volume = 3,
    }

    /// <summary>
    /// The values are 0, 2 and 3; no member has the value 1.
    /// </summary>
    public enum DimensionUse
    {
        Both_2d_and_3d = 0,
        Only_2d = 2,
        Only_3d = 3,
    }

    /// <summary>
    /// Bit flags that combine: SortParentNodesFirst | SortByNodeName is 5, and SortNone (0) means
    /// no bit is set.
    /// </summary>
    [Flags]
    public enum ECXDataTreeSortType
    {
        SortNone = 0,
        SortParentNodesFirst = 1,
        SortBySortValue = 2,
        SortByNodeName = 4,
    }

    public enum ExpressionTypes
    {
        None = 0,
        Named = 1,
        InLine = 2,
    }

    public enum ExtenderTypes
    {
        Unknown = 0,
        ElementParameters = 1,
        ToolSettings = 2,
        UserDefinedTool = 3,
    }

    public enum FragmentTypes
    {
        Unknown = 0,
        TemplateGroupFragment = 1,
        ToolGroupFragment = 2,
        TemplateFragment = 3,
        ToolFragment = 4,
        ToolBoxGroupFragment = 5,
        ToolBoxItemFragment = 6,
    }

    /// <summary>
    /// The Minor_ members are single bits (1, 2, 4, 16 up to 2048), so they can be combined and
    /// tested with masks; the two Major_ members are not single bits.
    /// </summary>
    public enum HandlerID
    {
        Minor_TemplateData = 1,
        Minor_ToolBoxData = 2,
        Minor_TemplateReference = 4,
        Minor_TaskData = 16,
        Minor_MenuData = 32,
        Minor_ContextMenuData = 64,
        Minor_MainTaskData = 128,
        Minor_DetailSymbolData = 256,
        Minor_ViewPopupMenuData = 1024,
        Minor_TentativePopupMenuData = 2048,
        Major_DgnIcon = 22278,
        Major_Template = 22587,
    }

    /// <summary>
    /// An implementer names its EC class and schema, reacts to a new design file, creates a fresh
    /// instance, and is told when a data node is set active.
    /// </summary>
    public interface IAddonStyleExtender
    {
        string ClassName { get; }

        IECSchema Schema { get; }

        void HandleNewDesignFileEvent(Bentley.MicroStation.AddIn.NewDesignFileEventArgs eventArgs);

        IECInstance CreateNewInstance();

        void OnSetActive(ECXDataTreeNode dataNode);
    }

    /// <summary>
    /// Both methods take a raw EditElemHandle pointer, so callers and implementers need an unsafe
    /// context and must pass a handle that stays valid for the call.
    /// </summary>
    public interface IApplyElementParamsToHandle
    {
        unsafe bool ApplySymbologyToElement(Bentley.Ustn.Element.EditElemHandle* ehandle, ECXDataTreeNode templateNode);

        unsafe bool ProcessApplyElementParamsToHandle(Bentley.Ustn.Element.EditElemHandle* ehandle, ECXDataTreeNode templateNode, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate);
    }
}
