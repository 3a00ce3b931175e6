// Stand-in for Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor (EC framework UI): the property grid's descriptor
// of one EC property over the instances shown at once; enumerating it gives that property's value in each instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public class ECEnumerablePropertyDescriptor : PropertyDescriptor, IEnumerable<IECPropertyValue>
    {
        readonly List<IECPropertyValue> values;

        public ECEnumerablePropertyDescriptor(string name, IEnumerable<IECPropertyValue> values) : base(name, new Attribute[0])
        {
            this.values = values.ToList();
        }

        /// <summary>The value of the first instance.</summary>
        public IECPropertyValue FirstPropertyValue => values.FirstOrDefault();

        public IEnumerator<IECPropertyValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override Type ComponentType => typeof(IECInstance);
        public override bool IsReadOnly => false;
        public override Type PropertyType => FirstPropertyValue?.NativeValue?.GetType() ?? typeof(string);
        public override bool CanResetValue(object component) => false;
        public override object GetValue(object component) => FirstPropertyValue?.NativeValue;
        public override void ResetValue(object component) { }
        public override void SetValue(object component, object value)
        {
            foreach (var value1 in values) value1.NativeValue = value;
        }
        public override bool ShouldSerializeValue(object component) => false;
    }
}
