/*
 * Data contract that reads the array of BugList entries from a get response.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public class GetResponse
    {
        [DataMember]
        public BugList[] bugs { get; set; }

    }
}
