namespace FirmwareUpdate.Views
{
    partial class DialogPassword
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanelPassword = new System.Windows.Forms.TableLayoutPanel();
            this.labelPassword = new System.Windows.Forms.Label();
            this.bindingSourceViewModelPassword = new System.Windows.Forms.BindingSource(this.components);
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.evrariaScanButtonCancel = new EVRARIAScanButton();
            this.evrariaScanButtonOK = new EVRARIAScanButton();
            this.tableLayoutPanelPassword.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceViewModelPassword)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelPassword
            // 
            this.tableLayoutPanelPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelPassword.ColumnCount = 3;
            this.tableLayoutPanelPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPassword.Controls.Add(this.labelPassword, 0, 0);
            this.tableLayoutPanelPassword.Controls.Add(this.textBoxPassword, 1, 0);
            this.tableLayoutPanelPassword.Controls.Add(this.evrariaScanButtonCancel, 1, 1);
            this.tableLayoutPanelPassword.Controls.Add(this.evrariaScanButtonOK, 2, 1);
            this.tableLayoutPanelPassword.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanelPassword.Name = "tableLayoutPanelPassword";
            this.tableLayoutPanelPassword.RowCount = 2;
            this.tableLayoutPanelPassword.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPassword.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPassword.Size = new System.Drawing.Size(388, 117);
            this.tableLayoutPanelPassword.TabIndex = 0;
            // 
            // labelPassword
            // 
            this.labelPassword.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelPassword.AutoSize = true;
            this.labelPassword.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceViewModelPassword, "LabelText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.labelPassword.Location = new System.Drawing.Point(169, 22);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(0, 13);
            this.labelPassword.TabIndex = 0;
            this.labelPassword.Text = "Password:";
            // 
            // bindingSourceViewModelPassword
            // 
            this.bindingSourceViewModelPassword.DataSource = typeof(FirmwareUpdate.ViewModels.ViewModelPassword);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelPassword.SetColumnSpan(this.textBoxPassword, 2);
            this.textBoxPassword.Location = new System.Drawing.Point(175, 19);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(210, 20);
            this.textBoxPassword.TabIndex = 1;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // evrariaScanButtonCancel
            // 
            this.evrariaScanButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.evrariaScanButtonCancel.AutoSize = true;
            this.evrariaScanButtonCancel.BackColor = System.Drawing.Color.Gold;
            this.evrariaScanButtonCancel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceViewModelPassword, "ButtonCancelText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.evrariaScanButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.evrariaScanButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.evrariaScanButtonCancel.ForeColor = System.Drawing.Color.Black;
            this.evrariaScanButtonCancel.Location = new System.Drawing.Point(175, 89);
            this.evrariaScanButtonCancel.Name = "evrariaScanButtonCancel";
            this.evrariaScanButtonCancel.Size = new System.Drawing.Size(95, 25);
            this.evrariaScanButtonCancel.TabIndex = 2;
            this.evrariaScanButtonCancel.Text = "Cancel";
            this.evrariaScanButtonCancel.UseVisualStyleBackColor = false;
            // 
            // evrariaScanButtonOK
            // 
            this.evrariaScanButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.evrariaScanButtonOK.AutoSize = true;
            this.evrariaScanButtonOK.BackColor = System.Drawing.Color.Gold;
            this.evrariaScanButtonOK.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceViewModelPassword, "ButtonOKText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.evrariaScanButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.evrariaScanButtonOK.ForeColor = System.Drawing.Color.Black;
            this.evrariaScanButtonOK.Location = new System.Drawing.Point(290, 89);
            this.evrariaScanButtonOK.Name = "evrariaScanButtonOK";
            this.evrariaScanButtonOK.Size = new System.Drawing.Size(95, 25);
            this.evrariaScanButtonOK.TabIndex = 3;
            this.evrariaScanButtonOK.Text = "OK";
            this.evrariaScanButtonOK.UseVisualStyleBackColor = false;
            // 
            // DialogPassword
            // 
            this.AcceptButton = this.evrariaScanButtonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.evrariaScanButtonCancel;
            this.ClientSize = new System.Drawing.Size(412, 141);
            this.Controls.Add(this.tableLayoutPanelPassword);
            this.Name = "DialogPassword";
            this.Text = "DialogPassword";
            this.tableLayoutPanelPassword.ResumeLayout(false);
            this.tableLayoutPanelPassword.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceViewModelPassword)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPassword;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private EVRARIAScanButton evrariaScanButtonCancel;
        private EVRARIAScanButton evrariaScanButtonOK;
        private System.Windows.Forms.BindingSource bindingSourceViewModelPassword;
    }
}
