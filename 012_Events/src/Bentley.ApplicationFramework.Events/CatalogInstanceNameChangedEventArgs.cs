using System;

namespace Bentley.ApplicationFramework.Events
  {
  /// <summary>
  /// Class to capture the Event args when a tool's CatalogInstanceName is changed.  Tools must implement their own change event and throw this event.
  /// </summary>
  public class CatalogInstanceNameChangedEventArgs:System.EventArgs
    {
    private string catalogInstanceName;
    /// <summary>
    /// Constructs an event.
    /// </summary>
    /// <param name="catalogInstanceName"></param>
    public CatalogInstanceNameChangedEventArgs(string catalogInstanceName)
      {
      this.catalogInstanceName = catalogInstanceName;
      }

    /// <summary>
    /// Returns the ECInstance CatalogInstanceName currently set.
    /// </summary>
    public string CatalogInstanceName
      {
      get { return catalogInstanceName;} 
      // This setter makes the args mutable: a handler that changes the name changes what later
      // handlers and the raiser read from the same object.
      set { catalogInstanceName = value;}
      }
    }
  }
