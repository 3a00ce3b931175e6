using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Base interface implemented by the classes that customize Template handling.
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface ICustomizeExtender 
	{
		/// <summary>
		/// ClassName and Schema match the members of IStyleTemplateExtender, but the two interfaces
		/// are unrelated types.
		/// </summary>
		string	ClassName
		{
			get;
		}

		Bentley.ECObjects.Schema.IECSchema Schema
		{
			get;
		}

		void CreateNewInstanceData
		(
		ECXDataTreeNode	newTemplateInstance
		);

		void SessionStart();
		void SessionShutdown();

		void HandleNewDesignFileEvent
		(
		AddIn.NewDesignFileEventArgs eventArgs
		);

	}	//	end interface ICustomizeExtender


}	//	end namespace Bentley.MicroStation.Templates.Support
