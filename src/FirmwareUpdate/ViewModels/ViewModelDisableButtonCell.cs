/*
 * Holds the state of a controller row's button. A shared base keeps whether the button is enabled
 * and its two texts, one for each state, and raises a property change only when a value actually
 * changes. Each subclass fills both texts from the shared resources in LocalizeText, which the
 * base constructor calls so a new cell has its texts at once.
 */
using FirmwareUpdate.Resources;
using Utilities;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// A controller row's button: enabled between jobs, with one text for each state.
    /// </summary>
    public abstract class ViewModelDisableButtonCell : ViewModelBase
    {
        /// <summary>
        /// A new cell starts enabled.
        /// </summary>
        private bool isEnabled = true;
        private string buttonText;
        private string buttonTextDisabled;

        protected ViewModelDisableButtonCell()
        {
            // Runs the subclass override before the subclass constructor body; the shown overrides
            // read only resources, so they need no subclass state.
            LocalizeText();
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set { if (isEnabled != value) { isEnabled = value; OnPropertyChanged(); } }
        }

        public string ButtonText
        {
            get => buttonText;
            protected set { if (buttonText != value) { buttonText = value; OnPropertyChanged(); } }
        }

        public string ButtonTextDisabled
        {
            get => buttonTextDisabled;
            protected set { if (buttonTextDisabled != value) { buttonTextDisabled = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// Can be called again later to refill both texts for the current culture.
        /// </summary>
        public abstract void LocalizeText();
    }

    public class ViewModelDisableButtonCellUpgradeFirmware : ViewModelDisableButtonCell
    {
        public override void LocalizeText()
        {
            ButtonText = ResourceSharedControls.FirmwareUpgradeButtonCellUpgradeFirmwareUpgrade;
            ButtonTextDisabled = ResourceSharedControls.FirmwareUpgradeButtonCellUpgradeFirmwareUpgrading;
        }
    }

    public class ViewModelDisableButtonCellApplyRPM : ViewModelDisableButtonCell
    {
        public override void LocalizeText()
        {
            ButtonText = ResourceSharedControls.FirmwareUpgradeButtonCellApplyRPMApply;
            ButtonTextDisabled = ResourceSharedControls.FirmwareUpgradeButtonCellApplyRPMApplying;
        }
    }
}
