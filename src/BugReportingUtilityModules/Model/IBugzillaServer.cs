/*
 * Declares the client operations for a Bugzilla server: logging in and out, creating and fetching
 * bugs by integer id, adding comments and attachments, checking the server version and encoding
 * bytes as Base64.
 */
using BugReportingUtilityModules.Model.JSONDataContracts.Requests;

namespace BugReportingUtilityModules.Model
{
    public interface IBugzillaServer
    {
        bool Login();
        void Logout();
        int Create(CreateRequest createRequest);
        void AddComment(AddCommentRequest addCommentRequest);
        void AddAttachment(AddAttachmentRequest addAttachmentRequest);
        int Get(GetRequest getRequest);

        bool UseVersionInformationToDetermineConnectability { get; }
        bool GetVersion(out string version);

        string ConvertBytesToBase64(byte[] fileContentsAsByteArray);
        bool IsRESTInterface { get; }
    }
}
