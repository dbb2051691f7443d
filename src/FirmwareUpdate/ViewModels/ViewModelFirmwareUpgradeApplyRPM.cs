/*
 * Sets up the apply-RPM screen. The constructor asks for RPM files in a multi-select dialog owned
 * by the logging form, disposing itself and throwing when the pick is cancelled. It turns each
 * picked file into an RPM descriptor within one file set named for the first file's folder, and
 * stores that set under a default key as the only map entry. Records created for this screen are
 * apply-RPM records, which take their files from this map.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FirmwareUpdate.Exceptions;
using FirmwareUpdate.Resources;
using FirmwareUpdateUtilities;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// Apply-RPM-mode view model: the user picks RPM files, which are then applied to one controller.
    /// Cancelling the pick throws ExceptionUserCancelledOperation.
    /// </summary>
    public class ViewModelFirmwareUpgradeApplyRPM : ViewModelFirmwareUpgrade
    {
        private SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> mapVersionsFiles;

        public ViewModelFirmwareUpgradeApplyRPM(FirmwareUpgradeManager parent, bool startPollingThread) : base(parent, false, false, startPollingThread)
        {
            string[] filePaths;
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true, InitialDirectory = InitialDirectoryControllerUpgrades, Filter = "RPM (*.RPM)|*.RPM" })
            {
                // Anything but OK, including closing the dialog, counts as a cancel.
                if (dialog.ShowDialog(parent.LoggingForm) != DialogResult.OK)
                {
                    // The caller receives no object when the constructor throws, so this object
                    // must be disposed here.
                    Dispose();
                    throw new ExceptionUserCancelledOperation();
                }
                filePaths = dialog.FileNames;
            }

            // The folder comes from the first file only; engineering is never selected, as no
            // EVRARIA image is expected.
            ViewModelFilesToProcess files = new ViewModelFilesToProcess(LoggingWindow, Path.GetDirectoryName(filePaths[0]), false);
            foreach (string filePath in filePaths)
            {
                // A picked name without a readable version makes the descriptor log a warning and
                // throw ArgumentException out of this constructor.
                files.AddFilePath(new ViewModelFileDescriptor(LoggingWindow, filePath, true));
                LoggingWindow?.LogMsg(string.Format(ResourceSharedControls.FormatApplyRPMRecordCreated, Path.GetFileName(filePath), filePath), EventsMsgType.Info);
            }

            // A default-constructed key: no version is installed, only the RPMs, and the job reports
            // success as applied by RPM.
            mapVersionsFiles = new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> { { new ControllerVersionInfo(), files } };

            if (startPollingThread)
            {
                // Started only when asked, and only once the file map exists.
                StartPollingThread();
            }
        }

        public override void LocalizeText()
        {
            DialogTitle = ResourceSharedControls.OperationTypeApplyRPM;
            ButtonExitText = ResourceSharedControls.ExitApplyRPMMode;
            ButtonUpgradeAllText = ResourceSharedControls.ApplyAll;

            base.LocalizeText();
        }

        public override ViewModelFirmwareRecord InstantiateRecord(ViewModelFirmwareUpgrade parent, string name)
        {
            return new ViewModelFirmwareRecordApplyRPM(parent, name);
        }

        public override SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetMapVersionsFiles()
        {
            // Returns the same map instance on every call; records clone its entry before use.
            return mapVersionsFiles;
        }

        public override void SetInstructions(ViewModelFirmwareRecord record)
        {
            // With a null record the controller-name slot of the format is left empty.
            Instructions = string.Format(ResourceSharedControls.FormatInstructionsInitialApplyRPM, ControllerFamilyName, record?.Name);
        }
    }
}
