/*
 * Discovers devices on the local network over mDNS/DNS-SD and builds a list of them, each with an
 * HttpClient bound to the network interface it was found on. GetBonjourInfo drives everything. It
 * first probes each filtered interface for the "_ipgos" service, and for the "_ipglaser" service
 * only on interfaces where the first probe answered. Next it turns the OS results into device
 * records. It then merges the laser results into those records by Id and interface, and finally
 * assigns HttpClients. The probe lists and ZeroConfDevices are instance state written in that
 * order, so the laser merge depends on the OS pass having already set ZeroConfDevices.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Zeroconf;

namespace ZenroFen.Model
{
    class ZeroConf
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private const string IPGOS_TCP_LOCAL = "_ipgos._tcp.local.";
        private const string IPGLASER_TCP_LOCAL = "_ipglaser._tcp.local.";

        public string ControllerId { get; set; } = "P002";

        /// <summary>
        /// Per-interface laser-service hosts from the latest BonjourReadInfo run, read only by the
        /// second ProcessResults pass.
        /// </summary>
        private List<ZeroConfInterfacePair> evrariaLaserResults;
        private List<ZeroConfInterfacePair> evrariaOsResults;

        /// <summary>
        /// Null until GetBonjourInfo first runs. Each ProcessResults pass replaces it wholesale,
        /// and a pass that throws leaves the previous list in place.
        /// </summary>
        public List<ZeroConfDeviceInfo> ZeroConfDevices { get; private set; }

        public ZeroConf()
        {
        }

        /// <summary>
        /// Joins the numbered TXT entries prefix1, prefix2, ... in order and stops at the first
        /// missing number, so a gap (KEY1, KEY3) yields only KEY1. For example,
        /// {"KEY1":"abc","KEY2":"def\n"} gives "abc\ndef\n". With no entry 1 the result is an empty
        /// string.
        /// </summary>
        private String FetchRSAKey(IReadOnlyDictionary<string, string> dict, bool isRSALaserKey)
        {
            int counter = 0;
            // The laser service uses a lowercase "key" prefix and the OS service an uppercase
            // "KEY" prefix; the lookup is case-sensitive.
            string keyCore = isRSALaserKey ? "key" : "KEY";
            string keyName = keyCore;
            string key = String.Empty;
            while (true)
            {
                keyName = keyCore + (counter + 1).ToString();
                if (!dict.ContainsKey(keyName))
                {
                    break;
                }
                key += AppendLFIfNecessary(dict[keyName]);
                counter++;
            }
            return key;
        }

        public void GetBonjourInfo()
        {
            using (new Timekeeper(true, "GetBonjourInfo"))
            {
                BonjourReadInfo();
            }

            // OS pass: every resolved host becomes a device. Its TXT record supplies the probe
            // port and RSA key, and the callback adds every device, so this pass fixes which
            // devices can exist.
            ProcessResults(evrariaOsResults, IPGOS_TCP_LOCAL,
                new Func<IZeroconfHost, NetworkInterface, ZeroConfDeviceInfo>(
                    (host, netAdapter) => new ZeroConfDeviceInfo(host.DisplayName, host.IPAddress, netAdapter)),
                new Action<IReadOnlyDictionary<string, string>, ZeroConfDeviceInfo>(
                    (dict, dev) =>
                    {
                        dev.IpPortString = dict.ContainsKey("probe-port") ? dict["probe-port"] : String.Empty;
                        dev.RsaKey = FetchRSAKey(dict, false);
                    }),
                new Action<List<ZeroConfDeviceInfo>, IList<ZeroConfDeviceInfo>, ZeroConfDeviceInfo>(
                    (dummy, list, src) =>
                    {
                        list.Add(src);
                    }
                    ));

            // Laser pass: its list callback receives the ZeroConfDevices from the OS pass and
            // keeps only OS devices that have a laser host with the same Id on the same interface.
            // That device's laser fields are copied into the OS record, so OS-only devices drop
            // out of ZeroConfDevices.
            ProcessResults(evrariaLaserResults, IPGLASER_TCP_LOCAL,
                new Func<IZeroconfHost, NetworkInterface, ZeroConfDeviceInfo>(
                    (host, netAdapter) => { return new ZeroConfDeviceInfo(host.DisplayName, host.IPAddress, host.IPAddress, netAdapter); }),
                new Action<IReadOnlyDictionary<string, string>, ZeroConfDeviceInfo>(
                    (dict, dev) =>
                    {
                        dev.CommandIpPort = FetchFromDict(dict, "cmd_port");
                        dev.MessageIpPort = FetchFromDict(dict, "msg_port");
                        dev.UserName = FetchFromDict(dict, "username");
                        dev.ConfigurationPath = FetchFromDict(dict, "configuration_path");
                        dev.IsLocked = FetchFromDict(dict, "ISLOCKED");
                        dev.RsaKeyLaser = FetchRSAKey(dict, true);
                    }),
                new Action<List<ZeroConfDeviceInfo>, IList<ZeroConfDeviceInfo>, ZeroConfDeviceInfo>(
                    (tempDevs, list, src) =>
                    {
                        ZeroConfDeviceInfo match = tempDevs.Find(x => x.Id == src.Id && x.OutgoingInterfaceIndex == src.OutgoingInterfaceIndex);
                        if (match != null)
                        {
                            match.CommandIpAddress = src.CommandIpAddress;
                            match.CommandIpPort = src.CommandIpPort;
                            match.MessageIpAddress = src.MessageIpAddress;
                            match.MessageIpPort = src.MessageIpPort;
                            match.UserName = src.UserName;
                            match.ConfigurationPath = src.ConfigurationPath;
                            match.RsaKeyLaser = src.RsaKeyLaser;
                            match.IsLocked = src.IsLocked;
                            list.Add(match);
                        }
                    }
                    ));

            // Devices found on the same interface share a single HttpClient, keyed by interface
            // index. The first device seen on an interface supplies the IPv4 address that outgoing
            // connections bind to.
            Dictionary<int, HttpClient> httpClients = new Dictionary<int, HttpClient>();
            foreach (var devInfo in ZeroConfDevices)
            {
                if (!httpClients.TryGetValue(devInfo.OutgoingInterfaceIndex, out HttpClient httpClient))
                {
                    // Port 0 lets the OS pick the local port while the source address is pinned to
                    // the discovery interface.
                    BindIPEndPoint bindIPEndpoint = (service, endpoint, retryCount) => new IPEndPoint(devInfo.OutgoingInterfaceIPv4Address, 0);
                    devInfo.HttpClient = new HttpClient(SetServicePointOptions(new HttpClientHandler(), bindIPEndpoint));
                    httpClients.Add(devInfo.OutgoingInterfaceIndex, devInfo.HttpClient);
                }
                else
                {
                    devInfo.HttpClient = httpClient;
                }
            }
        }

        // https://stackoverflow.com/questions/60398003/httpclient-specify-source-network-interface-when-sending
        // https://github.com/dotnet/runtime/issues/37915
        public HttpClientHandler SetServicePointOptions(HttpClientHandler handler, BindIPEndPoint bindIPEndpointCallback)
        {
            // Reaches into non-public handler state by name: the handler's _startRequest delegate
            // and the request state's webRequest field. It therefore only works on a runtime whose
            // HttpClientHandler has those members.
            var field = handler.GetType().GetField("_startRequest", BindingFlags.Instance | BindingFlags.NonPublic);

            var startRequest = (Action<object>)field.GetValue(handler);
            // Wraps the original start delegate so that every request sets its ServicePoint's bind
            // callback before the request actually starts. The handler passed in is changed in
            // place and returned.
            var startRequesthook = new Action<object>(obj =>
            {
                var webrequest = (obj.GetType().GetField("webRequest", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj)) as HttpWebRequest;
                webrequest.ServicePoint.BindIPEndPointDelegate = bindIPEndpointCallback;
                startRequest(obj);
            });
            field.SetValue(handler, startRequesthook);
            return handler;
        }

        private void BonjourReadInfo()
        {
            // Fresh lists on each call, so results from an earlier discovery never carry over.
            evrariaLaserResults = new List<ZeroConfInterfacePair>();
            evrariaOsResults = new List<ZeroConfInterfacePair>();
            var networkInterfaces = Extensions.FilteredAsZeroConfDoes(NetworkInterface.GetAllNetworkInterfaces());

            if (networkInterfaces != null)
            {
                logger.Log(LogLevel.Info, String.Format("InterfaceCount: {0}", networkInterfaces.Count));
                foreach (var netAdapter in networkInterfaces)
                {
                    // Blocks on each probe in turn. A probe that failed returns null and counts as
                    // zero. The count comes from unfiltered results, so hosts without an IP
                    // address still enable the laser probe.
                    int evrariaOsResultsCount = ProbeForServiceInstances(netAdapter, IPGOS_TCP_LOCAL, evrariaOsResults).Result?.Count ?? 0;

                    if (evrariaOsResultsCount > 0)
                    {
                        // Probing for lasers only where an OS service answered avoids a 4-second
                        // scan on interfaces that cannot yield a merged device.
                        var probeResults = ProbeForServiceInstances(netAdapter, IPGLASER_TCP_LOCAL, evrariaLaserResults).Result;
                    }
                }
            }
        }

        /// <summary>
        /// Drops null hosts and hosts whose IPAddress is null or empty. The order of the rest is
        /// kept.
        /// </summary>
        private IReadOnlyList<IZeroconfHost> FilterNonIPAddressHavingResults(IReadOnlyList<IZeroconfHost> results)
        {
            var filtered = new List<IZeroconfHost>();
            foreach (var item in results)
            {
                if (!String.IsNullOrEmpty(item?.IPAddress))
                {
                    filtered.Add(item);
                }
            }
            return filtered;
        }

        private async Task<IReadOnlyList<IZeroconfHost>> ProbeForServiceInstances(
            NetworkInterface outgoingInterface, string serviceName, List<ZeroConfInterfacePair> collection)
        {
            IReadOnlyList<IZeroconfHost> results = null;
            try
            {
                // Four-second scan, up to 5 retries 2000 ms apart, no per-host callback, and
                // queries sent only on the given interface.
                results = await ZeroconfResolver.ResolveAsync(serviceName, TimeSpan.FromSeconds(4), 5, 2000, null,
                    default(CancellationToken), new NetworkInterface[] { outgoingInterface });
                if (results.Count > 0)
                {
                    var filteredResults = FilterNonIPAddressHavingResults(results);
                    if (filteredResults.Count > 0)
                    {
                        // An interface is recorded only when at least one host on it has an IP
                        // address.
                        collection.Add(new ZeroConfInterfacePair(outgoingInterface, filteredResults));
                    }
                }
            }
            catch (Exception ex)
            {
                // Invoke runs synchronously on the UI dispatcher, so probing waits until the
                // message box is closed. The method then returns null.
                CurrentApplication.Instance.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(ex.Message, $"Error from Probe for {serviceName}");
                }));

            }
            return results;
        }

        private string FetchFromDict(
            IReadOnlyDictionary<string, string> dict,
            string key)
        {
            // A missing dictionary or key gives an empty string, so device fields are never null
            // from this path.
            if (dict == null || !dict.ContainsKey(key))
            {
                return String.Empty;
            }
            return dict[key];
        }

        /// <summary>
        /// Makes sure a non-empty chunk ends in LF: "abc" becomes "abc\n", while "abc\n" and "" are
        /// returned unchanged.
        /// </summary>
        private string AppendLFIfNecessary(string dictEntry)
        {
            string entryWithLF = dictEntry;

            int entryLength = dictEntry.Length;
            if (entryLength > 0)
            {
                string lastChar = dictEntry.Substring(entryLength - 1);
                if ('\n' != lastChar[0])
                {
                    entryWithLF += "\n";
                }
            }

            return entryWithLF;
        }

        private void ProcessResults(
            List<ZeroConfInterfacePair> results, string serviceName,
            Func<IZeroconfHost, NetworkInterface, ZeroConfDeviceInfo> instantiator,
            Action<IReadOnlyDictionary<string, string>, ZeroConfDeviceInfo> updateDevParams,
            Action<List<ZeroConfDeviceInfo>, IList<ZeroConfDeviceInfo>, ZeroConfDeviceInfo> updateDevList)
        {
            string serviceNameWithDeviceId = String.Empty;
            try
            {
                List<ZeroConfDeviceInfo> tempDevices = new List<ZeroConfDeviceInfo>();
                foreach (ZeroConfInterfacePair pair in results)
                {
                    foreach (var responder in pair.ResolveResults)
                    {
                        ZeroConfDeviceInfo device = instantiator?.Invoke(responder, pair.OutgoingInterface);
                        // The service key is the device Id plus Definitions.PeriodAsCharacter plus
                        // the service type. For Id "X" and the OS type, the key is "X", the
                        // separator, then "_ipgos._tcp.local.".
                        serviceNameWithDeviceId = device.Id + Definitions.PeriodAsCharacter.ToString() + serviceName;
                        IService service = null;
                        // A host with no matching service entry is still added with default
                        // fields. A matching entry that is null or has no property sets skips the
                        // host completely.
                        if (responder.Services.TryGetValue(serviceNameWithDeviceId, out service))
                        {
                            if (service == null || service.Properties.Count == 0)
                            {
                                continue;
                            }
                            // Only the first TXT property set is read.
                            IReadOnlyDictionary<string, string> dict = service.Properties[0];
                            if (updateDevParams != null && dict != null)
                            {
                                updateDevParams(dict, device);
                            }
                        }
                        device.SupportsBonjour = true;
                        // The current ZeroConfDevices is passed so the laser pass can look up
                        // matches from the earlier OS pass.
                        updateDevList?.Invoke(this.ZeroConfDevices, tempDevices, device);
                    }
                }
                this.ZeroConfDevices = tempDevices;
            }
            catch (Exception ex)
            {
                // The caption names the service key being processed when the error happened, or is
                // empty if the first host had not been reached.
                CurrentApplication.Instance.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(ex.Message, "Error from " + serviceNameWithDeviceId);
                }));
            }
        }
    }
}
