// Stand-in for the EC framework's primitive types: a named EC type carrying the CLR type its values are held in.
using System;
using System.Globalization;

namespace Bentley.ECObjects.Schema
{
    public class ECPrimitiveType : ECType, IECPrimitiveType
    {
        public ECPrimitiveType(string name, Type valueType) : base(name)
        {
            ValueType = valueType;
        }

        /// <summary>The CLR type values of this EC type are held in.</summary>
        public Type ValueType { get; }
        public Type NativeCLRType => ValueType;

        /// <summary>Converts a value (or its string form) to this type's CLR type; null stays null.</summary>
        public virtual object Convert(object value)
        {
            if (value == null || ValueType.IsInstanceOfType(value)) return value;
            if (value is string text)
            {
                if (ValueType == typeof(string)) return text;
                if (ValueType == typeof(bool)) return bool.Parse(text);
                if (ValueType == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture);
        }

        public override string ToString() => Name;
    }
}
