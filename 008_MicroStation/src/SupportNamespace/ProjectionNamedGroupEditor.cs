using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Resources;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// UIType editor for the ProjectionNamedGroup datatype
    /// </summary>
    public class ProjectionNamedGroupEditor : ECPropertyUITypeEditor
        {
        protected IWindowsFormsEditorService    m_edSvc;
        protected bool                          finished;

        static private System.Resources.ResourceManager     s_stringResourceManager = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectionNamedGroupEditor()
            {
            }

        #region ECPropertyUITypeEditor methods

        /// <summary>
        /// Returns whether the GetPaintUIType method is supported
        /// </summary>
        /// <param name="context">provides a format context</param>
        /// <param name="propertyValue">property value to paint</param>
        /// <param name="propertyDescriptor">Property descriptor to paint</param>
        /// <returns>False, we don't currently support painting</returns>
        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // With painting unsupported, the grid does not call PaintValue.
            return false;
            }
            
        /// <summary>
        /// Paints the graphical property representation; nothing is painted.
        /// </summary>
        /// <param name="args">arguments to paint it with</param>
        /// <param name="propertyValue">Property value to paint</param>
        /// <param name="propertyDescriptor">Property descriptor to paint</param>
        public override void PaintValue(PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            }

        /// <summary>
        /// Gets the TypeConverter's style of editor
        /// </summary>
        /// <param name="context">context to use to determine the type of editor</param>
        /// <returns>dialog or dropdown</returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
            {
            // DropDown tells the grid to host the editor in a drop-down through
            // IWindowsFormsEditorService, which CloseDropDown later dismisses.
            return UITypeEditorEditStyle.DropDown;
            }

        /// <summary>
        /// Closes the dropdown
        /// </summary>
        public virtual void Finished()
            {
            // m_edSvc must have been set before this is called. The finished flag is raised only
            // after the drop-down has closed.
            m_edSvc.CloseDropDown();

            finished = true;
            }
            
        /// <summary>
        /// Gets the string value in the current locale from a string resource manager
        /// </summary>
        /// <param name="key">Key for the value</param>
        /// <returns>Localized string or bogus key indication</returns>
        public string GetLocalizedString(string key)
            {
            // The resource manager is created on first use and then shared by every instance,
            // looking up "LocalizableStrings" in this assembly.
            if (null == s_stringResourceManager)
                {
                Assembly executingAssembly = System.Reflection.Assembly.GetAssembly(typeof(ProjectionNamedGroupEditor));
    
                s_stringResourceManager = new System.Resources.ResourceManager(
                    "LocalizableStrings",
                    executingAssembly);
                }

            return GetLocalizedString(s_stringResourceManager, key);
            }
    
        /// <summary>
        /// Gets the value for the string with the passed in key out of the specified resource manager.
        /// If the key is not found then it returns the key wrapped as XX-key-XX.
        /// </summary>
        /// <param name="resourceManager">Resource Manager to use</param>
        /// <param name="key">Key for the string</param>
        /// <returns>Localized string or bogus key indication</returns>
        public string GetLocalizedString(ResourceManager resourceManager, string key)
            {
            String localizedString = resourceManager.GetString(key);

            // A missing key shows as "XX-key-XX", so "Title" becomes "XX-Title-XX". GetString
            // throws instead of returning null when the resource set itself cannot be found.
            return (null != localizedString) ? localizedString : String.Format("XX-{0}-XX", key);
            }
            
        /// <summary>
        /// Event processor for mouse up in list control
        /// </summary>
        /// <param name="sender">object firing the event</param>
        /// <param name="e">arguments</param>
        private void OnMouseUpInList(object sender, MouseEventArgs e)
            {
            // Mouse-up and Enter both end in ProcessSelectedListItem. The selected item itself is
            // not read there.
            ProcessSelectedListItem(sender);
            }

        /// <summary>
        /// Event processor for Enter key press
        /// </summary>
        /// <param name="sender">object firing the event</param>
        /// <param name="e">arguments</param>
        private void OnEnterPressedInList(object sender, EventArgs e)
            {
            ProcessSelectedListItem(sender);
            }

        /// <summary>
        /// Closes the dropdown once a list item was selected
        /// </summary>
        /// <param name="sender">object firing the event</param>
        private void ProcessSelectedListItem(object sender)
            {
            m_edSvc.CloseDropDown();
            }
        #endregion
        }
    }
