/*
 * Keeps the material control's saved view preference, a single integer property "ShowListView", in
 * an ECInstance stored in MaterialControlState.xml. The constructor loads it through
 * ApplicationStateIO.ReadFromXMLStream; if nothing usable comes back, it creates a new instance
 * with the value 0. The DisplayAsListView setter marks the state dirty, and Save writes it back
 * only when it is dirty.
 */
using Bentley.MicroStation.MaterialControl;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.MaterialControl
{
    public class MaterialControlState
    {
        ECSchema                m_schema;
        string                  m_StateFileName;
        IECInstance             m_instance;
        bool                    m_dirty;

        /// <summary>
        /// The schema is built on first access and cached. It has one class, "State", with one
        /// integer property, "ShowListView". Reading the file uses this same schema, so the saved
        /// XML has to match these names.
        /// </summary>
        public IECSchema        Schema
                                {
                                get
                                    {
                                    if (null == m_schema)
                                        {
                                        m_schema = new ECSchema ("MaterialControlState", 1, 1, null);
                                        ECClass         newClass = new ECClass ("State");

                                        IECProperty     newProperty = new ECProperty ("ShowListView", ECObjects.ECObjects.IntegerType);
                                        newClass.Add (newProperty);
                                        m_schema.AddClass (newClass);
                                        m_schema.TrimToSize ();
                                        }
                                    return m_schema;
                                    }
                                }
        public string           StateFileName
                                {
                                get { return m_StateFileName; }
                                }
        public MaterialControlState ()
            {
            m_StateFileName = "MaterialControlState";
            // The result is null when the XML file is missing, empty or unparseable, which leads
            // to the default instance below.
            m_instance = ApplicationStateIO.ReadFromXMLStream (m_StateFileName, Schema);
            m_dirty = false;

            if (null == m_instance)
                {
                m_instance = Schema.GetClass ("State").CreateInstance ();
                m_instance["ShowListView"].IntValue = 0;
                }
            }

        public void Save ()
            {
            IECInstance     instanceToSave = m_instance;

            // The file is only written after a setter has run; the dirty flag is cleared
            // afterwards in every case.
            if (null != instanceToSave && m_dirty)
                {
                ApplicationStateIO.WriteToXMLStream (m_StateFileName, instanceToSave);
                }
            m_dirty = false;
            }

        public int DisplayAsListView
            {
            // Passes 0 as the default, which matches the value given to a newly created instance.
            get { return ECInstanceHelper.GetInstanceIntValue (m_instance, "ShowListView", 0); }
            set
                    {
                    // The flag is set even when the new value equals the old one, so the next Save
                    // rewrites the file anyway.
                    m_dirty = true;
                    m_instance.GetPropertyValue ("ShowListView").IntValue = value;
                    }
            }

        }

}
