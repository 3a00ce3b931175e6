/*
 * Describes one selectable field entry: display text, enabler, class name, access string and DWG
 * variable name.
 */
namespace ObneVik
{
  public interface IFieldListEntry
  {
    string DisplayString
    { 
      get; 
    }
    string Enabler
    { 
      get; 
    }
    string ClassName
    { 
      get; 
    }
    string AccessString
    { 
      get; 
    }
    string DWGVariableName
    { 
      get; 
    }
  }
}
