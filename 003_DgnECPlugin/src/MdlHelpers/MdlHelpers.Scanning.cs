using System;
using System.Runtime.InteropServices;

namespace Bentley.DGNECPlugin.MdlHelpers
    {
    // The members of ModelScannerCriteria and ElementRefEnumerator that the callers use:
    // the scan itself runs in MicroStation (mdlScanCriteria_* through the module's native glue).
    public partial class ModelScannerCriteria
        {
        /// <summary>
        /// Criteria that accept every element of a model (the criteria the indexer caches with).
        /// </summary>
        public static unsafe ModelScannerCriteria CreateForDefaultCachingCriteria ()
            {
            ModelScannerCriteria criteria = new ModelScannerCriteria ();
            criteria._scanCriteria = global::Module1.mdlScanCriteria_create ();
            // By its name, this return type makes ScanParameters_next hand back element refs.
            global::Module1.mdlScanCriteria_setReturnType (criteria._scanCriteria, MSSCANCRIT_ITERATE_ELMREF, 0, 0);
            return criteria;
            }

        const int MSSCANCRIT_ITERATE_ELMREF = 8;
        }

    public partial class ElementRefEnumerator
        {
        /// <summary>
        /// An enumerator over the elements the criteria accept, read from MicroStation scanBufSize at a time.
        /// </summary>
        internal unsafe ElementRefEnumerator (ModelScannerCriteria modelScannerCriteria, int scanBufSize)
            {
            _modelScannerCriteria = modelScannerCriteria;
            _scanParams = global::Module1.ConstructScanParameters ((ScanParameters*)global::Module1.@new ((uint)global::Module1.ScanParametersSize), scanBufSize);
            // Reset makes the first MoveNext start at file position 0.
            Reset ();
            }

        /// <summary>
        /// Starts the scan again from the first element.
        /// </summary>
        public unsafe void Reset ()
            {
            // Position 0 is the start of the model, so a new scan begins at its first element.
            StartFilePos = 0;
            _currElemIndex = 0;
            _currElemRef = IntPtr.Zero;
            _scanStatus = 0;
            }

        /// <summary>
        /// Steps to the next element the criteria accept; false when the scan is done.
        /// </summary>
        public unsafe bool MoveNext ()
            {
            IElementRef* elementRef = null;
            uint filePos = StartFilePos;
            // filePos is in/out, so each call resumes where the last one stopped. It must be
            // stored back into StartFilePos.
            _scanStatus = global::Module1.ScanParameters_next (_scanParams, _modelScannerCriteria._scanCriteria, &filePos, &elementRef);
            StartFilePos = filePos;
            // A nonzero status or a null ref ends the scan. Current is then zero and the index is
            // not advanced.
            if (0 != _scanStatus || null == elementRef)
                {
                _currElemRef = IntPtr.Zero;
                return false;
                }
            // This counts the elements returned since Reset.
            ++_currElemIndex;
            _currElemRef = (IntPtr)elementRef;
            return true;
            }
        }
    }
