/*
 * Gives a controller row its apply-RPM behaviour. A click is refused when more than one controller
 * is available, and otherwise goes to the base record. The files to process are taken from the
 * first entry of the version-to-files map and cloned for the job. Texts for queuing and cancel
 * messages come from the apply-RPM resources, and emulators are never available.
 */
using System.Collections.Generic;
using System.Linq;
using FirmwareUpdate.Exceptions;
using FirmwareUpdateUtilities;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// Apply-RPM flavour of a controller record: the picked RPM files are installed as they are, on
    /// one controller at a time.
    /// </summary>
    public class ViewModelFirmwareRecordApplyRPM : ViewModelFirmwareRecord
    {
        public ViewModelFirmwareRecordApplyRPM(ViewModelFirmwareUpgrade parent, string name) : base(parent, name)
        {
            // The progress estimate uses the apply-RPM duration instead of the upgrade one.
            ProgressInformation.EstimatedTimeMinutes = EstimatedTimeMinutesApplyRPM;
        }

        public override ViewModelDisableButtonCell InstantiateDisableButtonCell()
        {
            return new ViewModelDisableButtonCellApplyRPM();
        }

        /// <summary>
        /// With more than one controller selected, nothing is applied and
        /// ExceptionValidationFailedTooManyIPGsSelected is thrown.
        /// </summary>
        public override void ButtonClicked()
        {
            // The count covers every controller of the parent, this one included, so a second
            // available controller is enough to refuse.
            if (Parent.Controllers.Count(x => x.IsAvailable) > 1)
            {
                throw new ExceptionValidationFailedTooManyIPGsSelected();
            }
            base.ButtonClicked();
        }

        public override SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> GetFilesToProcess()
        {
            // First throws when MapVersionsFiles is empty.
            KeyValuePair<ControllerVersionInfo, ViewModelFilesToProcess> picked = MapVersionsFiles.First();
            // The clone gets its own file list and squelch flag, so this job does not change the
            // shared set.
            return new SortedDictionary<ControllerVersionInfo, ViewModelFilesToProcess> { { picked.Key, picked.Value.Clone() } };
        }

        public override string GetFormatJobEnqueueInfo()
        {
            return Resources.ResourceSharedControls.FormatJobEnqueuedInfoApplyRPM;
        }

        protected override string OperationTypeDescription => Resources.ResourceSharedControls.OperationTypeApplyRPM;

        protected override string GenerateOperationCancelledMessageFormat => Resources.ResourceSharedControls.FormatGenerateOperationCancelledMessageApplyRPM;

        public override bool IsUpgradeFirmware => false;

        /// <summary>
        /// A selected controller still counts as unavailable when it is disabled or is an emulator.
        /// </summary>
        public override bool IsAvailable => IsControllerSelectedForUpgrade && !IsDisabledByUnavailability && !IsScannerEmulator;
    }
}
