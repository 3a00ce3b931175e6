using System;
using System.Collections;
using System.Xml;

using Bentley.Internal.MicroStation.Fields;

namespace ObneVik
    {
    /*======================================================================+
    |   Class ECField
    |   A field in text whose value is an EC property of a target. The
    |   field holds its evaluator ID, a data dictionary (Enabler, Class,
    |   Access, AC_* and the handlers' own keys), its dependent elements
    |   and the information its handler keeps about it.
    +======================================================================*/
    public class ECField : Field
        {
        private string      m_evaluatorID;
        private IntPtr      m_modelRef;
        private Hashtable   m_data = new Hashtable ();
        private ArrayList   m_dependents = new ArrayList ();

        public ECField (string evaluatorID, IntPtr modelRef)
            {
            m_evaluatorID = evaluatorID;
            m_modelRef = modelRef;
            }

        public string EvaluatorID
            {
            get { return m_evaluatorID; }
            set { m_evaluatorID = value; }
            }

        public IntPtr ModelRef
            {
            get { return m_modelRef; }
            }

        /// <summary>What the field's handler keeps about the field (its property and format).</summary>
        public object HandlerInfo;

        /// <summary>The save time of the target file when the field was last evaluated.</summary>
        public long TargetFileSaveTime;

        public string CachedPersistenceKey;
        public object CachedPersistentFormatInformation;

        public object GetData (string key)
            {
            return m_data[key];
            }

        public void SetData (string key, object value)
            {
            // A null value removes the key, so the table never holds null and GetData returns null
            // for both unset and removed keys.
            if (null == value)
                m_data.Remove (key);
            else
                m_data[key] = value;
            }

        public ECFieldElement GetDependentElement (uint index)
            {
            // An index past the end gives null rather than throwing.
            return index < m_dependents.Count ? (ECFieldElement)m_dependents[(int)index] : null;
            }

        public void AddDependentElement (ECFieldElement element)
            {
            m_dependents.Add (element);
            }

        /// <summary>Take over the evaluator, data, dependents and handler information of another field.</summary>
        public void CopyContents (ECField source)
            {
            m_evaluatorID = source.m_evaluatorID;
            m_modelRef = source.m_modelRef;
            // Clone is shallow: the table and list are new, but their values and ECFieldElement
            // objects stay shared with the source.
            m_data = (Hashtable)source.m_data.Clone ();
            m_dependents = (ArrayList)source.m_dependents.Clone ();
            HandlerInfo = source.HandlerInfo;
            TargetFileSaveTime = source.TargetFileSaveTime;
            // The cache belongs to the source's state, so it is cleared here and not carried over
            // to the copy.
            CachedPersistenceKey = null;
            CachedPersistentFormatInformation = null;
            }

        /// <summary>The string entries of the data dictionary as XML.</summary>
        public string ExtractStringFromDataDictionary ()
            {
            XmlDocument document = new XmlDocument ();
            XmlElement root = document.CreateElement ("Data");
            document.AppendChild (root);
            foreach (DictionaryEntry entry in m_data)
                {
                // Only string values are written. Other values are not saved, so they do not
                // survive a round trip through this XML.
                string value = entry.Value as string;
                if (null == value)
                    continue;
                XmlElement item = document.CreateElement ("Item");
                item.SetAttribute ("Key", (string)entry.Key);
                item.InnerText = value;
                root.AppendChild (item);
                }
            return root.OuterXml;
            }

        public void LoadDataDictionaryFromString (string data)
            {
            // A null or empty string leaves the data dictionary unchanged.
            if (string.IsNullOrEmpty (data))
                return;
            XmlDocument document = new XmlDocument ();
            document.LoadXml (data);
            // Loaded entries are merged over the current data without clearing it first, and every
            // loaded value comes back as a string.
            foreach (XmlElement item in document.DocumentElement.GetElementsByTagName ("Item"))
                m_data[item.GetAttribute ("Key")] = item.InnerText;
            }

        public string GetValueDisplayString (EvaluationReason reason)
            {
            IFieldEvaluator evaluator = ECFieldManager.Instance.GetFieldEvaluator (this);
            // With no evaluator for this field there is no display string.
            if (null == evaluator)
                return null;
            return evaluator.GetValueDisplayString (this, reason);
            }

        /*------------------------------------------------------------------------------**//**
        * @description Write the field: evaluator, data dictionary, the dependent elements
        *   (ID and expression), then the persistence key and the format (binary if the handler gives
        *   one, else the XML string).
        +---------------+---------------+---------------+---------------+---------------+------*/
        public void SaveToMemoryBlock (MemoryBlock block)
            {
            block.WriteString (m_evaluatorID);
            block.WriteString (ExtractStringFromDataDictionary ());

            // The reader must read the count as 16 bits to stay aligned with what follows.
            block.WriteInt16 ((short)m_dependents.Count);
            foreach (ECFieldElement dependent in m_dependents)
                {
                block.WriteInt64 (dependent.ElementID);
                block.WriteString (dependent.ExpressionString);
                }

            IFieldEvaluator evaluator = ECFieldManager.Instance.GetFieldEvaluator (this);
            byte[] binary = null == evaluator ? null : evaluator.GetPersistentBinary (this);
            // The key is asked for after the binary because the evaluator is told whether a binary
            // form exists.
            string key = null == evaluator ? null : evaluator.GetPersistenceKey (this, null != binary);
            block.WriteString (key);
            if (null != binary)
                {
                // The flag byte tells the reader which form follows: 1 for a byte array, 0 for a
                // string.
                block.WriteByte (1);
                block.WriteByteArray (binary);
                }
            else
                {
                block.WriteByte (0);
                block.WriteString (null == evaluator ? null : evaluator.GetPersistentString (this));
                }
            }

        /// <summary>The field as the bytes SaveToMemoryBlock writes.</summary>
        public byte[] SaveToPersistentFormat ()
            {
            MemoryBlock block = new MemoryBlock (100);
            SaveToMemoryBlock (block);
            byte[] result = new byte[block.Size];
            // Rewind so the reads start at the first written byte, and Size bytes cover everything
            // written.
            block.Offset = 0;
            for (int i = 0; i < result.Length; i++)
                result[i] = block.ReadByte ();
            return result;
            }
        }
    }
