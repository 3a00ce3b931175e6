/*
 * Bundles the arguments for a spec filtering query: the caller's fitting info list, an owned list
 * of end data that callers fill through EndDataList, a component-to-port relation name and a
 * discipline. The relation starts empty and the discipline starts as HVAC until a caller sets
 * them. Dispose disposes the end data items and empties their list, but leaves the caller's info
 * list untouched.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;


namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Wrapper class collects the pars for the se pQueryEngine->FitlterSpecs
    /// </summary>
    internal class FilterArgs : IDisposable
    {
        #region MEMBERS
        private List<AutoFittingInfo> _afInfoList;
        private List<BMechEndData> _endDataList;
        private string _componentToPortRelation;
        private BMdDiscipline _discipline;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The caller's list is stored by reference, while the end data list is created fresh here.
        /// </summary>
        public FilterArgs(List<AutoFittingInfo> autoFittingInfoList)
        {
            _afInfoList = autoFittingInfoList;
            _endDataList = new List<BMechEndData>();
            _componentToPortRelation = "";
            _discipline = BMdDiscipline.HVAC;
       }
        #endregion

        #region DESTRUCTORS
        private void DoDestruct()
        {
            if (null != _endDataList)
            {
                foreach (BMechEndData data in _endDataList)
                {
                    // The as-cast lets this step skip null items and any item that does not
                    // implement IDisposable.
                    if (null != data as IDisposable)
                        (data as IDisposable).Dispose();
                }
                // The list is cleared but not nulled, so EndDataList still returns an empty list
                // after Dispose.
                _endDataList.Clear();
                if (null != _endDataList as IDisposable)
                    (_endDataList as IDisposable).Dispose();
            }
        }
        #endregion

        #region PROPERTIES
        public List<AutoFittingInfo> AutoFittingInfoList
        {
            get { return _afInfoList; }
        }
        public List<BMechEndData> EndDataList
        {
            get { return _endDataList; }
        }
        public string ComponentToPortRelation
        {
            get { return _componentToPortRelation; }
            set { _componentToPortRelation = value; }
        }
        public BMdDiscipline Discipline
        {
            get { return _discipline; }
            set { _discipline = value; }
        }
        #endregion

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DoDestruct();
            }
            else
            {
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
