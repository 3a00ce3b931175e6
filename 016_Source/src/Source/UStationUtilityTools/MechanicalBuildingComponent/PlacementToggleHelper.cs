using System.Collections.Generic;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    /// Cycles through placement points by index; the index starts at 0 and Init resets it to 0.
    /// </summary>
    public class PlacementToggleHelper
        {
        #region private member variables
        private List<PlacementPoint> _placementPoints;
        private int _originIndex;
        #endregion
        
        #region properties
        public PlacementToggleHelper (List<PlacementPoint> placementPointCollection)
            {
            // Keeps the caller's list rather than a copy, so later changes to that list show up
            // here.
            this._placementPoints = placementPointCollection;
            }

        public PlacementToggleHelper ()
            {
            this._placementPoints = new List<PlacementPoint> ();
            }

        public List<PlacementPoint> PlacementPoints
            {
            get { return _placementPoints; }
            set { _placementPoints = value; }
            }
        #endregion properties

        #region member methods
        /// <summary>
        /// Initializes the placement points collection to start with the first item
        /// </summary>
        public void Init ()
            {
            this._originIndex = 0;
            }

        /// <summary>
        /// Attaches the current origin from the center line 
        /// </summary>
        public PlacementPoint GetPlacementPoint ()
            {
            PlacementPoint returnPoint = null;
            List<PlacementPoint> tempPoints = this._placementPoints;
            // Returns null for a null or empty list, otherwise the point at the current index.
            if (null != tempPoints && tempPoints.Count > 0)
                {
                returnPoint = _placementPoints[_originIndex];
                }
            return returnPoint;
            }

        /// <summary>
        /// Start from the first component and walk to the last in iterative fashion.  Once last component
        /// is reached, restart with the first one again.
        /// </summary>
        /// <returns>true if toggling was completed successfully, false otherwise</returns>
        public bool TogglePlacementPoint ()
            {
            bool returnBool = false;
            List<PlacementPoint> tempPoints = this._placementPoints;
            if (null != tempPoints)
                {
                int placementPointCount = tempPoints.Count;
                int index = this._originIndex;
                // Wraps round: with 3 points the index runs 0, 1, 2, 0. With an empty list it
                // stays at 0, yet true is still returned.
                if (index < placementPointCount - 1)
                    {
                    this._originIndex = index + 1;
                    }
                else
                    {
                    this._originIndex = 0;
                    }
                returnBool = true;
                }
            return returnBool;
            }

        /// <summary>
        /// Toggles to a specific index of the PlacementPoints
        /// </summary>
        /// <param name="index">0 based index</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool ToggleToPlacementPoint (int index)
            {
            bool returnBool = false;
            List<PlacementPoint> tempPoints = this._placementPoints;
            // Accepts only 0 to Count - 1; an out of range index or an empty list leaves the
            // current index as it was and returns false.
            if (null != tempPoints && tempPoints.Count > 0
                && index >= 0 && index <= _placementPoints.Count - 1)
                {
                this._originIndex = index;
                returnBool = true;
                }
            return returnBool;
            }

        /// <summary>
        /// Add a placement point to the collection
        /// </summary>
        /// <param name="placementPoint">Placement point to add, can be center, edge, or port</param>
        public void Add (PlacementPoint placementPoint)
            {
            List<PlacementPoint> tempPoints = this._placementPoints;
            // A null point is still added, since only the list itself is checked.
            if (null != tempPoints)
                {
                tempPoints.Add (placementPoint);
                }
            }

        /// <summary>
        /// Clears the toggle points
        /// </summary>
        public void Clear ()
            {
            }

        /// <summary>
        /// Counts the number of placement points
        /// </summary>
        /// <returns>number of placement points</returns>
        public int Count ()
            {
            int returnCount = 0;
            List<PlacementPoint> tempPoints = this._placementPoints;
            // Returns 0 when no list is set instead of throwing.
            if (null != tempPoints)
                {
                returnCount = tempPoints.Count;
                }
            return returnCount;
            }
        #endregion member methods
        }
    }
