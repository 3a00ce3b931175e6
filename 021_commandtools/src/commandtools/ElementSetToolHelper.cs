/*
 * Turns the adapter's constant properties into stored settings: each override reads a private
 * field, and most setters write it, so values given to the tool read back. Fields start at their
 * default of 0 or false, not at the adapter's constants; for example, AccurateSnapping reads false
 * here until it is set, where the adapter reports true. FenceClipResult, IsDragSelectActive and
 * FilterAgendaEntries ignore writes, and nothing in the class assigns their fields, so they keep
 * those defaults. Dispose(true) drops the native tool pointer before base disposal.
 */
#pragma warning disable 1591

namespace Bentley.MicroStation.Tools{
using Bentley.MicroStation;
using System.Windows.Forms;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Ustn.Events;


public class ElementSetToolHelper : ElementSetToolAdapter
{
	int _prompt;
	int _cmdName;
	
	bool _dynamicsStarted;
	
	bool _accurateSnapping;
	bool _useGroups;
	bool _needAcceptPoint;
	bool _needPointForDynamics;
	bool _needPointForSelection;
	bool _acceptIdentifiesNext;
	bool _wantDynamics;
	
	bool _hiliteFenceElems;
	bool _filterAgendaEntries;
	bool _isModifyOriginal;
	bool _isFenceOverlap;
	bool _isFenceClip;
	bool _checkStop;
	
	uint _cmdNumber;
	uint _groupOperationCount;
	
	/// <summary>
	/// Raw native pointer; MdlDescriptor stores and returns it without reading or freeing it.
	/// </summary>
	unsafe mdlDesc* _mdlDescriptor;
	
	Bentley.Ustn.MstnElementSetTool.ClipResult _clipResult;
	AgendaOperation _agendaOperation;
	Bentley.Ustn.MstnElementSetTool.ElemSource _preferredElementSource;
	AgendaModify _agendaModifyType;
	HitSource _hitSource;
	Bentley.Ustn.MstnElementSetTool.ElemSource _elementSource;
	Bentley.Ustn.MstnElementSetTool.UsesDragSelect _allowDragSelect;
	Bentley.Ustn.MstnElementSetTool.UsesDragSelect _isDragSelectActive;
	Bentley.Ustn.MstnElementSetTool.UsesFence _allowFence;
	Bentley.Ustn.MstnElementSetTool.UsesSelection _allowSelection;
		
	
	/// <summary>
	/// Native tool pointer that no code in this class assigns; ReleaseBaseModify only sets it back
	/// to null.
	/// </summary>
	unsafe ElementSetTool* _baseModify;

	/// <summary>
	/// Clears the pointer without freeing the object it points to.
	/// </summary>
	unsafe void ReleaseBaseModify()
	{
  	   if (null != _baseModify)
      		_baseModify = null;
	}

	#region ElementSetToolAdapter Members

	public override int Prompt
	{
		get { return _prompt; }
		set { _prompt = value; }
	}

	public override uint CmdNumber
	{
		get { return _cmdNumber; }
		set { _cmdNumber = value; }
	}

	public override int CmdName
	{
		get { return _cmdName; }
		set { _cmdName = value; }
	}

	public override unsafe mdlDesc* MdlDescriptor
	{
		get { return _mdlDescriptor; }
		set { _mdlDescriptor = value; }
	}

	public override bool DynamicsStarted
	{
		get { return _dynamicsStarted; }
		set { _dynamicsStarted = value; }
	}

	/// <summary>
	/// The setter discards the value, so _clipResult stays at its default enum value 0.
	/// </summary>
	public override MstnElementSetTool.ClipResult FenceClipResult
	{
		get { return _clipResult; }
		set { }
	}

	public override AgendaOperation AgendaOperation
	{
		get { return _agendaOperation; }
		set { _agendaOperation = value; }
	}

	public override MstnElementSetTool.ElemSource PreferredElementSource
	{
		get { return _preferredElementSource; }
		set { _preferredElementSource = value; }
	}

	public override AgendaModify AgendaModifyType
	{
		get { return _agendaModifyType; }
		set { _agendaModifyType = value; }
	}

	public override HitSource HitSource
	{
		get { return _hitSource; }
		set { _hitSource = value; }
	}

	/// <summary>
	/// The misspelled name matches the adapter member it overrides; renaming it here alone would
	/// break the override.
	/// </summary>
	public override MstnElementSetTool.ElemSource ElemementSource
	{
	        get { return _elementSource; }
		set { _elementSource = value; }
	}

	/// <summary>
	/// Reads 0 until it is set, where the adapter reports 1.
	/// </summary>
	public override uint GroupOperationCount
	{
		get { return _groupOperationCount; }
		set { _groupOperationCount = value; }
	}

	public override bool AccurateSnapping
	{
		get { return _accurateSnapping; }
		set { _accurateSnapping = value; }
	}

	public override bool UseGroups
	{
		get { return _useGroups; }
		set { _useGroups = value; }
	}

	public override bool NeedAcceptPoint
	{
		get { return _needAcceptPoint; }
		set { _needAcceptPoint = value; }
	}

	public override bool NeedPointForDynamics
	{
		get { return _needPointForDynamics; }
		set { _needPointForDynamics = value; }
	}

	public override bool NeedPointForSelection
	{
		get { return _needPointForSelection; }
		set { _needPointForSelection = value; }
	}

	public override bool AcceptIdentifiesNext
	{
		get { return _acceptIdentifiesNext; }
		set { _acceptIdentifiesNext = value; }
	}

	public override bool WantDynamics
	{
		get { return _wantDynamics; }
		set { _wantDynamics = value; }
	}

	public override MstnElementSetTool.UsesDragSelect AllowDragSelect
	{
		get { return _allowDragSelect; }
		set { _allowDragSelect = value; }
	}

	/// <summary>
	/// The setter discards the value, so _isDragSelectActive stays at its default enum value 0.
	/// </summary>
	public override MstnElementSetTool.UsesDragSelect IsDragSelectActive
	{
		get { return _isDragSelectActive; }
		set { }
	}

	public override MstnElementSetTool.UsesFence AllowFence
	{
		get { return _allowFence; }
		set { _allowFence = value; }
	}

	public override MstnElementSetTool.UsesSelection AllowSelection
	{
		get { return _allowSelection; }
		set { _allowSelection = value; }
	}

	public override bool HiliteFenceElems
	{
		get { return _hiliteFenceElems; }
		set { _hiliteFenceElems = value; }
	}

	/// <summary>
	/// The setter discards the value, so this always reads false.
	/// </summary>
	public override bool FilterAgendaEntries
	{
		get { return _filterAgendaEntries; }
		set { }
	}

	public override bool IsModifyOriginal
	{
		get { return _isModifyOriginal; }
		set { _isModifyOriginal = value; }
	}

	public override bool IsFenceOverlap
	{
		get { return _isFenceOverlap; }
		set { _isFenceOverlap = value; }
	}

	public override bool IsFenceClip
	{
		get { return _isFenceClip; }
		set { _isFenceClip = value; }
	}

	public override bool CheckStop
	{
		get { return _checkStop; }
		set { _checkStop = value; }
	}


	/// <summary>
	/// Runs the release inside try so that base.Dispose(true) still runs if the release throws. The
	/// false branch skips the release and goes straight to base.Dispose(false).
	/// </summary>
	protected override void Dispose( bool t )
	{
		if(t)
		{
			try 
			{
				ReleaseBaseModify();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
	#endregion
}
}
#pragma warning restore 1591
