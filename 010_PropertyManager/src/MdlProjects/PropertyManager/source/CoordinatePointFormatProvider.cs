/*
 * Formats 3D coordinate points for display, using two cached controller classes: one for DGN and
 * one for DWG. They differ in which distance properties DistanceFormatProvider adds.
 * GetFormatControllerClass picks a class by mode after initializing the formatter, and
 * CreateFormatControllerInstance builds an instance from it. To format a point, the code resolves
 * the model from the value's instance and scales each selected axis by UORsPerMeter. It formats
 * each axis through CoordinateFormatter in DGN or DWG style, chosen by which cached class the
 * controller belongs to, then joins the axes with the list separator and applies the prefix and
 * suffix once. ConvertFormatControlToMode copies a controller across modes, and GetDWGFormatString
 * relies on it before building its string.
 */
namespace Bentley.Properties 
    {
    using System;
    using System.Text;
    using System.Xml.Serialization;

    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.UI;

    using Bentley.Geometry;
    using Bentley.MicroStation.WinForms.ECPropertyPane;
    using Bentley.Internal.MicroStation;

    /// <summary>
    /// Helper class providing format strings and values for general output.
    /// </summary>
    public class CoordinatePointFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Also compared by reference against a controller's ClassDefinition, so it must be the
        /// same object that instances are created from.
        /// </summary>
        private static IECClass s_dgnPointClass;
        /// <summary>
        /// Compared by reference in GetFormattedString to decide whether a controller's coordinates
        /// are DWG-style.
        /// </summary>
        private static IECClass s_dwgPointClass;
        private CoordinatePointFormatProvider ()
            {
            }

        /// <summary>
        /// Returns an IClass which is of an IECFormatController appropriate
        /// for this provider and mode.
        /// </summary>
        public static IECClass GetDGNFormatControllerClassInternal ()
            {
            if (null != s_dgnPointClass)
                return s_dgnPointClass;
            IECClass coordinateClass = new ECClass ("CoordinateClass");

            AddStandardProperties (coordinateClass);
            // The Coordinates selector is shared with UnitlessPointFormatProvider.
            UnitlessPointFormatProvider.AddCoordinatesSelector (coordinateClass);

            // This is the only step that differs from the DWG class, apart from the class name.
            DistanceFormatProvider.AddDGNDistanceProperties (coordinateClass);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("CoordinateFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "CoordinateFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in coordinateClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            // These general properties are added after the category loop, so that loop does not
            // give them the coordinate category.
            AddGeneralFormatProperties (coordinateClass,
                false,
                true,
                true,
                true,
                false);

            return s_dgnPointClass = coordinateClass;
            }

        /// <summary>
        /// Returns an IClass which is of an IECFormatController appropriate
        /// for this provider and mode.
        /// </summary>
        public static IECClass GetDWGFormatControllerClassInternal ()
            {
            if (null != s_dwgPointClass)
                return s_dwgPointClass;

            IECClass coordinateClass = new ECClass ("DCoord");

            AddStandardProperties (coordinateClass);
            UnitlessPointFormatProvider.AddCoordinatesSelector (coordinateClass);
            // DWG distance properties replace the DGN ones used in the other class.
            DistanceFormatProvider.AddDWGDistanceProperties (coordinateClass);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("CoordinateFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "CoordinateFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in coordinateClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            // As in the DGN class, these properties come after the category loop and so are not
            // placed in the coordinate category by it.
            AddGeneralFormatProperties (coordinateClass,
                false,
                true,
                true,
                true,
                false);

            return s_dwgPointClass = coordinateClass;
            }
        /// <summary>
        /// Returns an IECInstance which is of an IClass appropriate for this FormatController.
        /// This differs from the controller in that it has properties, but no values.
        /// </summary>
        public static IECClass GetFormatControllerClass (int mode)
            {
            PropertyFormatter.Initialize ();

            // Any mode other than ModeDgn yields the DWG class.
            if (ModeDgn == mode)
                return GetDGNFormatControllerClassInternal();
            else
                return GetDWGFormatControllerClassInternal();
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController, taking guidance from the
        /// mode and initializing the instance fields based on the initializeAll flag.
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass (mode);
            IECInstance pInstance = pChainClass.CreateInstance ();

            // Passes true as the third argument, unlike the boolean, filesize and unitless
            // providers, which pass false.
            InitializeAllInInstance (initializeAll, pInstance, true);

            return pInstance;
            }

        internal static string GetFormattedString (
            bool interpretAsDWG, bool applyPrefixSuffix, double value,
            int coordinateIndex,
            IECInstance formatControl,
            ModelReference modelRef)
        {
            string src;

            // Both branches pass true as the last argument; only the DGN or DWG conversion routine
            // differs.
            if (interpretAsDWG)
                {
                //don't use linear label
                src = CoordinateFormatter.CoordinateToStringForDWG(
                    value, modelRef, formatControl, coordinateIndex, true);
                }
            else
                {
                //don't use linear label
                src = CoordinateFormatter.CoordinateToString(
                    value, modelRef, formatControl, coordinateIndex, true);
                }
            // The point formatter passes false here and applies the prefix and suffix once to the
            // joined string, so they are not repeated on each axis.
            if (applyPrefixSuffix)
                src = ApplyPrefixSuffix (formatControl, src);
            return src;
            }

        internal static string GetFormattedString (IECPropertyValue propertyValue,
            IECInstance formatControl)
            {
            // 3d Coordinate point to be formatted
            DPoint3d value = (DPoint3d) propertyValue.NativeValue;
            ModelReference modelRef = PropertyManager.GetModelRefFromInstance (propertyValue.Instance);

            // Without a model the value cannot be scaled or formatted, so callers receive null
            // rather than a string.
            if (null == modelRef)
                {
                return null;
                }

            StringBuilder formattedString = new StringBuilder ();
            bool selectionDefault = true;
            bool forceY = true;
            // Z is shown by default only for 3D models; GetCoordinateSelection may override all
            // three flags from the controller.
            bool forceZ = modelRef.Is3D;

            char listSeparator = Convert.ToChar (GetOptionalPropertyValue (
                formatControl, "LS", DefaultListSeparator));
            bool coordinateAreDWG = false;
            // A controller whose class is anything other than the cached DWG class is formatted
            // DGN-style, and so is a null controller.
            if (null != formatControl)
                coordinateAreDWG = (formatControl.ClassDefinition == s_dwgPointClass);

            GetCoordinateSelection (ref selectionDefault,
                ref forceY, ref forceZ, formatControl);

            // Each axis is multiplied by this before formatting; for example, x = 2.5 with 10000
            // UORs per meter is passed as 25000.
            double unitDenominator = modelRef.UORsPerMeter;

            if (selectionDefault)
                {
                formattedString.Append (GetFormattedString (
                    coordinateAreDWG,
                    false,
                    (value.x * unitDenominator), 0,
                    formatControl,
                    modelRef));

                // A separator and space are written only when another axis follows. Selecting X
                // and Z alone gives "x, z" (with the list separator in place of the comma) and no
                // trailing separator.
                if (forceY || forceZ)
                    {
                    formattedString.Append (listSeparator);
                    formattedString.Append (" ");
                    }
                }

            if (forceY)
                {
                formattedString.Append (GetFormattedString (
                    coordinateAreDWG,
                    false,
                    (value.y * unitDenominator), 1,
                    formatControl,
                    modelRef));

                if (forceZ)
                    {
                    formattedString.Append (listSeparator);
                    formattedString.Append (" ");
                    }
                }

            if (forceZ)
                {
                formattedString.Append (GetFormattedString (
                    coordinateAreDWG,
                    false,
                    (value.z * unitDenominator), 2,
                    formatControl,
                    modelRef));
                }


            // The prefix and suffix wrap the whole joined string once.
            string completeString = formattedString.ToString ();

            return ApplyPrefixSuffix (formatControl, completeString);
            }

        internal static IECInstance ConvertFormatControlToMode (
            int mode,
            IECInstance oldFormatControl)
            {
            if (null == oldFormatControl)
                return null;

            // If the requested class has not been built yet, the field is null and the comparison
            // below fails. The instance creation that follows then builds it.
            IECClass desiredChain = (ModeDgn == mode)
                ? s_dgnPointClass
                : s_dwgPointClass;

            // When the controller is already in the requested mode, the same instance is returned,
            // not a copy.
            if (oldFormatControl.ClassDefinition == desiredChain)
                return oldFormatControl;

            // A fresh, uninitialized controller of the target mode receives the copied values.
            IECInstance newFormatControl = CreateFormatControllerInstance (mode, false);
            CopyGeneralFormatProperties (newFormatControl, oldFormatControl,
                false, false, false,       // false, since "under" and "italic" apply
                                           // only to DGN in uDwgFormatters
                true);                     // copy justification

            // Distance settings are translated between the DGN and DWG property sets by
            // DistanceFormatProvider.
            DistanceFormatProvider.ConvertDistancePropertiesToMode (
                mode, newFormatControl, oldFormatControl);

            IECPropertyValue coordinateValue = oldFormatControl ["Coordinates"];
            IECPropertyValue newCoords = newFormatControl ["Coordinates"];
            // A null selection stays null, so the default choice carries over instead of becoming
            // 0.
            if (coordinateValue.IsNull)
                {
                newCoords.SetToNull ();
                }
            else
                {
                newCoords.IntValue = coordinateValue.IntValue;
                }

            return newFormatControl;
            }

        internal static string GetDWGFormatString (
            out int requiredVersionNumber,
            int maximumVersionNumber,
            IECInstance formatControl)
            {
            // Set before the null check so the out parameter is assigned on every path; the
            // distance call below overwrites it.
            requiredVersionNumber = DWG_FORMAT_2005;
            if (null == formatControl)
                {
                return null;
                }

            // Converting first ensures the DWG distance properties are present for the distance
            // format call.
            formatControl = ConvertFormatControlToMode (ModeDwg, formatControl);

            string distanceFormatString =
                DistanceFormatProvider.GetDWGFormatStringFromDWGFormat (
                    out requiredVersionNumber,
                    maximumVersionNumber,
                    formatControl);

            // format for each coordinate
            IECPropertyValue coordinatesValue = formatControl ["Coordinates"];
            // Only a nonzero selection adds the point suffix. For example, a distance string S
            // with Coordinates 3 becomes "S%pt3", while 0 (the default choice) leaves S unchanged.
            if (!coordinatesValue.IsNull && 0 != coordinatesValue.IntValue)
                {
                distanceFormatString =
                    String.Format ("{0}%pt{1}",
                    distanceFormatString,
                    coordinatesValue.IntValue);
                }

            return distanceFormatString;
            }

        internal static IECSchema Schema
            {
            get { return PropertyFormatter.Schema; }
            }
        }
    }
