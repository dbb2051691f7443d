/*
 * Sends an HTTP GET to a parsed IP address on a background task, stores the response, then passes
 * this object to the callback. The constructor returns before the request finishes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

using System.Windows.Forms;

namespace FirmwareUpdateUtilities
    {
    public class WebClientAction
        {
        public System.Net.Http.HttpResponseMessage HttpResponseMessage { get; private set; }

        /// <summary>
        /// asynchronously requests a specific uri with the given http client, then calls a specific action
        /// </summary>
        public WebClientAction(System.Net.Http.HttpClient httpClient, string ipAddressAsString, string requestUri, Action<WebClientAction> action)
            {
            // A null or empty address starts no request, so the property stays null and the
            // callback never runs.
            if (!string.IsNullOrEmpty(ipAddressAsString))
                {
                var ipAddress = System.Net.IPAddress.Parse(ipAddressAsString);
                // Port -1 makes the URI use the default HTTP port.
                var builder = new UriBuilder("http", ipAddress.ToString(), -1, requestUri);

                this.HttpResponseMessage = null;
                Task.Run(() =>
                {
                    try
                        {
                        var task = httpClient.GetAsync(builder.Uri);
                        task.Wait();
                        this.HttpResponseMessage = task.Result;
                        }
                    catch (Exception)
                        {
                        // Any exception from the request becomes a NotAcceptable response, so the
                        // callback always receives a non-null message.
                        this.HttpResponseMessage = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.NotAcceptable);
                        }
                    action?.Invoke(this);
                    });
                }
            }
        }
    }
