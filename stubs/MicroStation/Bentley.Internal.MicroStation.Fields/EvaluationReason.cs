// Stand-in for Bentley.Internal.MicroStation.Fields.EvaluationReason (MicroStation fields): why the host asks a field
// for its value.
namespace Bentley.Internal.MicroStation.Fields
{
    public enum EvaluationReason
    {
        None = 0,
        Unknown = 1,
        Unconditional = 2,
        FullMetadataEvaluation = 3,
    }
}
