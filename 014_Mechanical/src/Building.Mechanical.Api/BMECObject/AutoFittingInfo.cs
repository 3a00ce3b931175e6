/*
 * Holds what an auto-fitting step needs to know about one element taking part, together with the
 * rule tables used to choose a fitting. AutoFittingInfo keeps its points as native _dPoint3d
 * pointers that it owns and releases through the host's free routine, and it reads end shape and
 * size from a DimensionResolver. An explicit Dispose releases both the resolver and the native
 * memory, while the finalizer path releases native memory only. AutoFittingRule is a read-only row
 * of one condition, and AutoFittingCondition groups such rows under a name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    /// Holds the placement data of an element taking part in an auto fitting.
    /// 
    internal unsafe partial class AutoFittingInfo : IDisposable
    {
        private int _closest;
        private BMECObject _object;
        /// <summary>
        /// The _dPoint3d pointers in this class belong to this object. Clear frees each one through
        /// dlmSystem_mdlFree, and the getters below hand out the raw pointer, so a caller must not
        /// free it or use it after Clear.
        /// </summary>
        private _dPoint3d* _intersectPt;
        private _dPoint3d* _pt;
        private _dPoint3d* _dir;
        private _dPoint3d* _orientation;
        private DimensionResolver _resolver;
        private string _endPrep;
        private BMdPersistChange _persistChange;
        private _dPoint3d* _originalPt;
        private bool _originalPointSaved;
        private double _misalignmentAllowance;

        // ustation.dll's functions, forwarded to the host stand-in
        private static void dlmSystem_mdlFree(void* memory) => Mdl.dlmSystem_mdlFree(memory);

        /// <summary>
        /// Returns nonzero when the two points are equal, and IsCoincident turns that into a bool.
        /// </summary>
        private static int mdlVec_pointEqualUOR(_dPoint3d* point1, _dPoint3d* point2) => Mdl.mdlVec_pointEqualUOR(point1, point2);

        /// <summary>
        /// Runs only if Dispose was never called, and reaches OnFinalize, which leaves the managed
        /// resolver alone, so only native memory is released on this path.
        /// </summary>
        ~AutoFittingInfo()
        {
            Dispose(false);
        }

        private void OnFinalize()
        {
            FreeNativeResources(false);
        }

        private void OnDispose()
        {
            // The field is read into a local and nulled afterwards, so a second Dispose call finds
            // null and skips the resolver.
            DimensionResolver tempResolver = _resolver;
            if (null != tempResolver)
            {
                tempResolver.Dispose();
                _resolver = null;
            }
            FreeNativeResources(true);
        }

        /// Frees all of the points held by this object.
        /// 
        public void Clear()
        {
            // Each pointer is freed only if it is set and is then nulled, so calling Clear twice
            // frees nothing twice; afterwards every point getter returns null.
            if (null != _dir)
            {
                dlmSystem_mdlFree(_dir);
            }
            _dir = null;

            if (null != _orientation)
            {
                dlmSystem_mdlFree(_orientation);
            }
            _orientation = null;

            if (null != _pt)
            {
                dlmSystem_mdlFree(_pt);
            }
            _pt = null;

            if (null != _originalPt)
            {
                dlmSystem_mdlFree(_originalPt);
            }
            _originalPt = null;

            if (null != _intersectPt)
            {
                dlmSystem_mdlFree(_intersectPt);
            }
            _intersectPt = null;
        }

        public string EndPrep
        {
            get
            {
                return (_endPrep);
            }
        }

        public bool IsCoincident
        {
            get
            {
                // Needs both _pt and _intersectPt set, because the pointers go straight to the
                // native compare.
                return (0 != mdlVec_pointEqualUOR(_pt, _intersectPt));
            }
        }

        /// <summary>
        /// A plain flag; nothing here ties it to whether _originalPt holds a point.
        /// </summary>
        public bool OriginalPointSaved
        {
            get
            {
                return (_originalPointSaved);
            }
            set
            {
                _originalPointSaved = value;
            }
        }

        public BMdPersistChange PersistChange
        {
            get
            {
                return (_persistChange);
            }
            set
            {
                _persistChange = value;
            }
        }

        public int Closest
        {
            get
            {
                return (_closest);
            }
        }

        public BMECObject Object
        {
            get
            {
                return (_object);
            }
        }

        public BMdElementType ElementType
        {
            get
            {
                return (_object.ElementType);
            }
        }

        /// <summary>
        /// Shape, Width and Depth all read through _resolver, so they need it set and fail with a
        /// NullReferenceException once Dispose has nulled it.
        /// </summary>
        public BMdEndShape Shape
        {
            get
            {
                return (_resolver.EndData.Shape);
            }
        }

        public double Width
        {
            get
            {
                return (_resolver.EndData.Width);
            }
        }

        public double Depth
        {
            get
            {
                return (_resolver.EndData.Depth);
            }
        }

        public _dPoint3d* Direction
        {
            get
            {
                return (_dir);
            }
        }

        public _dPoint3d* Orientation
        {
            get
            {
                return (_orientation);
            }
        }

        public _dPoint3d* Point
        {
            get
            {
                return (_pt);
            }
        }

        public _dPoint3d* OriginalPt
        {
            get
            {
                return (_originalPt);
            }
        }

        public _dPoint3d* IntersectPoint
        {
            get
            {
                return (_intersectPt);
            }
        }

        public Port ClosestPort
        {
            get
            {
                // Relies on _closest being a valid index into the element's Ports.
                return (_object.Ports[_closest]);
            }
        }

        public double MisalignmentAllowance
        {
            get
            {
                return (_misalignmentAllowance);
            }
            set
            {
                _misalignmentAllowance = value;
            }
        }

        // Below, we have the IDisposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // true comes from Dispose and frees the resolver plus native memory; false comes from
            // the finalizer and frees native memory only.
            if (disposing)
            {
                // Dispose state.
                OnDispose();
            }
            else
            {
                OnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after a full dispose keeps the finalizer from running the
            // native release a second time.
            GC.SuppressFinalize(this);
        }
    }

    //AutoFittingRule:
    // Each AutoFittingRule is a row in a rule condition.
    //   Rule condition is the name of the condition
    internal class AutoFittingRule
    {
        private string _condition;
        private string _className;
        private string _elbowType;
        private string _branchType;
        private List<BMdEndShape> _allowedShapes = null;
        private List<BMdAllowedTypes> _allowedTypes = null;
        private double _angle;
        private bool _coincident;
        private bool _equalSizes;

        /// <summary>
        /// The two lists are stored by reference, not copied, so later changes to the caller's
        /// lists show through AllowedShapes and AllowedTypes.
        /// </summary>
        public AutoFittingRule(string condition, string className, List<BMdEndShape> allowedShapes, List<BMdAllowedTypes> allowedTypes, double angle, string elbowType, string branchType, bool coincident, bool equalSizes)
        {
            _condition = condition;
            _className = className;
            _allowedShapes = allowedShapes;
            _allowedTypes = allowedTypes;
            _angle = angle;
            _elbowType = elbowType;
            _branchType = branchType;
            _coincident = coincident;
            _equalSizes = equalSizes;
        }

        public string Condition
        {
            get
            {
                return (_condition);
            }
        }

        public string ClassName
        {
            get
            {
                return (_className);
            }
        }

        public List<BMdEndShape> AllowedShapes
        {
            get
            {
                return (_allowedShapes);
            }
        }

        public List<BMdAllowedTypes> AllowedTypes
        {
            get
            {
                return (_allowedTypes);
            }
        }

        public double Angle
        {
            get
            {
                return (_angle);
            }
        }

        public string ElbowType
        {
            get
            {
                return (_elbowType);
            }
        }

        public string BranchType
        {
            get
            {
                return (_branchType);
            }
        }

        public bool Coincident
        {
            get
            {
                return (_coincident);
            }
        }
        public bool EqualSizes
        {
            get
            {
                return (_equalSizes);
            }
        }
    }
    /// Class representing an Auto fitting condition and its associated rules
    /// 
    /// Each AutoFittingCondition contains a list of related AutoFittingRule objects
    internal class AutoFittingCondition
    {
        private string _name;
        private List<AutoFittingRule> _rules;

        public AutoFittingCondition(string name)
        {
            _name = name;
            // Rules returns this same list, so rules are added to a condition by adding to Rules
            // directly.
            _rules = new List<AutoFittingRule>();
        }

        public string Name
        {
            get
            {
                return (_name);
            }
        }

        public List<AutoFittingRule> Rules
        {
            get
            {
                return (_rules);
            }
        }
    }
}
