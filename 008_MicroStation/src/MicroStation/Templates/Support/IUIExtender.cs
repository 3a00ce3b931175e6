namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class that handles customizing the UI.
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IUIExtender : ICustomizeExtender
	{
		/// <summary>
		/// Activate a specified Tool.
		/// </summary>
		/// <param name="toolToActivate">the template to be activated</param>
		/// <param name="postQueingCommand">a flag to indicate whether the method is being called
		/// after the keyin command has been sent.</param>
		void ActivateTool
		(
		ECXDataTreeNode	toolToActivate,
		bool			postQueingCommand
		);

		/// <summary>
		/// Activate a specified task.
		/// </summary>
		/// <param name="taskToActivate">the task template to be activated</param>
		void ActivateTask
		(
		ECXDataTreeNode	taskToActivate
		);

	}	//	end interface IUIExtender


}	//	end namespace Bentley.MicroStation.Templates.Support
