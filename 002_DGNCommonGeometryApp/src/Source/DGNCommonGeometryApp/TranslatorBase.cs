/*
 * Keeps an optional string-keyed options dictionary for translators and offers typed lookups: one
 * reads that dictionary, and static helpers read extended data attached to a geometry object. Each
 * lookup first sets its out value to a default and returns false when the source is null or the
 * key is absent.
 */
using System;
using System.Collections.Generic;
using Bentley.Ustn.Element;
using Bentley.Geometry.Common;
using Bentley.Ustn;
using Bentley.Geometry;
using Bentley.Collections;

namespace Bentley.DGNCommonGeometry
{
    class TranslatorBase
    {
        /// <summary>
        /// options may be null; TryGetValueAsString checks for that before any lookup.
        /// </summary>
        public TranslatorBase(Dictionary<string, object> options)
            {
            mOptions = options;
            }


        /// <summary>
        /// Looks up a key in the looks-ups in the dictionary,
        /// and returns value as a string.
        /// </summary>
        /// <returns>True if key is in dictionary, and the value is not null, and the value is a string</returns>
        public bool TryGetValueAsString(String key, out String value)
            {
            value = null;
            object unknownValue = null;
            if (null != mOptions && mOptions.TryGetValue(key, out unknownValue) && null != unknownValue)
                {
                // A stored value that is not a string yields false with value left null; for
                // example, a stored int 5 gives false and null.
                value = unknownValue as string;
                return (null != value);
                }
            return false;
            }


        /*---------------------------------------------------------------------------------**//**
        * Deference the string stored as user extended data..
        * @bsimethod
        +---------------+---------------+---------------+---------------+---------------+------*/
        public static bool DerefString
            (
            IGeometry g,
            string extParamToken,
            out string stringValue
            )
            {
            stringValue = null;
            if (null == g)
                return false;
            // The cast requires g to implement IExtendable.
            return  ((IExtendable)g).ExtendedData.TryGetValueAs<string>(extParamToken, out stringValue)
                ? true : false;
            }

        /*---------------------------------------------------------------------------------**//**
        * Deference the int stored as user extended data..
        * @bsimethod
        +---------------+---------------+---------------+---------------+---------------+------*/
        public static bool DerefInt
            (
            IGeometry g,
            string name,
            out int value
            )
            {
            value = 0;
            if (g != null)
                {
                object unknownValue = null;
                // Only a boxed int is accepted; a long or a string under the same name gives false
                // with value 0.
                if (((IExtendable)g).ExtendedData.TryGetValueAs<object>(name, out unknownValue) && unknownValue is int)
                    {
                    value = (int)unknownValue;
                    return true;
                    }
                }

            return false;
            }

        private static bool DerefBool
            (
            IGeometry g,
            string name,
            out bool value
            )
            {
            value = false;
            if (null != g)
                {
                object unknownValue = null;
                if (((IExtendable)g).ExtendedData.TryGetValueAs<object>(name, out unknownValue))
                    {
                    // An int counts as a boolean, with any nonzero value true: 7 gives true and 0
                    // gives false; any other stored type gives false.
                    if (unknownValue is Int32)
                        {
                        int temp = ((Int32)unknownValue) == 0 ? 0 : 1; // Next line "visualize" doesn't like this, so separate expression.
                        value = temp == 0 ? false : true;
                        return true;
                        }
                    else if (unknownValue is bool)
                        {
                        value = (bool)unknownValue;
                        return true;
                        }
                    }
                }
            return false;
            }


        /// <summary>
        /// This may be null when no options were supplied.
        /// </summary>
        protected Dictionary<string, object> mOptions;
        }
}
