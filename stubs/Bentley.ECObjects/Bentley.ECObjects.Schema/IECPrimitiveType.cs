// Stand-in for Bentley.ECObjects.Schema.IECPrimitiveType (EC framework): a primitive EC type (string, int, double, ...).
namespace Bentley.ECObjects.Schema
{
    public interface IECPrimitiveType : IECType
    {
        /// <summary>The CLR type values of this type are held in.</summary>
        System.Type NativeCLRType { get; }
    }
}
