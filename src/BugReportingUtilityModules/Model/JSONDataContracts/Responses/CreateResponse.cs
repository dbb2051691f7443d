/*
 * Data contract that reads the integer id returned by a create response.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public class CreateResponse
    {
        [DataMember]
        public int id { get; set; }
    }
}
