using System.Net.Http.Headers;
using System.Net.Http;
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Requests
{
    /// <summary>
    /// Sent as JSON over REST and passed straight to Bug.add_comment over XML-RPC. The property
    /// names are the wire field names.
    /// </summary>
    [DataContract]
    public class AddCommentRequest
    {
        [DataMember]
        public int id { get; set; } //The id of the bug the attachment is to be added to. Can also be an alias, if the Bug Aliases parameter is enabled in Bugzilla.

        [DataMember]
        public string comment { get; set; }   //  The comment text to add to the bug with the attachment.

        [DataMember]
        public bool is_private { get; set; } //(optional) If set to true, an existing comment will be made private and the requester will no longer be able to see it (if not yet a member of the insidergroup).

    }

    /// <summary>
    /// XML-RPC variant: data stays as bytes, and the XML-RPC library encodes it as base64 on the
    /// wire.
    /// </summary>
    [DataContract]
    public class AddAttachmentRequestXMLRPC : AddAttachmentRequest
    {
        public AddAttachmentRequestXMLRPC(byte[] data)
        {
            this.data = data;
        }

        [DataMember]
        public byte[] data { get; set; }   //The actual data of the attachment, as a base64-encoded string; NOTE: XMLRPC is handling the base64 encoding automatically

    }

    /// <summary>
    /// REST variant: data must already be base64 text, because JSON has no binary type.
    /// </summary>
    [DataContract]
    public class AddAttachmentRequestREST : AddAttachmentRequest
    {
        public AddAttachmentRequestREST(string base64DataAsString)
        {
            this.data = base64DataAsString;
        }

        [DataMember]
        public string data { get; set; }   //The actual data of the attachment, as a base64-encoded string

    }

    /// <summary>
    /// Common fields. Each subclass declares its own data member, so code holding only the base
    /// type cannot reach the payload.
    /// </summary>
    [DataContract]
    public abstract class AddAttachmentRequest
    {
        /// <summary>
        /// Callers here always pass a single id. The REST interface uses only ids[0], in the URL.
        /// </summary>
        [DataMember]
        public int[] ids { get; set; } //An array of integers representing bug IDs on which to add the attachment

        [DataMember]
        public string file_name { get; set; } //(optional) The file name of the attachment being attached as it appears in Bugzilla

        [DataMember]
        public string summary { get; set; } // A short string describing the attachment. One example where this is used is when downloading the attachment, this will be the default name for the file to be saved under, if the file name was not specified.

        [DataMember]
        public string content_type { get; set; } // (optional) The content_type represents the type of the data being added as part of this attachment. If it is being added manually here, this should follow the standard format of content_type/subtype (e.g. text/plain represents a text attachment, and image/jpeg represents a JPEG image) while specific standard types are used depending on the file type detected. If not set with files sent from form data, the type will be detected using modules such as Perl's File::MMagic or File::LibMagic (if installed). This information will be used to render the attachment properly for viewing by users, or to set the proper extension if downloading and not set.

        [DataMember]
        public string comment { get; set; } // (optional)The comment to add along with the creation of the attachment
    }
}
