using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using System;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    /// <summary>
    /// A three-port branch whose run and branch angles are measured from the main line. Both
    /// lengths fall back to the main length.
    /// </summary>
    public class GenericBranch : ThreePortPipingComponent
    {
        #region Member Fields

        /// <summary>
        /// Always replaced in the constructor, either by the configured value or by 45.
        /// </summary>
        private double minAngleDifference = 0.0;

        #endregion

        #region Constructor
        /// <summary>
        /// Reads the minimum angle difference between run and branch from the
        /// configuration; defaults to 45 degrees if it is not set or not a number.
        /// </summary>
        public GenericBranch()
        {
            string minAngleString = BMECInstanceManager.FindConfigVariableName("OPM_GEN_BRANCH_MIN_ANGLE_DIFF");

            if (minAngleString != null && minAngleString.Length > 0)
            {
                // The value is parsed with the current culture. A failed parse leaves 0 in the
                // field, so 45 is set explicitly.
                if (!double.TryParse(minAngleString, out minAngleDifference))
                {
                    minAngleDifference = 45;
                }
            }
            else
            {
                minAngleDifference = 45;
            }           
        } // End GenericBranch Constructor
        #endregion

        #region Overridden Methods

        public override void Setup()
        {
            base.Setup();

            //Run and Branch lengths fall back to the Main length when they are zero.
            double mainLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            double runLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            double branchLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");

            double branchAngle = _bmECObject.GetDoubleValue("BRANCH_ANGLE");
            double runAngle = _bmECObject.GetDoubleValue("RUN_ANGLE");
            // The ports use the corrected angles even when the item is read-only and the
            // correction cannot be stored.
            if (!VerifyAngles(ref runAngle, ref branchAngle))
            {
                // Output Message to the Message Center
                BMECApi api = BMECApi.Instance;
                string detail = string.Format(CommonLocalized.INVALID_ANGLE_VALUE_DETAIL, minAngleDifference);
                api.SendToMessageCenter(MessageCenterAction.CreateStatus, CommonLocalized.INVALID_ANGLE_VALUE, detail);

                // write the corrected angle back to the item if it is not read only.
                if(!_bmECObject.Instance.IsReadOnly)
                {
                    // Once written back, the next Setup reads valid angles and posts no further
                    // message.
                    _bmECObject.SetDoubleValue("RUN_ANGLE", runAngle);
                    _bmECObject.SetDoubleValue("BRANCH_ANGLE", branchAngle);
                }
            }

            // Only an exact zero falls back to the main length. A negative length is kept as is.
            if (runLength == 0)
                runLength = mainLength;

            if (branchLength == 0)
                branchLength = mainLength;

            //the center defines the length of the fitting.
            //When mainLength is written back to "LENGTH" it does not take into account the angle 
            //of the port. at an angle the center of the elbow will be shorter. DESIGN_LENGTH is 
            //the length used to define the port locations.
            if (!_bmECObject.Instance.IsReadOnly)
                _bmECObject.SetDoubleValue("LENGTH", mainLength);

            portInitializationSetup(mainLength, runLength, branchLength, runAngle, branchAngle);

        }

        /// <summary>
        /// Verifies the run angle and the branch angle (both relative to the main line).
        /// 
        /// Values beyond plus or minus 90 degrees are clamped to plus or minus 90 degrees.
        /// If the run and branch angles are equal, or do not differ by at least the
        /// minimum angle difference as required, they are reset to a run angle of 0
        /// and a branch angle of the minimum angle difference.
        /// 
        /// returns true if the angles were valid and left unchanged.
        /// </summary>
        /// <param name="runAngle"></param>
        /// <param name="branchAngle"></param>
        /// <returns></returns>
        private bool VerifyAngles(ref double runAngle, ref double branchAngle)
        {
            bool verified = true;
            // Clamping alone marks the result unverified, yet the clamped angles are kept if they
            // pass the checks below. For example, run 0 and branch 120 give run 0, branch 90, and
            // a return of false.
            if (branchAngle > 90 || branchAngle < -90 || runAngle > 90 || runAngle < -90)
            {
                if (branchAngle > 90)
                    branchAngle = 90;
                else if (branchAngle < -90)
                    branchAngle = -90;

                if (runAngle > 90)
                    runAngle = 90;
                else if (runAngle < -90)
                    runAngle = -90;

                verified = false;
            }

            // With run 0 and branch 0, the result is reset to 0 and minAngleDifference.
            if (runAngle == branchAngle)
            {
                runAngle = 0;
                branchAngle = minAngleDifference;
                return false;
            }
            else if ((runAngle == 0 && (branchAngle >= minAngleDifference || branchAngle <= -minAngleDifference)) ||
                (branchAngle == 0 && (runAngle >= minAngleDifference || runAngle <= -minAngleDifference)) ||
                 ((runAngle > 0 && branchAngle < 0) && Math.Abs(branchAngle - runAngle) >= minAngleDifference) ||
                 ((branchAngle > 0 && runAngle < 0) && Math.Abs(branchAngle - runAngle) >= minAngleDifference) )
            {               
                //This is a valid value.  Continue on and return true.
                return verified;
            }
            else
            {
                runAngle = 0;
                branchAngle = minAngleDifference;
                return false;
            }

        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();
            // Properties are re-read on every draw. A read-only item with bad angles therefore
            // posts the message on each draw.
            Setup();

            List<ElementHolder> holders;
           
            RoundGenericBranchDraw geom;

            geom = new RoundGenericBranchDraw(_mainLength, _runLength, _branchLength, mainPort, runPort, branchPort, _runAngle.Degrees, _branchAngle.Degrees);

            holders = geom.Create3DElements();

            if (holders != null)
            {
                elements.AddRange(holders);
            }

            // Thicknesses at or below 0.001 count as no insulation.
            if (insulationThickness > 0.001)
            {
                holders = geom.CreateInsulation(insulationThickness);

                elements.AddRange(holders);
            }
          
            AdjustGeometryForFemaleEndPreps(mainPort);

            //Creates the end preps.  If the end preps were added to the Gathered element senario they would be unioned
            //and the END_FACE_MATERIAL symbology would not work.
            CreateEndPreps();

            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
            return elements;
        }
        #endregion
    }
}
