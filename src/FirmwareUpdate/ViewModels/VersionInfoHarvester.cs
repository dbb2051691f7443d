/*
 * Reads controller version records from the scan-pack library for one scanner handle, retrying
 * failed calls with a short pause, and converts each record into ControllerVersionInfo. Warnings
 * and errors go to the given firmware record when there is one and to the logging window
 * otherwise, and quiet suppresses them all. The result is null on repeated failure, on zero
 * entries or on any exception. Otherwise it is a list of the entries that converted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FirmwareUpdate.Resources;
using FirmwareUpdate.ViewModels;
using FirmwareUpdate.ViewModels.LogEntries;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Interfaces;
using ScanPackHelper;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    public class VersionInfoHarvester
    {
        /// <summary>
        /// Retry limit: the loop condition compares the count before incrementing it, so 5 allows 7
        /// calls in total, with 6 pauses of 250 ms (1.5 s) between them.
        /// </summary>
        const int GET_VERSION_INFO_RETRIES_EXCEEDED = 5;
        const int GET_VERSION_INFO_RETRIES_DELAY_MS = 250;

        private ILoggingWindow loggingWindow;

        public VersionInfoHarvester(ILoggingWindow loggingWindow)
        {
            this.loggingWindow = loggingWindow;
        }

        public List<ControllerVersionInfo> GetVersionInfo(ViewModelFirmwareRecord record, uint scannerHandle, Object scanPackLock, bool quiet)
        {
            try
            {
                // array_len is passed to the library alongside the bag; len is written by the call
                // and bounds how many entries are read below.
                uint array_len = 32;

                ScanPackLib.VersionInfoBag version_info = new ScanPackLib.VersionInfoBag();

                uint len = 0;

                SPK_RC rc = SPK_RC.SPK_RC_OK;
                // The lambda captures version_info and len, so every retry writes into the same
                // locals that the code after the loop reads.
                Func<SPK_RC> scanPackCallDelegate = () => (SPK_RC)ScanPackLib.spk_get_version_information(scannerHandle, ref version_info, array_len, ref len);

                // ReSharper disable once InconsistentNaming
                int retries = 0;
                bool scanPackFailed = false;
                bool firstTime = true;
                do
                {
                    if (!firstTime)
                    {
                        //wait a little bit before retrying                            
                        Thread.Sleep(GET_VERSION_INFO_RETRIES_DELAY_MS);
                    }

                    firstTime = false;

                    if (scanPackLock != null)
                    {
                        // Holding the lock keeps this call from overlapping other code that takes
                        // the same lock object.
                        lock (scanPackLock)
                        {
                            rc = scanPackCallDelegate();
                        }
                    }
                    else
                    {
                        rc = scanPackCallDelegate();
                    }

                    scanPackFailed = rc != SPK_RC.SPK_RC_OK;
                    
                    // Every failed attempt logs its own warning unless quiet is set, so a
                    // persistent failure produces up to 7 warnings.
                    if (scanPackFailed && !quiet)
                    {
                        if (record != null)
                        {
                            record.LogMsg(new ViewModelLogEntryWarning(record, loggingWindow.ScanPackFailedMessage(rc)));
                        }
                        else
                        {
                            loggingWindow.LogMsg(loggingWindow.ScanPackFailedMessage(rc), EventsMsgType.WARNING);
                        }
                    }
                    
                    if (!scanPackFailed)
                    {
                        break;
                    }
                }
                while (retries++ <= GET_VERSION_INFO_RETRIES_EXCEEDED);

                if (scanPackFailed)
                {
                    return null;
                }

                // A successful call that reports no entries is treated like a failure and returns
                // null, not an empty list.
                if (len == 0)
                {
                    if (!quiet)
                    {
                        if (record != null)
                        {
                            record.LogMsg(new ViewModelLogEntryWarning(record, ResourceSharedControls.NoVersionInformationFound));
                        }
                        else
                        {
                            loggingWindow.LogMsg(string.Format(ResourceSharedControls.NoVersionInformationFound), EventsMsgType.WARNING);
                        }
                    }
                    return null;
                }

                List<ControllerVersionInfo> versionInfoResults = new List<ControllerVersionInfo>();

                for (int i = 0; i < len; ++i)
                {                    
                    // An entry whose indexing or conversion throws is skipped silently, so the
                    // list can hold fewer than len items.
                    try
                    {
                        versionInfoResults.Add(new ControllerVersionInfo(version_info.v_info[i]));
                    }
                    catch
                    {
                    }
                }

                return versionInfoResults;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while logging above, ends here and yields
                // null; quiet suppresses the error report.
                if (!quiet)
                {
                    if (record != null)
                    {
                        record.Error(ex.Message);
                    }
                    else
                    {
                        loggingWindow.Error(ex.Message);
                    }

                }
                return null;
            }
        }
    }
}
