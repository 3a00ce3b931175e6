namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the the class responsible for showing the Property Grid.
	//! @bsiclass
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IPropertyGridParent
	{
		void ClearPropertyGrid();
		/// <summary>
		/// The member is spelled SyncyPropertyGridData; implementers must match it exactly.
		/// </summary>
		void SyncyPropertyGridData();
	}
}
