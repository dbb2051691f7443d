/*
 * Talks to Bugzilla's REST API over the HttpClient owned by the Bugzilla instance passed in. Every
 * operation goes through PerformBugzillaOperation, which serializes the request with
 * DataContractJsonSerializer and appends the authentication text to the URL as a query parameter.
 * It then waits synchronously under a per-call timeout and deserializes the JSON reply into the
 * requested type. Login and Logout do nothing, since each request carries its own credentials, and
 * the version fetch serves as the reachability probe.
 */
using BugReportingUtilityModules.Extensions;
using BugReportingUtilityModules.Model.JSONDataContracts.Requests;
using BugReportingUtilityModules.Model.JSONDataContracts.Responses;
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace BugReportingUtilityModules.Model
{
    public class BugzillaServerInterfaceREST : BugzillaServerInterface, IBugzillaServer
    {
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Version and get calls wait at most 5 seconds; create, comment and attachment calls wait
        /// up to 60 seconds.
        /// </summary>
        public const int serverResponseTimeoutSmallRequests = 5000;  // 5 seconds
        public const int serverResponseTimeoutLargeRequests = 60000;  // 1 minute

        /// <summary>
        /// Its ToString is appended to every request URL, so it must produce a query fragment of
        /// the form name=value.
        /// </summary>
        private BugzillaServerInterfaceRestAuthentication authInfo;
        Bugzilla parent;
        public BugzillaServerInterfaceREST(Bugzilla parent)
        {
            this.parent = parent;
            // This is always the API key variant; the username and password variant is never
            // chosen here.
            authInfo = new BugzillaServerInterfaceRestAuthenticationAPIKey(); 
        }

        /// <summary>
        /// Deserializes the reply text through a stream; the as-cast yields null if the
        /// deserialized object is not a T.
        /// </summary>
        private T ConvertResultTo<T>(string result) where T : class
        {
            using (Stream stream = result.GenerateStreamFromString())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return serializer.ReadObject(stream) as T;
            }
        }

        enum HttpRequestType { Get, Post };
        /// <summary>
        /// T is the response contract and R the request contract, and a null payload means no body
        /// is sent. The method throws when serialization fails, when the status is not a success,
        /// or when the timeout passes, and it logs the elapsed time before each throw.
        /// </summary>
        private T PerformBugzillaOperation<T, R>(HttpRequestType httpRequestType, int serverResponseTimeoutMilliseconds, string commandText, string commandDescription, R requestPayload) where T : class where R : class
        {

            DateTime started = DateTime.Now;
            string logMessage = "Bugzilla " + commandDescription + " took: ";
            string payload = null;
            if (requestPayload != null)
            {
                try
                {
                    MemoryStream stream = new MemoryStream();
                    DataContractJsonSerializer writeserializer = new DataContractJsonSerializer(typeof(R));
                    writeserializer.WriteObject(stream, requestPayload);

                    stream.Position = 0;
                    payload = new StreamReader(stream).ReadToEnd();
                }
                catch (Exception serializationEx)
                {
                    Exception ex = new Exception($"Exception caught serializing JSON during {commandDescription}.", serializationEx);
                    LogDuration(logMessage, started, ex);
                    throw ex;
                }

            }
            // The auth fragment is joined with & when the command already has a query, so
            // rest/bug?id=7 becomes rest/bug?id=7&api_key=..., and with ? otherwise, so
            // rest/version becomes rest/version?api_key=...
            string querySep = commandText?.Contains("?") == true ? "&" : "?";
            string uri = $"{Bugzilla.BugzillaBaseURI}{commandText}{querySep}{authInfo}";
            // This message is sent only for Post; Get goes through GetAsync with the same uri and
            // ignores it.
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, uri);
            if (httpRequestType == HttpRequestType.Post && !string.IsNullOrEmpty(payload))
            {
                httpRequestMessage.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            }
            logger.Info($"Start of Bugzilla {commandDescription}.");
            Exception exception;
            var responseTask =
            httpRequestType switch
            {
                HttpRequestType.Get => (parent.HttpClient.GetAsync(uri)),
                HttpRequestType.Post => (parent.HttpClient.SendAsync(httpRequestMessage)),
                _ => throw new Exception($"Unknown HTTP request type: {httpRequestType}")
            };
            // Wait blocks the calling thread until the timeout and returns false when time runs
            // out; if the request itself faulted, Wait throws an AggregateException, which
            // propagates to the caller.
            if (responseTask?.Wait(serverResponseTimeoutMilliseconds) == true)
            {
                var response = responseTask.Result;
                if (response.IsSuccessStatusCode)
                {
                    LogDuration(logMessage, started);
                    // .Result blocks until the whole body has been read.
                    string stringResult = response.Content.ReadAsStringAsync().Result;
                    return ConvertResultTo<T>(stringResult);
                }
                exception = new Exception($"HTTP request for {commandDescription} failed: {response.StatusCode} {response.ReasonPhrase}.");
                LogDuration(logMessage, started, exception);
                throw exception;
            }
            exception = new Exception($"Timeout waiting for {commandDescription}.");
            LogDuration(logMessage, started, exception);
            throw exception;
        }

        /// <summary>
        /// Fetches rest/version with no payload; CreateRequest only fills the R type argument and
        /// is never serialized because the payload is null. Any failure throws, so a true return
        /// means the server answered.
        /// </summary>
        public override bool GetVersion(out string version)
        {
            Model.JSONDataContracts.Responses.BugzillaVersionInfoResponse response =
                PerformBugzillaOperation<BugzillaVersionInfoResponse,
                    Model.JSONDataContracts.Requests.CreateRequest>(
                        HttpRequestType.Get, serverResponseTimeoutSmallRequests, "rest/version", "Login (version information fetching)", null);
            version = response.version;
            return true;
        }

        public bool Login()
        {
            // REST version is stateless
            return true;
        }

        public void Logout()
        {
            // REST version is stateless
        }

        public int Create(CreateRequest createRequest)
        {
            Model.JSONDataContracts.Responses.CreateResponse response = PerformBugzillaOperation<CreateResponse, CreateRequest>(HttpRequestType.Post, serverResponseTimeoutLargeRequests, "rest/bug", "Create Bug", createRequest);
            return response.id;
        }

        public void AddComment(AddCommentRequest addCommentRequest)
        {
            int id = addCommentRequest.id;
            string commandText = $"rest/bug/{id}/comment";
            AddCommentRequest response =
                PerformBugzillaOperation<AddCommentRequest, AddCommentRequest>(
                    HttpRequestType.Post, serverResponseTimeoutLargeRequests, commandText, "Add a comment", addCommentRequest);
        }

        public void AddAttachment(AddAttachmentRequest addAttachmentRequest)
        {
            // Only the first entry of ids goes into the URL.
            int id = addAttachmentRequest.ids[0];
            string commandText = $"rest/bug/{id}/attachment";
            AddAttachmentResponse response =
                PerformBugzillaOperation<AddAttachmentResponse, JSONDataContracts.Requests.AddAttachmentRequestREST>(
                    HttpRequestType.Post, serverResponseTimeoutLargeRequests, commandText, "Add an attachment", (Model.JSONDataContracts.Requests.AddAttachmentRequestREST)addAttachmentRequest);
        }
        /// <summary>
        /// Builds rest/bug?id= followed by the ids joined with commas, so ids {3, 9} give
        /// rest/bug?id=3,9. It returns the first bug's id from the reply, or -1 when the reply has
        /// none.
        /// </summary>
        public int Get(GetRequest getRequest)
        {

            StringBuilder commandTextBuilder = new StringBuilder("rest/bug");
            commandTextBuilder.Append("?id=");
            bool firstTime = true;
            foreach (int id in getRequest.ids)
            {
                if (!firstTime)
                {
                    commandTextBuilder.Append(",");
                }
                commandTextBuilder.Append(id);
                firstTime = false;
            }
            JSONDataContracts.Responses.GetResponse response =
                PerformBugzillaOperation<GetResponse, GetRequest>(
                    HttpRequestType.Get, serverResponseTimeoutSmallRequests, commandTextBuilder.ToString(), "Get Buglist", null);
            if (response?.bugs?.Length > 0)
            {
                return response.bugs[0].id;
            }
            return -1;
        }

        /// <summary>
        /// Logs one info line with the elapsed time, prefixed with (Faulted) when an exception is
        /// given. An AggregateException is unwrapped instead, and each inner exception gets its own
        /// line; Handle returns true for all of them, so nothing is rethrown.
        /// </summary>
        private void LogDuration(string logMessage, DateTime callStart, Exception exception = null)
        {
            if (exception is AggregateException aggregateException)
            {
                aggregateException.Handle((ex) =>
                {
                    LogDuration(logMessage, callStart, ex);
                    return true;
                });
                return;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(exception != null ? "(Faulted) " : string.Empty);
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
        /// True makes Bugzilla probe this client with GetVersion instead of logging in and out.
        /// </summary>
        public override bool UseVersionInformationToDetermineConnectability
        {
            get
            {
                return true;
            }
        }

        public string ConvertBytesToBase64(byte[] fileContentsAsByteArray)
        {
            return Convert.ToBase64String(fileContentsAsByteArray);
        }

        /// <summary>
        /// Bugzilla reads this to pick the base64 string attachment request and to label its retry
        /// descriptions.
        /// </summary>
        public override bool IsRESTInterface
        {
            get
            {
                return true;
            }
        }
    }
}
