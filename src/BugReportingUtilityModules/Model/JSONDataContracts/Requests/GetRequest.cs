/*
 * Data contract for a bug fetch request; member names become the serialized keys.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Requests
{
    [DataContract]
    public class GetRequest
    {
        [DataMember]
        public int[] ids { get; set; }

        [DataMember]
        public int permissive { get; set; }
    }
}
