/*
 * Password prompt bound to a ViewModelPassword. OK and Cancel set DialogResult, which closes the
 * modal dialog, and the caption follows the view model's DialogTitle.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using FirmwareUpdate.ViewModels;

namespace FirmwareUpdate.Views
{
    [SuppressMessage("Microsoft.Maintainability", "CA1501")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    // ReSharper disable once InconsistentNaming
    public partial class DialogPassword : FormLocalizable<ViewModelPassword>
    {
        public DialogPassword(System.Windows.Forms.Form owner, ViewModelPassword viewModelPassword)
            : base(owner, viewModelPassword)
        {
            this.DataContext = viewModelPassword;

            if (DataContext != null)
            {
                DataContext.PropertyChanged += DataContext_PropertyChanged;
            }

            InitializeComponent();
            // Replaces the design-time type set in InitializeComponent with the live view model,
            // so the label and button texts bind to its values.
            bindingSourceViewModelPassword.DataSource = DataContext;

            evrariaScanButtonCancel.Click += EvrariaScanButtonCancel_Click;
            evrariaScanButtonOK.Click += EvrariaScanButtonOK_Click;

            // Null arguments take the e == null branch, which sets the initial caption from
            // DialogTitle before any property has changed.
            DataContext_PropertyChanged(null, null);
        }

        private void EvrariaScanButtonOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, and ShowDialog returns this value.
            DialogResult = DialogResult.OK;
        }

        private void EvrariaScanButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of DialogTitle (any case) refreshes the caption; other property names
            // are ignored.
            if (e == null || string.Compare(e.PropertyName, nameof(DataContext.DialogTitle), StringComparison.OrdinalIgnoreCase) == 0)
            {
                Text = DataContext.DialogTitle;
            }
        }
    }
}
