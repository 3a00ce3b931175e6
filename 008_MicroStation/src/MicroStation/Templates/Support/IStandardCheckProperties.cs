using Bentley.ECObjects.Instance;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
	//=======================================================================================
	//! Interface implemented by the class handling standard checking of the 
	//!		template.
	//! @bsiclass
	//--------------+---------------+---------------+---------------+---------------+--------
	public interface	IStandardCheckProperties
	{
		/// <summary>
		/// differenceXmlText is passed by ref, so it may already hold text; fixableError is out and
		/// must be assigned on every return path.
		/// </summary>
		bool CompareInstanceData
		(
		ECXDataTreeNode	localNode,
		ECXDataTreeNode	dgnlibNode,
		ref string		differenceXmlText,
		string			checkTypes,
		out bool		fixableError
		);

		unsafe bool CompareElementData
		(
		ElemHandle*		graphicElement,
		ECXDataTreeNode	templateNode,
		ref string		differenceXmlText,
		string			checkTypes,
		out bool		fixableError
		);

		string	GetCheckTypes();

	}	//	end interface IStandardCheckProperties


}	//	end namespace Bentley.MicroStation.Templates.Support
