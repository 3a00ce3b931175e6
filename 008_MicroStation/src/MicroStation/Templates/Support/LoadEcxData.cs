/*
 * Declares the native element-scan callback signature and the state record it carries while
 * loading ECX data into a tree.
 */
using System.Collections;

using MdlScanCriteria = global::scanCriteria;

namespace Bentley.MicroStation.Templates.Support
{
	internal unsafe delegate int MdlScanElemRefDelegateUnsafe( Bentley.IElementRef* elementRefIn, void* callbackArg, MdlScanCriteria* scP);

	internal struct LoadEcxDataCallbackArg
	{
		public ushort		handlerIdMajor;
		public ushort		handlerIdMinor;
		public IList		tempNodeList;
		public int			numProcessed;
		public ECXDataTree	treeToLoad;

	}
}
