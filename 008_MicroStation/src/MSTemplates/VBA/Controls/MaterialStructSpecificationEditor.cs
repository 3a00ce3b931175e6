/*
 * Declares a drop-down property editor for a material struct that paints no preview and acts as an
 * IMaterialControlUser. Its Finished callback closes the drop-down through m_edSvc and then sets
 * finished. For that reason m_edSvc must already hold the editor service hosting the drop-down
 * when a material control calls Finished.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using Bentley.ECObjects;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.MaterialControl;

namespace Bentley.MicroStation.Templates.Support
    {
    public class MaterialStructSpecificationEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor, IMaterialControlUser
        {
        protected IWindowsFormsEditorService    m_edSvc;
        protected  bool                          finished;
        
        public MaterialStructSpecificationEditor
            (
            )
            {
            }
            
        /// <summary>
        /// Returning false reports that no preview is painted, which matches the empty PaintValue.
        /// </summary>
        public override bool                    GetPaintValueSupported
            (
            ITypeDescriptorContext          context,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            return false;
            }

        public override void                    PaintValue
            (
            PaintValueEventArgs             args,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            }
            
        public override UITypeEditorEditStyle   GetEditStyle
            (
            ITypeDescriptorContext context
            )
            {
            return UITypeEditorEditStyle.DropDown;
            }            

        /// <summary>
        /// Closes the drop-down first, then records completion in finished.
        /// </summary>
        public virtual void                     Finished()
            {
            m_edSvc.CloseDropDown();
            finished = true;
            }
        }
    }
