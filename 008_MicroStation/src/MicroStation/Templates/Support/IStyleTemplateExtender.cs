using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Elements;
using Bentley.MicroStation.Styles;
using Bentley.MicroStation.Styles.AddIn;
using Bentley.MSD.DocumentServices;

using StyleProcessor = Bentley.MicroStation.Styles.AddIn.StyleProcessor;

namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class that handles customizing the new Style
	//!		Template category.
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IStyleTemplateExtender
	{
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
