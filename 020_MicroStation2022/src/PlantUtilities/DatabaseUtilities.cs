using System;
using System.Collections.Generic;
using System.IO;
using System.Data.OleDb;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Plant.SpecReader;
using Bentley.Plant.Utilities;
using System.Windows.Forms;

namespace Bentley.Plant.Utilities
{
    public static class DatabaseUtilities
    {
        /// <summary>
        /// Reading this property creates the shared spec reader on first use by calling Initialize,
        /// which also tries to open the code database.
        /// </summary>
        static public SpecReader.SpecReader SpecReader
        {
            get 
            {
                if (m_SpecReader == null)
                    Initialize();
                return m_SpecReader;
            }
        }
        static public string ProjectUnits
        {
            get
            {
                if (m_ProjectUnits == null)
                    Initialize();
                return m_ProjectUnits;
            }
        }
        /// <summary>
        /// Later calls create only what is still null, so repeated calls cost little. If the config
        /// variable is unset or its file is missing, the connection stays null, and the next
        /// GetCodes call tries again.
        /// </summary>
        static public void Initialize() 
        {
            if (m_KKSCodesDatabase == null)
            {
                String strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                string KKSDataBaseLocation = WorkspaceUtilities.GetConfigVar("OPM_KKS_CODES_DB_FILE");
                if ((!string.IsNullOrEmpty(KKSDataBaseLocation)) && File.Exists(KKSDataBaseLocation))
                {
                    // The Jet provider string and the configured path are joined into one
                    // connection string, and the connection stays open in the static field for
                    // every later query.
                    m_KKSCodesDatabase = new OleDbConnection(strConn + KKSDataBaseLocation);
                    m_KKSCodesDatabase.Open();
                }
            }

            if (m_SpecReader == null)
            {
                m_SpecReader = new SpecReader.SpecReader();
                
                if(m_SpecReader == null)
                    MessageBox.Show(LocalizableStrings.NoSpecReader);
            }
        }
        /// <summary>
        /// This method returns a subset of the spec list provided based on the filtered list 
        /// </summary>
        /// <param name="masterList">contains the master specs</param>
        /// <param name="filteredList">contains the list of specs that need to be retunred ~ filter</param>
        static private ArrayList FilterValidateList(ArrayList masterList, ArrayList filteredList)
        {
            // An empty filter returns the master list object itself, not a copy.
            if (filteredList.Count == 0) return masterList;
            ArrayList retList = new ArrayList();

            // The result keeps the filter's order and any duplicates in it. For example, master
            // {A,B,C} and filter {C,X,A} give {C,A}.
            for (int count = 0; count < filteredList.Count; count++)
            {
                if (masterList.Contains(filteredList[count]))
                {
                    retList.Add(filteredList[count]);
                }
            }
            return retList;
        }
        // Method to get the list of applicable specs
        static public ArrayList GetSpecs(IECInstance ecInst, Hashtable ConfigVars)
        {
            // Every spec from the reader is the starting set. It is returned whole when there is
            // no instance or its class has no associated spec group class.
            ArrayList SpecList = SpecReader.GetSpecs(null);

            if (ecInst == null)
            {
                return SpecList;
            }
            string SpecGroupClassName = SchemaUtilities.GetAssociatedSpecGroupClass(ecInst.ClassDefinition);
            if (string.IsNullOrEmpty(SpecGroupClassName))
            {
                return SpecList;
            }
            IECRelationshipInstanceCollection relInstanceList = ecInst.GetRelationshipInstances();
            IEnumerator<IECRelationshipInstance> enumerator = relInstanceList.GetEnumerator();
            IECInstance specGroupInst = null;
            // Only the first relationship whose source is of the spec group class is used. Any
            // later matches are ignored.
            while (enumerator.MoveNext())
            {
                IECRelationshipInstance tmpInst = enumerator.Current;
                if (tmpInst.Source.ClassDefinition.Name == SpecGroupClassName)
                {
                    specGroupInst = tmpInst.Source;
                    break;
                }
            }
            if (specGroupInst == null)
            {
                // An instance that has a spec group class but no related group gets no specs,
                // rather than the full list.
                return new ArrayList();
            }
            // The group is looked up by the related instance's display name, and its spec names
            // are then limited to those the reader knows.
            ArrayList filteredSpecList = WorkspaceUtilities.GetSpecGroup(SpecGroupClassName, SchemaUtilities.GetDisplayNameForECInstance(specGroupInst));
            return FilterValidateList(SpecList, filteredSpecList);
        }
        static public Hashtable GetCodesLevel1(string tableName)
        {
            // Level 1 passes no parent code, so every level-1 row is returned without prefix
            // filtering.
            return GetCodes(tableName, 1, string.Empty);
        }
        static public Hashtable GetCodesLevel2(string tableName, string higherLevelCode)
        {
            return GetCodes(tableName, 2, higherLevelCode);
        }
        static public Hashtable GetCodesLevel3(string tableName, string higherLevelCode)
        {
            return GetCodes(tableName, 3, higherLevelCode);
        }
        /// <summary>
        /// Results map each row's text to its code. The higher-level code narrows deeper levels to
        /// children of a chosen parent.
        /// </summary>
        static private Hashtable GetCodes(string tableName, int level, string higherLevelCode)
        {
            if (m_KKSCodesDatabase == null)
            {
                DatabaseUtilities.Initialize();
            }

            Hashtable retHashTable = new Hashtable();
            // An unavailable database yields an empty table instead of an exception.
            if (m_KKSCodesDatabase == null)
                return retHashTable;

            // a table name cannot contain a closing bracket; refuse names that would break out of the quoting
            if (tableName != null && tableName.Contains("]"))
                return retHashTable;
            
            // The level is an int, so only the table name needs the bracket quoting checked above.
            string myQuery = "SELECT KKS_Code, Text from [" + tableName + "] where LEVEL = " + level;
            OleDbCommand myCommand = new OleDbCommand(myQuery, m_KKSCodesDatabase);
            OleDbDataReader dr = myCommand.ExecuteReader();            
            
            while (dr.Read())
            {
                Object[] valuesArray = new Object[dr.FieldCount];
                int fieldCount = dr.GetValues(valuesArray);
                string code = "", text = "";
                for (int i = 0; i < fieldCount; i++)
                {
                    // Column names are compared in upper case. Any column other than KKS_CODE is
                    // taken as the text.
                    string columnName = dr.GetName(i).ToUpper();
                    if (columnName == "KKS_CODE")
                        code = valuesArray[i].ToString();
                    else
                        text = valuesArray[i].ToString();
                }
                
                // Hashtable.Add throws if two rows have the same text, because text is the key.
                if (string.IsNullOrEmpty(higherLevelCode))
                    retHashTable.Add(text, code);
                else
                {
                    // return only those where the higherLevelCode appears at the beginning of the code
                    if (code.StartsWith(higherLevelCode))
                        retHashTable.Add(text, code);
                }

            }
            if (dr != null)
                dr.Close();
            
            return retHashTable;
        }
        static SpecReader.SpecReader m_SpecReader = null;
        static string m_ProjectUnits = "";
        /// <summary>
        /// Stays null when no code database is configured or found.
        /// </summary>
        static OleDbConnection m_KKSCodesDatabase = null;
    }// end of class
}// end of namespace
