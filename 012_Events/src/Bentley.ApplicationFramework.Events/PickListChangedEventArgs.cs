using System;
namespace Bentley.ApplicationFramework.Events
  {
  /// <summary>
  /// Class to capture the Event args that a tool should watch when their PickLists are to be updated.
  /// </summary>
  public class PickListChangedEventArgs:System.EventArgs
    {
    private string _propertyAccessor;
    /// <summary>
    /// Constructs an event.
    /// </summary>
    /// <param name="propertyAccessor"></param>
    public PickListChangedEventArgs(string propertyAccessor)
      {
      // Stored unchecked, so null or empty reaches handlers as is. Its meaning is left entirely to
      // the PickList implementation, and it cannot change after construction.
      _propertyAccessor = propertyAccessor;
      }
    /// <summary>
    /// A Property accessor is Interpreted by a PickList implmentation to know what to do in terms of refresh.  It may indicate an instance in which a PickList is to be refreshed.
    /// </summary>
    public string PropertyAccessor
      {
      get { return _propertyAccessor; }
      }
    }
  }
