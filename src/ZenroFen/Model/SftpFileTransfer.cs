/*
 * Moves files to and from one device over SFTP with the SSH.NET client, and also has private
 * helpers that fetch a file or list a folder through ScanPack library calls. The constructor
 * normally connects at once: it tries the RsaKey private key, then RsaKeyLaser, and records which
 * one worked. Each later upload, download, delete or SFTP listing goes through that single client,
 * and CloseCommunications disposes it. Host keys are checked against a static table shared by all
 * instances, and client errors are passed on through SftpError. Most failures are caught and then
 * logged or shown in a message box on the UI thread.
 */
using NLog;
using Renci.SshNet;
using Renci.SshNet.Common;
using ScanPackHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;

namespace ZenroFen.Model
{
    public class SftpFileTransfer : ControllerConfiguration
    {
        /// <summary>
        /// Prefix used in log text and method descriptions to mark which key set the following name
        /// refers to.
        /// </summary>
        private const string RSAKeyIndicator = "RSA Key:";

        /// <summary>
        /// Attempt count and delay in milliseconds, handed to ScanPackUtilities.RetryScanPack for
        /// every ScanPack call.
        /// </summary>
        private const int scanPackRetriesMax = 5;
        private const int scanPackRetryDelayMs = 500;
        /// <summary>
        /// GetDictionary falls back to this same path with "/laser/" replaced by "/root/".
        /// </summary>
        private const string DictionaryFullPathOnInterfaceBox = "/home/laser/dictionary.txt";
        private const string ProbeDefFilename = "ProbeDef.xml";
        /// <summary>
        /// Folder and name combine into /home/laser/ProbeDef.xml. SendFile(MemoryStream),
        /// DeleteProbeDef, ProbeDefExists and GetProbeDefFile all use that one path.
        /// </summary>
        private const string ProbeDefFolderOnInterfaceBox = "/home/laser/";

        private static Logger logger = LogManager.GetCurrentClassLogger();
        // The host key each device presented first, by device Id; a later different key is refused.
        private static readonly ConcurrentDictionary<string, string> knownHostKeys = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// OpenSftpClient disposes and replaces this on each attempt that has a non-empty key.
        /// After both attempts fail it may hold an unconnected client, or still be null if both
        /// keys were empty. It stays null when the constructor skipped connecting.
        /// </summary>
        private SftpClient sftpClient;
        /// <summary>
        /// Stays NotInitialized when the constructor skipped connecting. GetFile skips the download
        /// only when this is Neither.
        /// </summary>
        private RSAKeyInUse rsaKeyInUse;
        /// <summary>
        /// Set after every connection attempt, successful or not; ErrorOccurred measures elapsed
        /// time from here.
        /// </summary>
        private DateTime sftpOpenDateTime;
        /// <summary>
        /// Parent folder for the temporary directories that GetFileViaScanPack creates and removes.
        /// </summary>
        private string rootDirectory;

        /// <summary>
        /// Possibilities for rsa key handling.
        /// </summary>
        private enum RSAKeyInUse
        {
            /// <summary>
            /// The constructor ran with initializeCommunications false, so no attempt was made.
            /// </summary>
            NotInitialized,
            /// <summary>
            /// The RsaKey key opened the connection.
            /// </summary>
            IPGOS,
            /// <summary>
            /// RsaKey failed and the RsaKeyLaser fallback opened the connection.
            /// </summary>
            Laser,
            /// <summary>
            /// Both attempts failed.
            /// </summary>
            Neither
        }

        /// <summary>
        /// Raised from the client's ErrorOccurred handler. Exceptions thrown by subscribers are
        /// caught and logged, not passed back to the client.
        /// </summary>
        public event EventHandler<SftpErrorEventArgs> SftpError;

        /// <summary>
        /// Passing false leaves the object with no client. SFTP calls then fail inside their own
        /// catch blocks: for example, GetFile returns null, and ListDirectory returns an empty
        /// list.
        /// </summary>
        public SftpFileTransfer(string rootDirectory, ZeroConfDeviceInfo zeroConfDeviceInfo, bool initializeCommunications = true) : base(zeroConfDeviceInfo)
        {
            rsaKeyInUse = RSAKeyInUse.NotInitialized;
            this.rootDirectory = rootDirectory;
            if (initializeCommunications)
            {
                InitializeCommunications();
            }
        }

        /// <summary>
        /// Only the constructor calls this. The fallback key is tried only when the primary one
        /// fails, and the outcome sets rsaKeyInUse, which later log lines and GetFile read.
        /// </summary>
        private bool InitializeCommunications()
        {
            bool success = OpenSftpClient(LaserInfo.RsaKey, RSAKeyInUse.IPGOS);
            if (success)
            {
                rsaKeyInUse = RSAKeyInUse.IPGOS;
                logger.Info(PrependHostInfo($"SftpTransfer {RSAKeyIndicator} {RSAKeyInUse.IPGOS} Succeeded."));
            }
            else
            {
                logger.Info(PrependHostInfo($"SftpTransfer {RSAKeyIndicator} {RSAKeyInUse.IPGOS} Failed - trying {RSAKeyIndicator} {RSAKeyInUse.Laser}."));
                success = OpenSftpClient(LaserInfo.RsaKeyLaser, RSAKeyInUse.Laser);
                logger.Info(PrependHostInfo($"SftpTransfer {RSAKeyIndicator} {RSAKeyInUse.Laser} {(success ? "Succeeded" : "Failed")}"));
                rsaKeyInUse = success ? RSAKeyInUse.Laser : RSAKeyInUse.Neither;
            }

            sftpOpenDateTime = DateTime.Now;
            return success;
        }

        /// <summary>
        /// Returns false on an empty key without touching the current client. Otherwise it builds a
        /// new client and reports whether Connect succeeded, logging any exception instead of
        /// throwing.
        /// </summary>
        private bool OpenSftpClient(String rsaKey, RSAKeyInUse rsaKeyDescription)
        {
            bool success = false;

            if (string.IsNullOrEmpty(rsaKey))
            {
                logger.Error(PrependHostInfo($"{RSAKeyIndicator} {rsaKeyDescription} RSA Key is Empty."));
                return false;
            }

            try
            {
                // The key text itself is parsed from its UTF-8 bytes, so the property must hold
                // the key file's contents, not a path.
                MemoryStream privateKeyFileStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(rsaKey));
                PrivateKeyFile privateKeyFile = new PrivateKeyFile(privateKeyFileStream);
                // The user name is forced to "laser" before connecting. The box is shown through
                // Dispatcher.Invoke, so this thread waits until the user closes it.
                if(LaserInfo.UserName != "laser")
                {
                    LaserInfo.UserName = "laser";
                    CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Username set to laser in ControllerFileTransfer.InitializeCommunications"));
                }

                ConnectionInfo connectionInfo = new ConnectionInfo(LaserInfo.IpAddressString,
                                                LaserInfo.UserName,
                                                new PrivateKeyAuthenticationMethod(LaserInfo.UserName, new PrivateKeyFile[] { privateKeyFile }));
                // Connect gives up after 1 second, each SFTP operation after 2 seconds, and a
                // keep-alive is sent every 30 seconds.
                connectionInfo.Timeout = new TimeSpan(0, 0, 1);

                // Disposing the previous client first keeps a retry from leaving the earlier
                // client's connection open.
                sftpClient?.Dispose();
                sftpClient = new SftpClient(connectionInfo);
                // Both handlers are attached before Connect, because the host key check happens
                // during the handshake that Connect performs.
                sftpClient.HostKeyReceived += LocalHostKeyReceived;
                sftpClient.OperationTimeout = new TimeSpan(0, 0, 2);
                sftpClient.ErrorOccurred += ErrorOccurred;
                sftpClient.KeepAliveInterval = new TimeSpan(0, 0, 30);
                sftpClient.Connect();
                success = true;
            }
            catch (System.Exception ex)
            {
                logger.Error(PrependHostInfo(ex.ConstructExceptionDescription($"{RSAKeyIndicator} {rsaKeyDescription}", true)));
            }

            return success;
        }

        /// <summary>
        /// Compares the Base64 form of the raw key bytes. For example, key K1 on the first connect
        /// is stored and trusted. A later connect presenting K2 gets K1 back from GetOrAdd, so
        /// CanTrust becomes false and the client refuses the connection.
        /// </summary>
        private void LocalHostKeyReceived(object sender, HostKeyEventArgs e)
        {
            try
            {
                var fingerPrint = e.FingerPrint;
                string hostKey = Convert.ToBase64String(e.HostKey);
                // On first sight GetOrAdd stores and returns this same key, so the comparison
                // succeeds.
                e.CanTrust = knownHostKeys.GetOrAdd(LaserInfo.Id, hostKey) == hostKey;
                if (!e.CanTrust)
                {
                    logger.Error(PrependHostInfo($"SftpTransfer host key {e.HostKeyName} differs from the one this device presented before; connection refused."));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure during the check refuses the host rather than letting the handshake
                // go on.
                e.CanTrust = false;
                logger.Error(PrependHostInfo(ex));
            }
        }

        private void ErrorOccurred(object sender, ExceptionEventArgs e)
        {
            try
            {
                // Time since the last open attempt. For example, an attempt at 10:00:00 and an
                // error at 10:05:30 give 5 minutes 30 seconds.
                TimeSpan sftpOpenDuration = DateTime.Now - sftpOpenDateTime;
                SftpError?.Invoke(this, new SftpErrorEventArgs { TotalConnectionOpenTime = sftpOpenDuration, Exception = e.Exception });
            }
            catch (System.Exception ex)
            {
                logger.Error(PrependHostInfo(ex));
            }
        }

        /// <summary>
        /// Always returns true, even when disconnecting threw. The field still refers to the
        /// disposed client afterwards.
        /// </summary>
        public bool CloseCommunications()
        {
            try
            {
                if (sftpClient != null)
                {
                    sftpClient.ConnectionInfo.Timeout = new TimeSpan(0);
                    sftpClient.Disconnect();
                    sftpClient.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                logger.Error(PrependHostInfo(ex));
            }

            return true;
        }

        /// <summary>
        /// Uploads to the fixed ProbeDef path. On failure the error is logged and shown in a modal
        /// box; Dispatcher.Invoke makes this thread wait until the box is closed.
        /// </summary>
        public void SendFile(MemoryStream file)
        {
            try
            {
                sftpClient.UploadFile(file, ProbeDefFolderOnInterfaceBox + ProbeDefFilename, null);
            }
            catch (System.Exception ex)
            {
                logger.Error(PrependHostInfo(ex));
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(PrependHostInfo(ex.Message), "Error from sftp SendFile"));
            }
        }

        /// <summary>
        /// Same as the overload above, but for any remote path. Here the box text omits the host
        /// prefix that the log line carries.
        /// </summary>
        public void SendFile(MemoryStream file, string targetFilename)
        {
            try
            {
                sftpClient.UploadFile(file, targetFilename, null);
            }
            catch (System.Exception ex)
            {
                logger.Error(PrependHostInfo($"{targetFilename} Exception: {ex}"));
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp SendFile"));
            }
        }


        /// <summary>
        /// Failures are only shown to the user, not logged.
        /// </summary>
        public void DeleteProbeDef()
        {
            try
            {
                sftpClient.DeleteFile(ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
            }
            catch (System.Exception ex)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp DeleteFile"));
            }
        }

        /// <summary>
        /// Returns false both when the file is absent and when the check throws, so callers cannot
        /// tell the two apart.
        /// </summary>
        public bool ProbeDefExists()
        {
            bool exists = false;
            try
            {
                exists = sftpClient.Exists(ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
            }
            catch (System.Exception ex)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp ProbeDefExists"));
            }
            return exists;
        }

        /// <summary>
        /// The returned stream is never null but may be empty. Its position is left at the end of
        /// the written data, so a reader must rewind it first.
        /// </summary>
        public MemoryStream GetDictionary()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                sftpClient.DownloadFile(DictionaryFullPathOnInterfaceBox, stream, null);
            }
            catch (System.Exception ex)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Error copying dictionary file /home/laser/dictionary.txt");
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp GetDictionary");
                });
            }

            // The fallback runs only when nothing was written. The Replace turns
            // "/home/laser/dictionary.txt" into "/home/root/dictionary.txt", and since the stream
            // is still empty, it ends up holding only that file.
            if (stream.Length <= 0)
            {
                string retryDictionaryPath = DictionaryFullPathOnInterfaceBox.Replace("/laser/", "/root/");
                try
                {
                    sftpClient.DownloadFile(retryDictionaryPath, stream, null);
                }
                catch (System.Exception ex)
                {
                    CurrentApplication.Instance.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Forms.MessageBox.Show("Error copying dictionary file " + retryDictionaryPath);
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp GetDictionary");
                    });
                }

                // When both downloads throw, the user sees five boxes: two per failed download
                // plus this one.
                if (stream.Length <= 0)
                {
                    CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Error reading dictionary from WeldMonitor interface"));
                }
            }

            return stream;
        }

        /// <summary>
        /// Same contract as GetDictionary (never null, possibly empty, position at the end) but
        /// with no fallback path.
        /// </summary>
        public MemoryStream GetProbeDefFile()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                sftpClient.DownloadFile(ProbeDefFolderOnInterfaceBox + ProbeDefFilename, stream, null);
            }
            catch (Exception ex)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Error copying ProbeDef file /home/laser/ProbeDef.xml");
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp GetProbeDefFile");
                });
            }

            if (stream.Length <= 0)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Error reading ProbeDef file from WeldMonitor interface"));
            }

            return stream;
        }

        /// <summary>
        /// Example: ("/cfg/a.xml", null) with IPGOS in use gives "GetFile(/cfg/a.xml, RSA Key:
        /// IPGOS)". A non-empty desc is inserted between the file name and the key part.
        /// </summary>
        private string FormulateMethodDescription(string filename, string desc)
        {
            if (String.IsNullOrEmpty(desc))
            {
                return $"GetFile({filename}, {RSAKeyIndicator} {rsaKeyInUse})";
            }

            return $"GetFile({filename}, {desc}, {RSAKeyIndicator} {rsaKeyInUse})";
        }

        /// <summary>
        /// Used for cleanup in a finally block, so a failing delete neither replaces an exception
        /// already in flight nor stops the next cleanup step.
        /// </summary>
        private void IgnoreExceptions(Action act)
        {
            try
            {
                act?.Invoke();
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Looks up the sync domain for the device's ".local." name and copies the remote file into
        /// a fresh temporary folder under rootDirectory. It then appends the file's bytes to
        /// streamLocal and deletes the temporary copy. If the lookup fails it returns with
        /// streamLocal untouched; copy and read errors are not caught here.
        /// </summary>
        private void GetFileViaScanPack(MemoryStream streamLocal, string filename)
        {
            uint syncDomainHandle = 0;
            string laserName = LaserInfo.IdWithDotLocalDotExtension;
            var result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_get_sync_domain(laserName, ref syncDomainHandle), scanPackRetriesMax, scanPackRetryDelayMs);
            if (result != 0)
                return;

            string localPath = rootDirectory + "\\" + Path.GetRandomFileName();
            // Splits at the last '/'. For example, "/home/laser/a.xml" gives remotePath
            // "/home/laser/" and remoteFileName "a.xml". A name without '/' gives an empty
            // remotePath and the whole name.
            int lastIndexOfSlash = filename.LastIndexOf('/');
            string remotePath = filename.Substring(0, lastIndexOfSlash + 1);
            string remoteFileName = filename.Substring(lastIndexOfSlash + 1);
            string localFilePath = localPath + "\\" + remoteFileName;
            try
            {
                Directory.CreateDirectory(localPath);
                result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_copy_file(syncDomainHandle,
                    remoteFileName, localPath, remotePath, CopyDirection.FromScanner), scanPackRetriesMax, scanPackRetryDelayMs);
                // When the copy returns non-zero, nothing is written, but cleanup and the rewind
                // below still run.
                if (result == 0)
                {
                    using (FileStream filestream = new FileStream(localFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // Bytes are copied one at a time with ReadByte and Write(byte), so the
                        // ISO-8859-1 encoding does not alter the data.
                        var encoding = Encoding.GetEncoding("iso-8859-1");
                        using (BinaryReader streamBinaryReader = new BinaryReader(filestream, encoding))
                        {
                            var length = streamBinaryReader.BaseStream.Length;
                            // leaveOpen true keeps streamLocal usable after the writer is
                            // disposed.
                            using (BinaryWriter streamBinaryWriter = new BinaryWriter(streamLocal, encoding, true))
                            {
                                while (!streamBinaryReader.FEOF(length))
                                {
                                    streamBinaryWriter.Write(streamBinaryReader.ReadByte());
                                }
                            }
                        }

                    }

                }
            }
            finally
            {
                // The file is deleted first because a non-recursive Directory.Delete only removes
                // an empty folder.
                IgnoreExceptions(() => File.Delete(localFilePath));
                IgnoreExceptions(() => Directory.Delete(localPath));
            }

            // Unlike GetFile, this leaves the stream rewound to the start, ready to read.
            streamLocal.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Fetch a file from the scanner controller.
        /// </summary>
        /// <param name="filename">The file on the controller.</param>
        /// <param name="desc">Optional additional text to accompany the existing RSA key indicator status.</param>
        /// <returns>null if failure, otherwise a memory stream.</returns>
        public MemoryStream GetFile(string filename, string desc = null)
        {
            // With Neither, the download is skipped, so the empty stream leads to a null return.
            // NotInitialized still attempts the download with no client and ends in the catch. A
            // returned stream is positioned at the end of its data.
            MemoryStream stream = new MemoryStream();
            string methodDescription = FormulateMethodDescription(filename, desc);

            try
            {
                if(rsaKeyInUse != RSAKeyInUse.Neither) 
                {
                    sftpClient.DownloadFile(filename, stream, null);
                }

                if(stream.Length <= 0)
                {
                    logger.Info(PrependHostInfo($"{methodDescription} did not receive the file {filename} (StreamLength = {stream.Length})."));
                    stream = null;
                }
                else
                {
                    logger.Info(PrependHostInfo($"{methodDescription} OK."));
                }

            }
            catch (Exception ex)
            {
                // An empty name is logged as "Empty", and the description is rebuilt so the log
                // line shows that placeholder.
                if (string.IsNullOrEmpty(filename))
                    filename = "Empty";
                methodDescription = FormulateMethodDescription(filename, desc);
                logger.Error(PrependHostInfo($"{methodDescription} Exception: {ex.Message}"));
                // A failure after some bytes arrived still returns the partial stream rather than
                // null.
                if (stream.Length <= 0)
                {
                    stream = null;
                }
            }

            return stream;
        }

        /// <summary>
        /// Uploads an empty stream as a zero-length file named "reboot". ConfigurationPath is
        /// concatenated directly, so it must end with '/'; for example, "/cfg/" gives
        /// "/cfg/reboot".
        /// </summary>
        public void RebootController()
        {
            try
            {
                MemoryStream file = new MemoryStream();
                sftpClient.UploadFile(file, LaserInfo.ConfigurationPath + "reboot", null);
            }
            catch (Exception ex)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Restart controller failed");
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Error from sftp RebootController");
                });
            }
        }

        /// <summary>
        /// Returns an empty list when either ScanPack call fails. Up to 256 entries are requested,
        /// and only the first filesFound names are kept, each joined to pathName with '/'. For
        /// example, "/cfg" and "a.xml" give "/cfg/a.xml".
        /// </summary>
        private List<string> ListDirectoryUsingScanpack(string pathName)
        {
            uint syncDomainHandle = 0;
            List<string> fileNames = new List<string>();
            string laserName = LaserInfo.IdWithDotLocalDotExtension;

            var result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_get_sync_domain(laserName, ref syncDomainHandle), scanPackRetriesMax, scanPackRetryDelayMs);
            if (result != 0)
            {
                return fileNames;
            }

            ScanPackLib.ScannerFileBag bagOfFiles = new ScanPackLib.ScannerFileBag();
            uint filesFound = 0;
            result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_scanner_file_list_with_path(syncDomainHandle, pathName, ref bagOfFiles, 256, ref filesFound), scanPackRetriesMax, scanPackRetryDelayMs);
            if (result != 0)
            {
                return fileNames;
            }

            string[] nameSetWithPath = bagOfFiles.scanner_file.Select(x => pathName + "/" + x.name).ToArray();
            for (int i = 0; i < filesFound; i++)
            {
                fileNames.Add(nameSetWithPath[i]);
            }

            return fileNames;
        }

        /// <summary>
        /// Lists over SFTP only. With no client it returns an empty list and logs the mechanism as
        /// none. Any exception is logged, and the names collected so far are returned.
        /// </summary>
        public List<string> ListDirectory(string directoryName)
        {
            List<string> nameList = new List<string>();

            try
            {
                var list = sftpClient != null ? sftpClient.ListDirectory(directoryName).Select(x => x.FullName).ToList()
                                         : new List<string>();

                foreach (var name in list)
                {
                    // The .xml and .vdf checks are case-sensitive, while .csv ignores case. So
                    // "a.CSV" is kept but "b.XML" is dropped.
                    if (name.EndsWith(".xml") || name.EndsWith(".vdf") || name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        nameList.Add(name);
                    }
                }

                var mechanism = sftpClient != null ? "SFTP" : "None - ScanPack not used.";
                logger.Info(PrependHostInfo($"{mechanism} {RSAKeyIndicator} {rsaKeyInUse} found {nameList.Count} xml/vdf/csv files ({list?.Count ?? 0} files total) in directory {directoryName}."));
            }
            catch (Exception ex)
            {
                logger.Error(PrependHostInfo($"{directoryName} {ex}"));
            }

            return nameList;
        }
    }
}
