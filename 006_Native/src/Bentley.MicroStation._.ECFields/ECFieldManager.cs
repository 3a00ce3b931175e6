/*
 * Keeps one shared list of field handlers, built on first use of Instance, and answers lookups
 * against it: by evaluator ID for a handler or its editor, or by each handler's HandlesField test
 * for an evaluator. CreateField builds a new ECField from a three-part property expression.
 * LoadFromPersistentFormat rebuilds a saved field by reading a MemoryBlock in a fixed order. Both
 * build the field's data first and then pass any format to the evaluator.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace ObneVik
    {
    /*======================================================================+
    |   Class ECFieldManager
    |   Holds the field handlers (each an evaluator and an editor, found by
    |   its evaluator ID), creates fields and reads saved fields back.
    +======================================================================*/
    public class ECFieldManager
        {
        /// <summary>
        /// Set on the first read of Instance and then reused.
        /// </summary>
        private static ECFieldManager s_instance;
        private ArrayList m_handlers = new ArrayList ();

        /// <summary>
        /// The list order matters: GetFieldHandler and GetFieldEvaluator return the first match, so
        /// an earlier handler wins over a later one that matches the same ID or field.
        /// </summary>
        private ECFieldManager ()
            {
            m_handlers.Add (new ECElementPropertiesHandler ());
            m_handlers.Add (new ECPrintDefinitionPropertiesHandler ());
            m_handlers.Add (new ECPrintSetPropertiesHandler ());
            m_handlers.Add (new LinkPropertiesHandler ());
            m_handlers.Add (new PlaceHolderLinkFieldHandler ());
            m_handlers.Add (new PlaceHolderCellFieldHandler ());
            m_handlers.Add (new PlaceholderDgnSignatureCellFieldHandler ());
            }

        public static ECFieldManager Instance
            {
            get
                {
                if (null == s_instance)
                    s_instance = new ECFieldManager ();
                return s_instance;
                }
            }

        /// <summary>The registered IFieldHandlers.</summary>
        public ArrayList Handlers
            {
            get { return m_handlers; }
            }

        /// <summary>
        /// string.Compare returns 0 only for equal strings; a null evaluatorID matches only a
        /// handler whose EvaluatorID is also null. Returns null when nothing matches.
        /// </summary>
        public IFieldHandler GetFieldHandler (string evaluatorID)
            {
            foreach (IFieldHandler handler in m_handlers)
                {
                if (0 == string.Compare (evaluatorID, handler.EvaluatorID))
                    return handler;
                }
            return null;
            }

        public IFieldEditor GetFieldEditor (string evaluatorID)
            {
            IFieldHandler handler = GetFieldHandler (evaluatorID);
            // Null when no handler has the ID.
            return null == handler ? null : handler.FieldEditor;
            }

        /// <summary>
        /// Matches by the handler's own HandlesField test rather than by ID, taking the first
        /// handler in list order that accepts the field.
        /// </summary>
        public IFieldEvaluator GetFieldEvaluator (ECField field)
            {
            foreach (IFieldHandler handler in m_handlers)
                {
                if (handler.HandlesField (field))
                    return handler.FieldEvaluator;
                }
            return null;
            }

        /// <summary>The expression of a property: "Enabler::Class::AccessString".</summary>
        public string FormatPropertyExpression (string enabler, string className, string accessString)
            {
            if (null == className || null == accessString)
                return null;
            // A null enabler concatenates as empty, so (null, "C", "A") gives "::C::A", which
            // CreateField still splits into three parts.
            return enabler + "::" + className + "::" + accessString;
            }

        /*------------------------------------------------------------------------------**//**
        * @description Create a field of an evaluator for the property that the expression
        *   names (see FormatPropertyExpression), with its format given as the XML string
        *   GetPersistentString writes (or null/empty for the default format).
        +---------------+---------------+---------------+---------------+---------------+------*/
        public ECField CreateField (string evaluatorId, string expression, string format, IntPtr modelRef)
            {
            IFieldHandler handler = GetFieldHandler (evaluatorId);
            if (null == handler)
                return null;

            ECField field = new ECField (evaluatorId, modelRef);
            // StringSplitOptions.None keeps empty parts, so "::C::A" gives three parts. An access
            // string containing "::" gives more than three, e.g. "E::C::A::B" gives four, and the
            // method returns null.
            string[] parts = expression.Split (new string[] { "::" }, StringSplitOptions.None);
            if (3 != parts.Length)
                return null;
            field.SetData ("Enabler", parts[0]);
            field.SetData ("Class", parts[1]);
            field.SetData ("Access", parts[2]);

            // With a null or empty format, InitializeField is not called; the key passed is always
            // null here.
            if (!string.IsNullOrEmpty (format))
                handler.FieldEvaluator.InitializeField (field, format, null);
            return field;
            }

        /// <summary>Read a field that ECField.SaveToPersistentFormat wrote; its dependent
        ///   elements are found by ID in the active model.</summary>
        public ECField LoadFromPersistentFormat (IntPtr persistentFormat, int length, IntPtr modelRef)
            {
            // The reads must follow the order SaveToPersistentFormat writes: evaluator ID, data
            // dictionary, an Int16 dependent count, then for each dependent an Int64 element ID
            // and an expression, then the key, a flag byte, and either a byte array or a format
            // string.
            byte[] bytes = new byte[length];
            Marshal.Copy (persistentFormat, bytes, 0, length);
            MemoryBlock block = new MemoryBlock ();
            block.SetReadBuffer (bytes);

            ECField field = new ECField (block.ReadString (), modelRef);
            field.LoadDataDictionaryFromString (block.ReadString ());

            // Elements are looked up in the active model, not in modelRef. Whatever
            // FindElementByID returns is stored, and ElementID reports 0 when that is null.
            ModelReference model = ModelReference.Active;
            int count = block.ReadInt16 ();
            for (int i = 0; i < count; i++)
                {
                Element element = model.FindElementByID (block.ReadInt64 ());
                field.AddDependentElement (new ECFieldElement (field, element, block.ReadString ()));
                }

            string key = block.ReadString ();
            // An empty saved key is passed to InitializeField as null.
            if (0 == key.Length)
                key = null;
            // The evaluator is chosen only after the data and dependents are loaded, so
            // HandlesField tests the complete field.
            IFieldEvaluator evaluator = GetFieldEvaluator (field);
            // A flag of 1 means a binary format and any other value means a string format. The
            // data is still read when no evaluator is found, and is then dropped.
            if (1 == block.ReadByte ())
                {
                byte[] binary = block.ReadByteArray ();
                if (null != evaluator)
                    evaluator.InitializeField (field, binary, key);
                }
            else
                {
                string format = block.ReadString ();
                if (null != evaluator && 0 != format.Length)
                    evaluator.InitializeField (field, format, key);
                }
            return field;
            }
        }
    }
