using System;
using System.Reflection;
using System.Windows.Forms;
using Bentley.ResourceManagement;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation.Fields;

namespace ObneVik
    {
    public class ECPrintDefinitionPropertiesHandler : ECPrintPropertiesHandler
        {
        /// <summary>Find the MicroStationManaged class and call its GetActivePrintDefinitionSurrogate method.</summary>
        protected override object GetActiveSurrogate ()
            {
            // Find the GetActivePrintDefinitionSurrogate method of the MicroStationManaged class.

            if (null == m_getActiveSurrogateMethod)
                {
                // If the type lookup returns null, nothing is cached and the lookup repeats on the
                // next call.
                Type microStationManagedType = MicroStationManaged_GetType ();

                if (null == microStationManagedType)
                    return null;
                // GetMethod returns null when no matching public method exists. The null is
                // stored, so the lookup also repeats then.
                m_getActiveSurrogateMethod = microStationManagedType.GetMethod ("GetActivePrintDefinitionSurrogate");
                }

            if (null == m_getActiveSurrogateMethod)
                return null;

            // A static method with no parameters, so both the target and the argument list are
            // null.
            return m_getActiveSurrogateMethod.Invoke (null, null);
            }

        /// <summary>Find the internal ManagedDgnCore class and call its CreateEmptyPrintDefinitionSurrogate method.</summary>
        protected override object CreateSurrogate ()
            {
            // Find the CreateEmptyPrintDefinitionSurrogate method of the ManagedDgnCore class.

            if (null == m_createSurrogateMethod)
                {
                Type dgnCoreType = ManagedDgnCore_GetType ();

                if (null == dgnCoreType)
                    return null;

                m_createSurrogateMethod = dgnCoreType.GetMethod ("CreateEmptyPrintDefinitionSurrogate");
                }

            if (null == m_createSurrogateMethod)
                return null;

            // Static and parameterless, like the active-surrogate call.
            return m_createSurrogateMethod.Invoke (null, null);
            }


        /// <summary>Get the caption string that describes this type of print definition evaluator.</summary>
        public override string EditorDisplayString 
            {get{return Utilities.GetLocalizedString ("PrintDefProperties");}}

        /// <summary>Get the unique evaluator ID for print definition properties evaluators.</summary>
        public override string EvaluatorID 
            {get{return "ECPrintDefProp";}}

        /// <summary>Get the current target of a print definition properties evaluator.</summary>
        public override object GetTarget (ECField field, EvaluationReason reason)
            {
            // First, try to find the surrogate.
            object target = this.m_cachedActiveSurrogateTarget;
            // The field argument is ignored. Every field gets the same cached target until
            // ReleaseTarget clears it.
            if (null != target)
                return target;

            target = this.GetActiveSurrogate ();
            // A null result is stored as null, so the next call queries again instead of skipping
            // this source.
            this.m_cachedActiveSurrogateTarget = target;
            if (null != target)
                return target;

            // Next, try to find the current print set item (print definition).
            target = this.m_cachedActivePrintSetItemTarget;
            if (null != target)
                return target;

            target = this.GetActivePrintDefinition ();
            this.m_cachedActivePrintSetItemTarget = target;
            if (null != target)
                return target;

            // Finally, create an empty surrogate as a last resort.
            target = this.m_cachedEmptySurrogateTarget;
            if (null != target)
                return target;

            // Only reached when neither the active surrogate nor an active print definition
            // exists.
            target = this.CreateSurrogate ();
            this.m_cachedEmptySurrogateTarget = target;
            return target;
            }
        }
    }
