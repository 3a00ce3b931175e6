using System; 
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains methods and properties common to setting output file names and print definition names.
    /// </summary>
    /// <seealso href="PrintAPI/Goal.htm">
    /// Goal - Output File Name and Print Definition Name</seealso>
    public class BaseExpression : MarshalByRefObject
    {
        /// <summary>
        /// Expression type. Values are Standard, Custom, Named.
        /// </summary>
        public ExpressionType ExpressionType;

        /// <summary>
        /// Expression.
        /// </summary>
        public string Expression;

        /// <summary>
        /// Expression name.
        /// </summary>
        public string ExpressionName;
    }
}
