/*
 * A modal dialog that copies the alignment object's ImageDatabaseConfig into its controls once, at
 * construction, and writes them back only from the OK handler. OK checks the interval text before
 * anything else is written. If the check fails, it warns and returns without setting DialogResult,
 * so the dialog stays open. Cancel closes through its own DialogResult and runs none of that code.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UIControls
{
    /// <summary>
    /// Edits the alignment object's image database settings: when runs are saved, the playback
    /// interval and loop, and what the strip shows. OK applies them through ImageDatabaseConfig.
    /// </summary>
    public class ImageDatabaseSettingsForm : Form
    {
        private readonly AlignmentObject alignmentObject;
        private readonly ComboBox saveModeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly TextBox intervalBox = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox loopBox = new CheckBox { Text = "Play in a continuous loop", AutoSize = true };
        private readonly CheckBox timestampsBox = new CheckBox { Text = "Show timestamps", AutoSize = true };
        private readonly CheckBox masterImagesBox = new CheckBox { Text = "Show master images", AutoSize = true };

        public ImageDatabaseSettingsForm(AlignmentObject alignmentObject)
        {
            this.alignmentObject = alignmentObject;
            var cfg = alignmentObject.ImageDatabaseConfig;
            Text = "Image Database Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(360, 200);

            // The combo holds the enum values themselves, so the OK handler can cast SelectedItem
            // straight back to ImageDatabaseSaveMode.
            saveModeBox.DataSource = Enum.GetValues(typeof(ImageDatabaseSaveMode));
            // Giving the combo the form's BindingContext makes its DataSource fill the list now,
            // before the combo is placed on the form. Without it the list would still be empty
            // when the next line sets SelectedItem.
            saveModeBox.BindingContext = BindingContext;
            saveModeBox.SelectedItem = cfg.DatabaseSaveMode;
            // Invariant culture writes the decimal separator as a point whatever the machine's
            // regional settings.
            intervalBox.Text = cfg.PlaybackIntervalSeconds.ToString(CultureInfo.InvariantCulture);
            loopBox.Checked = cfg.ContinuousLoop;
            timestampsBox.Checked = cfg.ShowTimestamps;
            masterImagesBox.Checked = cfg.ShowMasterImages;

            var ok = new Button { Text = "OK", AutoSize = true };
            var cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so the form closes only when the handler sets one
            // after validation.
            ok.Click += okButton_Click;
            AcceptButton = ok;
            CancelButton = cancel;

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.Controls.Add(new Label { Text = "Save images", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(saveModeBox, 1, 0);
            layout.Controls.Add(new Label { Text = "Playback interval (s)", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(intervalBox, 1, 1);
            layout.Controls.Add(loopBox, 1, 2);
            layout.Controls.Add(timestampsBox, 1, 3);
            layout.Controls.Add(masterImagesBox, 1, 4);
            layout.Controls.Add(buttons, 1, 5);
            Controls.Add(layout);
        }

        /// <summary>
        /// An interval that is not a non-negative number keeps the form open with its error.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            var cfg = alignmentObject.ImageDatabaseConfig;
            // The interval is checked first so that a bad value leaves the save mode and check
            // boxes unwritten. The parsed value is discarded here.
            if (!cfg.TrySetPlaybackInterval(intervalBox.Text, out _, out string error))
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // ClearAllDBOverrides is passed as a delegate rather than called, leaving
            // ApplySaveMode to decide whether it runs.
            cfg.ApplySaveMode((ImageDatabaseSaveMode)saveModeBox.SelectedItem, alignmentObject.ClearAllDBOverrides);
            cfg.ContinuousLoop = loopBox.Checked;
            cfg.ShowTimestamps = timestampsBox.Checked;
            cfg.ShowMasterImages = masterImagesBox.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
