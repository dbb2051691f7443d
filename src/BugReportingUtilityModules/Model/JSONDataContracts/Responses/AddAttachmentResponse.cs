/*
 * Data contract that reads the array of integer ids from an attachment response.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public class AddAttachmentResponse
    {
        [DataMember]
        public int[] ids { get; set; }
    }
}
