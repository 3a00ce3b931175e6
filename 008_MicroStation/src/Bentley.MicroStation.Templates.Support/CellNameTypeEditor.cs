/*
 * Declares a list-based property-pane editor that passes an empty string to its base constructor
 * and adds no behavior of its own.
 */
#region Usings
using System;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;

using Bentley.MicroStation.WinForms.ECPropertyPane;

#endregion
namespace Bentley.MicroStation.Templates.Support
	{
	public class CellNameTypeEditor : BasePropertyValuesListEditor
		{
		public CellNameTypeEditor ()
			:base(String.Empty)
			{
			}

		}

	}
