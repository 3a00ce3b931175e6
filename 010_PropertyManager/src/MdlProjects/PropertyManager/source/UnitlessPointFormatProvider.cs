/*
 * Formats unitless 3D points by formatting each selected axis as a plain double through
 * DoubleFormatProvider and joining the axes with the list separator. It also supplies the
 * Coordinates selector that CoordinatePointFormatProvider adds to its classes. A single controller
 * class is cached; the mode arguments on the public getters are passed along but ignored, so every
 * mode gets the same class.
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
    public class UnitlessPointFormatProvider : BaseFormatProvider
        {
        /// <summary>
        /// Built on the first request and returned unchanged afterwards.
        /// </summary>
        private static IECClass s_dgnPointClass;

        private UnitlessPointFormatProvider()
            {
            }

        /// <summary>
        /// Include the options "Coordinates" section in this IECClass
        /// </summary>
        public static void AddCoordinatesSelector (IECClass pointClass)
            {
            // The values pair by position with the labels below: ParensDefault 0, XYZ 7, XY 3, X
            // 1, Y 2 and Z 4. Each combined value is the sum of its single-axis values, since 7 =
            // 1 + 2 + 4 and 3 = 1 + 2.
            int[] coordValues = new int[] { 0, 7, 3, 1, 2, 4 };
            string[] coordOptions = new string[] {
                PropertyManager.GetLocalizedString ("ParensDefault"),
                PropertyManager.GetLocalizedString ("XYZ"),
                PropertyManager.GetLocalizedString ("XY"),
                PropertyManager.GetLocalizedString ("X"),
                PropertyManager.GetLocalizedString ("Y"),
                PropertyManager.GetLocalizedString ("Z") };
            // This selector is shared by both coordinate classes and this point class, so changing
            // the values changes all of them.
            AddProperty (pointClass, "Coordinates", "SelectCoordinates",
                ECObjects.ECObjects.IntegerType,
                FormatterSortPriority.FileNameExtension,
                true, coordOptions, coordValues);
            }

        internal static IECClass GetFormatControllerClass()
        {
            if (null != s_dgnPointClass)
                return s_dgnPointClass;
            IECClass pointClass = new ECClass ("Point3dClass");
            AddStandardProperties (pointClass);
            AddCoordinatesSelector (pointClass);
            AddAccuracyProperty (pointClass);

            //  Add category info
            string name = PropertyManager.GetLocalizedString ("Point3dFormat");
            IECInstance category = ECPropertyPane.CreateCategory (
                "Point3dFormatCategory", name, name, 500000, true);
            foreach (IECProperty prop in pointClass)
                {
                ECPropertyPane.SetCategory (prop, category);
                }

            // General properties are added after the category loop, so that loop does not give
            // them the Point3d category.
            AddGeneralFormatProperties (pointClass,
                false,
                false,
                false,
                true,
                false);

            return s_dgnPointClass = pointClass;
            }

        /// <summary>
        /// Returns the class which accepts values.
        /// </summary>
        public static IECClass GetFormatControllerClassInternal (int mode)
            {
            // The mode is ignored, and the cached single class is returned.
            return GetFormatControllerClass ();
            }

        /// <summary>
        /// Returns an IECInstance which is of an IClass appropriate for this FormatController.
        /// This differs from the controller in that it has properties, but no values.
        /// </summary>
        public static IECClass GetFormatControllerClass (int mode)
            {
            PropertyFormatter.Initialize ();

            return GetFormatControllerClassInternal (mode);
            }

        /// <summary>
        /// Create an IECInstance which is an IECFormatController, taking guidance from the
        /// mode and initializing the instance fields based on the initializeAll flag.
        /// </summary>
        public static IECInstance CreateFormatControllerInstance (int mode, bool initializeAll)
            {
            IECClass pChainClass = GetFormatControllerClass (mode);
            IECInstance pInstance = pChainClass.CreateInstance ();

            // The false third argument matches the boolean and filesize providers.
            InitializeAllInInstance (initializeAll, pInstance, false);

            return pInstance;
            }

        /// <summary>
        /// Format a propertyvalue, which is a xyz.
        /// </summary>
        /// <param name="formatControl"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetFormattedPoint (
            DPoint3d value,
            IECInstance formatControl)
            {
            StringBuilder formattedString = new StringBuilder ();
            char listSeparator = Convert.ToChar (GetOptionalPropertyValue (
                formatControl, "LS", DefaultListSeparator));
            bool selectionDefault = true;
            bool forceY = true;
            // Unlike the coordinate provider, Z starts on, so with no selection all three axes
            // print.
            bool forceZ = true;

            GetCoordinateSelection (ref selectionDefault,
                ref forceY, ref forceZ, formatControl);

            // A separator and space are added only when a later axis follows. Selecting X and Y
            // gives "x, y" (with the list separator in place of the comma) and no trailing
            // separator.
            if (selectionDefault)
                {
                formattedString.Append (
                    DoubleFormatProvider.GetFormattedDouble (value.x, formatControl));
                if (forceY || forceZ)
                    {
                    formattedString.Append (listSeparator);
                    formattedString.Append (" ");
                    }
                }
            if (forceY)
                {
                formattedString.Append (
                    DoubleFormatProvider.GetFormattedDouble (value.y, formatControl));
                if (forceZ)
                    {
                    formattedString.Append (listSeparator);
                    formattedString.Append (" ");
                    }
                }
            if (forceZ)
                {
                formattedString.Append (
                    DoubleFormatProvider.GetFormattedDouble (value.z, formatControl));
                }

            // No prefix or suffix is applied here, unlike the coordinate formatter.
            return formattedString.ToString ();
            }

        internal static IECSchema Schema
            {
            get
                {
                return PropertyFormatter.Schema;
                }
            }
        }
    }
