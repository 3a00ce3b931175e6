using System;
using System.Runtime.InteropServices;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECSystem;

using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Result of one auto-fitting step. The constructor sets the "nothing decided" defaults.
    /// </summary>
    public class AutoFittingResult : IDisposable
    {
        #region MEMBERS
        //Indicates a new spool piece is created as an result of auto fitting.
        BMECObject                      _object;
        //The persist change going to take place.
        BMdPersistChange                _persistChange;
        //True if we're still auto fittings
        bool                            _isAutoFitting;
        //The type of the result:
        BMdAutoFittingResult            _autoFittingResult;

        #endregion

        /// <summary>
        /// Only the object reference is released; the persist change, flag and result type keep
        /// their values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _object = null;
            }
            else
            {
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region CONSTRUCTORS
        public AutoFittingResult()
        {
            // These defaults mean no object was created, no persist change is pending and the
            // result type is Unknown until the caller sets one.
            _object = null;
            _persistChange = BMdPersistChange.None;
            _isAutoFitting = false;
            _autoFittingResult = BMdAutoFittingResult.Unknown;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The new object created as an result of auto fitting.
        /// </summary>
        public BMECObject Object
        {
            get { return _object; }
            set { _object = value; }
        }

        /// <summary>
        /// The change going to take place. None, Modify, Delete, New?
        /// </summary>
        public BMdPersistChange PersistChange
        {
            get { return _persistChange; }
            set { _persistChange = value; }
        }

        /// <summary>
        /// Indicates the auto fitting status of the object being inserted/manipulated
        /// </summary>
        public bool IsAutoFitting
        {
            // Both accessors marshal as a one-byte boolean, so native callers see 0 or 1.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _isAutoFitting; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _isAutoFitting = value; }
        }

        /// <summary>
        /// Indicates the type of auto fitting result
        /// </summary>
        public BMdAutoFittingResult AutoFittingResultType
        {
            get { return _autoFittingResult; }
            set { _autoFittingResult = value; }
        }

        #endregion
    }
}
