/*
 * Copies chosen property values from a source EC instance onto a target EC instance, then reports
 * which properties changed. The constructor reads an XML options file into a list of property
 * names for each discipline, and each name carries a flag for query inclusion. Callers set Source
 * and Target, then call FindMatches with a discipline name. For each property of the target's
 * class that the discipline lists and the source has a value for, the value is copied recursively
 * through primitives, structs and arrays. A clone of the target taken before the copying is
 * compared with the changed target to choose the status and to fill the caller's matched and query
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Components;
using Bentley.DGNECPlugin;
using Bentley.Ustn;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECInstanceMatchTool: IDisposable
    {
        /// <summary>
        /// Discipline name from the latest FindMatches call. MatchProperty reads it, so it must be
        /// set before any property is tested.
        /// </summary>
        private string _discipline;
        private IECInstance _source;
        private IECInstance _target;
        /// <summary>
        /// Maps each discipline name from MatchOptions.xml to its property entries, filled by
        /// LoadOptionsFile from the constructor. Keys use the default string comparer, so
        /// discipline names are case-sensitive here, unlike the property names inside each list.
        /// </summary>
        private Dictionary<string, List<MatchPropertyData>> _properties;
        [return: MarshalAs(UnmanagedType.U1)]
        private bool MatchProperty(IECInstance instance,IECProperty property)
        {

            // A discipline missing from the options file selects nothing, so no value is copied
            // into the target for it.
            if (!_properties.ContainsKey(_discipline))
			{
                return false;
			}
			
			bool found = false;
			foreach(MatchPropertyData propData in _properties[_discipline])
			{
				// The comparison ignores case, so an entry "Length" selects a property named
				// "LENGTH".
				if(string.Compare(propData.propName,property.Name,true) == 0)
				{
					found = true;
					break;
				}
			}

			if(!found)
				return false;

            // A listed property is still skipped when FindPropertyValue on the source returns null
            // for it.
            if(instance.FindPropertyValue(property.Name, false, false, false) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Called with the reader on a Discipline element. The first Read steps past it, and
        /// MatchProperty entries are gathered until the first end tag that is not a MatchProperty
        /// end tag. The reader is left there for LoadOptionsFile to go on from. Entries with an
        /// empty or absent value attribute are dropped.
        /// </summary>
        private void LoadPropertyList(List<MatchPropertyData> propertyList,
            XmlTextReader xmlReader)
        {
            // Read the document 1 node at a time looking for Config Variable tags.
            if (xmlReader.Read())
            {
                do
                {
                    MatchPropertyData propData;
                    string value;
                    string checkAttrib;
                        
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if(xmlReader.Name == "MatchProperty")
                        {
                            propData = new MatchPropertyData();

                            value = xmlReader.GetAttribute("value");
                            if((value != null) && (value.Length > 0))
                            {
                                propData.propName = value;
                                
                                // Only "true", in any case, turns query inclusion on; a missing or
                                // different value leaves it off.
                                checkAttrib = xmlReader.GetAttribute("includeInQuery");
                                if((checkAttrib != null) && (checkAttrib.Length > 0) 
									&& (String.Compare("true", checkAttrib, true) == 0))
                                {
                                    propData.bIncludeInQuery = true;
                                }
                                else
                                {
                                    propData.bIncludeInQuery = false;
                                }


                                propertyList.Add(propData);
                            }
                        }
                    }
                        // Stop if we are done with the config variables
                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        // MatchProperty end tags are passed over so entries written with separate
                        // closing tags still work; any other end tag ends this discipline's list.
                        if (xmlReader.Name != "MatchProperty")
                            break;
                    }

                } while (xmlReader.Read());
            }
        }
        /// <summary>
        /// Parses MatchOptions.xml from the directory in the OPM_DIR_WORKSPACE_SYSTEM configuration
        /// variable, adding one list per named Discipline element and stopping at the MatchOptions
        /// end tag.
        /// </summary>
        private void LoadOptionsFile()
        {
            // Force the Instance Manager to load
            BMECApi into = BMECApi.Instance;
            BMECInstanceManager bmim = BMECInstanceManager.Instance;

            // Note that this path must come from a API
            // A private usage of BMECInstanceManager
            string fileName;

            // The file name is appended directly, so the variable's value must end with a
            // directory separator for the path to resolve.
            fileName = BMECInstanceManager.FindConfigVariableName("OPM_DIR_WORKSPACE_SYSTEM") + "MatchOptions.xml";

            XmlTextReader xmlReader = new XmlTextReader(fileName);
            // A null resolver stops the reader from fetching external DTDs or entities that the
            // file refers to.
            xmlReader.XmlResolver = null;
            // Skip all of the whitespace
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;

            // Read the document 1 node at a time looking for Config Variable tags.
            if (xmlReader.Read())
            {
                do
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if(xmlReader.Name == "Discipline")
                        {
                            string name;

                            name = xmlReader.GetAttribute("name");
                            if((name != null) && (name.Length > 0))
                            {
                                List<MatchPropertyData> properties = new List<MatchPropertyData>();

                                LoadPropertyList(properties, xmlReader);

                                // Dictionary.Add throws on a repeated key, so each Discipline name
                                // must appear only once in the file.
                                _properties.Add(name,properties);
                            }
                        }
                    }
                        // Stop if we are done with the config variables
                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        if (xmlReader.Name == "MatchOptions")
                            break;
                    }
                } while (xmlReader.Read());
                xmlReader.Close();
            }
            else
            {
                xmlReader.Close();
            }
        }

        /// <summary>
        /// Copies recursively: primitives through their string form, structs member by member and
        /// arrays element by element. A read-only source primitive is left unchanged, and a value
        /// that is already equal is not rewritten.
        /// </summary>
        private void CopyValue(IECPropertyValue source, IECPropertyValue target)
        {
            if(source.IsPrimitive)
            {
                if(source.IsReadOnly)
                    return;
                
                // Both null leaves the target as it is, a null source clears the target, and
                // otherwise the source string is written unless the two strings already match.
                if(source.IsNull && target.IsNull)
                    return;
                else if(source.IsNull && !target.IsNull)
                    target.SetToNull();
                else if(!source.IsNull && target.IsNull)
                    target.StringValue = source.StringValue;
                else if(source.StringValue != target.StringValue)
                    target.StringValue = source.StringValue;
            }
            else if(source.IsStruct)
            {
                CopyStruct((IECNamedValueContainer)source,(IECNamedValueContainer)target);
            }
            else if(source.IsArray)
            {
                CopyArray((IECArrayValue)source,(IECArrayValue)target);
            }

        }

        /// <summary>
        /// Walks both containers in step and pairs members by position, not by name, stopping when
        /// either side runs out. For example, with 3 source members and 5 target members, the third
        /// pass copies source 3, the source move then fails, and only the first 3 target members
        /// change.
        /// </summary>
        private void CopyStruct(IECNamedValueContainer source, IECNamedValueContainer target)
        {
            IEnumerator sourceEnum = source.GetEnumerator(true);
            IEnumerator targetEnum = target.GetEnumerator(true);
            IECPropertyValue propSource;
            IECPropertyValue propTarget;

            sourceEnum.Reset();
            targetEnum.Reset();

            if(!sourceEnum.MoveNext())
                return;

            while(targetEnum.MoveNext())
            {
                propSource = (IECPropertyValue)sourceEnum.Current;
                propTarget = (IECPropertyValue)targetEnum.Current;

                CopyValue(propSource,propTarget);

                if(!sourceEnum.MoveNext())
                    break;  
            }
        }

        /// <summary>
        /// Resizes the target first so the indexes line up. A 4-element source with a 6-element
        /// target drops the last 2 target elements; with a 2-element target, 2 elements are added.
        /// Then all 4 are copied.
        /// </summary>
        private void CopyArray(IECArrayValue source, IECArrayValue target)
        {
            int i;
        
            // Make the target match the size of the source
            while(source.Count < target.Count)
                target.RemoveAt(target.Count -1);
            while(source.Count > target.Count)
                target.Add();

            // For each remaining element copy from source to target
            for(i=0;i < source.Count; i++)
                CopyValue(source[i],target[i]);
        }

        /// <summary>
        /// Options load during construction, so reading MatchOptions.xml happens once per tool and
        /// any read error comes from the constructor.
        /// </summary>
        public BMECInstanceMatchTool()
        {
            _properties = new Dictionary<string, List<MatchPropertyData>>();
            LoadOptionsFile();
        }

        
        /// <summary>
        /// Needs Source, Target and a non-empty discipline, and clears macthedProperties before
        /// filling it. Target is changed in place; the clone taken first is what the differences
        /// are measured against.
        /// </summary>
        public MatchStatus FindMatches(string discipline, List<string> macthedProperties, List<string> queryProperties)
        {
            IEnumerator<IECProperty> propEnum;

            // Verify we have the parameters we need
			if(_source == null || _target == null)
				return MatchStatus.ParameterError;

            if (string.IsNullOrEmpty(discipline))
                return MatchStatus.ParameterError;

            if (macthedProperties == null)
                return MatchStatus.ParameterError;
            else
                macthedProperties.Clear();

            _discipline = discipline;
			
			MatchStatus status = MatchStatus.NoMatches;
			
			IECInstance source = _source;
			IECInstance target = _target;
            // The clone keeps the target's values from before the copy for the comparison after
            // the loop.
            IECInstance targetOriginal = (IECInstance)target.Clone();
			
			List<MatchPropertyData> listProperties;
			
			
            // Iterates the target's class properties, so a property that exists only on the source
            // class is never considered.
            propEnum = target.ClassDefinition.GetEnumerator();
            while(propEnum.MoveNext())
            {
                IECProperty property = propEnum.Current;

                if(MatchProperty(source,property))
                {
					CopyValue(source[(string)property.Name],target[(string)property.Name]);

					status = MatchStatus.MatchesFound;
                }
            }
            ECInstanceDifferences.DifferenceList diffs;
			
			// In the case where the matching on the selected fields results in no processing,
			// find out if the Equipments are the same (ignoring the matching criteria above).
			diffs = ECInstanceDifferences.GetInstanceDifferences(targetOriginal, _target);
			
			// An empty difference list overrides MatchesFound: copying listed properties whose
			// values were already equal reports NoDifference.
			if(diffs != null && diffs.IsEmpty)
				status = MatchStatus.NoDifference;
			
			if(status == MatchStatus.MatchesFound)
			{
				listProperties = _properties[_discipline];
				// Reports only properties that really changed and that the discipline lists. A
				// listed property flagged for query goes into both lists; any other goes only into
				// macthedProperties.
				foreach (string prop in diffs.DifferenceAccessStrings)
                {
					foreach(MatchPropertyData propData in listProperties)
					{
						if(string.Compare(propData.propName,prop,true) == 0)
						{
							macthedProperties.Add(prop);
							
							if(!propData.bIncludeInQuery)
								break;
                            
							queryProperties.Add(prop);
							break;
						}
					}
                }
			}
            return status;
        }
		
		/// <summary>
		/// Must be set, as Target must, before FindMatches, which otherwise returns ParameterError.
		/// </summary>
		public IECInstance Source
		{
			get { return _source; }
			set { _source = value; }
		}
		
		/// <summary>
		/// The instance that FindMatches writes the copied values into.
		/// </summary>
		public IECInstance Target
		{
			get { return _target; }
			set { _target = value; }
		}
        

        #region IDisposable Members

		
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseResources();
            }
        }
        #endregion
    }
}
