using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Fields;
using Bentley.MicroStation.WinForms;

namespace ObneVik
    {
    public class ECElementPropertiesHandler : ECPropertyFieldHandler
        {
        public override string EditorDisplayString {get{return Utilities.GetLocalizedString ("ElementProperties");}}
        public override string Description {get {return "Element Properties";}}
        public override string EvaluatorID {get{ return "ElemProp";} }


        //----------------------------------------------------------------------
        // Determine if the evaluator ID can be used by this ECField type for
        // evaluating an ECField of this type originating inside AutoCAD.
        //----------------------------------------------------------------------
        public override bool SupportsACEvaluatorType(string evaluatorID)
            {
            // Both the plain ID and the versioned ID are accepted. The comparison is ordinal and
            // case-sensitive, and a null ID throws.
            if (evaluatorID.Equals ("AcObjProp") || evaluatorID.Equals("AcObjProp.16.2")) 
                return true;
            return false;
            }

        //----------------------------------------------------------------------
        // Get the evaluator ID that should be used for an ECField originating 
        // in AutoCAD
        //----------------------------------------------------------------------
        public override string GetACEvaluatorName(ECField field) {return "AcObjProp";}

        /// <summary>Get the element underlying this ECField, if any.</summary>
        /// <param name="field">The ECField instance.</param>
        /// <param name="reason">The evaluation reason.</param>
        /// <returns>The element, or null if the field doesn't have an element.</returns>
        public override object GetTarget (ECField field, EvaluationReason reason)
            {
            if (null==field)
                return null;
            // Only the dependent element at index 0 is used as the target.
            ECFieldElement dependentElement = field.GetDependentElement (0);
            if (null == dependentElement)
                return null;
            return dependentElement.GetManagedElement ();
            }

        public bool IsElementTarget {get{return true;}}
        public override bool ElementSourceRequired {get{return true;}}
        /// <summary>
        /// Every display path is accepted as an element source.
        /// </summary>
        public override unsafe bool get_ElementSourceIsValid (DisplayPath* displayPath)
            {
            return true;
            }
        }
    }
