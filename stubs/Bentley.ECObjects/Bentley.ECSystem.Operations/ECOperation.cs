// Stand-in for Bentley.ECSystem.Operations.ECOperation (EC framework): one operation of a sequence run with a commit
// or query; the providers here take the sequences without running any.
namespace Bentley.ECSystem.Operations
{
    public abstract class ECOperation
    {
        /// <summary>Whether a provider that does not support the operation skips it instead of failing.</summary>
        public bool IgnoreIfNotSupported { get; set; }
    }
}
