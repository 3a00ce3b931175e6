/*
 * Holds each event's source and tier objects, plus one application string shared by all events.
 */
namespace Bentley.ApplicationFramework.Events
  {
  /// <summary>
  /// Fields of ApplicationFrameworkEvent.
  /// </summary>
  public abstract partial class ApplicationFrameworkEvent
    {
    private static readonly string APPLICATION;
    private readonly object m_source;
    private readonly object m_eventTier;
    }
  }
