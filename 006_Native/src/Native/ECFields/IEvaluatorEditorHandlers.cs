/*
 * Splits field handling into three contracts. IFieldEditor supplies the editing control and its
 * activation and edit hooks. IFieldEvaluator computes values, acquires and releases targets and
 * persists field data. IFieldHandler decides which fields it handles and exposes the editor, the
 * evaluator and the evaluator ID. Boolean results and parameters are marked to marshal as one byte
 * for native callers.
 */
using System.Runtime.InteropServices;

namespace ObneVik
{
  public interface IFieldEditor
  {
    System.Windows.Forms.Control CreateEditorControl
    (
    IFieldEditor deactivated, 
    System.Windows.Forms.Form container,
    ECField field
    );

    int Activating( ECField field );
    void Deactivating( IFieldEditor activating );
    ECField GetCurrentEditorField();
    int DisplayField( ECField field );
    void OnClosingEditor();
    string EditorDisplayString
    { 
      get; 
    }
    string Description
    { 
      get; 
    }

    int PreEdit
    (
    ECField ecField
    );

    void PostEdit
    (
    ECField ecField,
    [MarshalAs( UnmanagedType.U1 )]
    bool processFormat
    );
  }

  public interface IFieldEvaluator
  {
    void Evaluate( ECField field, Bentley.Internal.MicroStation.Fields.EvaluationReason reason );
    string GetValueDisplayString( ECField field, Bentley.Internal.MicroStation.Fields.EvaluationReason reason );
    
    void GetPropertyList
    (
    System.Collections.ArrayList list,
    object target
    );

    object GetTarget
    ( 
    ECField target, 
    Bentley.Internal.MicroStation.Fields.EvaluationReason reason
    );

    void ReleaseTarget( ECField field, object target );
    
    void CopyDataDictionaryFromTemplate
    (
    ECField destField, 
    ECField templateField
    );

    string GetPersistenceKey
    (
    ECField field, 
    [MarshalAs( UnmanagedType.U1 )]
    bool forBinary
    );

    byte[] GetPersistentBinary( ECField field );
    
    /// <summary>
    /// The two InitializeField overloads take the persisted data as a string or as a byte array,
    /// each with its persistence key.
    /// </summary>
    void InitializeField
    (
    ECField ecField,
    string data, 
    string persistenceKey
    );

    void InitializeField
    (
    ECField ecField, 
    byte[] data,
    string persistenceKey
    );

    string GetPersistentString( ECField field );
    
    /// <summary>
    /// LinkPropertiesHandler returns true here, and its NeedsUpdate compares the field's stored
    /// target save time with get_CurrentTargetFileSaveTime.
    /// </summary>
    [return:MarshalAs( UnmanagedType.U1 )]
    bool SupportsCheckForTargetFileSaveTime();

    [return:MarshalAs( UnmanagedType.U1 )]
    bool NeedsUpdate( ECField ecField );
  }

  public interface IFieldHandler
  {
    [return:MarshalAs( UnmanagedType.U1 )]
    bool HandlesField( ECField ecField );

    IFieldEditor FieldEditor
    {
      get;
    }

    IFieldEvaluator FieldEvaluator
    {
      get;
    }

    bool ElementSourceRequired
    {
      [return:MarshalAs( UnmanagedType.U1 )]
      get;
    }

    /// <summary>
    /// Declared as a method that takes a native DisplayPath pointer, so implementers need an unsafe
    /// context.
    /// </summary>
    [return:MarshalAs( UnmanagedType.U1 )]
    unsafe bool get_ElementSourceIsValid( DisplayPath* displayPath );
    string EvaluatorID
    {
      get;
    }

    bool IsPlaceHolderType
    {
      [return:MarshalAs( UnmanagedType.U1 )]
      get;
    }

    long get_CurrentTargetFileSaveTime( ECField field );
  }

  public enum State
  {
    Compiled = 1
  }
}
