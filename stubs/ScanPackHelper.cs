// Stand-in for ScanPackHelper, the scanner controller's native library (a device that can't be had
// here). It holds only the members that the program's code calls. The firmware part (005, 006) is
// in this file; the capture part that 009 calls is in ScanPackHelper.Capture.cs.
//
// It simulates the controllers that a settings file describes; the environment variable
// SPK_SIMULATOR_SETTINGS gives its path. One "[name]" section per controller, "key = value" lines:
//   address      the controller's IP address (a loopback address, 127.x.x.x)
//   disk         the folder that stands for the controller's disk (relative to the settings file)
//   status       the CheckScanner status word (decimal or 0x hex)
//   lock_owner   the lock owner message
//   path_version the folder under /home/laser that takes upgrade files
//   version      "description | part number | version", one line per software component
//   busy         how many version queries are answered busy before a real answer (default 0)
//   failing      "yes": upgrade files are left as <file>-failed instead of being taken in
// An upgrade file (*.EVRARIA, *.RPM) copied to a controller is taken in: it is removed, and an
// EVRARIA file's version becomes the system infrastructure version, while an RPM file is recorded
// as installed under var/lib/rpm on the controller's disk. Each controller's web page
// http://<address>/cgi-bin/rpm.sh (port 80) lists the RPMs installed there, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ScanPackHelper
{
    /// <summary>
    /// Return codes. Two versions of the library name success differently; both names are 0.
    /// </summary>
    public enum SPK_RC : uint
    {
        SPK_OK = 0,
        SPK_RC_OK = 0,
        SPK_RC_INVALID_DIRECTION = 1,
        SPK_RC_UNABLE_TO_REMOVE_LOCK = 2,
        SPK_RC_LOCKED_ALREADY = 0x73,
    }

    public enum CopyDirection
    {
        INTO_TARGET,
    }

    public static class ScanPackUtilities
    {
        /// <summary>
        /// Makes the call, and while it fails calls it again after delayMs, at most retries more times.
        /// </summary>
        public static SPK_RC RetryScanPack(Func<SPK_RC> call, int retries, int delayMs)
        {
            SPK_RC rc = call();
            for (int i = 0; i < retries && rc != SPK_RC.SPK_RC_OK; i++)
            {
                Thread.Sleep(delayMs);
                rc = call();
            }
            return rc;
        }
    }

    public static partial class ScanPackLib
    {
        /// <summary>One software component's version as a controller reports it.</summary>
        public struct VersionInformation
        {
            public string description;
            public string part_number;
            public string version_number;
        }

        public struct VersionInfoBag { public VersionInformation[] v_info; }

        public struct SyncDomainName { public string name; }

        public struct SyncDomainNamesBag { public SyncDomainName[] sdn; }

        public struct MessageBag { public string Message; }

        public struct ScannerFile { public string name; }

        public struct ScannerFileBag { public ScannerFile[] scanner_file; }

        public struct SyncDomainInformation
        {
            public string m_LaserPathVersion;
            public string m_LaserIpaddress;
        }

        const uint NoSuchSyncDomain = 0x10;
        const uint NoSuchPath = 0x11;
        const uint ControllerBusy = 0x12;
        const uint CopyFailed = 0x13;
        const string LaserHome = "home/laser";
        const string RpmDatabase = "var/lib/rpm";

        class SimulatedController
        {
            public string Name, Address, Disk, LockOwner = string.Empty, PathVersion = string.Empty;
            public uint Status;
            public int Busy;
            public bool Failing;
            public List<VersionInformation> Versions = new List<VersionInformation>();
        }

        static readonly object sync = new object();
        static string loadedPath;
        static List<SimulatedController> controllers = new List<SimulatedController>();
        static List<HttpListener> pages = new List<HttpListener>();

        /// <summary>The controllers of the settings file that the environment names; read again when the name changes.</summary>
        static List<SimulatedController> Controllers
        {
            get
            {
                lock (sync)
                {
                    string path = Environment.GetEnvironmentVariable("SPK_SIMULATOR_SETTINGS");
                    if (path != loadedPath)
                    {
                        controllers = path != null && File.Exists(path) ? Load(path) : new List<SimulatedController>();
                        loadedPath = path;
                        ServePages();
                    }
                    return controllers;
                }
            }
        }

        static List<SimulatedController> Load(string path)
        {
            var result = new List<SimulatedController>();
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Split('#')[0].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    result.Add(new SimulatedController { Name = line.Substring(1, line.Length - 2).Trim() });
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals < 0 || result.Count == 0)
                {
                    continue;
                }
                SimulatedController c = result[result.Count - 1];
                string value = line.Substring(equals + 1).Trim();
                switch (line.Substring(0, equals).Trim())
                {
                    case "address": c.Address = value; break;
                    case "disk": c.Disk = Path.Combine(folder, value); break;
                    case "status": c.Status = value.StartsWith("0x") ? Convert.ToUInt32(value.Substring(2), 16) : uint.Parse(value); break;
                    case "lock_owner": c.LockOwner = value; break;
                    case "path_version": c.PathVersion = value; break;
                    case "busy": c.Busy = int.Parse(value); break;
                    case "failing": c.Failing = value == "yes"; break;
                    case "version":
                        string[] parts = value.Split('|').Select(x => x.Trim()).ToArray();
                        c.Versions.Add(new VersionInformation { description = parts[0], part_number = parts[1], version_number = parts[2] });
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Serves the controllers' rpm.sh pages in place of the last settings' pages; an address whose
        /// port 80 is taken gets none.
        /// </summary>
        static void ServePages()
        {
            pages.ForEach(x => x.Close());
            pages.Clear();
            foreach (SimulatedController c in controllers.Where(x => x.Address != null))
            {
                var page = new HttpListener();
                page.Prefixes.Add("http://" + c.Address + ":80/cgi-bin/");
                try
                {
                    page.Start();
                }
                catch (SocketException)
                {
                    continue;
                }
                pages.Add(page);
                new Thread(() => Answer(page, c)) { IsBackground = true }.Start();
            }
        }

        static void Answer(HttpListener page, SimulatedController c)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = page.GetContext();
                    string database = Path.Combine(c.Disk, RpmDatabase);
                    if (context.Request.Url.AbsolutePath == "/cgi-bin/rpm.sh")
                    {
                        string[] rpms = Directory.Exists(database) ? Directory.GetFiles(database).Select(Path.GetFileName).ToArray() : new string[0];
                        byte[] body = Encoding.ASCII.GetBytes(string.Concat(rpms.Select(x => x + "\n")));
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
                // The page was closed.
            }
        }

        static SimulatedController ByHandle(uint sdh)
        {
            List<SimulatedController> all = Controllers;
            return sdh >= 1 && sdh <= all.Count ? all[(int)sdh - 1] : null;
        }

        public static uint spk_get_sync_domain_names(ref SyncDomainNamesBag bag, uint max, ref uint found)
        {
            bag.sdn = Controllers.Take((int)max).Select(c => new SyncDomainName { name = c.Name }).ToArray();
            found = (uint)bag.sdn.Length;
            return 0;
        }

        public static uint CheckScanner(string name, ref uint stat)
        {
            SimulatedController c = Controllers.FirstOrDefault(x => x.Name == name);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            stat = c.Status;
            return 0;
        }

        public static uint spk_get_sync_domain(string name, ref uint sdh)
        {
            int index = Controllers.FindIndex(x => x.Name == name);
            if (index < 0)
            {
                return NoSuchSyncDomain;
            }
            sdh = (uint)index + 1;
            return 0;
        }

        public static uint spk_get_lock_owner(uint sdh, ref MessageBag msg, uint bufLen)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            msg.Message = c.LockOwner;
            return 0;
        }

        public static uint spk_get_sync_domain_info(uint sdh, ref SyncDomainInformation info)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            info.m_LaserIpaddress = c.Address;
            info.m_LaserPathVersion = c.PathVersion;
            return 0;
        }

        /// <summary>The local IPv4 address (network byte order) that this machine uses to reach the controller.</summary>
        public static uint spk_get_outgoing_interface_address(uint sdh, ref uint ipv4)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Connect(IPAddress.Parse(c.Address), 80);
                ipv4 = BitConverter.ToUInt32(((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes(), 0);
            }
            return 0;
        }

        public static uint spk_get_version_information(uint sdh, ref VersionInfoBag bag, uint capacity, ref uint len)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            lock (c)
            {
                if (c.Busy > 0)
                {
                    c.Busy--;
                    return ControllerBusy;
                }
                bag.v_info = c.Versions.Take((int)capacity).ToArray();
            }
            len = (uint)bag.v_info.Length;
            return 0;
        }

        /// <summary>Copies sourcePath/fileName into /home/laser/destPathVersion on the controller, which then takes it in.</summary>
        public static uint spk_copy_file(uint sdh, string fileName, string sourcePath, string destPathVersion, CopyDirection direction)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            string target = Path.Combine(c.Disk, LaserHome, destPathVersion, fileName);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(sourcePath, fileName), target, true);
            }
            catch (IOException)
            {
                return CopyFailed;
            }
            TakeIn(c, target);
            return 0;
        }

        public static uint spk_scanner_file_list_with_path(uint sdh, string path, ref ScannerFileBag bag, uint requested, ref uint returned)
        {
            SimulatedController c = ByHandle(sdh);
            if (c == null)
            {
                return NoSuchSyncDomain;
            }
            string folder = Path.Combine(c.Disk, path.TrimStart('/'));
            if (!Directory.Exists(folder))
            {
                return NoSuchPath;
            }
            bag.scanner_file = Directory.GetFiles(folder).Take((int)requested).Select(f => new ScannerFile { name = Path.GetFileName(f) }).ToArray();
            returned = (uint)bag.scanner_file.Length;
            return 0;
        }

        static void TakeIn(SimulatedController c, string file)
        {
            string name = Path.GetFileName(file);
            string extension = Path.GetExtension(name).ToUpperInvariant();
            if (extension != ".EVRARIA" && extension != ".RPM")
            {
                return;
            }
            if (c.Failing)
            {
                File.Delete(file + "-failed");
                File.Move(file, file + "-failed");
                return;
            }
            File.Delete(file);
            if (extension == ".EVRARIA")
            {
                string version = Regex.Match(name, @"\d+(\.\d+)+(\+\w+)?").Value;
                lock (c)
                {
                    for (int i = 0; i < c.Versions.Count; i++)
                    {
                        if (c.Versions[i].description.IndexOf("system infrastructure", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            c.Versions[i] = new VersionInformation { description = c.Versions[i].description, part_number = c.Versions[i].part_number, version_number = version };
                        }
                    }
                }
            }
            else
            {
                // An installed RPM replaces the one of the same package (the name before "-<version>").
                string installed = Path.GetFileNameWithoutExtension(name);
                string package = Regex.Match(installed, @"^(.*?)-\d").Groups[1].Value;
                string database = Path.Combine(c.Disk, RpmDatabase);
                Directory.CreateDirectory(database);
                foreach (string old in Directory.GetFiles(database, package + "-*"))
                {
                    File.Delete(old);
                }
                File.WriteAllText(Path.Combine(database, installed), string.Empty);
            }
        }
    }
}
