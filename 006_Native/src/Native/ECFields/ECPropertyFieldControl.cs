/*
 * Hosts a property pane in which the user picks an EC property and turns the pick into an ECField
 * definition. The control adds itself to the pane's filter list, so FilterProperty decides which
 * properties appear. SetPropertiesFromInstanceList stores a template field and fills the pane;
 * GetCurrentFieldDefinition then builds a field from the selection and that template. Format
 * changes run through the field's formatter and end by showing the value in the enclosing
 * ECFieldForm. OnClosingEditor detaches handlers and disposes the pane.
 */
namespace ObneVik
{
  public partial class ECPropertyFieldControl : System.Windows.Forms.UserControl, 
    Bentley.ECObjects.UI.IECPresentationFilter
  {
    /// <summary>
    /// Template passed to CreateECFieldFromPropertyValue for every definition built; null until
    /// SetPropertiesFromInstanceList runs.
    /// </summary>
    ECField m_fieldTemplate = null;
    internal Bentley.ECObjects.UI.ECPropertyPane m_propertySelectPane = null;
    internal Bentley.ECObjects.UI.PropertySelectedChangedHandler m_selectedChangedHandler = null;
    private Bentley.ECObjects.UI.ECPropertyPane m_formatPane = null;
    internal Bentley.ECObjects.Instance.IECInstance m_editorFormatInstance = null;
    internal Bentley.ECObjects.Instance.ECPropertyValueChangedHandler m_formatChangedHandler = null;
    /// <summary>
    /// Static reentrancy guard shared by all instances: it is true while the formatter handles a
    /// change, so a format change notification arriving during that call is ignored rather than
    /// handled recursively.
    /// </summary>
    private static bool s_callingChangedHandler = false;

    // Public methods
    public ECPropertyFieldControl()
    {
      // If InitializeComponent throws, success stays false and the finally block disposes the
      // partly built control before the exception propagates.
      bool success = false;
      try
      {
        m_editorFormatInstance = null;

        InitializeComponent();
        success = true;
      }
      finally
      {
        if (!success)
          Dispose(true);
      }
    }

    public virtual Bentley.ECObjects.UI.PresentationFilterReturnValue FilterProperty
    (
    string requestor, 
    string controlType, 
    string propertyEnabler, 
    string category,
    string stateFileName,
    Bentley.ECObjects.Instance.IECPropertyValue propertyValue,
    Bentley.ECObjects.Instance.ECInstanceListSet instanceListSet
    )
    {
      // Only primitive values are ever hidden; struct and array properties always get NoOpinion.
      if (!propertyValue.IsPrimitive)
        return Bentley.ECObjects.UI.PresentationFilterReturnValue.NoOpinion;

      // When the workmode call returns 1, a primitive property with no DWG variable name is
      // hidden; in any other workmode nothing is filtered.
      if (1 == Mdl.mdlSystem_getWorkmode())
      {
        if (null == ECPropertyFieldHandler.GetDWGVariableName(propertyValue.Property))
          return Bentley.ECObjects.UI.PresentationFilterReturnValue.Hide;
      }

      return Bentley.ECObjects.UI.PresentationFilterReturnValue.NoOpinion;
    }

    /// <summary>
    /// Adding this control to the filter list is what makes the pane call FilterProperty. Both
    /// change handlers are created here, but neither is attached to an event here.
    /// </summary>
    public void InitializeComponent()
    {
      this.SuspendLayout();
      this.DockPadding.Top = 4;
      this.DockPadding.Left = 3;
      Bentley.ECObjects.UI.ECFilterList filterList = new Bentley.ECObjects.UI.ECFilterList();
      filterList.Add(this);
      m_propertySelectPane = new Bentley.ECObjects.UI.ECPropertyPane
      (
      null, filterList, null, "fieldSelector", false, false, 
      false, "fieldSelector", 200
      );
      m_propertySelectPane.SelectionMode = true;
      m_propertySelectPane.Name = "m_propertySelectPane";
      m_propertySelectPane.TabIndex = 0;

      m_selectedChangedHandler = new Bentley.ECObjects.UI.PropertySelectedChangedHandler(PropertySelectedChanged);
      m_formatChangedHandler = new Bentley.ECObjects.Instance.ECPropertyValueChangedHandler(FormatPropertyChanged);

      m_propertySelectPane.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Controls.Add(m_propertySelectPane);
      this.Name = "ECPropertyFieldControl";
      this.Size = new System.Drawing.Size(130, 264);

      this.ResumeLayout(false);
    }

    public void ClearFormatInstance()
    {
      // The instance is released only when a handler exists to detach, and it is unsubscribed
      // before being dropped.
      if (m_editorFormatInstance != null && m_formatChangedHandler != null)
      {
        m_editorFormatInstance.ECPropertyValueChanged -= m_formatChangedHandler;
        m_editorFormatInstance = null;
      }
    }

    /// <summary>
    /// Detaches the selection handler before disposing the pane, then drops both references. After
    /// this the pane is null, so GetCurrentFieldDefinition must not be called again.
    /// </summary>
    public void OnClosingEditor()
    {
      if (null != m_propertySelectPane && null != m_selectedChangedHandler)
      {
        m_propertySelectPane.PropertySelectedChanged -= m_selectedChangedHandler;
        m_selectedChangedHandler = null;
      }

      Bentley.ECObjects.UI.ECPropertyPane propertySelectPane = m_propertySelectPane;
      if (null != propertySelectPane)
      {
        propertySelectPane.Dispose();
        m_propertySelectPane = null;
      }

      ClearFormatInstance();
    }

    ECFieldForm GetForm()
    {
      return this.FindForm() as ECFieldForm;
    }

    // Internal methods
    internal void DisplayFieldValueInForm(ECField ecField)
    {
      ECFieldForm ecFieldForm = GetForm();
      if (null != ecFieldForm)
      {
        // The form is blanked first, so a null field leaves it empty instead of showing a previous
        // value.
        ecFieldForm.FormattedField = string.Empty;
        if (null != ecField)
        {
          ecField.CachedPersistenceKey = null;
          ecField.CachedPersistentFormatInformation = null;
          ecFieldForm.FormattedField = ecField.GetValueDisplayString(Bentley.Internal.MicroStation.Fields.EvaluationReason.Unknown);
        }
      }
    }

    internal void SetPropertiesFromInstanceList
    (
    ECField displayField,
    Bentley.ECObjects.Instance.ECInstanceList instanceList
    )
    {
      m_fieldTemplate = displayField;

      Bentley.ECObjects.Instance.ECInstanceListSet ecInstanceListSet = new Bentley.ECObjects.Instance.ECInstanceListSet();
      ecInstanceListSet.Add(instanceList);

      m_propertySelectPane.SetInstanceListSet(ecInstanceListSet);
    }

    internal void SelectPropertyByClassAndAccessString(string className, string accessString)
    {
      Bentley.ECObjects.UI.ECPropertyPane propertySelectPane = m_propertySelectPane;
      if (null != propertySelectPane)
      {
        propertySelectPane.SelectProperty(className, accessString);
      }
    }

    public ECField GetCurrentFieldDefinition()
    {
      Bentley.ECObjects.Instance.IECPropertyValue propertyValue = m_propertySelectPane.SelectedProperty;
      // Returns null when no property is selected; otherwise the field is built from the selected
      // value and the stored template.
      if (null != propertyValue)
      {
        ECField ret = ECPropertyFieldHandler.CreateECFieldFromPropertyValue(propertyValue, m_fieldTemplate);
        ECPropertyFieldHandler.GetEditorActiveFormatDescription(ret);
        return ret;
      }

      return null;
    }

    private void FormatPropertyChanged(object sender, Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs args)
    {
      if (!s_callingChangedHandler && null != m_propertySelectPane)
      {
        ECField field = GetCurrentFieldDefinition();
        Bentley.ECObjects.Instance.ECInstanceListSet instanceListSet;
        Bentley.ECObjects.Instance.ECInstanceList instanceList;

        Bentley.ECObjects.Expressions.IECPropertyValueFormatter propertyFormatter = ECPropertyFieldHandler.GetPropertyValueFormatter(field);
        Bentley.ECObjects.Instance.IECInstance instance = ECPropertyFieldHandler.GetEditorActiveFormatDescription(field);
        // Only changes on the field's active format instance are handled; changes to any other
        // instance are ignored.
        if (args.PropertyValue.Instance == instance)
        {
          bool formatPaneNeedsReset = false;
          s_callingChangedHandler = true;
          propertyFormatter.HandleFormatPropertyValueChanged(out formatPaneNeedsReset, args.PropertyValue);
          s_callingChangedHandler = false;

          // When the formatter asks for a reset, the format pane is refilled with a fresh set that
          // holds only that instance.
          if (formatPaneNeedsReset && null != m_formatPane)
          {
            instanceList = new Bentley.ECObjects.Instance.ECInstanceList();
            instanceList.Add(instance);
            instanceListSet = new Bentley.ECObjects.Instance.ECInstanceListSet();
            instanceListSet.Add(instanceList);

            m_formatPane.SetInstanceListSet(instanceListSet);
          }

          DisplayFieldValueInForm(field);
        }
      }
    }
  }
}
