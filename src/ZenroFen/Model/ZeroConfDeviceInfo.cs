/*
 * Holds what is known about one discovered device: its Id, addresses and ports for IP, message and
 * command traffic, user name, configuration path, lock flag and two private-key texts. The
 * constructors derive the ".local." name, decide whether the Id contains this computer's name, and
 * take the first IPv4 address and index of the given interface, falling back to IPAddress.Any and
 * -1. Equals compares the data fields one by one, and ToString reports the keys only as present or
 * absent. The file also holds a lazily created singleton that runs one discovery pass, and two
 * small pair classes for interface data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Zeroconf;
using System.Net.Http;
using System.Windows.Forms;

namespace ZenroFen.Model
{
    public class ZeroConfDeviceInfo
    {
        /// <summary>
        /// Set once by the static constructor and shared by all instances.
        /// </summary>
        private static string ComputerName { get; set; }

        public string IpAddressString { get; private set; } = string.Empty;

        /// <summary>
        /// True when the Id contains this computer's name; set only in the constructor.
        /// </summary>
        public bool IsEmulator { get; private set; }

        public string IpPortString { get; set; } = string.Empty;

        public string MessageIpAddress { get; set; } = string.Empty;

        public string MessageIpPort { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        public string ConfigurationPath { get; set; } = string.Empty;

        public string CommandIpAddress { get; set; } = string.Empty;

        public string CommandIpPort { get; set; } = string.Empty;

        public string IsLocked { get; set; } = string.Empty;

        /// <summary>
        /// Example: Id "bench7-sim" on a computer named "BENCH7" gives "Emulator (bench7-sim)".
        /// </summary>
        public string IdDescription
        {
            get
            {
                return IsEmulator ? "Emulator (" + Id + ")" : Id;
            }
        }

        /// <summary>
        /// Returns null for a null or filtered interface, for one without an IPv4 unicast address,
        /// or when reading its properties throws. Otherwise it returns the first IPv4 address
        /// paired with the interface's IPv4 index.
        /// </summary>
        private ZeroConfOutgoingInterfaceInfo FetchOutgoingInterfaceIPDetails(NetworkInterface outgoingInterface)
        {
            ZeroConfOutgoingInterfaceInfo result = null;
            if (outgoingInterface != null && !outgoingInterface.FilteredInterface())
            {
                try
                {
                    IPInterfaceProperties ipInterfaceProperties = outgoingInterface.GetIPProperties();
                    IPAddress ipv4Address = ipInterfaceProperties.UnicastAddresses
                        .FirstOrDefault(ua => ua.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address;

                    // can't use the interface because it has no Internet capable IP address
                    if (ipv4Address == null)
                        return result;

                    int index = ipInterfaceProperties.GetIPv4Properties().Index;
                    result = new ZeroConfOutgoingInterfaceInfo(ipv4Address, index);
                }
                catch (Exception) { }
            }
            return result;
        }

        static ZeroConfDeviceInfo()
        {
            // Read once per process, before any instance is built, so IsLocalComputer always
            // compares against the same name.
            ComputerName = SystemInformation.ComputerName;
        }

        /// <summary>
        /// Both other constructors chain here, so Id, the ".local." name, the emulator flag and the
        /// interface details are always set. For example, Id "scanner1" gives "scanner1.local.".
        /// </summary>
        public ZeroConfDeviceInfo(string laserId, NetworkInterface outgoingInterface = null)
        {
            Id = laserId;
            IdWithDotLocalDotExtension = laserId + ".local.";
            IsEmulator = IsLocalComputer(laserId);
            OutgoingInterface = outgoingInterface;
            ZeroConfOutgoingInterfaceInfo defaultOutgoingInterfaceInfo = FetchOutgoingInterfaceIPDetails(outgoingInterface);
            // ?? should be used because FetchOutgoingInterfaceIPDetails() can return null
            OutgoingInterfaceIPv4Address = defaultOutgoingInterfaceInfo?.Address ?? IPAddress.Any;
            // -1 and IPAddress.Any mark that no usable interface was found. This keeps
            // OutgoingInterfaceIPv4Address non-null, which Equals and ToString rely on.
            OutgoingInterfaceIndex = defaultOutgoingInterfaceInfo?.InterfaceIndex ?? -1;
        }

        /// <summary>
        /// Sets the command and message addresses but leaves IpAddressString empty.
        /// </summary>
        public ZeroConfDeviceInfo(string laserId, string commandIpAddress, string messageIpAddress, NetworkInterface outgoingInterface) : this(laserId, outgoingInterface)
        {
            this.CommandIpAddress = commandIpAddress;
            this.MessageIpAddress = messageIpAddress;
        }

        /// <summary>
        /// Sets only the main IP address; the command and message addresses stay empty.
        /// </summary>
        public ZeroConfDeviceInfo(string laserId, string ipAddress, NetworkInterface outgoingInterface) : this(laserId, outgoingInterface)
        {
            this.IpAddressString = ipAddress;
        }

        /// <summary>
        /// A case-insensitive substring test that is false when either name is null or empty. Any
        /// containment counts, so "BENCH7" matches "bench7-sim" and also "xbench7y".
        /// </summary>
        public bool IsLocalComputer(string scannerName)
        {
            return !string.IsNullOrEmpty(ComputerName) && !string.IsNullOrEmpty(scannerName)
                                                       && scannerName.ToLowerInvariant().Contains(ComputerName.ToLowerInvariant());
        }
        public HttpClient HttpClient { get; set; }
        public NetworkInterface OutgoingInterface { get; private set; }
        public int OutgoingInterfaceIndex { get; private set; }

        public IPAddress OutgoingInterfaceIPv4Address { get; private set; }

        public string Id { get; private set; }

        public string IdWithDotLocalDotExtension { get; private set; }

        public bool SupportsBonjour { get; set; }
        public string RsaKey { get; set; }
        public string RsaKeyLaser { get; set; }

        /// <summary>
        /// other must not be null. Compares every settable data field plus the interface address
        /// and index, but not IsEmulator, OutgoingInterface or HttpClient. This does not override
        /// object.Equals, so == and default collection lookups still compare references.
        /// </summary>
        public bool Equals(ZeroConfDeviceInfo other)
        {
            bool result = false;

            if (this.IpAddressString == other.IpAddressString && this.IpPortString == other.IpPortString
                 && this.Id == other.Id && this.SupportsBonjour == other.SupportsBonjour && this.RsaKey == other.RsaKey && this.MessageIpAddress == other.MessageIpAddress && this.MessageIpPort == other.MessageIpPort
                 && this.UserName == other.UserName && this.ConfigurationPath == other.ConfigurationPath
                 && this.RsaKeyLaser == other.RsaKeyLaser && this.CommandIpAddress == other.CommandIpAddress && this.CommandIpPort == other.CommandIpPort && this.IsLocked == other.IsLocked
                 && this.OutgoingInterfaceIPv4Address.Equals(other.OutgoingInterfaceIPv4Address) && this.OutgoingInterfaceIndex == other.OutgoingInterfaceIndex)
            {
                result = true;
            }

            return result;

        }

        /// <summary>
        /// The port is appended with ':' only when present. ("Message: ", "host", "") gives
        /// "Message:  [host]", and port "22" gives "Message:  [host:22]"; the caption's trailing
        /// space plus " [" makes two spaces.
        /// </summary>
        public string IPAddressToString(string caption, string address, string port)
        {
            string portString = !string.IsNullOrEmpty(port) ? ":" + port : string.Empty;
            return caption + " [" + address + portString + "]";
        }

        /// <summary>
        /// Fields are separated by Definitions.CommaSpace, and key values never appear, only
        /// Present or Absent.
        /// </summary>
        public override string ToString()
        {
            string commaSpace = Definitions.CommaSpace;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ID: ").Append(IdDescription).Append(commaSpace);
            stringBuilder.Append("Interface: ").Append(OutgoingInterfaceIndex).Append(commaSpace);
            stringBuilder.Append("User: ").Append(UserName).Append(commaSpace);
            stringBuilder.Append(IPAddressToString("IP: ", IpAddressString, IpPortString)).Append(commaSpace);
            stringBuilder.Append(IPAddressToString("Message: ", MessageIpAddress, MessageIpPort)).Append(commaSpace);
            stringBuilder.Append(IPAddressToString("Command: ", CommandIpAddress, CommandIpPort)).Append(commaSpace);
            stringBuilder.Append("RSAKey: ").Append(!String.IsNullOrEmpty(RsaKey) ? "Present" : "Absent").Append(commaSpace);
            stringBuilder.Append("RSAKeyLaser: ").Append(!String.IsNullOrEmpty(RsaKeyLaser) ? "Present" : "Absent").Append(commaSpace);
            stringBuilder.Append("Config: ").Append(ConfigurationPath).Append(commaSpace);
            stringBuilder.Append("Locked: ").Append(IsLocked).Append(commaSpace);
            stringBuilder.Append(IPAddressToString("Interface: ", OutgoingInterfaceIPv4Address.ToString(), string.Empty));

            return stringBuilder.ToString();
        }
    }
    // use lazy instantiation of the singleton
    public sealed class ZeroConfDevices
    {
        private ZeroConfDevices() { }
        /// <summary>
        /// Created on the first read of Instance and returned on every later read.
        /// </summary>
        private static ZeroConfDevices instance = null;
        public static ZeroConfDevices Instance
        {
            get
            {
                if (instance == null)
                    instance = new ZeroConfDevices();
                return instance;
            }
        }

        /// <summary>
        /// Each call builds a new ZeroConf, runs GetBonjourInfo on it and returns that object's
        /// device list, so nothing is kept between calls.
        /// </summary>
        public List<ZeroConfDeviceInfo> CheckOnce()
        {
            ZeroConf zeroConf = new ZeroConf();
            zeroConf.GetBonjourInfo();
            return zeroConf.ZeroConfDevices;
        }
    }

    /// <summary>
    /// Ties a network interface to the zeroconf hosts resolved through it; both values are set
    /// once, in the constructor.
    /// </summary>
    public class ZeroConfInterfacePair
    {
        public NetworkInterface OutgoingInterface { get; private set; }
        public IReadOnlyList<IZeroconfHost> ResolveResults { get; private set; }

        public ZeroConfInterfacePair(NetworkInterface outgoingInterface, IReadOnlyList<IZeroconfHost> resolveResults)
        {
            OutgoingInterface = outgoingInterface;
            ResolveResults = resolveResults;
        }
    }

    /// <summary>
    /// An interface's IPv4 address and index. FetchOutgoingInterfaceIPDetails builds one only when
    /// such an address exists.
    /// </summary>
    public class ZeroConfOutgoingInterfaceInfo
    {
        public IPAddress Address { get; private set; }
        public int InterfaceIndex { get; private set; }

        public ZeroConfOutgoingInterfaceInfo(IPAddress address, int interfaceIndex)
        {
            Address = address;
            InterfaceIndex = interfaceIndex;
        }
    }
}
