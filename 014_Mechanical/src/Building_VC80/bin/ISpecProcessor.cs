using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using System.Windows.Forms;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Every SelectSpec overload returns null when no spec row is chosen or the dialog is not
    /// confirmed with OK. The overloads with a dialog title also return null when the title is
    /// empty, so callers must check for null. Each bool parameter marked U1 crosses the interop
    /// boundary as a single byte. UpdateInstanceFromSpec returns the updated instance rather than
    /// promising to change the one passed in. GetCurrentPreferenceValue looks up a preference by
    /// name.
    /// </summary>
    public interface ISpecProcessor
    {
		//PASSED VALUE: IECInstance for a piping or hvac or fitting or tray size change TRUE/FALSE
		//              Indicates where the call to open the dialog originated from. True if called from equipment change otherwise False
		//RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
		ECInstanceList SelectSpec(IECInstance instance, [MarshalAs(UnmanagedType.U1)] bool displayDialog);
        //PASSED VALUES: ECClass for a pipe, fitting, hvac or tray...Hashtable list of ClassNames=ECInstance for each whereclause
        //               name of spec ...   TRUE/FALSE indicates if the dialog should be displayed or not
        //               Dialog Title for the selection dialog
		//RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
		//              or the title passed was an empty string
		ECInstanceList SelectSpec(List<IECClass> ecClass, Hashtable whereClauseList, string specName, [MarshalAs(UnmanagedType.U1)] bool displayDialog, string dialogTitle, Hashtable customSpecSettings);
		//PASSED VALUES: ECClass for a pipe, fitting, hvac or tray...Hashtable list of ClassNames=ECInstance for each whereclause
		//               name of spec ...   TRUE/FALSE indicates if the dialog should be displayed or not
		//               Dialog Title for the selection dialog
		//RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
		//              or the title passed was an empty string
		ECInstanceList SelectSpec(List<IECClass> ecClassList, Hashtable whereClauseList, string specName, [MarshalAs(UnmanagedType.U1)] bool displayDialog, string dialogTitle);
		//PASSED VALUES: ECClass for a pipe, fitting, hvac or tray...Hashtable list of ClassNames=ECInstance for each whereclause
		//               name of spec ...   TRUE/FALSE indicates if the dialog should be displayed or not
		//               Dialog Title for the selection dialog
		//RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
		//              or the title passed was an empty string
		ECInstanceList SelectSpec(IECClass ecClass, Hashtable whereClauseList, string specName, [MarshalAs(UnmanagedType.U1)] bool displayDialog, string dialogTitle);
        //PASSED VALUES: ECClass,nominalDiameter, name of spec ...   TRUE/FALSE indicates if the dialog should be displayed or not
        //               Dialog Title for the selection dialog
        //RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
        //              or the title passed was an empty string
        ECInstanceList SelectSpec(IECClass ecClass, double nominalDiameter, string specName, [MarshalAs(UnmanagedType.U1)] bool displayDialog, string dialogTitle);
		//PASSED VALUES: ECClass,nominalDiameter, name of spec ...   TRUE/FALSE indicates if the dialog should be displayed or not
		//               Select the current instance in the spec browser based on data from this passed instance
		//RETURN VALUE: ECInstanceList for the selected spec row or NULL if no spec was selected or OK was not pressed from the dialog 
		//              or the title passed was an empty string
		ECInstanceList SelectSpec(List<IECClass> ecClassList, double nominalDiameter, string specName, [MarshalAs(UnmanagedType.U1)] bool displayDialog, IECInstance oldInstance);
        //PASSED VALUES: pass the whole IECinstance corresponding to any Mechanical Component
		//RETURN VALUE: return an updated IECinstance 
        IECInstance UpdateInstanceFromSpec(IECInstance instance);
		//return preference value for passed preference
		string GetCurrentPreferenceValue(string preferenceName);
		/// <summary>
		/// Fills the instance from the current preferences. fillQueryableFields controls whether
		/// queryable fields are filled as well.
		/// </summary>
		void FillCurrentPreferences(IECInstance instance, [MarshalAs(UnmanagedType.U1)] bool fillQueryableFields);
		
		/// <summary>
		/// Overload that also takes a second instance, templateInstance.
		/// </summary>
		void FillCurrentPreferences(IECInstance instance, IECInstance templateInstance);
	}
}
