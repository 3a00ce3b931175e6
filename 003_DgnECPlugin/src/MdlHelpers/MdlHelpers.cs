/*
 * Wraps native scan criteria and scanning state for element enumeration. ModelScannerCriteria
 * holds a scanCriteria pointer: its setter clones the given criteria and frees the one it held
 * before, and Dispose frees the current pointer. ElementRefEnumerator keeps the scan position, and
 * stores its start file position in natively allocated memory. ModelScanner passes its buffer size
 * to each enumerator it starts.
 */
using System;
using System.Runtime.InteropServices;

namespace Bentley.DGNECPlugin.MdlHelpers
    {   
    public partial class ModelScannerCriteria : IDisposable
        {
        unsafe internal scanCriteria* _scanCriteria;

        unsafe public ModelScannerCriteria (System.IntPtr scanCriteria)
            {
            // The pointer is stored without cloning, so Dispose will free memory the caller passed
            // in.
            _scanCriteria = (global::scanCriteria*)(scanCriteria.ToPointer ());
            }

        unsafe public ModelScannerCriteria ()
            {
            _scanCriteria = null;
            }

        unsafe public System.IntPtr MdlScanCriteria
            {
            get {
                return (System.IntPtr)_scanCriteria;
                }
            set {
                // Zero, a null pointer, or the pointer already held are ignored. Otherwise the
                // clone is made before the old criteria are freed.
                if (System.IntPtr.Zero != value)
                    {
                    if (null != (scanCriteria*)((System.IntPtr)value).ToPointer ())
                        {
                        if ((void*)((System.IntPtr)value) != _scanCriteria)
                            {
                            scanCriteria *newScanCriteria = Module1.mdlScanCriteria_clone ((scanCriteria*)((System.IntPtr)value).ToPointer ());
                            ReleaseScanCriteria ();
                            _scanCriteria = newScanCriteria;
                            }
                        }
                    }
                }
            }

        unsafe private void ReleaseScanCriteria ()
            {
            if (null != _scanCriteria)
                {
                // Free the scan criteria
                Module1.mdlScanCriteria_free (_scanCriteria);
                // Nulling the pointer makes a second release, or a second Dispose, do nothing.
                _scanCriteria = null;
                }
            }

        protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            // With disposing false, nothing is freed.
            if (disposing)
                ReleaseScanCriteria ();
            }

        public void Dispose ()
            {
            Dispose (true);
            GC.SuppressFinalize (this);
            }
        }

    public partial class ElementRefEnumerator
        {
        ModelScannerCriteria _modelScannerCriteria;
        int _currElemIndex;
        IntPtr _currElemRef;
        unsafe uint* _startFilePos;

        internal int _scanStatus;

        internal unsafe ScanParameters* _scanParams;

        private unsafe uint StartFilePos
            {
            get
                {
                // Returns 0 until a value has been stored.
                return ((_startFilePos == null) ? 0 : *_startFilePos);
                }
            // Each set frees the previous allocation and allocates a new uint, so only one native
            // block is held at a time.
            set
                {
                if (_startFilePos != null)
                    Module1.delete (_startFilePos);

                uint* newMemory = (uint*)Module1.@new (sizeof (uint));
                _startFilePos = newMemory;

                *newMemory = value;
                }
            }
        public IntPtr Current
            {
            get
                {
                return _currElemRef;
                }
            }
        } // end of class

    public class ModelScanner         
        {
        private int _scanBufSize;

        public ModelScanner ()
            {
            // Default buffer size handed to every enumerator made by StartScan.
            _scanBufSize = 1000;
            }

        public ElementRefEnumerator StartScan (ModelScannerCriteria modelScanCriteria)
            {
            return new ElementRefEnumerator (modelScanCriteria, _scanBufSize);
            }

        void Initialize (int scanBufSize)
            {
            // Changes the buffer size used by later StartScan calls; enumerators already started
            // keep their own size.
            _scanBufSize = scanBufSize;
            }
        } // end of class
    }
