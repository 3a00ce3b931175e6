using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Bentley.ResourceManagement;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Fields;

namespace ObneVik
    {
    /// <summary>
    /// MethodInfo fields keep their lookups for the handler's lifetime. The three target fields
    /// hold results only until ReleaseTarget.
    /// </summary>
    public abstract class ECPrintPropertiesHandler : ECPropertyFieldHandler
        {
        protected MethodInfo m_getActivePrintDefinitionMethod;
        protected MethodInfo m_getActiveSurrogateMethod;
        protected MethodInfo m_createSurrogateMethod;
        protected object m_cachedActiveSurrogateTarget = null;
        protected object m_cachedActivePrintSetItemTarget = null;
        protected object m_cachedEmptySurrogateTarget = null;

        /// <summary>Get the active surrogate object for this type of evaluator.</summary>
        protected abstract object GetActiveSurrogate ();

        /// <summary>Create an empty surrogate object for this type of evaluator.</summary>
        protected abstract object CreateSurrogate ();

        /// <summary>Find the MicroStationManaged class and call its GetActivePrintDefinition method.</summary>
        protected object GetActivePrintDefinition ()
            {
            // Find the GetActivePrintDefinition method of the MicroStationManaged class.
            
            if (null == m_getActivePrintDefinitionMethod)
                {
                Type microStationManagedType = MicroStationManaged_GetType ();

                if (null == microStationManagedType)
                    return null;

                m_getActivePrintDefinitionMethod = microStationManagedType.GetMethod ("GetActivePrintDefinition");
                }

            if (null == m_getActivePrintDefinitionMethod)
                return null;
            // A static call with no parameters. Returns null when the type or the method cannot be
            // found.
            return m_getActivePrintDefinitionMethod.Invoke (null, null);
            }



        /// <summary>Get description for this evaluator, which is the same as its editor display string.</summary>
        public override string Description 
            {get{ return this.EditorDisplayString;}}

        /// <summary>Release any resources that were allocated by GetTarget.</summary>
        /// <remarks>For these handlers, shared cached values are always dumped, they are short lived.</remarks>
        public override void ReleaseTarget (ECField field, object target)
            {
            // The field and target arguments are ignored. All three caches are cleared, so the
            // next GetTarget queries afresh for any field.
            m_cachedActiveSurrogateTarget = null;
            m_cachedActivePrintSetItemTarget = null;
            m_cachedEmptySurrogateTarget = null;
            }
        }
    }
