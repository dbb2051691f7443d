using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Requests
{
    /// <summary>
    /// Serialized as JSON for REST and passed as is to Bug.create over XML-RPC. Property names are
    /// the wire field names, so renaming one changes the request.
    /// </summary>
    [DataContract]
    public class CreateRequest
    {
        //    product Required string The name of one of the Products that are visible to you.
        [DataMember]
        public string product { get; set; }

        //    component Required string The name of one of the Components that are visible to you, that you'd like to file this bug into.
        [DataMember]
        public string component { get; set; }

        //    summary Required string A brief descriptive summary of the bug being filed.
        [DataMember]
        public string summary { get; set; }

        //    version Required string The version of the Product that you saw this bug in.
        [DataMember]
        public string version { get; set; }

        //    description Required string The full text of the description, i.e. the first comment of the bug.
        [DataMember]
        public string description { get; set; }

        //    op_sys (optional) string The operating system the bug was discovered on.
        [DataMember]
        public string op_sys { get; set; }

        //    platform (optional) string What type of hardware was this bug experienced on.
        [DataMember]
        public string platform { get; set; }

        //    priority (optional) string What order is this bug to be addressed in. This can only be set to values in the list_of_priorities parameter.
        [DataMember]
        public string priority { get; set; }

        //    severity (optional) string How severe is this bug. This can only be set to values in the severities parameter
        [DataMember]
        public string severity { get; set; }

        /// <summary>
        /// Filled from Report.SoftwareVersion in CreateEntry. The name is sent exactly as written.
        /// </summary>
        [DataMember]
        public string cf_software_version { get; set; }


    }
}
