#pragma warning disable 1591

namespace Bentley.MicroStation.Tools
{
	// Settings of an element-set tool; the adapters use them only through values cast from integers.
	public enum HitSource
	{
	}

	/// <summary>
	/// With no named members, default(AgendaOperation) is plain 0.
	/// </summary>
	public enum AgendaOperation
	{
	}

	public enum AgendaModify
	{
	}

	public enum MstnCoordSystem
	{
	}

	public enum FenceClipFlags
	{
	}
}

#pragma warning restore 1591
