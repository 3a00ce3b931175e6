/*
 * Holds per-file application-data callbacks that do no work: the change processor has an empty
 * body and every other handler returns false without reading its arguments.
 */
namespace Bentley.DGNECPlugin
    {
    using Bentley.Ustn;

    internal static class StandaloneAppData
        {
        /// <summary>
        /// Empty body, so any file change notification, whatever its timing, flags or save reason,
        /// causes no action.
        /// </summary>
        internal static unsafe void DGNECSTANDALONE_processChanges (MSDgnFileAppData* c, MSDgnFile* host, ProcessChangesWhen when,
                                                                  DgnFileChangesFlag changesFlag, DgnSaveReasons reason, double timestamp)
            {
            }

        /// <summary>
        /// This handler and each one below it return false on every call, whatever app-data pointer
        /// they receive.
        /// </summary>
        internal static unsafe bool DGNECSTANDALONE_onFileLoaded (MSDgnFileAppData* c)
            {
            return false;
            }

        internal static unsafe bool DGNECSTANDALONE_onSaveFile (MSDgnFileAppData* c)
            {
            return false;
            }

        internal static unsafe bool DGNECSTANDALONE_onFileUnloaded (MSDgnFileAppData* c)
            {
            return false;
            }

        internal static unsafe bool DGNECSTANDALONE_preExportCallback (MSDgnFileAppData* c)
            {
            return false;
            }

        internal static unsafe bool DGNECSTANDALONE_postExportCallback (MSDgnFileAppData* c)
            {
            return false;
            }
        }
    }
