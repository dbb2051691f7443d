/*
 * Files bug reports on a Bugzilla server through one shared instance, choosing at run time between
 * a REST client and an XML-RPC client. IsDefectManagementSystemAccessible probes REST first and
 * falls back to XML-RPC, caching the kind that answered in serverType. GetServerInterface reads
 * that cache, probing first if it is still Unknown, and builds a fresh client for each operation.
 * Every public operation logs in, does its work and logs out in a finally block, wrapping each
 * remote call in UtilityMethods.Retry or RetryVoid with the shared attempt count and delay. REST
 * clients reach back into this class for its HttpClient, which is created once and reused.
 */
using BugReportingUtilityModules.Extensions;
using BugReportingUtilityModules.Model.JSONDataContracts.Requests;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;

namespace BugReportingUtilityModules.Model
{
    public class Bugzilla : IPersistReport
    {
        /// <summary>
        /// Base address that the REST client puts in front of every command path.
        /// </summary>
        public const string BugzillaBaseURI = @"http://bugzilla.veldalio.example/";
        public static string AzureDevOpsBaseURI = @"https://dev.azure.com/EVRARIA-AzureDevOps/Scanner Software/_apis/wit/workItems/";
        private const string ADO_ORGANIZATION = @"EVRARIA-AzureDevOps";
        private const string ADO_PROJECT = @"Scanner Software";
        private const string ADO_PAT = @"<ADO_PERSONAL_ACCESS_TOKEN>";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The single instance, created eagerly; the private constructor stops other code from
        /// making more, and Instance hands this one out.
        /// </summary>
        private static Bugzilla instance = new Bugzilla();

        /// <summary>
        /// Used with RETRY_DELAY_MS in every Retry and RetryVoid call in this class, so changing it
        /// affects probing, login, create, get, comment, attachment and logout alike.
        /// </summary>
        private static int RETRY_ATTEMPTS = 2;
        private static int RETRY_DELAY_MS = 1000;

        /// <summary>
        /// Starts as Unknown and is written only by IsDefectManagementSystemAccessible after a
        /// probe succeeds; once set, it is never put back to Unknown, so later probes test only the
        /// kind already found.
        /// </summary>
        private ServerType serverType;

        /// <summary>
        /// RESTlessVersionFour is served by the XML-RPC client and RESTfulVersionFive by the REST
        /// client; Unknown means no probe has succeeded yet.
        /// </summary>
        public enum ServerType { Unknown, RESTlessVersionFour, RESTfulVersionFive };

        /// <summary>
        /// Set during a probe whenever GetVersion yields a non-empty string: the REST client
        /// returns the server's answer and the XML-RPC client returns a fixed value.
        /// </summary>
        public string ServerVersionString { get; private set; }

        /// <summary>
        /// Every REST client built here sends through this one client via parent.HttpClient, so the
        /// JSON Accept header added in the constructor applies to all REST calls.
        /// </summary>
        public HttpClient HttpClient { get; private set; }

        /// <summary>
        /// The Unknown kind makes the first use probe the server, and the Accept header asks for
        /// JSON on every request the shared client sends.
        /// </summary>
        private Bugzilla()
        {
            serverType = ServerType.Unknown;
            HttpClient = new HttpClient();
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(@"application/json"));
        }

        /// <summary>
        /// Reports whether the tracker answers and which kind it is. While the kind is Unknown it
        /// tries REST and, only if that fails, XML-RPC, and stores whichever succeeded. Once a kind
        /// is stored, only that kind is probed, so a server that later stops answering keeps its
        /// stored kind and this method just returns false. typeOfServer receives the stored kind,
        /// which is still Unknown if both attempts failed.
        /// </summary>
        public bool IsDefectManagementSystemAccessible(out ServerType typeOfServer)
        {
            bool bugzillaServerIsAvailable = false;
            switch (this.serverType)
            {
                case ServerType.Unknown:
                    bugzillaServerIsAvailable = IsBugzillaServerAvailable(new BugzillaServerInterfaceREST(this));
                    if (bugzillaServerIsAvailable)
                    {
                        this.serverType = ServerType.RESTfulVersionFive;
                        break;
                    }
                    else
                    {
                        // Reached only after REST failed; the XML-RPC client takes no parent
                        // because it does not use the shared HttpClient.
                        bugzillaServerIsAvailable = IsBugzillaServerAvailable(new BugzillaServerInterfaceXMLRPC());
                        if (bugzillaServerIsAvailable)
                        {
                            this.serverType = ServerType.RESTlessVersionFour;
                        }
                    }

                    break;

                case ServerType.RESTlessVersionFour:
                    bugzillaServerIsAvailable = IsBugzillaServerAvailable(new BugzillaServerInterfaceXMLRPC());
                    break;

                case ServerType.RESTfulVersionFive:
                    bugzillaServerIsAvailable = IsBugzillaServerAvailable(new BugzillaServerInterfaceREST(this));
                    break;

                default:
                    break;
            }
            typeOfServer = this.serverType;
            return bugzillaServerIsAvailable;
        }

        /// <summary>
        /// Returns true only if the given client answered, and turns every exception into a logged
        /// false instead of throwing. Clients whose UseVersionInformationToDetermineConnectability
        /// is true, which is the REST one, are probed by fetching the version; the others are
        /// probed by logging in and then out.
        /// </summary>
        private bool IsBugzillaServerAvailable(IBugzillaServer bugzillaServerInterface)
        {
            bool retVal = false;
            // This label appears only in the retry descriptions.
            string bugzillaServerType = bugzillaServerInterface.IsRESTInterface ? "IsBugzillaServerAvailable - REST" : "IsBugzillaServerAvailable - XMLRPC";
            try
            {
                if (bugzillaServerInterface.UseVersionInformationToDetermineConnectability)
                {
                    string version = string.Empty;
                    // The retried call's bool becomes the result, and the version comes out
                    // through the captured local.
                    retVal = UtilityMethods.Retry(() =>
                    {
                        return bugzillaServerInterface.GetVersion(out version);
                    }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla GetVersion (" + bugzillaServerType + ")");

                    // An empty version leaves the previous ServerVersionString in place.
                    if (!string.IsNullOrEmpty(version))
                    {
                        this.ServerVersionString = version;
                    }
                }
                else
                {
                    bool result = UtilityMethods.Retry(() =>
                    {
                        return bugzillaServerInterface?.Login() ?? false;
                    }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Login (" + bugzillaServerType + ")");
                    // Logout follows only a successful login; if the logout retry throws, the
                    // catch below turns the whole probe into false even though login worked.
                    if (result == true)
                    {
                        UtilityMethods.RetryVoid(() =>
                        {
                            bugzillaServerInterface?.Logout();
                        }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Logout (" + bugzillaServerType + ")");
                        retVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return retVal;
        }

        /// <summary>
        /// Returns a new client for the cached kind, probing first if the kind is still Unknown,
        /// and throws with the calling member's name (via CallerMemberName) when that probe fails.
        /// XML-RPC is returned only for RESTlessVersionFour; any other kind gets REST.
        /// </summary>
        private IBugzillaServer GetServerInterface([CallerMemberName] string methodName = "")
        {
            if (this.serverType == ServerType.Unknown)
            {
                ServerType bugzillaServerType;
                if (!IsDefectManagementSystemAccessible(out bugzillaServerType))
                {
                    throw new Exception($"The Server Interface is not instantiable because the server type is unknown in method: {methodName}");
                }
            }
            if (this.serverType == ServerType.RESTlessVersionFour)
            {
                return new BugzillaServerInterfaceXMLRPC();

            }
            return new BugzillaServerInterfaceREST(this);
        }

        /// <summary>
        /// Each method below creates its own interface client object, logs in, performs operation and then logs out.
        /// This is because the XML-RPC framework doesn't seem to be able to reuse client objects between calls.
        /// </summary>
        public int CreateEntry(Report report, bool isCrashReport)
        {
            // The client is resolved outside the try, so a failed probe throws here before any
            // login or logout is attempted.
            IBugzillaServer bugzillaServerInterface = GetServerInterface();
            UtilityMethods.Retry(() =>
            {
                return bugzillaServerInterface.Login();
            }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Login (Create Entry)");

            Model.JSONDataContracts.Requests.CreateRequest createRequest = new Model.JSONDataContracts.Requests.CreateRequest();
            createRequest.product = report.Product;
            createRequest.component = report.Component;
            // The summary goes through AnnotateCrashTitle using isCrashReport; the other fields
            // are copied from the report one to one, and cf_software_version takes the report's
            // SoftwareVersion.
            createRequest.summary = UtilityMethods.AnnotateCrashTitle(report.Summary, isCrashReport);
            createRequest.description = report.Description; 
            createRequest.version = report.Version;
            createRequest.cf_software_version = report.SoftwareVersion;
            createRequest.op_sys = report.Op_sys;
            createRequest.platform = report.Platform;
            createRequest.priority = report.Priority;
            createRequest.severity = report.Severity;
    
            logger.Info($"Creating Bug Report: "+createRequest.summary);

            // getId holds the id read back by Get after the create, which confirms that the new
            // bug can be found on the server.
            int id, getId;
            try
            {
                id = UtilityMethods.Retry(() =>
                {
                    return bugzillaServerInterface.Create(createRequest);
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Create (IsBugzillaServerAvailable)");

                logger.Info($"Bug Report Created: {createRequest.summary}: Bug: {id}");
                JSONDataContracts.Requests.GetRequest getRequest = new JSONDataContracts.Requests.GetRequest();
                getRequest.ids = new int[] { id };
                getRequest.permissive = 0;
                getId = UtilityMethods.Retry(() =>
                {
                    return bugzillaServerInterface.Get(getRequest);
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Get (IsBugzillaServerAvailable)");
            }
            finally
            {
                // Logout runs even when create or get throws; in that case the exception leaves
                // the method after logout and the id check is skipped.
                UtilityMethods.RetryVoid(() =>
                {
                    bugzillaServerInterface.Logout();
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Logout (Create Entry)");
            }
            // Both clients' Get return -1 when the reply lists no bugs, so if Create returned 42
            // but the read-back finds nothing (42 against -1), this throws even though the bug may
            // exist.
            if (id != getId)
            {
                throw new Exception("ID from Create not found");
            }
            return id;
        }

        /// <summary>
        /// Both comment methods forward to AddComment and differ only in the is_private flag sent.
        /// </summary>
        public void AddPrivateComment(int defectId, string comment)
        {
            AddComment(defectId, comment, true);
        }

        public void AddPublicComment(int defectId, string comment)
        {
            AddComment(defectId, comment, false);
        }

        /// <summary>
        /// Uses the same login, operation and logout sequence as CreateEntry, but resolves the
        /// client inside the try. If the probe fails, the finally still runs, and the
        /// null-conditional Logout then does nothing because no client exists.
        /// </summary>
        private void AddComment(int defectId, string comment, bool isPrivate)
        {
            IBugzillaServer bugzillaServerInterface = null;

            try
            {
                bugzillaServerInterface = GetServerInterface();
                UtilityMethods.Retry(() =>
                {
                    return bugzillaServerInterface.Login();
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Login (Add Comment)");
                Model.JSONDataContracts.Requests.AddCommentRequest commentRequest = new Model.JSONDataContracts.Requests.AddCommentRequest();
                commentRequest.id = defectId;
                commentRequest.comment = comment;
                commentRequest.is_private = isPrivate;

                UtilityMethods.RetryVoid(() =>
                {
                    bugzillaServerInterface.AddComment(commentRequest);
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Add Comment");
            }
            finally
            {
                UtilityMethods.RetryVoid(() =>
                {
                    bugzillaServerInterface?.Logout();
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Logout (Add Comment)");
            }
        }

        /// <summary>
        /// Reads the whole file into memory and sends it in the form the client expects: raw bytes
        /// for XML-RPC and base64 text for REST. Only the last path segment is sent as the name, so
        /// C:\logs\run.zip is attached as run.zip.
        /// </summary>
        public void AddAttachment(string filePath, int defectId, string summaryText, string mimeContentType, string associatedComment)
        {
            IBugzillaServer bugzillaServerInterface = null;
            try
            {
                bugzillaServerInterface = GetServerInterface();

                UtilityMethods.Retry(() =>
                {
                    return bugzillaServerInterface.Login();
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Login (AddAttachment)");


                // The request type must match the client: the REST client casts to
                // AddAttachmentRequestREST, the XML-RPC client uses an as-cast to
                // AddAttachmentRequestXMLRPC, and ConvertBytesToBase64 throws on XML-RPC, so only
                // the REST branch calls it.
                JSONDataContracts.Requests.AddAttachmentRequest attachmentRequest = !bugzillaServerInterface.IsRESTInterface
                    ? new JSONDataContracts.Requests.AddAttachmentRequestXMLRPC(GetFileBytes(filePath))
                    : new JSONDataContracts.Requests.AddAttachmentRequestREST(bugzillaServerInterface.ConvertBytesToBase64(GetFileBytes(filePath)));

                attachmentRequest.ids = new int[] { defectId };
                attachmentRequest.file_name = Path.GetFileName(filePath);
                attachmentRequest.summary = summaryText;
                attachmentRequest.content_type = mimeContentType;
                attachmentRequest.comment = associatedComment;

                logger.Info($"Adding Attachment: " + attachmentRequest.file_name);
                UtilityMethods.RetryVoid(() =>
                {
                    bugzillaServerInterface.AddAttachment(attachmentRequest);
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Add Attachment");
            }
            finally
            {
                UtilityMethods.RetryVoid(() =>
                {
                    bugzillaServerInterface?.Logout();
                }, RETRY_ATTEMPTS, RETRY_DELAY_MS, "Bugzilla Logout (Add Attachment)");
            }
        }

        /// <summary>
        /// Attaches the file named by the report's ReportFileName with the fixed application/zip
        /// content type.
        /// </summary>
        public void AddZippedAttachment(Report report, int defectId, string summaryText, string associatedComment)
        {
            AddAttachment(report.ReportFileName, defectId, summaryText, "application/zip", associatedComment);
        }

        /// <summary>
        /// FileShare.ReadWrite lets the open succeed while another process still has the file open
        /// for writing. Convert.ToInt32 throws OverflowException for files longer than int.MaxValue
        /// bytes.
        /// </summary>
        private byte[] GetFileBytes(string filePath)
        {
            byte[] fileBytes;
            using (FileStream inStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (BinaryReader binReader = new BinaryReader(inStream))
                {
                    fileBytes = binReader.ReadBytes(Convert.ToInt32(inStream.Length));
                }
            }
            return fileBytes;
        }

        /// <summary>
        /// Returns the eagerly created instance; the null check recreates it only if the field has
        /// somehow been cleared.
        /// </summary>
        public static Bugzilla Instance { get { if (instance == null) { instance = new Bugzilla(); } return instance; } }
    }
}
