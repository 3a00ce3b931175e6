namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The host events after which the open DgnEC connections refresh their schemas and strategies.
    /// </summary>
    internal enum EventType
    {
        ReferenceAttached,
        ReferencesChanged,
        DetachReferenceEvent,
        AfterDetachReferenceEvent,
    }
}
