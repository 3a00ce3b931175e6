/*
 * Evaluates EC expressions stored in a custom attribute on schema properties, then either writes
 * the results back into instances or returns them as strings. Each method builds an ECContext from
 * the given instances and binds each one to a symbol name (THIS, a NAME value or a hashtable key).
 * It then hands that context to an ECEvaluator. The two fields set by the constructor name the
 * custom attribute class and the property inside it that holds the expression text. Evaluate walks
 * a class's properties and stores results through SetPropertyValue, while the EvaluateExpression
 * overloads look up one property and report its result.
 */
namespace Bentley.Plant.Utilities
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Bentley.ECObjects;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Expressions;

    public class ECExpressionEvaluator
    {
        /// <summary>
        /// Name of the custom attribute read from each property by every evaluation method; the
        /// parameterless constructor leaves it empty.
        /// </summary>
        private string m_Attrib = "";
        /// <summary>
        /// Name of the property inside that custom attribute that holds the expression text, either
        /// a single string or an array of candidate strings tried in order.
        /// </summary>
        private string m_Property = "";

        #region Constructor
        public ECExpressionEvaluator() { }
        /// <summary>
        /// Attrib names the custom attribute and Prop the property within it; both must be set for
        /// any method to find expressions.
        /// </summary>
        public ECExpressionEvaluator(string Attrib, string Prop) { m_Attrib = Attrib; m_Property = Prop; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the per-instance Evaluate on each instance whose class name is found in Schema and
        /// skips the others without error; the schema's class, not the instance's own definition,
        /// supplies the properties scanned.
        /// </summary>
        public void Evaluate(IECSchema Schema, ICollection<IECInstance> ECClassInstanceList)
        {
            foreach (IECInstance ECClassInstance in ECClassInstanceList)
            {
                if (Schema[ECClassInstance.ClassDefinition.Name] != null)
                    Evaluate(Schema[ECClassInstance.ClassDefinition.Name], ECClassInstance);
            }
        }

        /// <summary>
        /// Fills properties of ECClassInstance in place from the expressions on ECClass's
        /// properties. Only this one instance is in the context, bound as THIS, so expressions can
        /// read its own values. Returns quietly when either argument is null.
        /// </summary>
        public void Evaluate(IECClass ECClass, IECInstance ECClassInstance)
        {
            try
            {
                if (ECClass == null)
                    return;
                if (ECClassInstance == null)
                    return;

                ECInstanceList ECInternalInstances = new ECInstanceList();
                ECInternalInstances.Add(ECClassInstance);

                // The context and THIS symbol are built once and reused for every property of the
                // class.
                ECContext Context = new ECContext(ECInternalInstances);
                InstanceListSymbol symbol = new InstanceListSymbol("THIS", ECInternalInstances);
                Context.AddSymbol(symbol);

                ECEvaluator evaluator = new ECEvaluator(Context);

                // Properties without the custom attribute, or whose attribute value is missing,
                // null or empty, are left unchanged.
                foreach (IECProperty ECClassProp in ECClass)
                {
                    IECInstance instance = ECClassProp.GetCustomAttributes(m_Attrib);
                    if (instance != null)
                    {
                        IECPropertyValue propValue = instance[m_Property];
                        if (propValue != null)
                            if (!propValue.IsNull)
                            {
                                // An array holds fallbacks tried in order: the first non-empty
                                // entry whose result does not print as NULL is written and the
                                // rest are skipped. For example, with entries empty, A and B, the
                                // empty one is skipped, A is evaluated, and B is tried only if A
                                // prints as NULL.
                                if (propValue.IsArray)
                                {
                                    IECArrayValue arrayVal = (IECArrayValue)propValue;
                                    foreach (IECPropertyValue value in arrayVal)
                                    {
                                        string strValue = value.StringValue;
                                        if (strValue != "")
                                        {
                                            ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                            if (result.NativeValue.ToString() != "NULL")
                                            {
                                                SetPropertyValue(ECClassInstance, ECClassProp.Name, result.NativeValue.ToString());
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A single expression is written without the NULL check used
                                    // for arrays, and unlike the EvaluateExpression overloads it
                                    // is evaluated even when it contains no dot.
                                    string strValue = propValue.StringValue;
                                    if (strValue != "")
                                    {
                                        ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                        SetPropertyValue(ECClassInstance, ECClassProp.Name, result.NativeValue.ToString());
                                    }
                                }
                            }
                    }
                }
            }
            catch
            {
                // Rethrows with the original stack trace, so evaluation or conversion errors reach
                // the caller.
                throw;
            }
        }

        /// <summary>
        /// Binds the one instance as THIS and delegates to the Hashtable overload, which also uses
        /// it to find the class and property whose expression is read.
        /// </summary>
        public string EvaluateExpression(IECSchema Schema, IECProperty Prop, IECInstance IECInstance)
        {
            Hashtable ECInstances = new Hashtable();
            ECInstances.Add("THIS", IECInstance);
            return EvaluateExpression(Schema, Prop, ECInstances, IECInstance);
        }

        /// <summary>
        /// Binds the source instance under the text of its NAME property, so expressions refer to
        /// it by that name, while the target instance decides whose class and property expression
        /// is read; Hashtable.Add throws if that name is null.
        /// </summary>
        public string EvaluateExpression(IECSchema Schema, IECProperty Prop, IECInstance ECSourceInstance, IECInstance ECTargetInstance)
        {
            Hashtable hashTable = new Hashtable();
            hashTable.Add(ECSourceInstance.GetPropertyValue("NAME").StringValue, ECSourceInstance);
            return EvaluateExpression(Schema, Prop, hashTable, ECTargetInstance);
        }


        /// <summary>
        /// Same lookup as the string-returning overload, but reports through ECExpressionResult and
        /// returns true only when an expression was evaluated. False means no class, property,
        /// attribute or usable value, or that the text had no dot and was treated as a literal.
        /// </summary>
        public bool EvaluateExpression(IECSchema Schema, IECProperty Prop, Hashtable ECInstances, IECInstance ECClassInstance, ref string ECExpressionResult)
        {
            // Cleared first so a false return never leaves the caller's previous value in place.
            ECExpressionResult = "";

            try
            {
                ECInstanceList ECInternalInstances = new ECInstanceList();

                // Every instance goes into the context, and each is also bound alone under its
                // hashtable key, so an expression can name any of them.
                foreach (DictionaryEntry obj in ECInstances)
                    ECInternalInstances.Add((IECInstance)obj.Value);

                ECContext Context = new ECContext(ECInternalInstances);
                foreach (DictionaryEntry obj in ECInstances)
                {
                    ECInstanceList ECInst = new ECInstanceList();
                    ECInst.Add((IECInstance)obj.Value);
                    InstanceListSymbol symbol = new InstanceListSymbol(obj.Key.ToString(), ECInst);
                    Context.AddSymbol(symbol);
                }

                ECEvaluator evaluator = new ECEvaluator(Context);

                // The class is found by the instance's class name, and Prop is matched only by its
                // name in that class, so Prop may belong to another class object with the same
                // property name.
                IECClass ECClass = Schema[ECClassInstance.ClassDefinition.Name];
                if (ECClass == null)
                    return false;

                IECProperty ECProp = ECClass[((IECNamed)Prop).Name];
                if (ECProp == null)
                    return false;

                IECInstance instance = ECProp.GetCustomAttributes(m_Attrib);
                if (instance != null)
                {
                    IECPropertyValue propValue = instance[m_Property];
                    if (propValue == null)
                        return false;
                    if (propValue.IsNull)
                        return false;
                    if (propValue.IsArray)
                    {
                        IECArrayValue arrayVal = (IECArrayValue)propValue;
                        foreach (IECPropertyValue value in arrayVal)
                        {
                            string strValue = value.StringValue;
                            if (strValue != "")
                            {
                                // Text containing a dot is treated as an expression and text
                                // without one as a literal: THIS.Length is evaluated, 150 is taken
                                // as is, and 1.5 also contains a dot so it goes to the evaluator.
                                if (strValue.Contains("."))
                                {
                                    try
                                    {
                                        ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                        if (result.NativeValue.ToString() != "NULL")
                                        {
                                            ECExpressionResult = result.NativeValue.ToString();
                                            return true;
                                        }
                                    }
                                    catch { throw; }
                                }
                                else
                                {
                                    // A literal ends the search at once; the text is handed back
                                    // but the method reports false, so a false return can still
                                    // carry a value.
                                    ECExpressionResult = strValue;
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        string strValue = propValue.StringValue;
                        if (strValue != "")
                        {
                            // For a single value the result is returned with true even when it
                            // prints as NULL; text without a dot returns false and leaves
                            // ECExpressionResult empty, unlike the array branch.
                            if (strValue.Contains("."))
                            {
                                try
                                {
                                    ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                    ECExpressionResult = result.NativeValue.ToString();
                                    return true;
                                }
                                catch { throw; }
                            }
                            else
                                return false;
                        }
                    }
                }
            }
            catch { throw; }
            // Reached when the attribute is missing, the single value is empty, or every array
            // entry was empty or evaluated to NULL.
            return false;
        }

        /// <summary>
        /// Returns the evaluated expression for Prop as found on ECClassInstance's class, the raw
        /// text when it has no dot, or an empty string when nothing applies. Array entries are
        /// tried in order until one evaluates to something other than NULL or a literal is met.
        /// </summary>
        public string EvaluateExpression(IECSchema Schema, IECProperty Prop, Hashtable ECInstances, IECInstance ECClassInstance)
        {
            string ECExpressionResult = "";
            try
            {
                ECInstanceList ECInternalInstances = new ECInstanceList();

                foreach (DictionaryEntry obj in ECInstances)
                    ECInternalInstances.Add((IECInstance)obj.Value);

                ECContext Context = new ECContext(ECInternalInstances);
                foreach (DictionaryEntry obj in ECInstances)
                {
                    ECInstanceList ECInst = new ECInstanceList();
                    ECInst.Add((IECInstance)obj.Value);
                    InstanceListSymbol symbol = new InstanceListSymbol(obj.Key.ToString(), ECInst);
                    Context.AddSymbol(symbol);
                }

                ECEvaluator evaluator = new ECEvaluator(Context);

                IECClass ECClass = Schema[ECClassInstance.ClassDefinition.Name];
                // The context is already built by this point; a null Prop or a class missing from
                // Schema yields an empty string.
                if (ECClass == null || Prop == null)
                    return ECExpressionResult;

                IECProperty ECProp = ECClass[((IECNamed)Prop).Name];
                if (ECProp == null)
                    return ECExpressionResult;

                IECInstance instance = ECProp.GetCustomAttributes(m_Attrib);
                if (instance != null)
                {
                    IECPropertyValue propValue = instance.GetPropertyValue(m_Property);

                    if (propValue == null)
                        return "";
                    if (propValue.IsNull)
                        return "";
                    if (propValue.IsArray)
                    {
                        IECArrayValue arrayVal = (IECArrayValue)propValue;
                        foreach (IECPropertyValue value in arrayVal)
                        {
                            string strValue = value.StringValue;
                            if (strValue != "")
                            {
                                if (strValue.Contains("."))
                                {
                                    try
                                    {
                                        ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                        if (result.NativeValue.ToString() != "NULL")
                                        {
                                            ECExpressionResult = result.NativeValue.ToString();
                                            // Stops at the first non-NULL result; if every entry
                                            // gives NULL, the initial empty string is returned.
                                            break;
                                        }
                                    }
                                    catch { throw; }
                                }
                                else
                                    return strValue;
                            }
                        }
                    }
                    else
                    {
                        string strValue = propValue.StringValue;
                        if (strValue != "")
                        {
                            if (strValue.Contains("."))
                            {
                                try
                                {
                                    ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                    // Unlike the array case, a single expression's result is
                                    // returned even when it prints as NULL.
                                    ECExpressionResult = result.NativeValue.ToString();
                                }
                                catch { throw; }
                            }
                            else
                                return strValue;
                        }
                    }
                }
            }
            catch { throw; }
            return ECExpressionResult;
        }

        /// <summary>
        /// Evaluates a caller-supplied expression against the instances in ECInstances, each
        /// reachable by its key. Empty input gives an empty string, text without a dot comes back
        /// unchanged, and a NULL result also gives an empty string.
        /// </summary>
        public string EvaluateGivenExpression(Hashtable ECInstances, string ECExpression)
        {
            string ECExpressionResult = "";
            try
            {
                ECInstanceList ECInternalInstances = new ECInstanceList();

                foreach (DictionaryEntry obj in ECInstances)
                    ECInternalInstances.Add((IECInstance)obj.Value);

                ECContext Context = new ECContext(ECInternalInstances);
                foreach (DictionaryEntry obj in ECInstances)
                {
                    ECInstanceList ECInst = new ECInstanceList();
                    ECInst.Add((IECInstance)obj.Value);
                    InstanceListSymbol symbol = new InstanceListSymbol(obj.Key.ToString(), ECInst);
                    Context.AddSymbol(symbol);
                }

                ECEvaluator evaluator = new ECEvaluator(Context);

                if (ECExpression != "")
                {
                    if (ECExpression.Contains("."))
                    {
                        try
                        {
                            ECEvaluationResult result = evaluator.EvaluateValueExpression(ECExpression);
                            if (result.NativeValue.ToString() != "NULL")
                                ECExpressionResult = result.NativeValue.ToString();
                        }
                        catch { throw; }
                    }
                    else
                        return ECExpression;
                }
            }
            catch { throw; }
            return ECExpressionResult;
        }

        /// <summary>
        /// Reads the expression straight from PropClass's custom attribute, with no class lookup
        /// through Schema, and evaluates it against ECInstances using the same array, literal and
        /// NULL rules as the overload that takes an instance.
        /// </summary>
        public string EvaluateExpression(IECSchema Schema, IECProperty PropClass, Hashtable ECInstances)
        {
            string ECExpressionResult = "";
            try
            {
                if (PropClass == null)
                    return ECExpressionResult;

                ECInstanceList ECInternalInstances = new ECInstanceList();
                foreach (DictionaryEntry obj in ECInstances)
                    ECInternalInstances.Add((IECInstance)obj.Value);

                ECContext Context = new ECContext(ECInternalInstances);
                foreach (DictionaryEntry obj in ECInstances)
                {
                    ECInstanceList ECInst = new ECInstanceList();
                    ECInst.Add((IECInstance)obj.Value);
                    InstanceListSymbol symbol = new InstanceListSymbol(obj.Key.ToString(), ECInst);
                    Context.AddSymbol(symbol);
                }

                ECEvaluator evaluator = new ECEvaluator(Context);

                IECInstance instance = PropClass.GetCustomAttributes(m_Attrib);
                if (instance != null)
                {
                    IECPropertyValue propValue = instance[m_Property];
                    if (propValue == null)
                        return "";
                    if (propValue.IsNull)
                        return "";
                    if (propValue.IsArray)
                    {
                        IECArrayValue arrayVal = (IECArrayValue)propValue;
                        foreach (IECPropertyValue value in arrayVal)
                        {
                            string strValue = value.StringValue;
                            if (strValue != "")
                            {
                                if (strValue.Contains("."))
                                {
                                    try
                                    {
                                        ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                        if (result.NativeValue.ToString() != "NULL")
                                        {
                                            ECExpressionResult = result.NativeValue.ToString();
                                            break;
                                        }
                                    }
                                    catch { throw; }
                                }
                                else
                                    return strValue;
                            }
                        }
                    }
                    else
                    {
                        string strValue = propValue.StringValue;
                        if (strValue != "")
                        {
                            if (strValue.Contains("."))
                            {
                                try
                                {
                                    ECEvaluationResult result = evaluator.EvaluateValueExpression(strValue);
                                    ECExpressionResult = result.NativeValue.ToString();
                                }
                                catch { throw; }
                            }
                            else
                                return strValue;
                        }
                    }
                }
            }
            catch { throw; }
            return ECExpressionResult;
        }

        /// <summary>
        /// Writes propertyValue into the named property, converting by the property's type name:
        /// double and integer go through Converter, and anything else is stored as text. An empty
        /// or null value writes nothing but still returns the instance; a null instance or empty
        /// name returns null.
        /// </summary>
        public IECInstance SetPropertyValue(IECInstance ECClassInstance, string propertyName, string propertyValue)
        {
            IECPropertyValue value = null;
            if (propertyValue == "")
                propertyValue = null;

            if (ECClassInstance == null || propertyName == null || string.Empty == propertyName)
                return null;

            if (propertyName != "")
            {
                value = ECClassInstance[propertyName];
                string strValtype = value.Type.ToString();
                switch (strValtype.ToLower())
                {
                    case "double":
                        if (propertyValue != null)
                            value.DoubleValue = Converter.ToDouble(propertyValue);
                        break;
                    case "integer":
                        if (propertyValue != null)
                            value.IntValue = Converter.ToInt(propertyValue);
                        break;
                    default:
                        if (propertyValue != null)
                            value.StringValue = propertyValue;
                        break;
                }
            }
            return ECClassInstance;
        }

        #endregion
    }
}
