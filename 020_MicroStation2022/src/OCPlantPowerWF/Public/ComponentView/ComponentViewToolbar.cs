/*
 * Small tool strip that keeps a set of featured EC components and shows them in the view through
 * an external mechanical API reached by reflection. Components are stored in m_ComponentList keyed
 * by instance id. The Zoom, Isolate and Highlight toggle buttons decide how components are shown,
 * and toggling any of them redraws the whole set through UpdateView. Adding a single component
 * draws only that one, while bulk adds and removals rebuild the view from the stored list.
 * DisableUpdate lets a caller collect components without drawing until UpdateView runs, and a
 * progress bar temporarily replaces the strip when more than 100 components are redrawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using Bentley.Plant;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

using Bentley.ECObjects.Schema;


namespace Bentley.Plant.Utilities
{
    public class ComponentViewToolbar : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Featured components keyed by InstanceId. Keys are read back as strings when the view is
        /// rebuilt, and a component already present is never added twice.
        /// </summary>
        Hashtable m_ComponentList = new Hashtable();
        ProgressBar pb_ProgessBar = new ProgressBar();
        #region Private Variables
        private System.Reflection.MethodInfo BMECAPI_SelectComponent_Method;
        private System.Reflection.MethodInfo BMECAPI_ViewComponent_Method;
        private System.Reflection.MethodInfo BMECAPI_ZoomAtPoint;
        /// <summary>
        /// Each cached method, on its first resolution, constructs a fresh API object and stores it
        /// here, replacing any object made earlier for another method.
        /// </summary>
        private Object BMECAPI_Instance;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// While true, single adds are recorded without being drawn, and bulk adds and removals
        /// skip the redraw. UpdateView sets it back to false.
        /// </summary>
        private bool _DisableUpdate = false;
        /// <summary>
        /// True only while SelectComponents is running; exposed read-only through ProcessingSelect.
        /// </summary>
        private bool _ProcessingSelect = false;

        #region Toolbar Controls
        private System.Windows.Forms.ToolStrip tools_ComponentView;
        private System.Windows.Forms.ToolStripButton btn_Zoom;
        private System.Windows.Forms.ToolStripButton btn_Isolate;
        private System.Windows.Forms.ToolStripButton btn_Hilite;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btn_Select; 
        #endregion

        #endregion

        #region Local Methods
        private void SetLocalizableStrings()
        {
            btn_Zoom.Text = LocalizableStrings.Zoom;
            btn_Isolate.Text = LocalizableStrings.Isolate;
            btn_Hilite.Text = LocalizableStrings.Highlight;
            btn_Select.Text = LocalizableStrings.Select;
        }
        #endregion

        #region Properties

        public bool ProcessingSelect
        {
            get { return _ProcessingSelect; }
        }

        public bool DisableUpdate
        {
            get { return _DisableUpdate; }
            set { _DisableUpdate = value; }
        }
      
        public bool Zoom
        {
            get { return btn_Zoom.Checked; }
            set { btn_Zoom.Checked = value; }
        }

        public bool HighLight
        {
            get { return btn_Hilite.Checked; }
            set { btn_Hilite.Checked = value; }
        }

        public bool Isolate
        {
            get { return btn_Isolate.Checked; }
            set { btn_Isolate.Checked = value; }
        }

        /// <summary>
        /// Showing the Select button widens the control to 125 pixels to fit it, and hiding it
        /// shrinks the control to 85.
        /// </summary>
        public bool ShowSelect
        {
            set
            {
                btn_Select.Visible = toolStripSeparator1.Visible = value;

                if (value == false)
                {

                    Width = 85;
                }
                else
                {

                    Width = 125;
                }
            }
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Loads the mechanical API assembly and resolves ZoomAtPoint by reflection on first use,
        /// then invokes it with the point. Later calls reuse the cached method.
        /// </summary>
        private void ZoomAtPoint(Bentley.Geometry.DPoint3d point)
        {
            try
            {
                if (BMECAPI_ZoomAtPoint == null)
                {
                    Assembly bmeCAPi    = Assembly.Load("Bentley.Building.Mechanical.Api");
                    Type bmeCApiClass   = bmeCAPi.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                    ConstructorInfo ci  = bmeCApiClass.GetConstructor(Type.EmptyTypes);

                    BMECAPI_Instance    = ci.Invoke(null);
                    BMECAPI_ZoomAtPoint = BMECAPI_Instance.GetType().GetMethod("ZoomAtPoint");
                }
                System.Object[] inpArgs = new System.Object[] { point };
                BMECAPI_ZoomAtPoint.Invoke(BMECAPI_Instance, inpArgs);
            }
            catch (Exception exc)
            {
                // Any load or invoke failure is caught here and only its message is read. A failed
                // zoom therefore leaves the view unchanged and raises nothing to the caller.
                string msg = exc.Message;
            }
        }

        /// <summary>
        /// Uses the same lazy reflection pattern as ZoomAtPoint, and the three flags are passed
        /// straight through. A null component with all flags false is the call used to clear the
        /// view.
        /// </summary>
        private void ViewComponent(IECInstance component, bool hilite, bool zoom, bool isolate)
        {
            try
            {
                if (BMECAPI_ViewComponent_Method == null)
                {
                    Assembly bmeCAPi                = Assembly.Load("Bentley.Building.Mechanical.Api");
                    Type bmeCApiClass               = bmeCAPi.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                    ConstructorInfo ci              = bmeCApiClass.GetConstructor(Type.EmptyTypes);

                    BMECAPI_Instance                = ci.Invoke(null);
                    BMECAPI_ViewComponent_Method    = BMECAPI_Instance.GetType().GetMethod("ViewComponent");
                }
                System.Object[] inpArgs = new System.Object[] { component, hilite, zoom, isolate };
                BMECAPI_ViewComponent_Method.Invoke(BMECAPI_Instance, inpArgs);
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        //select the component element in the view
        private void SelectComponent(IECInstance component,bool select)
        {
            try
            {
                if (BMECAPI_SelectComponent_Method == null)
                {
                    Assembly bmeCAPi                = Assembly.Load("Bentley.Building.Mechanical.Api");
                    Type bmeCApiClass               = bmeCAPi.GetType("Bentley.Building.Mechanical.Api.BMECApi");
                    ConstructorInfo ci              = bmeCApiClass.GetConstructor(Type.EmptyTypes);

                    BMECAPI_Instance                = ci.Invoke(null);
                    BMECAPI_SelectComponent_Method  = BMECAPI_Instance.GetType().GetMethod("SelectComponent");
                }
                System.Object[] inpArgs = new System.Object[] { component, select };
                BMECAPI_SelectComponent_Method.Invoke(BMECAPI_Instance, inpArgs);
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        /// <summary>
        /// Clears the drawn components and forgets the stored list, but leaves the toggle buttons
        /// as they are.
        /// </summary>
        public void ClearView()
        {
            try
            {
                ViewComponent(null, false, false, false);
                m_ComponentList.Clear();
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        /// <summary>
        /// Despite the name, true shows the progress bar and hides the tool strip, and false
        /// restores the strip.
        /// </summary>
        private void HideProgressBar(bool visible)
        {
            tools_ComponentView.Visible = !visible;
            pb_ProgessBar.Visible = visible;
        }
        #endregion

        #region Public Methods       
        public void ClearViewAndResetToolbar()
        {
            try
            {
                // Each button that was checked raises CheckedChanged when cleared, which runs
                // UpdateView. With all three off, that only clears the view, and ClearView then
                // empties the list.
                btn_Hilite.Checked = btn_Zoom.Checked = btn_Isolate.Checked = false;

                ClearView();
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        public void AddComponentToFeaturedView(IECInstance component)
        {
            try
            {
                // A component already in the list is neither redrawn nor added again.
                if (m_ComponentList.ContainsKey(component.InstanceId))
                    return;

                // Only the new component is drawn here, with the current toggle states, rather
                // than rebuilding the whole view.
                if (!DisableUpdate)
                    ViewComponent(component, btn_Hilite.Checked, btn_Zoom.Checked, btn_Isolate.Checked);

                m_ComponentList.Add(component.InstanceId, component);
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        public void AddComponentToFeaturedView(IECInstance component, DPoint3d zommInPoint)
        {
            try
            {
                if (m_ComponentList.ContainsKey(component.InstanceId))
                    return;

                if (!DisableUpdate)
                {
                    ViewComponent(component, btn_Hilite.Checked, btn_Zoom.Checked, btn_Isolate.Checked);

                    // Zooming to the point requires Zoom to be checked and every coordinate to be
                    // non-zero. A point such as (5, 0, 3) adds and draws the component but skips
                    // the zoom.
                    if ((btn_Zoom.Checked == true) && zommInPoint.x != 0 && zommInPoint.y != 0 && zommInPoint.z != 0)
                        ZoomAtPoint(zommInPoint);
                }                
                m_ComponentList.Add(component.InstanceId, component);
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        /// <summary>
        /// Duplicates are skipped while adding, and the view is rebuilt once for the whole batch
        /// instead of once per component. Unlike the single-add overloads, this method catches no
        /// exceptions.
        /// </summary>
        public void AddComponentsToFeaturedView(ECInstanceList components)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (!m_ComponentList.ContainsKey(components[i].InstanceId))
                {
                    m_ComponentList.Add(components[i].InstanceId, components[i]);
                }
            }

            if (!DisableUpdate)
                UpdateView();
        }

        public void RemoveComponentFromFeaturedView(IECInstance component, bool updateView)
        {
            try
            {
                // Removing a component that is not in the list does nothing and does not redraw.
                if (!m_ComponentList.ContainsKey(component.InstanceId))
                    return;

                m_ComponentList.Remove(component.InstanceId);

                // Removal is shown by rebuilding the view from the remaining list. Passing false
                // lets a caller remove several components and call UpdateView once at the end.
                if (updateView && !DisableUpdate)
                    UpdateView();
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
        }

        /// <summary>
        /// Removes the component and redraws at once unless DisableUpdate is set.
        /// </summary>
        public void RemoveComponentFromFeaturedView(IECInstance component)
        {
            this.RemoveComponentFromFeaturedView(component, true);
        }
        #endregion 
        
        #region Constructor, Initialization, and Event Handlers
        
        public ComponentViewToolbar()
        {
            InitializeComponent();
            SetLocalizableStrings();

            // Select starts hidden, so the control starts 85 pixels wide. ShowSelect can widen it
            // later.
            this.btn_Select.Visible = this.toolStripSeparator1.Visible = false;
            if (this.btn_Select.Visible == false)
                this.Width = 85;
            else
                this.Width = 125;

            pb_ProgessBar.Location = new System.Drawing.Point(10, 10);
            // The bar is sized from the control at this point: 85 - 20 = 65 pixels wide, and with
            // the designer height of 31, 31 - 20 = 11 pixels high.
            pb_ProgessBar.Width = this.Width - 20;
            pb_ProgessBar.Height = this.Height - 20;
            pb_ProgessBar.Visible = false;
            // The range 1 to 100 matches the counter in UpdateView, which starts at 1. Lists
            // larger than 100 raise Maximum to their count before the loop.
            pb_ProgessBar.Minimum = 1;
            pb_ProgessBar.Maximum = 100;
                        
            this.Controls.Add(pb_ProgessBar);
        }

        private void ComponentView_Load(object sender, EventArgs e)
        {
            // On load, the control is fitted to the tool strip: its width plus 5 pixels, and its
            // height.
            this.Width = this.tools_ComponentView.Width + 5;
            this.Height = this.tools_ComponentView.Height;
        }

        /// <summary>
        /// Resets the Feature Component View
        /// </summary>
        public void UpdateView()
        {
            try
            {
                // Redrawing always re-enables live updates. A caller that set DisableUpdate
                // therefore gets normal behaviour back after any UpdateView, including those fired
                // by toggling a button.
                DisableUpdate = false;
                //Clear view first
                ViewComponent(null, false, false, false);

                // With all three toggles off, the view stays cleared. The stored list is kept and
                // is drawn again once any toggle is checked.
                if ((btn_Hilite.Checked == false) &&
                     (btn_Zoom.Checked == false) &&
                     (btn_Isolate.Checked == false))
                {                   
                     return;
                }

                IEnumerator em = m_ComponentList.Keys.GetEnumerator();
                if (em != null)
                {
                    int currentItem = 1;

                    // The bar only appears for more than 100 components; for example, 250
                    // components set Maximum to 250 and the counter runs from 1 to 250. Smaller
                    // lists still advance Value, but the bar stays hidden.
                    if (m_ComponentList.Count > 100)
                    {
                        HideProgressBar(true);
                        pb_ProgessBar.Maximum = m_ComponentList.Count;
                    }

                    while (em.MoveNext())
                    {
                        String key = em.Current as String;
                        IECInstance instance = m_ComponentList[key] as IECInstance;
                        ViewComponent(instance, btn_Hilite.Checked, btn_Zoom.Checked, btn_Isolate.Checked);
                        //update progressbar
                        pb_ProgessBar.Value = currentItem++;
                        // Processes pending window messages on each iteration so the progress bar
                        // repaints during a long redraw.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            finally
            {
                // The strip is restored whether or not the loop failed.
                HideProgressBar(false);
            }
        }

        /// <summary>
        /// Selects all featured components in the view
        /// </summary>
        private void SelectComponents()
        {
            try
            {
                // Set before the first selection call and cleared in finally, so ProcessingSelect
                // reads true for the whole operation even if a call fails.
                _ProcessingSelect = true;

                // A null component with select false is sent before the loop, following the same
                // null-call pattern used to clear the view.
                SelectComponent(null, false);

                IEnumerator em = m_ComponentList.Keys.GetEnumerator();
                if (em != null)
                {
                    while (em.MoveNext())
                    {
                        String key = em.Current as String;
                        IECInstance instance = m_ComponentList[key] as IECInstance;
                        SelectComponent(instance, true);
                    }
                    // The message reports the size of the stored list, not a count of selections
                    // that succeeded.
                    WorkspaceUtilities.DisplayInfoMessage(string.Format(LocalizableStrings.NumberOfSelectedComponents, m_ComponentList.Count), "");
                }
            }
            catch (Exception exc)
            {
                string msg = exc.Message;
            }
            finally
            {
                _ProcessingSelect = false;
            }
        }


        #endregion



        #region Event Handlers

        /// <summary>
        /// Each toggle rebuilds the whole view with the new combination of flags.
        /// </summary>
        private void btn_Zoom_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void btn_Hilite_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void btn_Isolate_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void btn_Select_Click(object sender, EventArgs e)
        {
            SelectComponents();
        }        
        #endregion
        
        #region Component Designer generated code - Do Not Touch!

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }


        #region private void InitializeComponent() 
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentViewToolbar));
            this.tools_ComponentView = new System.Windows.Forms.ToolStrip();
            this.btn_Zoom = new System.Windows.Forms.ToolStripButton();
            this.btn_Isolate = new System.Windows.Forms.ToolStripButton();
            this.btn_Hilite = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btn_Select = new System.Windows.Forms.ToolStripButton();
            this.tools_ComponentView.SuspendLayout();
            this.SuspendLayout();
            // 
            // tools_ComponentView
            // 
            this.tools_ComponentView.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tools_ComponentView.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.tools_ComponentView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btn_Zoom,
            this.btn_Isolate,
            this.btn_Hilite,
            this.toolStripSeparator1,
            this.btn_Select});
            this.tools_ComponentView.Location = new System.Drawing.Point(0, 0);
            this.tools_ComponentView.Name = "tools_ComponentView";
            this.tools_ComponentView.Size = new System.Drawing.Size(125, 31);
            this.tools_ComponentView.TabIndex = 0;
            this.tools_ComponentView.Text = "toolStrip1";
            // 
            // btn_Zoom
            // 
            this.btn_Zoom.CheckOnClick = true;
            this.btn_Zoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_Zoom.Image = ((System.Drawing.Image)(resources.GetObject("btn_Zoom.Image")));
            this.btn_Zoom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_Zoom.Name = "btn_Zoom";
            this.btn_Zoom.Size = new System.Drawing.Size(28, 28);
            this.btn_Zoom.Text = "Zoom";
            this.btn_Zoom.CheckedChanged += new System.EventHandler(this.btn_Zoom_CheckedChanged);
            // 
            // btn_Isolate
            // 
            this.btn_Isolate.CheckOnClick = true;
            this.btn_Isolate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_Isolate.Image = ((System.Drawing.Image)(resources.GetObject("btn_Isolate.Image")));
            this.btn_Isolate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_Isolate.Name = "btn_Isolate";
            this.btn_Isolate.Size = new System.Drawing.Size(28, 28);
            this.btn_Isolate.Text = "Isolate";
            this.btn_Isolate.CheckedChanged += new System.EventHandler(this.btn_Isolate_CheckedChanged);
            // 
            // btn_Hilite
            // 
            this.btn_Hilite.CheckOnClick = true;
            this.btn_Hilite.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_Hilite.Image = ((System.Drawing.Image)(resources.GetObject("btn_Hilite.Image")));
            this.btn_Hilite.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_Hilite.Name = "btn_Hilite";
            this.btn_Hilite.Size = new System.Drawing.Size(28, 28);
            this.btn_Hilite.Text = "Highlight";
            this.btn_Hilite.CheckedChanged += new System.EventHandler(this.btn_Hilite_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // btn_Select
            // 
            this.btn_Select.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_Select.Image = ((System.Drawing.Image)(resources.GetObject("btn_Select.Image")));
            this.btn_Select.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_Select.Name = "btn_Select";
            this.btn_Select.Size = new System.Drawing.Size(28, 28);
            this.btn_Select.Text = "Select";
            this.btn_Select.Click += new System.EventHandler(this.btn_Select_Click);
            // 
            // ComponentViewToolbar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tools_ComponentView);
            this.Name = "ComponentViewToolbar";
            this.Size = new System.Drawing.Size(125, 31);
            this.Load += new System.EventHandler(this.ComponentView_Load);
            this.tools_ComponentView.ResumeLayout(false);
            this.tools_ComponentView.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}
