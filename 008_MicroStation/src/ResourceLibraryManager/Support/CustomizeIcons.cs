using System.Windows.Forms;
using Bentley.UI;
using Bentley.UI.Controls;

using System.Resources;
using System.Drawing;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.WinForms;
using Bentley.MicroStation;

using System.Xml.XPath;


using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support  {
    /// <summary>
    /// Icon ids shared by the customization UI. Each value is an icon name looked up with
    /// IconType.FromName, and it is also the ImageList key. Changing a value therefore changes both
    /// which icon loads and which key callers must ask for. The properties are get-only, so the ids
    /// cannot be reassigned at run time.
    /// </summary>
    public class CustomizeIcons {

        /// <summary>
        ///  id for blank image used in toolbars, listviews, etc.
        /// </summary>
        static public string BLANK { get { return "Blank"; } }

        /// <summary>
        /// the icon to show when the id of an xml image is not found. 
        /// </summary>
        static public string UNKNOWN { get { return "Help"; } }

        /// <summary>
        /// the icon to identify the up item in customization
        /// </summary>
        static public string UPITEM { get { return "UpItem"; } }

        /// <summary>
        /// the icon to identify the down item in customization
        /// </summary>
        static public string DOWNITEM { get { return "DownItem"; } }

        /// <summary>
        /// the icon to identify a new tool in customization
        /// </summary>
        static public string NEWTOOL { get { return "NewTool"; } }

        /// <summary>
        /// the icon to identify a new tool separator in customization
        /// </summary>
        static public string NEWTOOLSEPARATOR { get { return "NewToolSeparator"; } }

        /// <summary>
        /// the icon to identify a new task item in customization
        /// </summary>
        static public string NEWTASK { get { return "NewTask"; } }

        /// <summary>
        /// the icon to identify the task item in customization
        /// </summary>
        static public string TASK { get { return "Task"; } }

        /// <summary>
        /// Used to identify a encloses child items.
        /// </summary>
        static public string MENU { get { return "Menu"; } }

        /// <summary>
        /// Used to identify a new menu in the object model tree.
        /// </summary>
        static public string NEWMENU { get { return "NewMenu"; } }

        /// <summary>
        /// Used to identify a new menu item in the object model tree.
        /// </summary>
        static public string NEWMENUITEM { get { return "NewMenuItem"; } }

        /// <summary>
        /// Used to identify a new separator in the object model tree.
        /// </summary>
        static public string NEWSEPARATOR { get { return "NewMenuSeperator"; } }

        /// <summary>
        /// the id to identify the xml tool.
        /// </summary>
        static public string TOOL { get { return "Tool"; } }

        /// <summary>
        /// the id to identify the new xml template.
        /// </summary>
        static public string NEWTEMPLATE { get { return "NewTemplate"; } }

        /// <summary>
        /// the id to identify an xml template.
        /// </summary>
        static public string TEMPLATE { get { return "Template"; } }

        /// <summary>
        /// the id to identify an xml new template group. 
        /// Currently uses Folder icons which is part of standard set. 
        /// </summary>
        static public string NEWTEMPLATEGROUP { get { return "NewFolder"; } }

        /// <summary>
        /// the id to identify an xml new toolbox. 
        /// </summary>
        static public string NEWTOOLBOX { get { return "NewToolbox"; } }

        /// <summary>
        /// the id to identify an xml toolbox. 
        /// </summary>
        static public string TOOLBOX { get { return "Toolbox"; } }

        /// <summary>
        /// the id to identify the xml delete operation.
        /// </summary>
        static public string DELETE { get { return "Delete"; } }

        /// <summary>
        /// the operation to cut an xml template or template group.
        /// </summary>
        static public string CUT { get { return "ClipboardCut"; } }

        /// <summary>
        /// the operation to copy an xml template or template group.
        /// </summary>
        static public string COPY { get { return "ClipboardCopy"; } }

        /// <summary>
        /// the operation to paste an xml template or template group.
        /// </summary>
        static public string PASTE { get { return "ClipboardPaste"; } }

        /// <summary>
        /// the id for the xml new context container.
        /// </summary>
        static public string NEWCONTEXT { get { return "NewContextContainer"; } }

        /// <summary>
        /// the id for the xml context container.
        /// </summary>
        static public string CONTEXT { get { return "ContextContainer"; } }

        /// <summary>
        /// the id for the folder when it is closed.
        /// </summary>
        static public string FOLDER { get { return "FolderClosed"; } }

        /// <summary>
        /// the id for the folder open.
        /// </summary>
        static public string FOLDEROPEN { get { return "FolderOpen"; } }

        /// <summary>
        /// the id for a dgn file.
        /// </summary>
        static public string DGNFILE { get { return "V8File"; } }

        /// <summary>
        /// the id for a referenced dgn.
        /// </summary>
        static public string REFERENCEDGN { get { return "V8reference"; } }

        /// <summary>
        /// the icon to use for update from library.
        /// </summary>
        static public string UPDATEFROMLIBRARY { get { return "UpdateFromLibrary"; } }

        static public string NEW { get { return "New"; } }

        /// <summary>
        /// the icon for save.
        /// </summary>
        static public string SAVE { get { return "Save"; } }

        /// <summary>
        /// The four library-state ids below are the keys CreateStylesImageList adds. An id whose
        /// icon cannot be found has no entry in that list.
        /// </summary>
        static public string LOCAL { get { return "Library"; } }
        static public string LIBRARYAVAILABLE { get { return "LibraryAvailable"; } }
        static public string LIBRARYDIFFERENT { get { return "LibraryDifferent"; } }
        static public string LIBRARYMATCH { get { return "LibraryMatch"; } }

        /// <summary>
        /// Same value as BLANK, so a tool separator and a blank image share one ImageList entry and
        /// one loaded icon.
        /// </summary>
        static public string TOOLSEPARATOR { get { return "Blank"; } }
        /// <summary>
        /// Used for both the TaskRef and MainTaskRef tool types.
        /// </summary>
        static public string TASKREF { get { return "TaskReference"; } }

        /// <summary>
        /// Group ids for application and user tools and tasks and for workflows; like the rest,
        /// each is looked up by name.
        /// </summary>
        static public string APPLICATIONTOOLS { get { return "ApplicationTools"; } }
        static public string APPLICATIONTASKS { get { return "ApplicationTasks"; } }
        static public string USERTOOLS { get { return "UserTools"; } }
        static public string USERTASKS { get { return "UserTasks"; } }
        static public string WORKFLOW { get { return "Workflow"; } }
        static public string WORKFLOWREF { get { return "WorkflowReference"; } }
        static public string ACTIVESTYLE { get { return "ActiveStyle";  } }

        #region Helpers
        
        /// <summary>
        /// Bare image-only button of 23 x 22, the default ToolStripButton size. Name sets only the
        /// control name; with DisplayStyle Image no text is drawn, so the caller supplies the
        /// image.
        /// </summary>
        public static ToolStripButton CreateToolStripButton(string name) {
            ToolStripButton button = new ToolStripButton();
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Name = name;
            Size size = new Size(23, 22);
            button.Size = size;
            return button;
        }

        /// <summary>
        /// Adds a 16 x 16 colour icon looked up by name, which leaves room for the border inside
        /// the 23 x 22 button. If the icon is not found, Image stays null and the button shows no
        /// picture, only its tooltip on hover.
        /// </summary>
        public static ToolStripButton CreateToolStripButton(string name, string iconName, string toolTipText) {
            ToolStripButton button = CreateToolStripButton(name);
            Size size = new Size(16, 16);
            button.Image = IconUtils.GetImageByNameAndSize(iconName, size, IconStyle.Color);
            button.ToolTipText = toolTipText;

            return button;
        }
        #endregion
    }
}
