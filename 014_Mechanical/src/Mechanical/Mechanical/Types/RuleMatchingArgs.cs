/*
 * Carries the criteria for a rule query as settable properties: candidate rules, end shapes,
 * allowed types, a coincidence flag, an angle, elbow and branch type names, an equal-sizes flag
 * and a misalignment allowance. The constructor leaves the three lists null, so callers must
 * assign them before anything enumerates them. The strings start empty, the flags false, and the
 * angle and allowance at zero.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Wrapper class -- part collects para for the se pQueryEngine->QueryRules
    /// </summary>
    internal class RuleMatchingArgs
    {
        #region MEMBERS
        /// <summary>
        /// Each list is held by reference through its setter, so later changes to the caller's list
        /// show through the getter.
        /// </summary>
        private List<AutoFittingRule> _ruleList;
        private List<BMdEndShape> _shapeList;
        private List<BMdAllowedTypes> _typeList;
        private Boolean _coincident;
        private double _angle;

	    private string _elbowType;
    	private string _branchType;
	    private Boolean _equalSizes;
        private double _misalignmentAllowance;
        #endregion

        #region CONSTRUCTORS
        public RuleMatchingArgs()
        {
            _ruleList = null;
            _shapeList = null;
            _typeList = null;
            _coincident = false;
            _angle = 0.0;

            // The empty string,""
            string emptyString = "";
            _elbowType = emptyString;
            _branchType = emptyString;
            _equalSizes = false;
        }
        #endregion

        #region PROPERTIES
        public List<AutoFittingRule> RuleList
        {
            get { return _ruleList; }
            set { _ruleList = value; }
        }
        public List<BMdEndShape> ShapeList
        {
            get { return _shapeList; }
            set { _shapeList = value; }
        }
        public List<BMdAllowedTypes> TypeList
        {
            get { return _typeList; }
            set { _typeList = value; }
        }
        public bool Coincident
        {
            // The bool properties marshal as a single byte for native callers.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _coincident; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _coincident = value; }
        }
        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public string ElbowType
        {
            get { return _elbowType; }
            set { _elbowType = value; }
        }

        public string BranchType
        {
            get { return _branchType; }
            set { _branchType = value; }
        }

        public bool EqualSizes
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return _equalSizes; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { _equalSizes = value; }
        }

        public double MisalignmentAllowance
        {
            get { return _misalignmentAllowance; }
            set { _misalignmentAllowance = value; }
        }
        #endregion

    }
}
