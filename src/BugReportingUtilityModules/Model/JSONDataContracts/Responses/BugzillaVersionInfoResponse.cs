/*
 * Data contract that holds the version string read from a version response.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public class BugzillaVersionInfoResponse
    {
        [DataMember]
        public string version;
    }
}
