using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FirmwareUpdate.EventArguments;
using FirmwareUpdate.ViewModels;
using FirmwareUpdateUtilities.Extensions;

namespace FirmwareUpdate.Views
{
    /// <summary>
    /// The firmware upgrade screen, also used in Apply RPM mode: the view model's controllers in a
    /// grid, the name filter, allow-downgrading, the instructions, the selected controller's status
    /// and log, the overall progress, and the Upgrade All and Exit buttons. Texts and states follow
    /// the view model's property changes.
    /// </summary>
    public class DialogFirmwareUpgrade : FormLocalizable<ViewModelFirmwareUpgrade>
    {
        private GroupBox groupBoxFilterByName = new GroupBox { Dock = DockStyle.Top, Height = 52 };
        private Label labelFilterByName = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 3) };
        private TextBox textBoxFilterByName = new TextBox { Width = 200 };
        private CheckBox checkBoxAllowDowngrading = new CheckBox { AutoSize = true, Margin = new Padding(20, 3, 3, 3) };
        private GroupBox groupBoxInstructions = new GroupBox { Dock = DockStyle.Top, Height = 64 };
        private Label labelInstructions = new Label { Dock = DockStyle.Fill };
        private GroupBox groupBoxControllers = new GroupBox { Dock = DockStyle.Fill };
        private DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            MultiSelect = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
        };
        private DataGridViewTextBoxColumn columnName = new DataGridViewTextBoxColumn { DataPropertyName = "Name", ReadOnly = true };
        private DataGridViewImageColumn columnStatus = new DataGridViewImageColumn { DataPropertyName = "DecodedStatsImage", ReadOnly = true, FillWeight = 40 };
        private DataGridViewTextBoxColumn columnCurrentVersion = new DataGridViewTextBoxColumn { DataPropertyName = "CurrentVersion", ReadOnly = true };
        private DataGridViewDisableComboBoxColumn columnVersions = new DataGridViewDisableComboBoxColumn { DataPropertyName = "SelectedVersion" };
        private DataGridViewDisableCheckBoxColumnIsSelectedForUpgrade columnUpgrade = new DataGridViewDisableCheckBoxColumnIsSelectedForUpgrade { DataPropertyName = "IsControllerSelectedForUpgrade", FillWeight = 50 };
        private DataGridViewDisableCheckBoxColumnIsEngineeringEnabled columnEngineering = new DataGridViewDisableCheckBoxColumnIsEngineeringEnabled { DataPropertyName = "IsEngineeringVersionSelected", FillWeight = 50 };
        private DataGridViewProgressColumn columnProgress = new DataGridViewProgressColumn { DataPropertyName = "ProgressInformation", ReadOnly = true };
        private DataGridViewDisableButtonColumn columnButton = new DataGridViewDisableButtonColumn { DataPropertyName = "ButtonStateInformation" };
        private GroupBox groupBoxStatus = new GroupBox { Dock = DockStyle.Bottom, Height = 170 };
        private LogControl logControl = new LogControl { Dock = DockStyle.Fill };
        private GroupBox groupBoxProgress = new GroupBox { Dock = DockStyle.Bottom, Height = 56 };
        private Panel panelProgress = new Panel { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        private FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
        private EVRARIAScanButton buttonExit = new EVRARIAScanButton();
        private EVRARIAScanButton buttonUpgradeAll = new EVRARIAScanButton();
        private Font fontProgress;
        /// <summary>
        /// A job's exception is held here until the dialog has closed, then thrown from ShowDialog.
        /// </summary>
        private Exception jobFailure;

        public DialogFirmwareUpgrade(Form owner, ViewModelFirmwareUpgrade viewModel)
            : base(owner, viewModel)
        {
            ClientSize = new Size(1000, 680);
            grid.Columns.AddRange(columnName, columnStatus, columnCurrentVersion, columnVersions, columnUpgrade, columnEngineering, columnProgress, columnButton);
            var filterRow = new FlowLayoutPanel { Dock = DockStyle.Fill };
            filterRow.Controls.AddRange(new Control[] { labelFilterByName, textBoxFilterByName, checkBoxAllowDowngrading });
            groupBoxFilterByName.Controls.Add(filterRow);
            groupBoxInstructions.Controls.Add(labelInstructions);
            groupBoxControllers.Controls.Add(grid);
            groupBoxStatus.Controls.Add(logControl);
            groupBoxProgress.Controls.Add(panelProgress);
            panelButtons.Controls.AddRange(new Control[] { buttonExit, buttonUpgradeAll });
            // Docked controls are laid out from the last added: the top and bottom bands first, the
            // grid in what is left.
            Controls.AddRange(new Control[] { groupBoxControllers, groupBoxStatus, groupBoxProgress, panelButtons, groupBoxInstructions, groupBoxFilterByName });

            // The font is created once from the properties at this moment and disposed in
            // NonDesignerDispose.
            fontProgress = DataContext.ViewModelProgressBar.FontProperties.CreateFont();
            grid.DataSource = DataContext.Controllers;
            // Without this, a row with no status image would show the grid's default error image
            // instead of a blank cell.
            columnStatus.DefaultCellStyle.NullValue = null;

            textBoxFilterByName.TextChanged += (s, e) => DataContext.FilterByNameText = textBoxFilterByName.Text;
            // The filter can change which rows are shown, so the selected record and its log are
            // refreshed too.
            textBoxFilterByName.TextChanged += Grid_SelectionChanged;
            checkBoxAllowDowngrading.CheckedChanged += (s, e) => DataContext.AllowDowngrading = checkBoxAllowDowngrading.Checked;
            buttonUpgradeAll.Click += (s, e) => RunJob(DataContext.UpgradeAll);
            buttonExit.Click += (s, e) => DialogResult = DialogResult.OK;
            grid.SelectionChanged += Grid_SelectionChanged;
            grid.CellContentClick += Grid_CellContentClick;
            grid.CellFormatting += Grid_CellFormatting;
            grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                // Check boxes and the version choice reach the record at once, not on leaving the cell.
                if (grid.IsCurrentCellDirty)
                {
                    grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            // A version cell's value can be briefly outside its list while the record swaps the list.
            grid.DataError += (s, e) => e.ThrowException = false;
            panelProgress.Paint += PanelProgress_Paint;

            DataContext.PropertyChanged += DataContext_PropertyChanged;
            DataContext.ControllerRecordAdded += DataContext_ControllerRecordAdded;
            DataContext.ViewModelProgressBar.PropertyChanged += ProgressBar_PropertyChanged;
            // Fills every text and state once at start. The handler ignores its arguments, so null
            // is fine.
            DataContext_PropertyChanged(null, null);
        }

        /// <summary>
        /// Shows the screen. A job that fails to start (as when Apply RPM refuses more than one
        /// controller) closes it, and its exception is thrown here to the manager, which reports it.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            DialogResult result = base.ShowDialog();
            if (jobFailure != null)
            {
                throw jobFailure;
            }
            return result;
        }

        /// <summary>
        /// Any exception from the job closes the screen, and ShowDialog rethrows it to the caller.
        /// </summary>
        private void RunJob(Action job)
        {
            try
            {
                job();
            }
            catch (Exception ex)
            {
                jobFailure = ex;
                Close();
            }
        }

        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every text and state is refreshed on any property change, whatever property the
            // event names.
            this.InvokeAction(() =>
            {
                ViewModelFirmwareUpgrade vm = DataContext;
                Text = vm.DialogTitle;
                ControlBox = vm.IsControlBox;
                groupBoxFilterByName.Text = vm.GroupBoxFilterByNameHeader;
                labelFilterByName.Text = vm.LabelFilterByName;
                checkBoxAllowDowngrading.Text = vm.CheckBoxAllowDowngradingText;
                groupBoxInstructions.Text = vm.GroupBoxInstructionsHeader;
                labelInstructions.Text = vm.Instructions;
                groupBoxControllers.Text = vm.GroupBoxControllersHeader;
                groupBoxStatus.Text = vm.GroupBoxStatusHeader;
                groupBoxProgress.Text = vm.GroupBoxProgressHeader;
                columnName.HeaderText = vm.FirmwareUpgradeColumnHeaderName;
                columnStatus.HeaderText = vm.FirmwareUpgradeColumnHeaderStatus;
                columnCurrentVersion.HeaderText = vm.FirmwareUpgradeColumnHeaderCurrentVersion;
                columnCurrentVersion.Visible = vm.DisplayColumnCurrentVersion;
                columnVersions.HeaderText = vm.FirmwareUpgradeColumnHeaderAvailableVersions;
                columnVersions.Visible = vm.DisplayColumnUpgradeVersion;
                columnUpgrade.HeaderText = vm.FirmwareUpgradeColumnHeaderUpgrade;
                columnEngineering.HeaderText = vm.FirmwareUpgradeColumnHeaderEngineeringVersionSelected;
                columnEngineering.Visible = vm.DisplayColumnEngineeringVersionSelected;
                columnProgress.HeaderText = vm.FirmwareUpgradeColumnHeaderProgress;
                buttonExit.Text = vm.ButtonExitText;
                buttonExit.Enabled = vm.IsButtonExitEnabled;
                buttonUpgradeAll.Text = vm.ButtonUpgradeAllText;
                buttonUpgradeAll.Enabled = vm.IsButtonUpgradeAllEnabled;
                // Repaints the cells so they show the records' current states.
                grid.Invalidate();
            });
        }

        /// <summary>
        /// Mono's grid looks its columns' properties up among those of the first record's type, which
        /// an empty list does not have: it binds again once a record is there.
        /// </summary>
        private void DataContext_ControllerRecordAdded(object sender, EventArgsControllerRecordAdded e)
        {
            this.InvokeAction(() =>
            {
                // Assigning the same list again would not rebind, so the source is cleared first.
                grid.DataSource = null;
                grid.DataSource = DataContext.Controllers;
            });
        }

        private void ProgressBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.InvokeAction(() => panelProgress.Invalidate());
        }

        private void PanelProgress_Paint(object sender, PaintEventArgs e)
        {
            ViewModelProgressBar bar = DataContext.ViewModelProgressBar;
            Rectangle area = panelProgress.ClientRectangle;
            using (var brush = new SolidBrush(bar.BarColor))
            {
                // The bar fills Fraction of the width: 0.25 on a 400-pixel panel fills 100 pixels.
                e.Graphics.FillRectangle(brush, 0, 0, (int)(area.Width * bar.Fraction), area.Height);
            }
            if (bar.IsDrawText)
            {
                TextRenderer.DrawText(e.Graphics, bar.Text, fontProgress, area, bar.TextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        private ViewModelFirmwareRecord RecordAt(int rowIndex)
        {
            // Header and out-of-range indexes, such as -1, give null.
            return rowIndex >= 0 && rowIndex < grid.Rows.Count ? grid.Rows[rowIndex].DataBoundItem as ViewModelFirmwareRecord : null;
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            // With no current row the selection is cleared and the log shows nothing.
            ViewModelFirmwareRecord record = grid.CurrentRow != null ? RecordAt(grid.CurrentRow.Index) : null;
            DataContext.SelectedRecord = record;
            logControl.SetDataContext(record?.ViewModelLogControl);
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Mono's check boxes report no dirty state, so their click is committed here.
            grid.EndEdit();
            ViewModelFirmwareRecord record = RecordAt(e.RowIndex);
            // A click runs the job only on a row whose button is enabled, so a running row cannot
            // start a second job.
            if (e.ColumnIndex == columnButton.Index && record != null && record.ButtonStateInformation.IsEnabled)
            {
                RunJob(record.ButtonClicked);
            }
        }

        /// <summary>
        /// Each row's version list is its record's available versions.
        /// </summary>
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            ViewModelFirmwareRecord record = RecordAt(e.RowIndex);
            if (e.ColumnIndex == columnVersions.Index && record != null)
            {
                var cell = (DataGridViewComboBoxCell)grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                // CellFormatting runs on every paint, and assigning DataSource resets the cell's
                // items, so the list is set only when it differs.
                if (cell.DataSource != record.AvailableVersions)
                {
                    cell.DataSource = record.AvailableVersions;
                }
            }
        }

        /// <summary>
        /// The handlers are removed so the view model keeps no reference to the disposed form.
        /// </summary>
        protected override void NonDesignerDispose(bool disposing)
        {
            DataContext.PropertyChanged -= DataContext_PropertyChanged;
            DataContext.ControllerRecordAdded -= DataContext_ControllerRecordAdded;
            DataContext.ViewModelProgressBar.PropertyChanged -= ProgressBar_PropertyChanged;
            logControl.SetDataContext(null);
            fontProgress.Dispose();
        }
    }
}
