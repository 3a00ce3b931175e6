using System.Diagnostics;

using Bentley.ECSystem.Extensibility;

namespace Bentley.ApplicationFramework.Events
  {
  /// <summary>
  /// Base class for ApplicationFramework events
  /// Child classes: PropertyContainer Event
  /// </summary>
  public abstract partial class ApplicationFrameworkEvent : ECEvent
    {
    /// <summary>
    /// Runs once before the type is first used, so every event of every subclass reports this same
    /// Application string.
    /// </summary>
    static ApplicationFrameworkEvent()
      {
      APPLICATION = "Bentley.ApplicationFramework.PropertyContainerManager";
      }

    /// <summary>
    /// Constructs an event
    /// </summary>
    /// <param name="source">Who sent the event</param>
    /// <param name="eventTier">A tier of events that have been defined within an application that act like namespaces for
    ///  all events thrown by such application
    /// </param>
    protected ApplicationFrameworkEvent(object source, object eventTier)
      {
      // Both are stored as given, null included, and Source and EventTier return them unchanged.
      m_source = source;
      m_eventTier = eventTier;
      }

    /// <summary>
    /// Returns the Application that the Event was generated for
    /// </summary>
    public override string Application
      {
      // Keeps the debugger from stepping into these one-line getters.
      [DebuggerStepThrough]
      get { return APPLICATION; }
      }

    /// <summary>
    /// Returns the Source of the Event
    /// </summary>
    public object Source
      {
      [DebuggerStepThrough]
      get { return m_source; }
      }
    /// <summary>
    /// Returns the EventTier of the Event
    /// </summary>
    public object EventTier
      {
      [DebuggerStepThrough]
      get { return m_eventTier; }
      }

    
    }
  }
