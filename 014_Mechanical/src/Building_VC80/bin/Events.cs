/*
 * Declares delegate signatures for change-set, component check-in, element upgrade, location,
 * selection, discipline, preference, persistence, snapping and placement events. It also declares
 * the contract for placement tools, which expose their EC object and raise an end-of-placement
 * event.
 */
using System;

namespace Bentley.Building.Mechanical.Api
{
    public delegate void ChangesetEndEventDelegate(System.Collections.Generic.Dictionary<string, int> uniqueClassListDictionary,
        Bentley.EC.Persistence.ChangeSet changeSet);
    public delegate void ChangesetStartEventDelegate(System.Collections.Generic.Dictionary<string, int> uniqueClassListDictionary,
        Bentley.EC.Persistence.ChangeSet changeSet);
    public delegate void BeginComponentCheckInEventHandler();
	public delegate void EndComponentCheckInEventHandler(object sender, EndComponentCheckInEventArgs eventArgs);	
	public delegate void UpgradeElementEventDelegate(object target,UpgradeElementEventArgs args);

    public delegate void LocatedObjectEventDelegate(Object obj, LocatedObjectEventArgs args);
    public delegate void SelectSetChangedEventDelegate(Object obj, SelectSetChangedEventArgs args);
  
	public delegate void DisciplineChangeEventDelegate(Object obj, DisciplineChangeEventArgs args);
    public delegate void StandPrefLaunchedEventDelegate(Object obj);
	/// <summary>
	/// Handlers receive an InstancePersistedReason, where Created arrives as Added because the two
	/// share a value.
	/// </summary>
	public delegate void InstancePersistedEventDelegate(object sender, Bentley.ECObjects.Instance.IECInstance instance, InstancePersistedReason reason);
	public delegate void SnappingElementEventDelegate(Object obj, SnappingElementEventArgs args);
	
	public delegate void PlacementEventDelegate(Object obj, PlacementEventArgs args);

	public interface IPlacementTool
	{
		void CreateTool();
		void Rebuild();
		void Exit();
		
		BMECObject ECObject { get ; set; }
		event PlacementEventDelegate OnEndPlacementEvent;
		
	}
}
