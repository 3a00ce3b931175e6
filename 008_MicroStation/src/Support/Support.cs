/*
 * Declares the state of an element-parameters extender: private EC instance references for ten
 * property categories, plus the EC schema. None has an initializer, so each starts null until
 * assigned.
 */
using System.Windows.Forms;

using MicroStation;
using MicroStation.Elements;
using MicroStation.Native;
using MicroStation.GP;
using MicroStation.DataAccess;
using MicroStation.Interfaces;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Services;

using Bentley.Exception;

using Bentley.MicroStation.XmlObjectModels.ECInstance;
using Bentley.MicroStation.XmlObjectModels.Level;
using Bentley.MicroStation.XmlObjectModels.Display;

namespace Bentley.MicroStation.Templates.Support
{
	public partial class BaseElementParamsExtender: IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
	{
		/// <summary>
		/// The category fields are separate references. Nothing here links them to each other or to
		/// the schema field, so code that reads them must handle null.
		/// </summary>
		private IECInstance m_GeneralCategory;

		private IECInstance m_CellCategory;

		private IECInstance m_TextCategory;

		private IECInstance m_PatternCategory;

		private IECInstance m_MultilineCategory;

		private IECInstance m_DimensionCategory;

		private IECInstance m_LinearCategory;

		private IECInstance m_ActivePointCategory;

		private IECInstance m_MaterialCategory;

        private IECInstance m_DetailingSymbolsCategory;

		// our schema
		private ECSchema m_schema;
	}
}
