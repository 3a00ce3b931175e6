/*
 * Fills a string dropdown from an external database. The property's EXTERNAL_DATABASE_QUERY custom
 * attribute supplies the SQL text, a config variable naming the OLE DB connection string, a
 * default value and a flag for picking the first row. Placeholders of the form <PROPERTY> in the
 * SQL are bound to that property's current value on the same instance. The result is cached per
 * converter object until one of those properties changes. The list starts with the default value,
 * followed by every field of every returned row, and ConvertTo snaps values outside the list to
 * the default or the first row.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Units;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Persistence.Query;
using Bentley.Units.Core;
using Bentley.Plant.Utilities;
using System.Text.RegularExpressions;
using System.Data.OleDb;

namespace Bentley.Plant.TypeConverters
{
    public class SQLQueryTypeConverter : ECSimpleStringListTypeConverter
    {
        /// <summary>
        /// Cached list: index 0 holds the default value, and later entries are row fields in reader
        /// order.
        /// </summary>
        ArrayList lstValues = new ArrayList();
        /// <summary>
        /// Maps each placeholder name to the instance's property value; it is used both for
        /// parameter binding and to decide which changes invalidate the cache.
        /// </summary>
        IDictionary<string, IECPropertyValue> lstWhrClauseProp = new Dictionary<string, IECPropertyValue>();
        /// <summary>
        /// While false, FillValues keeps the cached list; a change to a placeholder property sets
        /// it back to true.
        /// </summary>
        bool queryFlag = true;
        String strDfltValue;
        /// <summary>
        /// Holds the text of PICK_FIRST_ENTRY_FROM_THE_LIST; ConvertTo compares it exactly with
        /// "True".
        /// </summary>
        string invalidValueFlag = "false";


        protected override ICollection GetStandardValueMemberArray(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            FillValues(propVal);
            return lstValues;
        }

        private void FillValuesFromContext(ITypeDescriptorContext context)
        {
            IECPropertyValue propVal = ECMultiInstancePropertyAdapter.GetPropertyValueFromContext(context);
            if (propVal == null)
                return;
            FillValues(propVal);
        }

        private void FillValues(IECPropertyValue propVal)
        {
            if (!queryFlag) return;

            IECInstance externalDBQueryAttInstance = propVal.Property.GetCustomAttributes("EXTERNAL_DATABASE_QUERY");
            // A property without this custom attribute leaves the list and the default untouched.
            if (externalDBQueryAttInstance == null)
                return;

            strDfltValue = externalDBQueryAttInstance["DEFAULT_VALUE"].StringValue;

            string strConfigVar = externalDBQueryAttInstance["CONFIG_VARIABLE_FOR_CONNECTION_STRING"].StringValue;
            string strConnStr = WorkspaceUtilities.GetConfigVar(strConfigVar);

            string strSQLquery = externalDBQueryAttInstance["SQL_QUERY"].StringValue;
            // A missing or unreadable flag counts as "false".
            if (!externalDBQueryAttInstance["PICK_FIRST_ENTRY_FROM_THE_LIST"].TryGetStringValue(out invalidValueFlag))
            {
                invalidValueFlag = "false";
            }

            lstWhrClauseProp = GetLstWhrClauseProp(strSQLquery, propVal);

            propVal.Instance.ECPropertyValueChanged += new ECPropertyValueChangedHandler(Instance_ECPropertyValueChanged);
            OleDbConnection objConn = null;
            objConn = new OleDbConnection(strConnStr);
            objConn.Open();

            // Each <PROPERTY> placeholder (with any quotes around it) becomes a positional parameter;
            // an empty value inside quotes is kept as an empty quoted string so that it is turned into IS NULL below.
            List<string> paramValues = new List<string>();
            // For example, WHERE [SPEC] = '<SPECIFICATION>' with SPECIFICATION "CS150" becomes
            // WHERE [SPEC] = ? with the parameter "CS150". If SPECIFICATION is empty, it becomes
            // WHERE [SPEC] = '' instead. A name not found in the dictionary leaves its placeholder
            // text unchanged.
            Regex placeholderRegex = new Regex(@"(['""]?)<(.*?)>\1");
            strSQLquery = placeholderRegex.Replace(strSQLquery, delegate(Match m)
            {
                IECPropertyValue itemValue;
                if (!lstWhrClauseProp.TryGetValue(m.Groups[2].Value, out itemValue))
                    return m.Value;
                string strValue = itemValue.StringValue;
                if (string.IsNullOrEmpty(strValue) && m.Groups[1].Length > 0)
                    return m.Groups[1].Value + m.Groups[1].Value;
                // Parameters are appended in match order, which must equal the order of the ?
                // marks because OLE DB binds them by position.
                paramValues.Add(strValue ?? string.Empty);
                return "?";
            });
            /* using  declarations for looping through the field values in each row of the returned record set */
            object[] values;
            int nFields;

            // A comparison of a column with an empty quoted string ("" or '') is replaced by IS NULL.
            Regex doubleQuoteRegex = new Regex(@"(?<=])[^[]*""{2}", RegexOptions.Compiled);
            // Each pattern matches from just after a closing bracket to an empty quoted pair, so
            // [SPEC] = '' becomes [SPEC] IS NULL.
            Regex singleQuoteRegex = new Regex(@"(?<=])[^[]*'{2}", RegexOptions.Compiled);
            strSQLquery = singleQuoteRegex.Replace(strSQLquery, " IS NULL");
            strSQLquery = doubleQuoteRegex.Replace(strSQLquery, " IS NULL");

            OleDbCommand commanddr = new OleDbCommand(strSQLquery, objConn);
            foreach (string paramValue in paramValues)
                commanddr.Parameters.AddWithValue("?", paramValue);
            OleDbDataReader dr = commanddr.ExecuteReader();

            lstValues.Clear();
            // The default value always comes first, so ConvertTo's index 1 is the first value the
            // query returned.
            lstValues.Add(strDfltValue);

            while (dr.Read())
            {
                //Get the number of fields for this result row.
                values = new object[dr.FieldCount];

                nFields = dr.GetValues(values);
                for (int i = 0; i < nFields; i++)
                {
                    // Every column of every row goes into the one list, so a query that selects
                    // two columns adds two entries per row.
                    lstValues.Add(values[i].ToString());
                }

            }
            // The flag is cleared only after the reader has finished, so a query that throws
            // leaves it true and the next call tries again.
            queryFlag = false;
            objConn.Close();
        }

        private IDictionary<string, IECPropertyValue> GetLstWhrClauseProp(string sqlQuery, IECPropertyValue propVal)
        {
            IDictionary<string, IECPropertyValue> lstWhrClauseProp = new Dictionary<string, IECPropertyValue>();
            // Collects each name between < and >. Repeated names share one entry, so two <SPEC>
            // placeholders give a single key.
            Regex whrClauseKeysregex = new Regex(@"(?<=\<)(.*?)(?=\>)");
            Bentley.ECObjects.Instance.IECPropertyValue objProp;
            MatchCollection collection = whrClauseKeysregex.Matches(sqlQuery);
            foreach (Match match in collection)
            {
                string strMatch = match.Value;
                objProp = ((IECValueContainer)propVal.Instance).GetPropertyValue(strMatch);
                lstWhrClauseProp[strMatch] = objProp;
            }
            return lstWhrClauseProp;
        }

        /// <summary>
        /// Marks the cache stale when the changed property is one of the placeholder properties,
        /// matched by property name.
        /// </summary>
        void Instance_ECPropertyValueChanged(object sender, ECPropertyValueChangedEventArgs args)
        {
            string strSQLquery = args.PropertyValue.Property.Name;
            foreach (KeyValuePair<string, IECPropertyValue> itemPair in lstWhrClauseProp)
            {
                if (itemPair.Value.Property.Name == args.PropertyValue.Property.Name)
                {
                    queryFlag = true;
                    break;
                }
            }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// For example, with list {"N/A","A","B"}, value "C" returns "A" when the flag is "True"
        /// and "N/A" otherwise, while a listed value is returned as is.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            FillValuesFromContext(context);
            if (value != null && lstValues.Contains(value))
                return value;
            else if (invalidValueFlag == "True" && lstValues.Count > 1)
                return lstValues[1];
            else
                return strDfltValue;
        }

        public bool GetStandardValuesExclusive()
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
