namespace ObneVik
{
  public partial class ECPropertyFieldControl
  {
    // The picked property changed: show the format of the new field in the form's format panel (following its
    // changes), enable OK only when a property is picked, and show the field's value.
    internal void PropertySelectedChanged(object sender, System.EventArgs args)
    {
      ECFieldForm ecFieldForm = GetForm();
      ECField field = GetCurrentFieldDefinition();

      ClearFormatInstance();
      if (null != ecFieldForm)
        ecFieldForm.ClearEditorFormatPanel();

      Bentley.ECObjects.Instance.IECInstance formatInstance = null == field ? null : ECPropertyFieldHandler.GetEditorActiveFormatDescription(field);
      if (null != formatInstance && null != ecFieldForm)
      {
        m_editorFormatInstance = formatInstance;
        m_editorFormatInstance.ECPropertyValueChanged += m_formatChangedHandler;

        if (null == m_formatPane)
          m_formatPane = new Bentley.ECObjects.UI.ECPropertyPane(null, null, null, "fieldFormat", false, false, false, "fieldFormat", 100);

        Bentley.ECObjects.Instance.ECInstanceList instanceList = new Bentley.ECObjects.Instance.ECInstanceList();
        instanceList.Add(formatInstance);
        Bentley.ECObjects.Instance.ECInstanceListSet instanceListSet = new Bentley.ECObjects.Instance.ECInstanceListSet();
        instanceListSet.Add(instanceList);
        m_formatPane.SetInstanceListSet(instanceListSet);
        ecFieldForm.AddEditorFormatPanel(m_formatPane);
      }

      if (null != ecFieldForm)
        ecFieldForm.SetOKButtonState(null != field);
      DisplayFieldValueInForm(field);
    }
  }
}
