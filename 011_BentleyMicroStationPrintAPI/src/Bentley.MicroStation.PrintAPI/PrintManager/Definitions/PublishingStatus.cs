using System; 
using System.Runtime.Serialization;
 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains operation status information.
    /// </summary>
    [DataContract]
    public class OperationStatus : System.MarshalByRefObject
    {
        /// <summary>
        /// Percentage of completion.
        /// </summary>
        [DataMember]
        public double PercentComplete;

        /// <summary>
        /// Status information in text form.
        /// </summary>
        [DataMember]
        public string StatusText;
    }
    
    /// <summary>
    /// Contains status information related to publishing.
    /// </summary>
    public sealed class PublishingStatus : OperationStatus
    {
        /// <summary>
        /// Print definition name.
        /// </summary>
        public string PrintDefinitionName;
     
        /// <summary>
        /// Print count.
        /// </summary>
        public int PublishCount;

        /// <summary>
        /// Publishing index.
        /// </summary>
        public int PublishIndex;

        /// <summary>
        /// Copies status information.
        /// </summary>
        /// <param name="destination">Destination.</param>
        /// <param name="source">Source information.</param>
        public static void Copy(PublishingStatus destination, OperationStatus source)
        {
            // Only the two OperationStatus fields are copied. PrintDefinitionName, PublishCount
            // and PublishIndex in destination keep their values. Both arguments must be non-null.
            destination.PercentComplete = source.PercentComplete;
            destination.StatusText = source.StatusText;
        }
    }
}
