/*
 * Data contract that reads the single integer id from an add-comment response.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public class AddCommentResponse
    {
        [DataMember]
        public int id { get; set; }
    }
}
