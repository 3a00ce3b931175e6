namespace Bentley.Building.Mechanical.Api
{
  #region EventArgs Classes
  /// <summary>
  /// The ClassDefinition and InstanceId are captured once when the object is built. Assigning
  /// Instance later does not refresh them, so set all three together if one changes.
  /// </summary>
  public class RelatedInstanceArgs
  {
    private Bentley.ECObjects.Schema.IECClass _classDefinition = null;
    private string _instanceId = null;
    private string _className = null;
    private string _relationshipName = null;
    private Bentley.EC.Persistence.Query.RelatedInstanceDirection _direction;
    private Bentley.ECObjects.Instance.IECInstance _instance = null;

    /// <summary>
    /// The instance must be non-null, because its ClassDefinition and InstanceId are read right
    /// away.
    /// </summary>
    public RelatedInstanceArgs(Bentley.ECObjects.Instance.IECInstance instance, string className, string relName, Bentley.EC.Persistence.Query.RelatedInstanceDirection direction)
    {
      _classDefinition = instance.ClassDefinition;
      _instanceId = instance.InstanceId;
      _className = className;
      _relationshipName = relName;
      _direction = direction;
      _instance = instance;
    }

    public RelatedInstanceArgs()
    {
      _instance = null;
      // The strings start empty rather than null. ClassDefinition and Instance stay null and
      // Direction takes the enum's default value, so readers must check before use.
      _instanceId = _className = _relationshipName = "";
    }

    /// <summary>
    /// Gets/Sets the _classDefinition
    /// </summary>
    public Bentley.ECObjects.Schema.IECClass ClassDefinition
    {
      get { return _classDefinition; }
      set { _classDefinition = value; }
    }

    /// <summary>
    /// Gets/Sets the _instanceId
    /// </summary>
    public string InstanceId
    {
      get { return _instanceId; }
      set { _instanceId = value; }
    }

    /// <summary>
    /// Gets/Sets the _className
    /// </summary>
    public string ClassName
    {
      get { return _className; }
      set { _className = value; }
    }

    /// <summary>
    /// Gets/Sets the _relationshipName
    /// </summary>
    public string RelationshipName
    {
      get { return _relationshipName; }
      set { _relationshipName = value; }
    }

    /// <summary>
    /// Gets/Sets the _direction
    /// </summary>
    public Bentley.EC.Persistence.Query.RelatedInstanceDirection Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }

    public Bentley.ECObjects.Instance.IECInstance Instance
    {
      get { return _instance; }
      set { _instance = value; }
    }
  }

  /// <summary>
  /// Describes one relationship end. The related instance is taken only from the constructor, while
  /// the name and direction can be reassigned afterwards.
  /// </summary>
  public class RelationArgs
  {
    public RelationArgs(Bentley.ECObjects.Instance.IECInstance relatedInstance, string relName,
      Bentley.EC.Persistence.Query.RelatedInstanceDirection direction)
    {
      _relatedInstance = relatedInstance;
      _relationshipName = relName;
      _direction = direction;
    }

    private Bentley.ECObjects.Instance.IECInstance _relatedInstance = null;
    private string _relationshipName = null;
    private Bentley.EC.Persistence.Query.RelatedInstanceDirection _direction = Bentley.EC.Persistence.Query.RelatedInstanceDirection.Forward;

    /// <summary>
    /// Gets the _relatedInstance
    /// </summary>
    public Bentley.ECObjects.Instance.IECInstance RelatedInstance
    {
      get { return _relatedInstance; }
      set { }
    }

    /// <summary>
    /// Gets the _relationshipName
    /// </summary>
    public string RelationshipName
    {
      get { return _relationshipName; }
      set { _relationshipName = value; }
    }

    /// <summary>
    /// Gets the _direction
    /// </summary>
    public Bentley.EC.Persistence.Query.RelatedInstanceDirection Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }
  }

  /// <summary>
  /// Stores the element and model pointers exactly as passed and does not copy what they point to.
  /// </summary>
  public unsafe class SelectSetChangedEventArgs
  {
    public unsafe SelectSetChangedEventArgs(SelectionSetAction action, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* modelRef)
    {
      _action = action;
      _elementRef = elementRef;
      _modelRef = modelRef;

      // The instance lookup runs once, here, and only when both pointers are non-null. Otherwise
      // Instance stays null, so handlers must test it before use.
      if (null != elementRef && null != modelRef)
      {
        _instance = Bentley.Building.Mechanical.Api.BMECApi.Instance.FindInstance(elementRef, modelRef);
      }
    }

    private SelectionSetAction _action = SelectionSetAction.Added;

    public SelectionSetAction Action
    {
      get
      {
        return _action;
      }
    }

    private unsafe Bentley.IElementRef* _elementRef = null;

    public unsafe Bentley.IElementRef* Element
    {
      get
      {
        return _elementRef;
      }
    }

    private unsafe Bentley.Ustn.DgnModelRef* _modelRef = null;

    public unsafe Bentley.Ustn.DgnModelRef* ModelRef
    {
      get
      {
        return _modelRef;
      }
    }

    private Bentley.ECObjects.Instance.IECInstance _instance = null;

    public Bentley.ECObjects.Instance.IECInstance Instance
    {
      get
      {
        return _instance;
      }
    }
  }
  /// <summary>
  /// One argument type serves both the before and after notifications, and PreEvent tells which one
  /// is firing. All values are fixed at construction.
  /// </summary>
  public class InstancePersistedEventArgs
  {
    public InstancePersistedEventArgs(Bentley.ECObjects.Instance.IECInstance instance, InstancePersistedReason reason, bool preEvent, InstancePersistedType persistType)
    {
      _instance = instance;
      _reason = reason;
      _preEvent = preEvent;
      _persistType = persistType;
    }

    private Bentley.ECObjects.Instance.IECInstance _instance = null;

    /// <summary>
    /// Instance whose persistence is being watched.
    /// </summary>
    public Bentley.ECObjects.Instance.IECInstance Instance
    {
      get
      {
        return _instance;
      }
    }
    private InstancePersistedReason _reason = InstancePersistedReason.UnKnown;

    public InstancePersistedReason Reason
    {
      get
      {
        return _reason;
      }
    }
    private bool _preEvent = false;

    public bool PreEvent
    {
      get
      {
        return _preEvent;
      }
    }
    private InstancePersistedType _persistType = InstancePersistedType.Insert;

    /// <summary>
    /// Type of persistance operation being performed.
    /// </summary>
    public InstancePersistedType PersistType
    {
      get
      {
        return _persistType;
      }
    }
  }

  /// <summary>
  /// Exposes the native handle pointer as given. No copy is made, so it points at the element the
  /// caller passed in.
  /// </summary>
  public unsafe class UpgradeElementEventArgs
  {
    public unsafe UpgradeElementEventArgs(Bentley.Ustn.Element.EditElemHandle* elmHandle)
    {
      _elmHandle = elmHandle;
    }

    private unsafe Bentley.Ustn.Element.EditElemHandle* _elmHandle = null;

    /// <summary>
    /// Element being upgraded
    /// </summary>
    public unsafe Bentley.Ustn.Element.EditElemHandle* ElemHandle
    {
      get
      {
        return _elmHandle;
      }
    }
  }

  /// <summary>
  /// AllowLocate starts true on every new instance. Processing of the located object goes on unless
  /// a handler sets it to false.
  /// </summary>
  public class LocatedObjectEventArgs
  {
    private BMECObject _object = null;
    private bool _allowLocate = true;

    public LocatedObjectEventArgs(BMECObject @object)
    {
      _object = @object;
      _allowLocate = true;
    }

    public BMECObject Object
    {
      get
      {
        return _object;
      }
    }

    /// <summary>
    /// Returns whether processing for located object should
    /// continue or not.
    /// </summary>
    public bool AllowLocate
    {
      get
      {
        return _allowLocate;
      }
      set
      {
        _allowLocate = value;
      }
    }
  }

  /// <summary>
  /// Event argument to provide information about a snap point and the element being snapped.
  /// </summary>
  public unsafe class SnappingElementEventArgs
  {
    public unsafe SnappingElementEventArgs(Bentley.Ustn.Element.EditElemHandle* elmHandle, Bentley.Geometry.DPoint3d snapPoint)
    {
      _elmHandle = elmHandle;
      _snapPoint = snapPoint;
    }

    private Bentley.Geometry.DPoint3d _snapPoint;

    public Bentley.Geometry.DPoint3d SnapPoint
    {
      get
      {
        return _snapPoint;
      }
    }

    private unsafe Bentley.Ustn.Element.EditElemHandle* _elmHandle = null;

    /// <summary>
    /// Element being snapped
    /// </summary>
    public unsafe Bentley.Ustn.Element.EditElemHandle* ElemHandle
    {
      get
      {
        return _elmHandle;
      }
    }
  }

  /// <summary>
  /// Class used to provide information about the
  /// active part change.
  /// </summary>
  public class PartChangeEventArgs
  {
    private string _part;
    private string _family;

    /// <summary>
    /// Constructor for defining a PartChangeEventArgs
    /// </summary>
    public PartChangeEventArgs(string family, string part)
    {
      _family = family;
      _part = part;
    }

    /// <summary>
    /// Gets the new active part
    /// </summary>
    public string Part
    {
      get { return _part; }
    }

    /// <summary>
    /// Gets the containing family of the part.
    /// </summary>
    public string Family
    {
      get { return _family; }
    }
  }

  /// <summary>
  /// Class used to provide information about
  /// the active discipline change.
  /// </summary>
  public class DisciplineChangeEventArgs
  {
    /// <summary>
    /// Discipline codes are unsigned 16-bit values. Both default to 0 until the constructor sets
    /// them.
    /// </summary>
    private ushort _oldDiscipline = 0;
    private ushort _newDiscipline = 0;
    /// <summary>
    /// True unless a handler sets it to false to veto the change.
    /// </summary>
    private bool _allowChange = true;

    /// <summary>
    /// Contstructor for setting up the DisciplineChangeEventArgs
    /// </summary>
    /// <param name="oldDiscipline">
    /// Old discipline code.
    /// </param>
    /// <param name="newDiscipline">
    /// New discipline code.
    /// </param>
    public DisciplineChangeEventArgs(ushort oldDiscipline, ushort newDiscipline)
    {
      _oldDiscipline = oldDiscipline;
      _newDiscipline = newDiscipline;
      _allowChange = true;
    }

    /// <summary>
    /// Gets the old discipline code before the change.
    /// </summary>
    public ushort OldDiscipline
    {
      get { return _oldDiscipline; }
    }

    /// <summary>
    /// Gets the new discipline code.
    /// </summary>
    public ushort NewDiscipline
    {
      get { return _newDiscipline; }
    }

    /// <summary>
    /// Gets or Sets a flag to indicate whether the discipline change should be allowed.
    /// </summary>
    public bool AllowChange
    {
      get { return _allowChange; }
      set { _allowChange = value; }
    }
  }

  /// <summary>
  /// Public mutable fields, so any handler can rewrite the outcome. The counts are not checked
  /// against each other or for negative values.
  /// </summary>
  public class EndComponentCheckInEventArgs : System.EventArgs
  {
    public EndComponentCheckInEventArgs.StatusFlag Status = EndComponentCheckInEventArgs.StatusFlag.None;
    /// <summary>
    /// Empty by default, not null, so readers can use it without a null check.
    /// </summary>
    public string StatusMessage = "";
    public int ModifiedCount = 0;
    public int DeletedCount = 0;
    public int NewCount = 0;
    public int UnmodifiedCount = 0;

    public EndComponentCheckInEventArgs(EndComponentCheckInEventArgs.StatusFlag status, string statusMessage,
      int modifiedCount, int deletedCount, int newCount, int unmodifiedCount)
    {
      Status = status;
      StatusMessage = statusMessage;
      ModifiedCount = modifiedCount;
      DeletedCount = deletedCount;
      NewCount = newCount;
      UnmodifiedCount = unmodifiedCount;
    }
    public EndComponentCheckInEventArgs()
    {
      Status = EndComponentCheckInEventArgs.StatusFlag.None;
      StatusMessage = "";
      ModifiedCount = 0;
      DeletedCount = 0;
      NewCount = 0;
      UnmodifiedCount = 0;
    }
    /// <summary>
    /// Flags that indicate what the outcome of the operation.
    /// </summary>
    public enum StatusFlag
    {
      Aborted = 4,
      Warning = 3,
      Failure = 2,
      Success = 1,
      None = 0,
    }
  }
  #endregion

  #region Event Delegates
  #endregion
  /// <summary>
  /// OpenPlant Event manager
  /// </summary>
  public class EventManager
  {
    private UpgradeElementEventDelegate _upgradeElementEvent = null;
    /// <summary>
    /// The four persisted slots are separate: a handler on the graphics slots never sees
    /// non-graphics instances, and the reverse also holds.
    /// </summary>
    private InstancePersistedEventDelegate _preGraphicsPersistedEvent = null;
    private InstancePersistedEventDelegate _postGraphicsPersistedEvent = null;
    private InstancePersistedEventDelegate _preNonGraphicsPersistedEvent = null;
    private InstancePersistedEventDelegate _postNonGraphicsPersistedEvent = null;
    private DisciplineChangeEventDelegate _disciplineChangeEvent = null;
    private SnappingElementEventDelegate _snappingElementEvent = null;
    private SelectSetChangedEventDelegate _selectSetChangedEvent = null;
    private LocatedObjectEventDelegate _locatedObjectEvent = null;
    private ChangesetStartEventDelegate _commitChangesetStartEvent = null;
    private ChangesetEndEventDelegate _commitChangesetEndEvent = null;
    private StandPrefLaunchedEventDelegate _standPrefLaunchedEvent = null;
    private BeginComponentCheckInEventHandler _beginOPMSEventDelegate = null;
    private EndComponentCheckInEventHandler _endOPMSEventDelegate = null;

    public EventManager()
    { }

    /// <summary>
    /// Delegate for a upgrade element event. This event only gets triggered during an upgrade
    /// from one version of OpenPlant to another, or from a source(such as SPIR) to OpenPlant.
    /// </summary>
    public UpgradeElementEventDelegate UpgradeElementEvent
    {
      get
      {
        return _upgradeElementEvent;
      }
      set
      {
        _upgradeElementEvent = value;
      }
    }

    /// <summary>
    /// Delegate for a pre Instance persisted event. This event in only triggered for normal OpenPlant instances
    /// whose shape containing element undergoes an insert, delete, or update.
    /// </summary>
    public InstancePersistedEventDelegate PreGraphicsInstancePersistedEvent
    {
      get { return _preGraphicsPersistedEvent; }
      set { _preGraphicsPersistedEvent = value; }
    }

    /// <summary>
    /// Delegate for a post Instance persisted event. This event in only triggered for normal OpenPlant instances
    /// whose shape containing element undergoes an insert, delete, or update.
    /// </summary>
    public InstancePersistedEventDelegate PostGraphicsInstancePersistedEvent
    {
      get { return _postGraphicsPersistedEvent; }
      set { _postGraphicsPersistedEvent = value; }
    }

    /// <summary>
    /// PreNonGraphicsInstancePersistedEvent
    /// </summary>
    public InstancePersistedEventDelegate PreNonGraphicsInstancePersistedEvent
    {
      get { return _preNonGraphicsPersistedEvent; }
      set { _preNonGraphicsPersistedEvent = value; }
    }

    /// <summary>
    /// PostNonGraphicsInstancePersistedEvent
    /// </summary>
    public InstancePersistedEventDelegate PostNonGraphicsInstancePersistedEvent
    {
      get { return _postNonGraphicsPersistedEvent; }
      set { _postNonGraphicsPersistedEvent = value; }
    }

    /// <summary>
    /// Delegate for the Discipline change event. This event gets triggered whenever the
    /// active discipline changel.
    /// </summary>
    public DisciplineChangeEventDelegate DisciplineChangeEvent
    {
      get { return _disciplineChangeEvent; }
      set { _disciplineChangeEvent = value; }
    }

    /// <summary>
    /// Delegate for the snapping element event. This event gets triggered before
    /// ANY snap gets accepted from the user interface.
    /// </summary>
    public SnappingElementEventDelegate SnappingElementEvent
    {
      get { return _snappingElementEvent; }
      set { _snappingElementEvent = value; }
    }

    /// <summary>
    /// Delegate for the element select/deselect event. This event gets triggered every element gets
    /// processed. For example, if someone selects an area using fence, this event will get triggered
    /// for every element in the selection set after the select tool has finished and returned.
    /// </summary>
    public SelectSetChangedEventDelegate SelectSetChangedEvent
    {
      get { return _selectSetChangedEvent; }
      set { _selectSetChangedEvent = value; }
    }

    /// <summary>
    /// Delegate for the object located event. This event triggers after every object
    /// located via right mouse menu or mouse-over.
    /// </summary>
    public LocatedObjectEventDelegate LocatedObjectEvent
    {
      get { return _locatedObjectEvent; }
      set { _locatedObjectEvent = value; }
    }

    /// <summary>
    /// Delegate for the Start of Changeset
    /// </summary>
    public ChangesetStartEventDelegate ChangesetStartEvent
    {
      get
      {
        return _commitChangesetStartEvent;
      }
      set
      {
        _commitChangesetStartEvent = value;
      }
    }

    /// <summary>
    /// Delegate for the end of changeset
    /// </summary>
    public ChangesetEndEventDelegate ChangesetEndEvent
    {
      get { return _commitChangesetEndEvent; }
      set { _commitChangesetEndEvent = value; }
    }

    public BeginComponentCheckInEventHandler BeginComponentCheckInEvent
    {
      get { return _beginOPMSEventDelegate; }
      set { _beginOPMSEventDelegate = value; }
    }
    public EndComponentCheckInEventHandler EndComponentCheckInEvent
    {
      get { return _endOPMSEventDelegate; }
      set { _endOPMSEventDelegate = value; }
    }

    public StandPrefLaunchedEventDelegate StandardPreferencesLaunchedEvent
    {
      get { return _standPrefLaunchedEvent; }
      set { _standPrefLaunchedEvent = value; }
    }
  }
}
