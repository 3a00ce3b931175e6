/*
 * Extends ICustomizeExtender with template activation, copying a dgnlib template into a file, and
 * applying a template's parameters or required linkages to an element passed as a native
 * EditElemHandle pointer, so those two members are unsafe.
 */
using Bentley.ECObjects.Instance;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class that handles setting Template active.
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface IElementParamsExtender : ICustomizeExtender
	{
		void ActivateElementParams
		(
		ECXDataTreeNode	templateToActivate
		);

		void CopyTemplateToFile
		(
		ECXDataTreeNode	copiedTemplate,
		ECXDataTreeNode	dgnLibTemplate
		);

		/// <summary>
		/// Returns a bool, and takes the element's original ECInstanceList and a flag saying
		/// whether the element must reference a matching template.
		/// </summary>
		unsafe bool ApplyElementParams
		(
		EditElemHandle*			element,
		ECXDataTreeNode			templateToActivate,
		ECInstanceList			originalECInstanceList,
		bool					mustReferenceMatchingTemplate
		);

		unsafe bool AttachRequiredElementLinkages
		(
		EditElemHandle*			element,
		ECXDataTreeNode			templateDataNode
		);

	}	//	end interface IElementParamsExtender


}	//	end namespace Bentley.MicroStation.Templates.Support
