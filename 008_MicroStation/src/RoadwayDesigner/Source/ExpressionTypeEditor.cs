using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;

using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
	//-----------------------------------------------------------------------------------------
	//! @ingroup RoadwayGroup
	//! Drop-down type editor that lets the user specify an expression for a property
	//-----------------------------------------------------------------------------------------
	public class ExpressionTypeEditor : ECPropertyUITypeEditor 
	{
		//******************************************************************************************
		public ExpressionTypeEditor ()  {}

		//******************************************************************************************
		/// <summary>
		/// No painting, according to the documentation we need to overwrite all methods
		/// </summary>
		/// <param name="context"></param>
		/// <param name="propertyValue">The instance that has the property</param>
		/// <param name="propertyDescriptor">The descriptor that describes the property</param>
		/// <returns></returns>
		public override bool GetPaintValueSupported (ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
		{
			return false;
		}

		//******************************************************************************************
		public override void PaintValue (PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
		{
		}
		
		//******************************************************************************************
		public override UITypeEditorEditStyle GetEditStyle (ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}  // End of GetEditStyle

		//******************************************************************************************
		public override Object EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value
			, IECPropertyValue propertyValue , ECEnumerablePropertyDescriptor propertyDescriptor)
		{
			// A null value returns null without showing the drop-down.
			if (null == value)
			{
				return null;
			}

			string expressionString = value as string;

			// Without the editor service no drop-down can be shown, so null is returned.
			IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

			if ( null == edSvc)
			{
				return null;
			}
			
			// Uses caller's symbol provider
			ExpressionSpecificationForm esf = new ExpressionSpecificationForm( edSvc ,NamedExpressionManager.ExpressionEvaluator.SymbolManager, expressionString);

			//**********************************
			edSvc.DropDownControl (esf);
			//**********************************

			// Form exited?
			if (esf.UserCanceled)
			{
				// DropDownControl blocks until the form calls CloseDropDown, so UserCanceled is
				// already final here. Cancel hands back the original string.
				return expressionString;
			}

			string newExpStr = esf.ExpressionSpecification;
			// An unchanged string is returned without raising change events on the instances.
			if (string.Equals(newExpStr , expressionString)) // No change
			{
				return expressionString;
			}

			// Synch with Mutiple selection and Item selection changes (tree Multicast and IList<IECPropertyValue> Multicast)
			ECPropertyPane.CallMultiInstanceBeforeChangeEvent( propertyDescriptor);
			// Every selected instance receives the same string, between the before and after
			// multi-instance events, so listeners see one grouped change.
			foreach (IECPropertyValue val in propertyDescriptor)
			{
				val.StringValue = newExpStr; // The descriptor and thus the reconized instances will get a Changed event
			}
			ECPropertyPane.CallMultiInstanceAfterChangeEvent (propertyDescriptor);

			return newExpStr;
		} // End of EditValue
	} // End of ExpressionTypeEditor

} // End of namespace
