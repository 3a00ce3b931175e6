/*
 * Delegate signature for template data-grid changes, carrying the sender and
 * ECPropertyValueChangedEventArgs.
 */
using System.Windows.Forms;

using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	public delegate void TemplateDataGridDataChangedEventHandler
	(
	object						sender,
	ECPropertyValueChangedEventArgs	e
	);

}
