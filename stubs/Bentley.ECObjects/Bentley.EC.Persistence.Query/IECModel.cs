// Stand-in for Bentley.EC.Persistence.Query.IECModel (EC framework: queries: the model a query is evaluated on).
namespace Bentley.EC.Persistence.Query
{
    public interface IECModel
    {
    }
}
