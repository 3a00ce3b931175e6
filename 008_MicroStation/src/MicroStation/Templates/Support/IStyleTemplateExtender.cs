using System.Collections.Generic;

using Bentley.ECObjects.Instance;


namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class that handles customizing the new Style
	//!		Template category.
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IStyleTemplateExtender
	{
		/// <summary>
		/// This interface does not inherit ICustomizeExtender, so these members are declared again
		/// here rather than shared.
		/// </summary>
		string	ClassName
		{
			get;
		}

		Bentley.ECObjects.Schema.IECSchema Schema
		{
			get;
		}

		void HandleNewDesignFileEvent
		(
		AddIn.NewDesignFileEventArgs eventArgs
		);

		List<IAddonStyleExtender>	AddonStyleExtenders
		{
			get;
		}

		/// <summary>
		/// Finds an addon extender by class name string; RegisterAddonStyleExtender is the declared
		/// way to add one.
		/// </summary>
		IAddonStyleExtender GetAddonStyleExtender
		(
		string	className
		);

		void RegisterAddonStyleExtender
		(
		IAddonStyleExtender	addonStyleExtender
		);

	}	//	end interface IStyleTemplateExtender


}	//	end namespace Bentley.MicroStation.Templates.Support
