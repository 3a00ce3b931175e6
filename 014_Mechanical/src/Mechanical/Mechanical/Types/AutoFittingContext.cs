/*
 * Holds the inputs of one auto-fitting attempt: the caller's fitting info list, a rule, a default
 * EC instance and a discipline parsed from a name. The constructor stores these references without
 * copying them, maps the discipline string to a BMdDiscipline value and sets the spec-query flag.
 * Read-only properties then expose each value. Dispose drops the list, rule and instance
 * references, so those three properties return null afterwards while Discipline and QuerySpec keep
 * their values.
 */
using System;
using System.Collections.Generic;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;

using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Because the list is held by reference, later changes the caller makes to it are seen through
    /// FittingInfoList.
    /// </summary>
    internal class AutoFittingContext : IDisposable
    {
        #region MEMBERS
        private List<AutoFittingInfo> _autoFittingInfoList;
        private AutoFittingRule _rule;
        private IECInstance _defaultInst;
        private BMdDiscipline _discipline;
        private bool _querySpec;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Only the three references are cleared; the discipline and the query flag stay as set,
        /// and nothing they point to is disposed in turn.
        /// </summary>
        private void DoDestruct()
        {
            _autoFittingInfoList = null;
            _rule = null;
            _defaultInst = null;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="autoFittingInfoList"></param>
        /// <param name="rule"></param>
        /// <param name="defaultInst"></param>
        /// <param name="discipline"></param>
        public AutoFittingContext(List<AutoFittingInfo> autoFittingInfoList, AutoFittingRule rule, IECInstance defaultInst, String discipline)
        {
            _autoFittingInfoList = autoFittingInfoList;
            _rule = rule;
            _defaultInst = defaultInst;
            _querySpec = true;

            // Lower-casing first makes the match ignore case, so "HVAC" and "Hvac" both map to
            // HVAC. A null discipline throws here, and a name outside the eight below leaves the
            // field at the enum's default value.
            String disciplineStr = discipline.ToLower();

            if ("hvac" == disciplineStr)
            {
                _discipline = BMdDiscipline.HVAC;
            }
            else if ("plumbing" == disciplineStr)
            {
                _discipline = BMdDiscipline.Plumbing;
            }
            else if ("electrical" == disciplineStr)
            {
                _discipline = BMdDiscipline.Electrical;
            }
            else if ("piping" == disciplineStr)
            {
                _discipline = BMdDiscipline.Piping;
            }
            else if ("support" == disciplineStr)
            {
                _discipline = BMdDiscipline.Support;
            }
            else if ("equipment" == disciplineStr)
            {
                _discipline = BMdDiscipline.Equipment;
            }
            else if ("cabletray" == disciplineStr)
            {
                _discipline = BMdDiscipline.CableTray;
            }
            else if ("instrument" == disciplineStr)
            {
                _discipline = BMdDiscipline.Instrumentation;
            }

            // For HVAC the info list must hold at least one element, because element 0 is read and
            // an empty list throws ArgumentOutOfRangeException.
            if (BMdDiscipline.HVAC == _discipline)
            {
                AutoFittingInfo info = autoFittingInfoList[0];
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Indicated wether this context still need to query the specs for more rules
        /// </summary>
        public bool QuerySpec
        {
            // The flag is marshalled as a single byte for native callers. It is set true in the
            // constructor and no member of this class changes it.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return _querySpec; }
        }
        /// <summary>
        /// Retrieves the physical port for the auto fitting context.
        /// </summary>
        public List<AutoFittingInfo> FittingInfoList
        {
            get { return _autoFittingInfoList; }
        }
        /// <summary>
        /// Retrieve the auto fitting spec for a physical port.
        /// </summary>
        public AutoFittingRule Rule
        {
            get { return _rule; }
        }
        /// <summary>
        /// Retrieving the default instance
        /// </summary>
        public IECInstance DefaultInstance
        {
            get { return _defaultInst; }
        }
        public BMdDiscipline Discipline
        {
            get { return _discipline; }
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
            {}
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
