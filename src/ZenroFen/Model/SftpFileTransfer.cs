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
        private const string RSAKeyIndicator = "RSA Key:";

        private const int scanPackRetriesMax = 5;
        private const int scanPackRetryDelayMs = 500;
        private const string DictionaryFullPathOnInterfaceBox = "/home/laser/dictionary.txt";
        private const string ProbeDefFilename = "ProbeDef.xml";
        private const string ProbeDefFolderOnInterfaceBox = "/home/laser/";

        private static Logger logger = LogManager.GetCurrentClassLogger();
        // The host key each device presented first, by device Id; a later different key is refused.
        private static readonly ConcurrentDictionary<string, string> knownHostKeys = new ConcurrentDictionary<string, string>();
        private SftpClient sftpc;
        private RSAKeyInUse rsaKeyInUse;
        private DateTime sftpOpenDateTime;
        private string rootDirectory;

        /// <summary>
        /// Possibilities for rsa key handling.
        /// </summary>
        private enum RSAKeyInUse
        {
            NotInitialized,
            IPGOS,
            Laser,
            Neither
        }

        public event EventHandler<SftpErrorEventArgs> SftpError;

        public SftpFileTransfer(string rootDirectory, ZeroConfDeviceInfo zeroConfDeviceInfo, bool initializeCommunications = true) : base(zeroConfDeviceInfo)
        {
            rsaKeyInUse = RSAKeyInUse.NotInitialized;
            this.rootDirectory = rootDirectory;
            if (initializeCommunications)
            {
                InitializeCommunications();
            }
        }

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
                MemoryStream privateKeyFileStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(rsaKey));
                PrivateKeyFile privateKeyFile = new PrivateKeyFile(privateKeyFileStream);
                if(LaserInfo.UserName != "laser")
                {
                    LaserInfo.UserName = "laser";
                    CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Username set to laser in ControllerFileTransfer.InitializeCommunications"));
                }

                ConnectionInfo connectionInfo = new ConnectionInfo(LaserInfo.IpAddressString,
                                                LaserInfo.UserName,
                                                new PrivateKeyAuthenticationMethod(LaserInfo.UserName, new PrivateKeyFile[] { privateKeyFile }));
                connectionInfo.Timeout = new TimeSpan(0, 0, 1);

                sftpc?.Dispose();
                sftpc = new SftpClient(connectionInfo);
                sftpc.HostKeyReceived += LocalHostKeyReceived;
                sftpc.OperationTimeout = new TimeSpan(0, 0, 2);
                sftpc.ErrorOccurred += ErrorOccurred;
                sftpc.KeepAliveInterval = new TimeSpan(0, 0, 30);
                sftpc.Connect();
                success = true;
            }
            catch (System.Exception ex1)
            {
                logger.Error(PrependHostInfo(ex1.ConstructExceptionDescription($"{RSAKeyIndicator} {rsaKeyDescription}", true)));
            }

            return success;
        }

        private void LocalHostKeyReceived(object sender, HostKeyEventArgs e)
        {
            try
            {
                var host = e.FingerPrint;
                var host2 = e.HostKey;
                var host3 = e.HostKeyName;
                var host4 = e.KeyLength;
                var host5 = e.CanTrust;
                string hostKey = Convert.ToBase64String(e.HostKey);
                e.CanTrust = knownHostKeys.GetOrAdd(LaserInfo.Id, hostKey) == hostKey;
                if (!e.CanTrust)
                {
                    logger.Error(PrependHostInfo($"SftpTransfer host key {host3} differs from the one this device presented before; connection refused."));
                }
            }
            catch (System.Exception ex1)
            {
                e.CanTrust = false;
                logger.Error(PrependHostInfo(ex1));
            }
        }

        private void ErrorOccurred(object sender, ExceptionEventArgs e)
        {
            try
            {
                TimeSpan sftpOpenDuration = DateTime.Now - sftpOpenDateTime;
                SftpError?.Invoke(this, new SftpErrorEventArgs { TotalConnectionOpenTime = sftpOpenDuration, Exception = e.Exception });
            }
            catch (System.Exception ex1)
            {
                logger.Error(PrependHostInfo(ex1));
            }
        }

        public bool CloseCommunications()
        {
            try
            {
                if (sftpc != null)
                {
                    sftpc.ConnectionInfo.Timeout = new TimeSpan(0);
                    sftpc.Disconnect();
                    sftpc.Dispose();
                }
            }
            catch (System.Exception ex1)
            {
                logger.Error(PrependHostInfo(ex1));
            }

            return true;
        }

        public void SendFile(MemoryStream file)
        {
            try
            {
                sftpc.UploadFile(file, ProbeDefFolderOnInterfaceBox + ProbeDefFilename, null);
            }
            catch (System.Exception ex1)
            {
                logger.Error(PrependHostInfo(ex1));
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(PrependHostInfo(ex1.Message), "Error from sftp SendFile"));
            }
        }

        public void SendFile(MemoryStream file, string targetFilename)
        {
            try
            {
                sftpc.UploadFile(file, targetFilename, null);
            }
            catch (System.Exception ex1)
            {
                logger.Error(PrependHostInfo($"{targetFilename} Exception: {ex1}"));
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp SendFile"));
            }
        }


        public void DeleteProbeDef()
        {
            try
            {
                sftpc.DeleteFile(ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
            }
            catch (System.Exception ex1)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp DeleteFile"));
            }
        }

        public bool ProbeDefExists()
        {
            bool exists = false;
            try
            {
                exists = sftpc.Exists(ProbeDefFolderOnInterfaceBox + ProbeDefFilename);
            }
            catch (System.Exception ex1)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp ProbeDefExists"));
            }
            return exists;
        }

        public MemoryStream GetDictionary()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                sftpc.DownloadFile(DictionaryFullPathOnInterfaceBox, stream, null);
            }
            catch (System.Exception ex1)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Error copying dictionary file /home/laser/dictionary.txt");
                    System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp GetDictionary");
                });
            }

            if (stream.Length <= 0)
            {
                string retryDictionaryPath = DictionaryFullPathOnInterfaceBox.Replace("/laser/", "/root/");
                try
                {
                    sftpc.DownloadFile(retryDictionaryPath, stream, null);
                }
                catch (System.Exception ex1)
                {
                    CurrentApplication.Instance.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Forms.MessageBox.Show("Error copying dictionary file " + retryDictionaryPath);
                        System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp GetDictionary");
                    });
                }

                if (stream.Length <= 0)
                {
                    CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Error reading dictionary from WeldMonitor interface"));
                }
            }

            return stream;
        }

        public MemoryStream GetProbeDefFile()
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                sftpc.DownloadFile(ProbeDefFolderOnInterfaceBox + ProbeDefFilename, stream, null);
            }
            catch (Exception ex1)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Error copying ProbeDef file /home/laser/ProbeDef.xml");
                    System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp GetProbeDefFile");
                });
            }

            if (stream.Length <= 0)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() => System.Windows.Forms.MessageBox.Show("Error reading ProbeDef file from WeldMonitor interface"));
            }

            return stream;
        }

        private string FormulateMethodDescription(string filename, string desc)
        {
            if (String.IsNullOrEmpty(desc))
            {
                return $"GetFile({filename}, {RSAKeyIndicator} {rsaKeyInUse})";
            }

            return $"GetFile({filename}, {desc}, {RSAKeyIndicator} {rsaKeyInUse})";
        }

        private void IgnoreExceptions(Action act)
        {
            try
            {
                act?.Invoke();
            }
            catch(Exception) { }
        }

        private void GetFileViaScanPack(MemoryStream streamLocal, string filename)
        {
            uint sdh = 0;
            string laserName = LaserInfo.IdWithDotLocalDotExtension;
            var result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_get_sync_domain(laserName, ref sdh), scanPackRetriesMax, scanPackRetryDelayMs);
            if (result != 0)
                return;

            string localPath = rootDirectory + "\\" + Path.GetRandomFileName();
            int lastIndexOfSlash = filename.LastIndexOf('/');
            string remotePath = filename.Substring(0, lastIndexOfSlash + 1);
            string remoteFileName = filename.Substring(lastIndexOfSlash + 1);
            string localFilePath = localPath + "\\" + remoteFileName;
            try
            {
                Directory.CreateDirectory(localPath);
                result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_copy_file(sdh,
                    remoteFileName, localPath, remotePath, CopyDirection.FromScanner), scanPackRetriesMax, scanPackRetryDelayMs);
                if (result == 0)
                {
                    using (FileStream filestream = new FileStream(localFilePath, FileMode.Open, FileAccess.Read))
                    {
                        var encoding = Encoding.GetEncoding("iso-8859-1");
                        using (BinaryReader streamBinaryReader = new BinaryReader(filestream, encoding))
                        {
                            var position = streamBinaryReader.BaseStream.Length;
                            using (BinaryWriter sr = new BinaryWriter(streamLocal, encoding, true))
                            {
                                while (!streamBinaryReader.FEOF(position))
                                {
                                    sr.Write(streamBinaryReader.ReadByte());
                                }
                            }
                        }

                    }

                }
            }
            finally
            {
                IgnoreExceptions(() => File.Delete(localFilePath));
                IgnoreExceptions(() => Directory.Delete(localPath));
            }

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
            MemoryStream stream = new MemoryStream();
            string methodDescription = FormulateMethodDescription(filename, desc);

            try
            {
                if(rsaKeyInUse != RSAKeyInUse.Neither) 
                {
                    sftpc.DownloadFile(filename, stream, null);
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
            catch (Exception ex1)
            {
                if (string.IsNullOrEmpty(filename))
                    filename = "Empty";
                methodDescription = FormulateMethodDescription(filename, desc);
                logger.Error(PrependHostInfo($"{methodDescription} Exception: {ex1.Message}"));
                if (stream.Length <= 0)
                {
                    stream = null;
                }
            }

            return stream;
        }

        public void RebootController()
        {
            try
            {
                MemoryStream file = new MemoryStream();
                sftpc.UploadFile(file, LaserInfo.ConfigurationPath + "reboot", null);
            }
            catch (Exception ex1)
            {
                CurrentApplication.Instance.Dispatcher.Invoke(() =>
                {
                    System.Windows.Forms.MessageBox.Show("Restart controller failed");
                    System.Windows.Forms.MessageBox.Show(ex1.Message, "Error from sftp RebootController");
                });
            }
        }

        private List<string> ListDirectoryUsingScanpack(string pathName)
        {
            uint sdh = 0;
            List<string> fileNames = new List<string>();
            string laserName1 = LaserInfo.IdWithDotLocalDotExtension;

            var result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_get_sync_domain(laserName1, ref sdh), scanPackRetriesMax, scanPackRetryDelayMs);
            if (result != 0)
            {
                return fileNames;
            }

            ScanPackLib.ScannerFileBag bagOfFiles = new ScanPackLib.ScannerFileBag();
            uint filesFound = 0;
            result = ScanPackUtilities.RetryScanPack(() => ScanPackLib.spk_scanner_file_list_with_path(sdh, pathName, ref bagOfFiles, 256, ref filesFound), scanPackRetriesMax, scanPackRetryDelayMs);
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

        public List<string> ListDirectory(string directoryName)
        {
            List<string> nameList = new List<string>();

            try
            {
                var list = sftpc != null ? sftpc.ListDirectory(directoryName).Select(x => x.FullName).ToList()
                                         : new List<string>();

                foreach (var name in list)
                {
                    if (name.EndsWith(".xml") || name.EndsWith(".vdf") || name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        nameList.Add(name);
                    }
                }

                var mechanism = sftpc != null ? "SFTP" : "None - ScanPack not used.";
                logger.Info(PrependHostInfo($"{mechanism} {RSAKeyIndicator} {rsaKeyInUse} found {nameList.Count} xml/vdf/csv files ({list?.Count ?? 0} files total) in directory {directoryName}."));
            }
            catch (Exception ex1)
            {
                logger.Error(PrependHostInfo($"{directoryName} {ex1}"));
            }

            return nameList;
        }
    }
}
