/*
 * Holds the texts of the engineering password dialog. They are filled from the shared resources
 * when the view model is built and filled again on each culture change that the manager reports.
 * Each setter raises a property change only when the text actually differs, so refilling with an
 * unchanged culture raises no change.
 */
using FirmwareUpdate.EventArguments;
using FirmwareUpdate.Resources;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// Texts of the engineering password dialog.
    /// </summary>
    public class ViewModelPassword : ViewModelLocalizable
    {
        private string dialogTitle;
        private string labelText;
        private string buttonOKText;
        private string buttonCancelText;

        /// <summary>
        /// The base constructor subscribes to the manager's culture changes before LocalizeText
        /// fills the texts.
        /// </summary>
        public ViewModelPassword(FirmwareUpgradeManager parent) : base(parent)
        {
            LocalizeText();
        }

        public string DialogTitle
        {
            get => dialogTitle;
            // Assigning an equal string raises no property change.
            set { if (dialogTitle != value) { dialogTitle = value; OnPropertyChanged(); } }
        }

        public string LabelText
        {
            get => labelText;
            set { if (labelText != value) { labelText = value; OnPropertyChanged(); } }
        }

        public string ButtonOKText
        {
            get => buttonOKText;
            set { if (buttonOKText != value) { buttonOKText = value; OnPropertyChanged(); } }
        }

        public string ButtonCancelText
        {
            get => buttonCancelText;
            set { if (buttonCancelText != value) { buttonCancelText = value; OnPropertyChanged(); } }
        }

        public void LocalizeText()
        {
            DialogTitle = ResourceSharedControls.ViewModelPasswordDialogTitle;
            LabelText = ResourceSharedControls.ViewModelPasswordLabelText;
            ButtonOKText = ResourceSharedControls.ViewModelPasswordButtonOKText;
            ButtonCancelText = ResourceSharedControls.ViewModelPasswordButtonCancelText;
        }

        /// <summary>
        /// Reads all four texts again from the resources under the new culture.
        /// </summary>
        public override void OnCultureChanged(object sender, EventArgsCultureChanged e)
        {
            LocalizeText();
        }
    }
}
