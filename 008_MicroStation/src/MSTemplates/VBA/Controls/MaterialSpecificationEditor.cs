/*
 * Edits a material property stored as one string of the form palette;material, using a
 * MaterialSpecificationControl shown in the property grid's drop-down. EditValue splits the
 * current string, opens the control and waits. The control ends the edit by calling Finished
 * through IMaterialControlUser, which closes the drop-down and sets the finished flag. Only when
 * that flag is set does EditValue return a new palette;material string; otherwise it returns the
 * original value.
 */
using System;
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
    public class MaterialSpecificationEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor, IMaterialControlUser
        {
        /// <summary>
        /// Editor service saved by EditValue so that Finished can close the same drop-down.
        /// </summary>
        protected IWindowsFormsEditorService    m_edSvc;
        /// <summary>
        /// Reset before each drop-down and set by Finished; tells EditValue whether the edit was
        /// completed or abandoned.
        /// </summary>
        protected  bool                          finished;
        
        public MaterialSpecificationEditor
            (
            )
            {
            }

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
            ITypeDescriptorContext          context
            )
            {
            return UITypeEditorEditStyle.DropDown;
            }            
                    
        public override object                  EditValue 
            (
            ITypeDescriptorContext          context,
            IServiceProvider                provider,
            object                          value,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            bool    accepted = true;
            
            if (null != value)
                {
                IWindowsFormsEditorService  edSvc = provider.GetService (typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                m_edSvc = edSvc;
                if (null != edSvc)
                    {
                    string      paletteAndMaterial = value as string;
                    
                    if (null != paletteAndMaterial)
                        {
                        // The placeholder **Varies** is replaced by the property's own string when
                        // one is available, so the control opens on an actual material.
                        if (paletteAndMaterial.Equals ("**Varies**"))
                            {
                            if ((null != propertyValue) && (!propertyValue.IsNull))
                                {
                                paletteAndMaterial = propertyValue.StringValue;
                                }
                            }

                        // Only a string with exactly one semicolon is split into names: Wood;Oak
                        // gives palette Wood and material Oak, while Oak alone or a;b;c leaves
                        // both names empty.
                        string[]    tmpAry = paletteAndMaterial.Split (new char[] { ';'});
                        string      materialName = string.Empty;
                        string      paletteName = string.Empty;
                        
                        if (2 == tmpAry.Length)
                            {
                            paletteName = tmpAry[0];
                            materialName = tmpAry[1];
                            }
                        
                        finished = false;
                        MaterialSpecificationControl editControl = new MaterialSpecificationControl(materialName, paletteName, this, true );
                        // DropDownControl returns once the drop-down closes; finished then tells
                        // whether Finished ran.
                        m_edSvc.DropDownControl(editControl);
                        // accepted is always true, so this tests that finished was set.
                        if (accepted == finished)
                            {
                            return editControl.PaletteName + ";" + editControl.MaterialName;
                            }
                        editControl.Dispose();
                        }
                    }
                }

            return value;
            }
            
        /// <summary>
        /// Called by the material control when the user is done; it relies on m_edSvc from the
        /// EditValue call that opened the drop-down.
        /// </summary>
        public virtual void                     Finished() 
            { 
            m_edSvc.CloseDropDown();
            finished = true;
            }
        }
    }
