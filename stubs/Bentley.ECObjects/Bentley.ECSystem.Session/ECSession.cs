// Stand-in for Bentley.ECSystem.Session.ECSession (EC framework): the session that repository connections are opened in.
namespace Bentley.ECSystem.Session
{
    public class ECSession
    {
        /// <summary>The session's id.</summary>
        public string ID { get; } = System.Guid.NewGuid().ToString();

        readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>Names a value in the session (e.g. the application that owns it).</summary>
        public void Add(string key, object value) => values[key] = value;

        public object this[string key] => values.TryGetValue(key, out var value) ? value : null;

        internal void Clear() => values.Clear();
    }
}
