/*
 * Talks to Bugzilla's XML-RPC endpoint through a proxy that the CookComputing XmlRpc library
 * generates from the BugzillaRPC interface. Login creates a new proxy and signs in with
 * credentials taken from environment variables. Every later call on the instance uses that proxy,
 * so Login must run first, and Logout ends the session. Each operation logs its start and duration
 * and rethrows failures unchanged; the version is a fixed value and is not fetched from the
 * server.
 */
using BugReportingUtilityModules.Model.JSONDataContracts.Requests;
using BugReportingUtilityModules.Model.JSONDataContracts.Responses;
using CookComputing.XmlRpc;
using System;
using System.Threading;

namespace BugReportingUtilityModules.Model
{
    public class BugzillaServerInterfaceXMLRPC : BugzillaServerInterface, IBugzillaServer
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until Login runs; Logout, Create, Get, AddComment and AddAttachment all dereference
        /// it.
        /// </summary>
        public BugzillaRPC proxy;
        private const string BugzillaXMLURI = @"http://bugzilla.veldalio.example/xmlrpc.cgi";

        /// <summary>
        /// Credentials sent as the single argument of User.login.
        /// </summary>
        public class LoginRequest
        {
            public string login { get; set; }
            public string password { get; set; }
        }
        public class LoginResponse
        {
            public int id { get; set; }
        }

        /// <summary>
        /// The strings in the method attributes are the remote XML-RPC method names, and the URL
        /// attribute fixes the endpoint for the generated proxy.
        /// </summary>
        [XmlRpcUrl(BugzillaXMLURI)]
        public interface BugzillaRPC : IXmlRpcProxy
        {
            [XmlRpcMethod("User.login")]
            LoginResponse UserLogin(LoginRequest request);
            [XmlRpcMethod("User.logout")]
            void UserLogout();
            [XmlRpcMethod("Bug.create")]
            CreateResponse BugCreate(CreateRequest createRequest);
            [XmlRpcMethod("Bug.add_attachment")]
            AddAttachmentResponse BugAddAttachment(AddAttachmentRequestXMLRPC request);
            [XmlRpcMethod("Bug.get")]
            GetResponse BugGet(GetRequest request);
            [XmlRpcMethod("Bug.add_comment")]
            AddCommentResponse BugAddComment(AddCommentRequest request);
        }

        public BugzillaServerInterfaceXMLRPC()
        {

        }

        /// <summary>
        /// Returns true or throws. The proxy's timeout is lowered to 5000 ms for the login call and
        /// restored afterwards, on both the success and the failure path.
        /// </summary>
        public bool Login()
        {
            int savedTimeOut = 100000;
            string logMessage = "Bugzilla login took: ";
            DateTime started = DateTime.Now;
            try
            {
                LoginResponse loginResponse;

                LoginRequest loginRequest = new LoginRequest();

                // Each login builds a new proxy that replaces any earlier one.
                proxy = XmlRpcProxyGen.Create<BugzillaRPC>(); loginRequest.login = Environment.GetEnvironmentVariable("BUGZILLA_XMLRPC_LOGIN");
                loginRequest.password = Environment.GetEnvironmentVariable("BUGZILLA_XMLRPC_PASSWORD");
                savedTimeOut = proxy.Timeout;
                proxy.Timeout = 5000;

                logger.Info("Start of XMLRPC Bugzilla login");
                loginResponse = proxy.UserLogin(loginRequest);
                LogDuration(logMessage, started);
                proxy.Timeout = savedTimeOut;
                return true;
            }
            catch (Exception ex)
            {
                LogDuration(logMessage, started, ex);
                proxy.Timeout = savedTimeOut;
                throw;
            }
        }

        /// <summary>
        /// Exceptions from the remote logout pass through unchanged.
        /// </summary>
        public void Logout()
        {
            try
            {
                proxy.UserLogout();
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Reports a fixed version without contacting the server; Bugzilla probes this client by
        /// logging in instead, because it keeps the base value false for
        /// UseVersionInformationToDetermineConnectability.
        /// </summary>
        public override bool GetVersion(out string version)
        {
            version = "4.4";
            return true;
        }

        public int Create(CreateRequest createRequest)
        {
            DateTime started = DateTime.Now;
            string logMessage = "Bugzilla BugCreate took ";
            try
            {
                CreateResponse createResponse;
                logger.Info("Start of Bugzilla BugCreate");
                createResponse = proxy.BugCreate(createRequest);
                LogDuration(logMessage, started);
                return createResponse.id;
            }
            catch (Exception ex)
            {
                LogDuration(logMessage, started, ex);
                throw;
            }

        }

        public void AddComment(AddCommentRequest addCommentRequest)
        {
            DateTime started = DateTime.Now;
            string logMessage = "Bugzilla Add comment took";
            try
            {
                AddCommentResponse addCommentResponse;
                logger.Info("Start of Bugzilla BugAddComment");

                addCommentResponse = proxy.BugAddComment(addCommentRequest);
                LogDuration(logMessage, started);
            }
            catch (Exception ex)
            {
                LogDuration(logMessage, started, ex);
                throw;
            }

        }

        /// <summary>
        /// Raises the proxy timeout to 600000 ms for the upload and restores the earlier value on
        /// both paths. The request must be an AddAttachmentRequestXMLRPC, because the as-cast
        /// yields null for any other type.
        /// </summary>
        public void AddAttachment(AddAttachmentRequest addAttachmentRequest)
        {
            int savedTimeOut = 100000;
            DateTime started = DateTime.Now;

            string logMessage = "Bugzilla Add Attachment took";
            try
            {
                AddAttachmentResponse addAttachmentResponse;
                savedTimeOut = proxy.Timeout;
                proxy.Timeout = 600000;
                logger.Info("Start of Bugzilla BugAddAttachment");

                addAttachmentResponse = proxy.BugAddAttachment(addAttachmentRequest as AddAttachmentRequestXMLRPC);
                LogDuration(logMessage, started);
                proxy.Timeout = savedTimeOut;
            }
            catch (Exception ex)
            {
                LogDuration(logMessage, started, ex);
                proxy.Timeout = savedTimeOut;
                throw;
            }
        }

        /// <summary>
        /// Returns the first bug's id, or -1 when the reply holds no bugs, the same convention the
        /// REST client uses.
        /// </summary>
        public int Get(GetRequest getRequest)
        {
            string logMessage = "Bugzilla BugCreate took";
            DateTime started = DateTime.Now;
            try
            {
                GetResponse getResponse;
                logger.Info("Start of Bugzilla BugGet");

                getResponse = proxy.BugGet(getRequest);
                LogDuration(logMessage, started);
                return getResponse?.bugs?.Length > 0 ? getResponse.bugs[0].id : -1;
            }
            catch (Exception ex)
            {
                LogDuration(logMessage, started, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the REST version, this neither unwraps AggregateException nor adds a (Faulted)
        /// prefix.
        /// </summary>
        private void LogDuration(string logMessage, DateTime callStart, Exception exception = null)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(logMessage);
            builder.Append(" ");
            builder.Append(DateTime.Now - callStart);
            if (exception != null)
            {
                builder.Append(" Exception: ");
                builder.Append(exception.Message);
            }
            logger.Info(builder.ToString());
        }

        /// <summary>
        /// Always throws. Attachments for this client carry raw bytes, and Bugzilla calls this only
        /// on the REST branch.
        /// </summary>
        public string ConvertBytesToBase64(byte[] fileContentsAsByteArray)
        {
            throw new Exception("Unavailable.");
        }
    }
}
