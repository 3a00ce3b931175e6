/*
 * Turns native tool callbacks into .NET events. Native button, viewport and key data arrive as
 * pointers or plain values. ButtonEventArgs and ViewportEventArgs copy or wrap that data in blocks
 * from MarshalingHelper, and their Dispose releases those blocks; KeyEventArgs holds only plain
 * values. PrimitiveToolAdapter is an abstract base whose virtual On… methods build one of these
 * argument objects and pass it to a raise_ method, which calls the handlers subscribed to the
 * matching event. Handler lists are guarded by synchronized add and remove accessors, and derived
 * classes supply the command identity through abstract properties.
 */
using System;

using Bentley.MicroStation;
using Bentley.MicroStation.Tools;
using Bentley.Geometry;

namespace Bentley.Ustn.Events
{
  /// <summary>
  /// Holds its own native copy of one button event, plus managed snapshots of the point, screen
  /// position and modifier flags taken from it. Dispose releases the copy and any viewport wrapper
  /// built from it, so pointers from this object are valid only until then.
  /// </summary>
  public class ButtonEventArgs : System.EventArgs, IDisposable
  {
    /// <summary>
    /// Owned copy made in the constructor; the Viewport getter later reads the view handle from it,
    /// and FreeButtonEvent releases it.
    /// </summary>
    unsafe private Bentley.Ustn.MstnButtonEvent* _buttonEvent;
    bool _isShiftKey;
    bool _isControlKey;
    bool _isAltKey;
    private System.Drawing.Point _screenPoint;
    private Bentley.Geometry.DPoint3d _point;
    /// <summary>
    /// Wrapper built on the first read of Viewport and cached here; it stays null until then and is
    /// set back to null when freed.
    /// </summary>
    unsafe private Bentley.Ustn.Native.IViewport* _viewport;

    /// <summary>
    /// Parameterless constructor for derived classes; it allocates no native memory and leaves
    /// every field at its default value.
    /// </summary>
    protected ButtonEventArgs ()
      {
      }

    unsafe public ButtonEventArgs (Bentley.Ustn.MstnButtonEvent* ev)
      {
      // Copies the caller's struct into memory this object owns, so the data outlive the native
      // caller's own buffer. The size is sizeof of the managed struct layout.
      _buttonEvent = (Bentley.Ustn.MstnButtonEvent*)MarshalingHelper.AllocateNativeStruct (sizeof(Bentley.Ustn.MstnButtonEvent));
      *_buttonEvent = *ev;
      // The snapshots read ev directly rather than the copy; both hold the same bytes at this
      // point, so the result is the same.
      _point = new Bentley.Geometry.DPoint3d (ev->point.x, ev->point.y, ev->point.z);
      // The int casts drop any fractional part of floating-point view coordinates toward zero,
      // e.g. 120.9 becomes 120 and -3.7 becomes -3.
      _screenPoint = new System.Drawing.Point ((int)ev->viewPoint.x, (int)ev->viewPoint.y);
      // Qualifier bits: 1 is Shift, 2 is Control, 4 is Alt. A mask of 5 (binary 101) sets ShiftKey
      // and AltKey and leaves ControlKey false; any higher bits are ignored.
      _isShiftKey = 0 != (ev->qualifierMask & 1);
      _isControlKey = 0 != (ev->qualifierMask & 2);
      _isAltKey = 0 != (ev->qualifierMask & 4);
      }

    /// <summary>
    /// Releases the event copy and, only if Viewport was read and succeeded, the cached wrapper.
    /// The wrapper field is cleared after freeing so a second call does not free it again.
    /// </summary>
    unsafe private void FreeButtonEvent ()
      {
      MarshalingHelper.FreeNativeStruct (_buttonEvent);
      if (null != _viewport)
        {
        MarshalingHelper.FreeNativeStruct (_viewport);
        _viewport = null;
        }
      }

    /// <summary>
    /// Lazily builds a native viewport wrapper whose tag holds the view handle from the copied
    /// event, caches it, and returns the same pointer on later reads. This object owns the pointer
    /// and Dispose frees it, so callers must not free it themselves or use it after disposal.
    /// </summary>
    unsafe public virtual Bentley.Ustn.Native.IViewport* Viewport {
      get {  
        if (null == _viewport)
          {
          // Allocation is deferred to the first read, so events whose handlers never ask for the
          // viewport cost only the event copy.
          var vp = (Bentley.Ustn.Native.IViewport*)MarshalingHelper.AllocateNativeStruct (sizeof(Bentley.Ustn.Native.IViewport));

          // The try/finally releases any block that did not end up cached, even if an exception is
          // thrown before it is adopted.
          try
              {
              // When the allocation returns null the cache stays null, the property returns null,
              // and the next read tries again.
              if (null != vp)
                  {
                  // Only the handle value is stored; the view it refers to is not copied and
                  // belongs to the native side.
                  vp->_tag0 = _buttonEvent->viewport;
                  _viewport = vp;
                  }
              else
                  _viewport = null;
            }
          finally
              {
              // A non-null cache means the block was adopted and now belongs to the object; only
              // an unadopted block is released here.
              if (null == _viewport)
                MarshalingHelper.FreeNativeStruct (vp);
              }
          }
      
        return _viewport;
        }
      }
    
    /// <summary>
    /// Model coordinates copied at construction, so later changes to the native event do not show
    /// here.
    /// </summary>
    public virtual Bentley.Geometry.DPoint3d Point {
      get { return _point; }
      }

    /// <summary>
    /// Screen position as whole pixels, truncated in the constructor.
    /// </summary>
    public virtual System.Drawing.Point ScreenPoint {
      get { return _screenPoint; }
      }
  
    public virtual bool ShiftKey {            
      get { return _isShiftKey; }
      }

    public virtual bool ControlKey {            
      get { return _isControlKey; }
      }

    public virtual bool AltKey {
      get { return _isAltKey; }
      }

    /// <summary>
    /// Native memory is released only on explicit disposal; no finalizer is declared, so each
    /// instance must be disposed to free its buffers.
    /// </summary>
    protected virtual void Dispose (bool disposing)
      {
      if (disposing)
        {
        FreeButtonEvent ();
        }
      }

    /// <summary>
    /// SuppressFinalize keeps a derived type that adds a finalizer from running it after explicit
    /// disposal.
    /// </summary>
    public void Dispose ()
      {      
      Dispose (true);
      GC.SuppressFinalize (this);
      }
    }

  /// <summary>
  /// Wraps a native view pointer in a newly allocated interface struct whose tag stores the raw
  /// address. The view itself is not copied, so it must stay valid while handlers run, and Dispose
  /// frees only the wrapper.
  /// </summary>
  public class ViewportEventArgs : System.EventArgs, IDisposable
  {
    /// <summary>
    /// Owned wrapper; null if the allocation in the constructor returned null.
    /// </summary>
    unsafe private Bentley.Ustn.Native.IViewport* _viewport;
    
    unsafe private void FreeViewport ()
      {
      MarshalingHelper.FreeNativeStruct (_viewport);
      }

    /// <summary>
    /// Uses the same adopt-or-free pattern as ButtonEventArgs.Viewport, but allocates eagerly. When
    /// the allocation returns null, Viewport stays null and handlers must check for it.
    /// </summary>
    unsafe public ViewportEventArgs (Bentley.Ustn.Viewport* vp)
      {
      var t = (Bentley.Ustn.Native.IViewport*)MarshalingHelper.AllocateNativeStruct (sizeof(Bentley.Ustn.Native.IViewport));

      try
      {
        if (null != t)
            {
            // The pointer-to-IntPtr cast stores the address itself; no data behind it are read
            // here.
            t->_tag0 = (System.IntPtr)vp;
            _viewport = t;
            }
        else
            _viewport = null;
      }
      finally
      {
        if (null == _viewport)
          MarshalingHelper.FreeNativeStruct (t);
      }
      }

     /// <summary>
     /// Returns the wrapper owned by this object; it is no longer valid once Dispose has run.
     /// </summary>
     unsafe public virtual Bentley.Ustn.Native.IViewport* Viewport {
       get { return _viewport;}
       }
  
    protected virtual void Dispose (bool disposing)
      {
      if (disposing)
        {
        FreeViewport ();
        }
      }

    public void Dispose ()
      {      
      Dispose (true);
      GC.SuppressFinalize (this);
      }
    }

  /// <summary>
  /// Carries a key transition as plain values. It holds no native memory, so its Dispose does
  /// nothing beyond the IDisposable pattern it shares with the other argument types.
  /// </summary>
  public class KeyEventArgs : System.EventArgs, IDisposable
  {
    bool _wentDown;
    /// <summary>
    /// Raw key code passed straight through from the native callback, with no mapping.
    /// </summary>
    int _key;

    private void Cleanup ()
      {
      }

    public KeyEventArgs (bool wentDown, int key)
      {      
      _wentDown = wentDown;
      _key = key;
      }

    public virtual bool WentDown {
      get { return _wentDown; }
      }

    public virtual int Key {
      get { return _key; }
      }

    protected virtual void Dispose (bool disposing)
      {   
      }

    public void Dispose ()
      {      
      Dispose (true);
      GC.SuppressFinalize (this);
      }
    }
}

namespace Bentley.MicroStation.Tools
{
  /// <summary>
  /// Base for tools driven by native callbacks. Each virtual On… method converts its native input
  /// into an EventArgs object and raises the matching event. Subclasses override these methods to
  /// change behaviour or return values, and they must implement the abstract command-identity
  /// properties.
  /// </summary>
  public abstract class PrimitiveToolAdapter : IDisposable
  {
    /// <summary>
    /// Delegate chain behind ResetButtonEvent, null while no handler is attached. Each field below
    /// backs one event in the same way.
    /// </summary>
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _resetButtonHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _dataButtonHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _modelMotionHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _modelNoMotionHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _modelMotionStoppedHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _modelStartDragHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _modelEndDragHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _mouseWheelHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> _complexDynamicsHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.ViewportEventArgs> _decorateScreenHandler;
    
    private System.EventHandler<Bentley.Ustn.Events.KeyEventArgs> _modifierKeyTransitionHandler;
    
    private System.EventHandler<System.EventArgs> _restartCommandHandler;
    
    private System.EventHandler _undoCommandHandler;

    /// <summary>
    /// The synchronized accessors lock on this instance, so concurrent subscribe and unsubscribe
    /// calls cannot lose a handler. Combine and Remove return new delegates and leave the old chain
    /// unchanged. The same pattern repeats for every event below.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ResetButtonEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_resetButtonHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._resetButtonHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_resetButtonHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._resetButtonHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ResetButtonEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _resetButtonHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised by OnDataButton with a fresh copy of the native event.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> DataButtonEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_dataButtonHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._dataButtonHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_dataButtonHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._dataButtonHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_DataButtonEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _dataButtonHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised by OnModelMotion. Its args are disposed as soon as the handlers return.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ModelMotionEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modelMotionHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._modelMotionHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modelMotionHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._modelMotionHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModelMotionEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _modelMotionHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ModelNoMotionEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modelNoMotionHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._modelNoMotionHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modelNoMotionHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._modelNoMotionHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModelNoMotionEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _modelNoMotionHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ModelMotionStoppedEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modelMotionStoppedHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._modelMotionStoppedHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modelMotionStoppedHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._modelMotionStoppedHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModelMotionStoppedEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _modelMotionStoppedHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ModelStartDragEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modelStartDragHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._modelStartDragHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modelStartDragHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._modelStartDragHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModelStartDragEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _modelStartDragHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ModelEndDragEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modelEndDragHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._modelEndDragHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modelEndDragHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._modelEndDragHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModelEndDragEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _modelEndDragHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised by OnMouseWheel with a wheel event read through the button-event layout.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> MouseWheelEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_mouseWheelHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._mouseWheelHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_mouseWheelHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._mouseWheelHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_MouseWheelEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _mouseWheelHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised by OnComplexDynamics, directly or through CallOnComplexDynamics, with args disposed
    /// after the handlers return.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> ComplexDynamicsEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_complexDynamicsHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Combine(this._complexDynamicsHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_complexDynamicsHandler=(System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs>)System.Delegate.Remove(this._complexDynamicsHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ComplexDynamicsEvent (object value0,Bentley.Ustn.Events.ButtonEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ButtonEventArgs> handler = _complexDynamicsHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// The only event typed with ViewportEventArgs. OnDecorateScreen disposes the args right after
    /// the handlers return.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.ViewportEventArgs> DecorateScreenEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_decorateScreenHandler=(System.EventHandler<Bentley.Ustn.Events.ViewportEventArgs>)System.Delegate.Combine(this._decorateScreenHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_decorateScreenHandler=(System.EventHandler<Bentley.Ustn.Events.ViewportEventArgs>)System.Delegate.Remove(this._decorateScreenHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_DecorateScreenEvent (object value0,Bentley.Ustn.Events.ViewportEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.ViewportEventArgs> handler = _decorateScreenHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised with plain key values; no native memory is involved.
    /// </summary>
    public event System.EventHandler<Bentley.Ustn.Events.KeyEventArgs> ModifierKeyTransitionEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_modifierKeyTransitionHandler=(System.EventHandler<Bentley.Ustn.Events.KeyEventArgs>)System.Delegate.Combine(this._modifierKeyTransitionHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_modifierKeyTransitionHandler=(System.EventHandler<Bentley.Ustn.Events.KeyEventArgs>)System.Delegate.Remove(this._modifierKeyTransitionHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_ModifierKeyTransitionEvent (object value0,Bentley.Ustn.Events.KeyEventArgs value1 )
    {
      System.EventHandler<Bentley.Ustn.Events.KeyEventArgs> handler = _modifierKeyTransitionHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Raised by OnRestartCommand and, through it, by CallOnRestartCommand, with EventArgs.Empty as
    /// the payload.
    /// </summary>
    public event System.EventHandler<System.EventArgs> RestartCommandEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_restartCommandHandler=(System.EventHandler<System.EventArgs>)System.Delegate.Combine(this._restartCommandHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_restartCommandHandler=(System.EventHandler<System.EventArgs>)System.Delegate.Remove(this._restartCommandHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_RestartCommandEvent (object value0,System.EventArgs value1 )
    {
      System.EventHandler<System.EventArgs> handler = _restartCommandHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    /// <summary>
    /// Uses the non-generic EventHandler; OnUndoAction raises it with EventArgs.Empty.
    /// </summary>
    public event System.EventHandler UndoCommandEvent
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add{_undoCommandHandler=(System.EventHandler)System.Delegate.Combine(this._undoCommandHandler, value );}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove{_undoCommandHandler=(System.EventHandler)System.Delegate.Remove(this._undoCommandHandler, value );}
    }

  [System.Runtime.CompilerServices.SpecialName()]
    protected void raise_UndoCommandEvent (object value0,System.EventArgs value1 )
    {
      System.EventHandler handler = _undoCommandHandler;
  
      if (null != handler)
        handler.Invoke(value0,value1 );
    }

    protected PrimitiveToolAdapter ()
      {
      }

    private void Cleanup ()
      {
      }

    /// <summary>
    /// Derived classes supply storage for these command identity and state values; nothing in this
    /// class reads them.
    /// </summary>
    abstract public int Prompt {
      get; set;
      }
  
    abstract public int CmdName {
      get; set;
      }

    abstract public uint CmdNumber {
      get; set;
      }
    
    /// <summary>
    /// Native descriptor pointer; this class neither allocates nor frees it.
    /// </summary>
    abstract unsafe public Bentley.Ustn.mdlDesc* MdlDescriptor {
      get; set;
      }

    abstract public bool DynamicsStarted {
      get; set;
      }

    /// <summary>
    /// The default returns 0 and does nothing else. InstallTool forwards here, so a subclass
    /// overrides this to do the actual installation and choose the status code.
    /// </summary>
    public virtual int InstallToolImplementation ()
      {
      return 0;
      }

    /// <summary>
    /// By default installation is accepted by returning true.
    /// </summary>
    public virtual bool OnInstall ()
    {
        return true;
    }

    public virtual void OnPostInstall ()
      {
      }

    public virtual void OnReinitialize ()
      {        
      }

    public virtual void OnCleanup ()
      {
      }

    /// <summary>
    /// The using block disposes the wrapper after the handlers return, so a handler must not keep
    /// args.Viewport beyond its own call.
    /// </summary>
    public virtual unsafe void OnDecorateScreen (Bentley.Ustn.Viewport* vp)
        {
        using (var args = new Bentley.Ustn.Events.ViewportEventArgs (vp))
          raise_DecorateScreenEvent (this, args);
        }

    /// <summary>
    /// Builds a ButtonEventArgs copy of ev and raises ResetButtonEvent, then returns true whether
    /// or not any handler is attached.
    /// </summary>
    public virtual unsafe bool OnResetButton (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_ResetButtonEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    /// <summary>
    /// Same steps as OnResetButton, raising DataButtonEvent instead.
    /// </summary>
    public virtual unsafe bool OnDataButton (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_DataButtonEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    /// <summary>
    /// Here the args are disposed as soon as the handlers return, which frees the native copy and
    /// any viewport wrapper. Handlers must copy out Point or any other value they need later.
    /// </summary>
    public virtual unsafe bool OnModelMotion (Bentley.Ustn.MstnButtonEvent* ev)
      {
      using (var args = new Bentley.Ustn.Events.ButtonEventArgs (ev))
        raise_ModelMotionEvent (this, args);
          
      return true;
      }

    public virtual unsafe bool OnModelNoMotion (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_ModelNoMotionEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    public virtual unsafe bool OnModelMotionStopped (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_ModelMotionStoppedEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    public virtual unsafe bool OnModelStartDrag (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_ModelStartDragEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    public virtual unsafe bool OnModelEndDrag (Bentley.Ustn.MstnButtonEvent* ev)
      {
      raise_ModelEndDragEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs (ev));              
          
      return true;
      }

    /// <summary>
    /// The wheel event pointer is reinterpreted as a button event. ButtonEventArgs therefore copies
    /// sizeof(MstnButtonEvent) bytes from it and reads its point, view point and qualifier mask at
    /// the button-event offsets.
    /// </summary>
    public virtual unsafe bool OnMouseWheel (Bentley.Ustn.MstnMouseWheelEvent* ev)
      {
      raise_MouseWheelEvent (this,
          new Bentley.Ustn.Events.ButtonEventArgs ((Bentley.Ustn.MstnButtonEvent*)ev));              
          
      return true;
      }

    /// <summary>
    /// Returns nothing, unlike the button callbacks. The args are disposed after the handlers run.
    /// </summary>
    public virtual unsafe void OnComplexDynamics (Bentley.Ustn.MstnButtonEvent* ev)
      {
        using (var args = new Bentley.Ustn.Events.ButtonEventArgs (ev))
          raise_ComplexDynamicsEvent (this, args);
      }

    /// <summary>
    /// Raises ModifierKeyTransitionEvent with the raw wentDown flag and key code, then returns
    /// true.
    /// </summary>
    public virtual bool OnModifierKeyTransition (bool wentDown, int key)
      {
        raise_ModifierKeyTransitionEvent (this,
            new Bentley.Ustn.Events.KeyEventArgs (wentDown, key));              
          
      return true;
      }

    public virtual void OnUndoAction ()
      {
      // EventArgs.Empty is a shared instance, so handlers receive no per-call data.
      raise_UndoCommandEvent (this, System.EventArgs.Empty);
      }

    public virtual bool DisableEditAction ()
      {
      return false;
      }

    /// <summary>
    /// By default returns -1 for any index, ignoring its value.
    /// </summary>
    public virtual int PerformEditAction (int index)
      {
      return -1;
      }

    /// <summary>
    /// Public entry point that forwards to InstallToolImplementation and returns its result
    /// unchanged, which is 0 unless overridden.
    /// </summary>
    public virtual int InstallTool ()
      {
      return InstallToolImplementation ();
      }

#region Not_Implemented
    public virtual unsafe void GetCurrentMstnButtonEvent (Bentley.Ustn.MstnButtonEvent* ev)
      {
      }
    
    public virtual void ResetCurrentQualifierMask (uint mask)
      {
      }
    
    public virtual unsafe void GetModifierKeyTransitionState (int* modifierKeyP,
       bool* modifierKeyWentDownP,uint* currentQualifierMaskP)
      {
      }
    
    public virtual unsafe void SetModifierKeyTransitionState (int* modifierKeyP,
       bool* modifierKeyWentDownP,uint* currentQualifierMaskP)
      {
      }
#endregion

    /// <summary>
    /// Raises RestartCommandEvent with EventArgs.Empty and returns nothing.
    /// </summary>
    public virtual void OnRestartCommand ()
      {
      raise_RestartCommandEvent (this, System.EventArgs.Empty);
      }

	/// <summary>
	/// Returns false unless a subclass overrides it.
	/// </summary>
	public virtual bool IsSingleShot ()
      {
        return false;
      }

	/// <summary>
	/// Returns false unless a subclass overrides it.
	/// </summary>
	public virtual bool CheckSingleShot ()
      {
        return false;
      }

    protected virtual void ExitTool ()
      {
      }

    protected virtual void BeginComplexDynamics ()
      {
      }

    protected virtual void EndComplexDynamics ()
      {
      }

    /// <summary>
    /// Protected forwarder that lets subclasses trigger the public callback from their own code.
    /// Because the call is virtual, an override of OnRestartCommand runs here.
    /// </summary>
    protected virtual void CallOnRestartCommand ()
      {
      OnRestartCommand ();
      }

    /// <summary>
    /// Forwards the native pointer unchanged, so the same args lifetime rules as OnComplexDynamics
    /// apply.
    /// </summary>
    unsafe protected virtual void CallOnComplexDynamics (Bentley.Ustn.MstnButtonEvent* ev)
      {
      OnComplexDynamics (ev);
      }

    /// <summary>
    /// The adapter itself holds no native resources. A subclass overrides this to release its own
    /// resources and should call the base.
    /// </summary>
    protected virtual void Dispose (bool disposing)
      {   
      }

    /// <summary>
    /// Runs the disposing path once and suppresses finalization for any finalizer a subclass adds.
    /// </summary>
    public void Dispose ()
      {
      Dispose (true);
      GC.SuppressFinalize (this);
      }
    }
}
